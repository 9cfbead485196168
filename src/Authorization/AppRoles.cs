/*
 * Names the two built-in roles and checks whether a role name is one of them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Core.Shared.Authorization;

public static class AppRoles
{
    /// <summary>
    /// nameof yields the literal "Admin", so the constant's value matches its name.
    /// </summary>
    public const string Admin = nameof(Admin);
    public const string Basic = nameof(Basic);

    public static IReadOnlyList<string> DefaultRoles { get; } =
        new ReadOnlyCollection<string>(new[] { Admin, Basic });

    /// <summary>
    /// Comparison is exact and case-sensitive: "admin" is not default, and null returns false.
    /// </summary>
    public static bool IsDefault(string roleName) => DefaultRoles.Any(r => r == roleName);
}
