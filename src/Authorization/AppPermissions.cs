/*
 * Builds a fixed catalogue of permissions and exposes it as four read-only views. Each
 * AppPermission pairs a description with an action and a resource, plus IsBasic and IsRoot flags.
 * Admin, Basic and Root are filtered from the catalogue on those flags, and All exposes the whole
 * catalogue. The Name property turns each entry into the string form used for permission checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Core.Shared.Authorization;

public static class AppPermissions
{
    /// <summary>
    /// Master list read by every view below. Entries without IsRoot reach Admin, and "View
    /// Allowances" is the only entry with IsBasic, so it appears in both Admin and Basic.
    /// </summary>
    static readonly AppPermission[] _all = new AppPermission[]
    {
        new("View Dashboard", AppAction.View, AppResource.Dashboard),
        new("View Hangfire", AppAction.View, AppResource.Hangfire),
        new("View Users", AppAction.View, AppResource.Users),
        new("Search Users", AppAction.Search, AppResource.Users),
        new("Create Users", AppAction.Create, AppResource.Users),
        new("Update Users", AppAction.Update, AppResource.Users),
        new("Delete Users", AppAction.Delete, AppResource.Users),
        new("Export Users", AppAction.Export, AppResource.Users),
        new("View UserRoles", AppAction.View, AppResource.UserRoles),
        new("Update UserRoles", AppAction.Update, AppResource.UserRoles),
        new("View Roles", AppAction.View, AppResource.Roles),
        new("Create Roles", AppAction.Create, AppResource.Roles),
        new("Update Roles", AppAction.Update, AppResource.Roles),
        new("Delete Roles", AppAction.Delete, AppResource.Roles),
        new("View RoleClaims", AppAction.View, AppResource.RoleClaims),
        new("Update RoleClaims", AppAction.Update, AppResource.RoleClaims),
        new("View Tenants", AppAction.View, AppResource.Tenants, IsRoot: true),
        new("Create Tenants", AppAction.Create, AppResource.Tenants, IsRoot: true),
        new("Update Tenants", AppAction.Update, AppResource.Tenants, IsRoot: true),
        new("Upgrade Tenant Subscription", AppAction.UpgradeSubscription, AppResource.Tenants, IsRoot: true),
        new("View Allowances", AppAction.View, AppResource.Allowances, IsBasic: true),
        new("Update Allowances", AppAction.Update, AppResource.Allowances, IsRoot: true),
        new("Create Allowances", AppAction.Create, AppResource.Allowances, IsRoot: true),
        new("Search Allowances", AppAction.Search, AppResource.Allowances, IsRoot: true),

        new("Delete State Store", AppAction.Delete, AppResource.StateStore, IsRoot: true),
        new("View State Store", AppAction.View, AppResource.StateStore, IsRoot: true),
        new("Create State Store", AppAction.Create, AppResource.StateStore, IsRoot: true),
        new("Update State Store", AppAction.Update, AppResource.StateStore, IsRoot: true),
        new("Delete Secret Store", AppAction.Delete, AppResource.SecretStore, IsRoot: true),
        new("View Secret Store", AppAction.View, AppResource.SecretStore, IsRoot: true),
        new("Create Secret Store", AppAction.Create, AppResource.SecretStore, IsRoot: true),
        new("Update Secret Store", AppAction.Update, AppResource.SecretStore, IsRoot: true),
    };

    /// <summary>
    /// Filtered copies are taken once, when the class is first used. Adding an entry to _all
    /// therefore changes these lists only after a restart.
    /// </summary>
    public static IReadOnlyList<AppPermission> Admin { get; } =
        new ReadOnlyCollection<AppPermission>(_all.Where(p => !p.IsRoot).ToArray());

    /// <summary>
    /// The array is wrapped without filtering, so All keeps the declaration order of _all.
    /// </summary>
    public static IReadOnlyList<AppPermission> All { get; } =
        new ReadOnlyCollection<AppPermission>(_all);

    public static IReadOnlyList<AppPermission> Basic { get; } =
        new ReadOnlyCollection<AppPermission>(_all.Where(p => p.IsBasic).ToArray());

    public static IReadOnlyList<AppPermission> Root { get; } =
        new ReadOnlyCollection<AppPermission>(_all.Where(p => p.IsRoot).ToArray());
}

/// <summary>
/// IsBasic and IsRoot both default to false, which puts an entry only in All and Admin.
/// </summary>
public record AppPermission(string Description, string Action, string Resource, bool IsBasic = false, bool IsRoot = false)
{
    public string Name => NameFor(Action, Resource);

    /// <summary>
    /// Resource comes before action: NameFor("View", "Users") gives "Permissions.Users.View".
    /// </summary>
    public static string NameFor(string action, string resource) => $"Permissions.{resource}.{action}";
}
