using System;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Core.Shared;

/// <summary>
/// Indicates that the Application component of the Rest API should not Wrap the Exception with the Envelope object
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class DisableExceptionEnvelopeAttribute : Attribute
{
}
