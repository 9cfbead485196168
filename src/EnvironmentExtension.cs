using System.Reflection;

namespace Core.Shared;

/// <summary>
/// Reads the running service's environment and name.
/// </summary>
public static class EnvironmentExtension
{
    public static string? GetEnvironmentName() => Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");

    public static bool IsDevelopment() => string.Equals(GetEnvironmentName(), "Development", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The entry assembly's name, lower-cased when asked.
    /// </summary>
    public static string GetServiceName(bool lowerCase)
    {
        var name = Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty;
        return lowerCase ? name.ToLowerInvariant() : name;
    }
}
