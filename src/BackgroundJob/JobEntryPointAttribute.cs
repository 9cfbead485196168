/*
 * Memberless Hangfire job filter used as a marker, inherited and allowed on any target.
 */
using Hangfire.Common;
using System;

namespace Core.Shared.BackgroundJob;

[AttributeUsage(AttributeTargets.All, Inherited = true)]
public class JobEntryPointAttribute : JobFilterAttribute
{
}
