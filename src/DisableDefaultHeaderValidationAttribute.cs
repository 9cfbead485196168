using System;
using Microsoft.AspNetCore.Mvc.Filters;
namespace Core.Shared;

/// <summary>
/// Indicates that the Application component of the REST API should not get the default Validation of the AppConstants.HttpGroupIdHeaderKey token. It is an opt-out validation instead of an opt-in
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class DisableDefaultHeaderValidationAttribute : Attribute
{
}
