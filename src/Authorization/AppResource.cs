/*
 * String constants naming resources. Each value equals its own identifier through nameof, so Users
 * is the string Users, and renaming a constant changes every value matched against it.
 */
using Microsoft.AspNetCore.Authorization;

namespace Core.Shared.Authorization
{
    public static class AppResource
    {
        public const string Allowances = nameof(Allowances);
        public const string StateStore = nameof(StateStore);
        public const string SecretStore = nameof(SecretStore);
        public const string Dashboard = nameof(Dashboard);
        public const string Hangfire = nameof(Hangfire);
        public const string RoleClaims = nameof(RoleClaims);
        public const string Roles = nameof(Roles);
        public const string Tenants = nameof(Tenants);
        public const string UserRoles = nameof(UserRoles);
        public const string Users = nameof(Users);
    }
}
