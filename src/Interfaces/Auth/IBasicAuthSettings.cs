/*
 * Exposes read-only basic authentication settings to whatever needs them.
 */
using Core.Shared.Settings;

namespace Core.Shared.Interfaces.Auth;

public interface IBasicAuthSettings
{
    BasicAuthenticationSettings BasicAuthenticationSettings { get; }
}
