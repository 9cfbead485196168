/*
 * Builds an authorization policy name by prefixing "HasADGroup:" to the comma-joined group names.
 */
using System;
using Microsoft.AspNetCore.Authorization;

namespace Core.Shared.Authorization;

/// <summary>
/// AD-group policy attribute.
/// Policy syntax: "HasADGroup:Group1,Group2"
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class HasADGroupAttribute : AuthorizeAttribute
{
    public const string PolicyPrefix = "HasADGroup:";

    public HasADGroupAttribute(params string[] allowedADGroups)
    {
        // ("G1", "G2") gives "HasADGroup:G1,G2". With no arguments the policy is just
        // "HasADGroup:".
        Policy = PolicyPrefix + string.Join(",", allowedADGroups);
    }
}
