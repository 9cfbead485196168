// Stand-in for Novell.Directory.Ldap.NETStandard's LdapConnection (not served): only the members that
// LdapLoginHelper calls, handing the protocol on to System.DirectoryServices.Protocols.
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Protocols = System.DirectoryServices.Protocols;

namespace Novell.Directory.Ldap;

public class LdapConnection : IDisposable
{
    public const int ScopeSub = 2;

    private Protocols.LdapConnection? _connection;

    public bool SecureSocketLayer { get; set; }

    public event RemoteCertificateValidationCallback? UserDefinedServerCertValidationDelegate;

    /// <summary>
    /// In this stub ConnectAsync only builds the connection object and contacts no server, so an
    /// unreachable host first fails in BindAsync; Novell's ConnectAsync opens the connection and
    /// throws there.
    /// </summary>
    public Task ConnectAsync(string host, int port)
    {
        _connection = new Protocols.LdapConnection(new Protocols.LdapDirectoryIdentifier(host, port))
        {
            AuthType = Protocols.AuthType.Basic
        };
        _connection.SessionOptions.ProtocolVersion = 3;
        _connection.SessionOptions.ReferralChasing = Protocols.ReferralChasingOptions.None;
        _connection.SessionOptions.SecureSocketLayer = SecureSocketLayer;
        var validate = UserDefinedServerCertValidationDelegate;
        if (validate != null && SecureSocketLayer)
        {
            // A certificate check concerns a TLS connection only. The delegate gets the platform's verdict on the certificate chain.
            Run(() => _connection.SessionOptions.VerifyServerCertificate = (_, certificate) =>
            {
                using var chain = new X509Chain();
                // The delegate only ever gets None or RemoteCertificateChainErrors here, never a
                // host name mismatch, unlike the SslStream errors Novell hands it.
                var errors = chain.Build(new X509Certificate2(certificate)) ? SslPolicyErrors.None : SslPolicyErrors.RemoteCertificateChainErrors;
                return validate(this, certificate, chain, errors);
            });
        }
        return Task.CompletedTask;
    }

    public Task BindAsync(string dn, string password)
    {
        Run(() => Connection.Bind(new NetworkCredential(dn, password)));
        return Task.CompletedTask;
    }

    public Task<ILdapSearchResults> SearchAsync(string @base, int scope, string filter, string[] attrs, bool typesOnly) =>
        Task.FromResult<ILdapSearchResults>(new LdapSearchResults(Run(() =>
        {
            var request = new Protocols.SearchRequest(@base, filter, (Protocols.SearchScope)scope, attrs) { TypesOnly = typesOnly };
            return (Protocols.SearchResponse)Connection.SendRequest(request);
        })));

    public void Dispose() => _connection?.Dispose();

    private Protocols.LdapConnection Connection => _connection ?? throw new LdapException("Not connected", 91);

    private static T Run<T>(Func<T> action)
    {
        try
        {
            return action();
        }
        catch (Protocols.LdapException ex)
        {
            throw new LdapException(ex.Message, ex.ErrorCode);
        }
        catch (Protocols.DirectoryOperationException ex)
        {
            throw new LdapException(ex.Message, (int)(ex.Response?.ResultCode ?? Protocols.ResultCode.Other));
        }
    }

    private static void Run(Action action) => Run(() => { action(); return 0; });
}
