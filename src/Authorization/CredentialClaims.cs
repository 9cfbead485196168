/*
 * Decides access from claims of type "credentials", whose values look like "Key###Value1,Value2".
 * Grants and GrantsAny first look for a wildcard entry starting "*###", which grants everything.
 * Otherwise they look up the requested key and require every requested value to appear in that
 * entry's comma list. FindCredential and ValueOf let callers read one entry and its value part
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Core.Shared.Authorization;

public static class CredentialClaims
{
    public const string ClaimType = "credentials";
    public const string Separator = "###";
    public const string Wildcard = "*";

    /// <summary>
    /// Asks FindCredential for key "*", so any credentials claim whose value starts with "*" plus
    /// the separator counts.
    /// </summary>
    public static bool HasWildcard(IEnumerable<Claim> claims, string separator = Separator)
        => FindCredential(claims, Wildcard, separator) != null;

    public static bool Grants(IEnumerable<Claim> claims, string credentialKey, string requiredValue = Wildcard, string separator = Separator)
    {
        // Returns false for null claims or a blank key, before any matching is done.
        if (claims == null || string.IsNullOrWhiteSpace(credentialKey))
            return false;

        var credentialValues = CredentialValues(claims);
        // A wildcard entry short-circuits, so the key and the required value are ignored whenever
        // one is present.
        return HoldsWildcard(credentialValues, separator) ||
               Satisfies(credentialValues, credentialKey, requiredValue, separator);
    }

    /// <summary>
    /// Succeeds if any single allowed key/value pair is satisfied. An empty allowed list fails
    /// unless a wildcard entry is present.
    /// </summary>
    public static bool GrantsAny(
        IEnumerable<Claim> claims,
        IEnumerable<KeyValuePair<string, string>> allowedCredentials,
        string separator = Separator)
    {
        if (claims == null || allowedCredentials == null)
            return false;

        var credentialValues = CredentialValues(claims);
        return HoldsWildcard(credentialValues, separator) ||
               allowedCredentials.Any(allowed => Satisfies(credentialValues, allowed.Key, allowed.Value, separator));
    }

    public static string FindCredential(IEnumerable<Claim> claims, string credentialKey, string separator = Separator)
    {
        if (claims == null || string.IsNullOrWhiteSpace(credentialKey))
            return null;

        // The separator is appended to the key so that key "Reg" cannot match an entry
        // "Region###EU".
        var prefix = credentialKey + separator;
        return claims
            .FirstOrDefault(c => IsCredentialClaim(c) &&
                                 c.Value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            ?.Value;
    }

    /// <summary>
    /// Split keeps at most two parts, so "Region###EU###X" yields "EU###X". An entry without the
    /// separator yields an empty string.
    /// </summary>
    public static string ValueOf(string credentialEntry, string separator = Separator)
    {
        var parts = credentialEntry.Split(separator, 2);
        return parts.Length > 1 ? parts[1] : string.Empty;
    }

    private static bool IsCredentialClaim(Claim claim)
        => string.Equals(claim.Type, ClaimType, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Claim type matching ignores case, so "Credentials" is also read.
    /// </summary>
    private static List<string> CredentialValues(IEnumerable<Claim> claims)
        => claims.Where(IsCredentialClaim).Select(c => c.Value).ToList();

    private static bool HoldsWildcard(List<string> credentialValues, string separator)
    {
        var wildcardPrefix = Wildcard + separator;
        return credentialValues.Exists(v => v.StartsWith(wildcardPrefix, StringComparison.Ordinal));
    }

    private static bool Satisfies(List<string> credentialValues, string credentialKey, string requiredValue, string separator)
    {
        if (credentialKey.Equals(Wildcard, StringComparison.Ordinal))
        {
            if (IsAnyValue(requiredValue))
                return true;

            return credentialValues.Exists(entry => SatisfiesValue(entry, requiredValue, separator));
        }

        var prefix = credentialKey + separator;
        // Keys match case-insensitively, but only the first entry for a key is examined, so a
        // later entry with the same key is ignored.
        var matching = credentialValues.Find(v => v.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        return matching != null && SatisfiesValue(matching, requiredValue, separator);
    }

    private static bool SatisfiesValue(string entry, string requiredValue, string separator)
    {
        if (IsAnyValue(requiredValue))
            return true;

        // Example: the entry "Region###EU,US" splits to [EU, US]. A required value of "EU" passes
        // and "EU,APAC" fails. Values are compared case-sensitively and are not trimmed, so " US"
        // does not equal "US".
        var actualValues = ValueOf(entry, separator).Split(',', StringSplitOptions.RemoveEmptyEntries);
        return requiredValue.Split(',', StringSplitOptions.RemoveEmptyEntries)
            .All(rv => actualValues.Contains(rv));
    }

    private static bool IsAnyValue(string requiredValue)
        => string.IsNullOrEmpty(requiredValue) || requiredValue.Equals(Wildcard, StringComparison.Ordinal);
}
