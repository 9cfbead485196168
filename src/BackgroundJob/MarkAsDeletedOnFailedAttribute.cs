/*
 * Hangfire job filter holding two settings: a logging switch and the action to take once retry
 * attempts are exceeded. It contains no filter logic of its own.
 */
namespace Core.Shared.BackgroundJob;

using Core.Shared.Interfaces;
using Hangfire;
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Storage;
using Microsoft.Extensions.DependencyInjection;
using System;

[AttributeUsage(AttributeTargets.All, Inherited = true)]
public class MarkAsDeletedOnFailedAttribute : JobFilterAttribute
{
    public bool LogEnabled { get; set; }
    public AttemptsExceededAction OnAttemptsExceeded { get; set; }
    public MarkAsDeletedOnFailedAttribute()
    {
        // Defaults to Fail rather than Delete.
        OnAttemptsExceeded = AttemptsExceededAction.Fail;
    }
}
