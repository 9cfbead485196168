/*
 * Authorizes a request through an authentication scheme named after the short type name of the
 * settings class T.
 */
using Core.Shared.Interfaces.Auth;
using Microsoft.AspNetCore.Authorization;


namespace Core.Shared.Authorization
{
    public class BasicAuthorizationAttribute<T> : AuthorizeAttribute where T : class, IBasicAuthSettings
    {
        public string ServiceSettingName { get; set; }
        public BasicAuthorizationAttribute() : base()
        {
            // The scheme and the setting name are both typeof(T).Name, so an authentication
            // handler must be registered under that exact name.
            AuthenticationSchemes = typeof(T).Name;
            ServiceSettingName = typeof(T).Name;
        }
    }
}
