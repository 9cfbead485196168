/*
 * Checks an HTTP Basic header against the credentials in the current options of T and, on a match,
 * signs the caller in as a principal named by the user name. A missing header, a scheme other than
 * Basic or a header with no parameter gives NoResult, so the decision is left to other schemes or
 * authorization. Bad Base64, or a user name and password that differ from the settings, gives
 * Fail.
 */
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using Core.Shared.Interfaces.Auth;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Core.Shared.Authorization;

/// <summary>
/// Authenticates an "Authorization: Basic" header against the BasicAuthenticationSettings of T, as
/// BasicAuthorizationAttribute&lt;T&gt; asks; a service registers it under the scheme typeof(T).Name.
/// </summary>
public class BasicAuthenticationHandler<T> : AuthenticationHandler<AuthenticationSchemeOptions> where T : class, IBasicAuthSettings
{
    private readonly IOptionsMonitor<T> _settings;

    public BasicAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger,
        UrlEncoder encoder, IOptionsMonitor<T> settings) : base(options, logger, encoder)
    {
        _settings = settings;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        if (!AuthenticationHeaderValue.TryParse(Request.Headers.Authorization, out var header) ||
            !header.Scheme.Equals("Basic", StringComparison.OrdinalIgnoreCase) || header.Parameter == null)
        {
            return Task.FromResult(AuthenticateResult.NoResult());
        }

        string[] credentials;
        try
        {
            // Split with a limit of 2 keeps every later ':' in the password, e.g. "bob:a:b" gives
            // user "bob" and password "a:b"; bytes that are not valid UTF-8 are replaced rather
            // than thrown, so only bad Base64 reaches the catch.
            credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter)).Split(':', 2);
        }
        catch (FormatException)
        {
            return Task.FromResult(AuthenticateResult.Fail("Invalid basic authentication header."));
        }

        // CurrentValue is read on each request, so changed settings apply at once; with no user
        // name configured every attempt fails, and a null password never matches either.
        var expected = _settings.CurrentValue.BasicAuthenticationSettings;
        if (credentials.Length != 2 || expected?.UserName == null ||
            credentials[0] != expected.UserName || credentials[1] != expected.Password)
        {
            return Task.FromResult(AuthenticateResult.Fail("Invalid user name or password."));
        }

        // The identity's authentication type is the scheme name, which marks the principal as
        // authenticated.
        var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, credentials[0])], Scheme.Name);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme.Name)));
    }
}
