using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;

namespace Core.Shared.Authorization;

/// <summary>
/// Credential policy attribute.
/// Policy syntax: "HasCredential:Key=Value1,Value2" or "HasCredential:Key1=*;Key2=*"
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class HasCredentialAttribute : AuthorizeAttribute
{
    public const string PolicyPrefix = "HasCredential:";

    /// <summary>
    /// Example: ("Report", "Read") gives "HasCredential:Report=Read".
    /// </summary>
    public HasCredentialAttribute(string credentialKey, string credentialValue = CredentialClaims.Wildcard)
    {
        Policy = PolicyPrefix + credentialKey + "=" + credentialValue;
    }

    /// <summary>
    /// Each key is allowed any value; ("A", "B", "C") gives "HasCredential:A=*;B=*;C=*". Two strings
    /// pick the key/value constructor above.
    /// </summary>
    public HasCredentialAttribute(params string[] credentialKeys)
    {
        Policy = PolicyPrefix + string.Join(";", credentialKeys.Select(k => k + "=*"));
    }
}
