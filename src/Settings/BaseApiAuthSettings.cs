using Core.Shared.Interfaces.Auth;

namespace Core.Shared.Settings;

/// <summary>
/// Basic authentication credentials of the library's admin API, bound by the service from configuration.
/// </summary>
public class BaseApiAuthSettings : IBasicAuthSettings
{
    public BasicAuthenticationSettings BasicAuthenticationSettings { get; set; } = new();
}

public class BasicAuthenticationSettings
{
    public string? UserName { get; set; }
    public string? Password { get; set; }
}
