/*
 * Hangfire job filter holding only a logging switch, with no filter logic of its own.
 */
using Core.Shared.Interfaces;
using Hangfire.Client;
using Hangfire.Common;
using System;

namespace Core.Shared.BackgroundJob;

[AttributeUsage(AttributeTargets.All, Inherited = true)]
public class MarkAsDeletedOnSuccededAttribute : JobFilterAttribute
{
    public bool LogEnabled { get; set; }
}
