/*
 * Hangfire job filter that only carries an expiration span in days, hours and minutes, and holds
 * no logic of its own.
 */
using Hangfire.Common;
using System;

namespace Core.Shared.BackgroundJob;

[AttributeUsage(AttributeTargets.All, Inherited = true)]
public class ExpirationTimeAttribute : JobFilterAttribute
{
    public int Days { get; set; }
    public int Hours { get; set; }
    public int Minutes { get; set; }
}
