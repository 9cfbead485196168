/*
 * Holds the settings LdapLoginHelper reads: where to connect and search, how to build group DNs,
 * how passwords arrive, and whether LDAP errors propagate to the caller.
 */
namespace Core.Shared.Authorization.Ldap;

public class LdapOptions
{
    public string Server { get; set; } = "ldaps.corp.example";
    public string BaseDN { get; set; } = "OU=Company,DC=corp,DC=example";
    public int Port { get; set; } = 636;
    public string Domain { get; set; } = "corp";
    /// <summary>
    /// {0} is replaced with each AllowedGroups entry to form the DN compared against memberOf
    /// values.
    /// </summary>
    public string GroupFormat { get; set; } = "CN={0},OU=Security Groups,OU=Company,DC=corp,DC=example";
    public List<string> AdminGroups { get; set; } = new();

    public List<string> AllowedGroups { get; set; }
    public bool IsPasswordEncrypt { get; set; }
    public string? EncryptSecretKey { get; set; }
    public bool IgnoreSslCertificateErrors { get; set; }
    public string Authority { get; set; } = null!;
    public string Audience { get; set; } = null!;
    public bool ThrowException { get; set; }
    public string SecurityKey { get; set; }
    public bool IsSecure { get; set; }
    public bool Enabled { get; set; }
}
