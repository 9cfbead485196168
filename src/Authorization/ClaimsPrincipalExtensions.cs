/*
 * Reads user details from claims on a ClaimsPrincipal. Getters built on the private FindFirstValue
 * throw on a null principal. GetFirstName, GetFullName and GetSurname use null-conditional access
 * instead, and return null for a null principal. Every getter returns null when the claim is
 * absent, except GetExpiration.
 */
using System;
using System.Security.Claims;

namespace Core.Shared.Authorization;

public static class ClaimsPrincipalExtensions
{
    public static string GetEmail(this ClaimsPrincipal principal) =>
        principal.FindFirstValue(ClaimTypes.Email);

    /// <summary>
    /// The claim holds Unix seconds. A missing claim converts to 0, which gives the Unix epoch,
    /// while non-numeric text makes Convert.ToInt64 throw.
    /// </summary>
    public static DateTimeOffset GetExpiration(this ClaimsPrincipal principal) =>
        DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(principal.FindFirstValue(AppClaims.Expiration)));

    /// <summary>
    /// First name comes from ClaimTypes.Name, not ClaimTypes.GivenName.
    /// </summary>
    public static string GetFirstName(this ClaimsPrincipal principal) =>
        principal?.FindFirst(ClaimTypes.Name)?.Value;

    public static string GetFullName(this ClaimsPrincipal principal) =>
        principal?.FindFirst(AppClaims.Fullname)?.Value;

    public static string GetImageUrl(this ClaimsPrincipal principal) =>
        principal.FindFirstValue(AppClaims.ImageUrl);

    public static string GetPhoneNumber(this ClaimsPrincipal principal) =>
        principal.FindFirstValue(ClaimTypes.MobilePhone);

    public static string GetSurname(this ClaimsPrincipal principal) =>
        principal?.FindFirst(ClaimTypes.Surname)?.Value;

    public static string GetTenant(this ClaimsPrincipal principal) =>
        principal.FindFirstValue(AppClaims.Tenant);

    public static string GetUserId(this ClaimsPrincipal principal) =>
        principal.FindFirstValue(ClaimTypes.NameIdentifier);

    /// <summary>
    /// Throws ArgumentNullException for a null principal and returns null when no claim of that
    /// type exists.
    /// </summary>
    private static string FindFirstValue(this ClaimsPrincipal principal, string claimType) =>
        principal is null
            ? throw new ArgumentNullException(nameof(principal))
            : principal.FindFirst(claimType)?.Value;
}
