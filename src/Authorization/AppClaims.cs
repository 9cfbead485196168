/*
 * Claim type names given as literal strings; exp is the standard JWT expiration claim.
 */
using Microsoft.AspNetCore.Authorization;

namespace Core.Shared.Authorization
{
    public static class AppClaims
    {
        public const string Expiration = "exp";
        public const string Fullname = "fullName";
        public const string ImageUrl = "image_url";
        public const string IpAddress = "ipAddress";
        public const string Permission = "permission";
        public const string Tenant = "tenant";
    }
}
