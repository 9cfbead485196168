using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Core.Shared.Authorization;

/// <summary>
/// Static permission catalogue; Admin, Basic and Root are built once from the same list.
/// </summary>
public static class AppPermissions
{
    static readonly AppPermission[] _all = new AppPermission[]
    {
        new("View Dashboard", "View", "Dashboard"),
        new("View Hangfire", "View", "Hangfire"),
        new("View Users", "View", "Users"),
        new("Search Users", "Search", "Users"),
        new("Create Users", "Create", "Users"),
        new("Update Users", "Update", "Users"),
        new("Delete Users", "Delete", "Users"),
        new("Export Users", "Export", "Users"),
        new("View UserRoles", "View", "UserRoles"),
        new("Update UserRoles", "Update", "UserRoles"),
        new("View Roles", "View", "Roles"),
        new("Create Roles", "Create", "Roles"),
        new("Update Roles", "Update", "Roles"),
        new("Delete Roles", "Delete", "Roles"),
        new("View RoleClaims", "View", "RoleClaims"),
        new("Update RoleClaims", "Update", "RoleClaims"),
        new("View Tenants", "View", "Tenants", IsRoot: true),
        new("Create Tenants", "Create", "Tenants", IsRoot: true),
        new("Update Tenants", "Update", "Tenants", IsRoot: true),
        new("Upgrade Tenant Subscription", "UpgradeSubscription", "Tenants", IsRoot: true),
        new("View Allowances", "View", "Allowances", IsBasic: true),
        new("Update Allowances", "Update", "Allowances", IsRoot: true),
        new("Create Allowances", "Create", "Allowances", IsRoot: true),
        new("Search Allowances", "Search", "Allowances", IsRoot: true),

        new("Delete State Store", "Delete", "StateStore", IsRoot: true),
        new("View State Store", "View", "StateStore", IsRoot: true),
        new("Create State Store", "Create", "StateStore", IsRoot: true),
        new("Update State Store", "Update", "StateStore", IsRoot: true),
        new("Delete Secret Store", "Delete", "SecretStore", IsRoot: true),
        new("View Secret Store", "View", "SecretStore", IsRoot: true),
        new("Create Secret Store", "Create", "SecretStore", IsRoot: true),
        new("Update Secret Store", "Update", "SecretStore", IsRoot: true),
    };

    /// <summary>
    /// Admin gets every non-root permission, including the basic ones.
    /// </summary>
    public static IReadOnlyList<AppPermission> Admin { get; } =
        new ReadOnlyCollection<AppPermission>(_all.Where(p => !p.IsRoot).ToArray());

    public static IReadOnlyList<AppPermission> All { get; } =
        new ReadOnlyCollection<AppPermission>(_all);

    /// <summary>
    /// Only "View Allowances" is basic, so Basic holds one permission.
    /// </summary>
    public static IReadOnlyList<AppPermission> Basic { get; } =
        new ReadOnlyCollection<AppPermission>(_all.Where(p => p.IsBasic).ToArray());

    public static IReadOnlyList<AppPermission> Root { get; } =
        new ReadOnlyCollection<AppPermission>(_all.Where(p => p.IsRoot).ToArray());
}

public record AppPermission(string Description, string Action, string Resource, bool IsBasic = false, bool IsRoot = false)
{
    public string Name => NameFor(Action, Resource);

    /// <summary>
    /// For action "View" and resource "Users" this gives "Permissions.Users.View".
    /// </summary>
    public static string NameFor(string action, string resource) => $"Permissions.{resource}.{action}";
}
