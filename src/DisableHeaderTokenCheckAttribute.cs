using System;
using Microsoft.AspNetCore.Mvc.Filters;
namespace Core.Shared;

/// <summary>
/// Indicates that the Application component of the REST API should not get the default check for the "API Onion Core" token or Groupid.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class DisableHeaderTokenCheckAttribute : Attribute
{
}
