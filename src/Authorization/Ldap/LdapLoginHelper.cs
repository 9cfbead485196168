using Core.Shared.Helpers;
using Core.Shared.Logger;
using Microsoft.Extensions.Configuration;
using Novell.Directory.Ldap;
using System.Net.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace Core.Shared.Authorization.Ldap;
/// <summary>
/// Stateless: every member is static, so calls share nothing but the options passed in.
/// </summary>
public class LdapLoginHelper
{   
    /// <summary>
    /// Returns true only when the bind succeeds and a matching entry carries memberOf. A correct
    /// password for an account with no memberOf, or with no matching entry, still gives false with
    /// an empty list.
    /// </summary>
    public static async Task<(bool Success, List<string> ADGroups)> ValidateAndGetADGroupsAsync(string username ,string password ,LdapOptions options)
    {
        List<string> adGroups = new List<string>();
        try
        {
            //decrypt pass word 
            if (options.IsPasswordEncrypt && !string.IsNullOrWhiteSpace(options.EncryptSecretKey))
            {
                // Decryption runs first, so the empty check below applies to the decrypted value.
                password = CryptoJsCompatDecryptorHelper.Decrypt(password, options.EncryptSecretKey);
            }
            // An empty password would make an unauthenticated bind, which a directory may accept
            // without checking any password.
            if (string.IsNullOrEmpty(password))
            {
                return (false, adGroups);
            }
            using (var connection = new LdapConnection())
            {
                connection.SecureSocketLayer = options.IsSecure; // Use LDAPS
                if (options.IgnoreSslCertificateErrors)
                {
                    connection.UserDefinedServerCertValidationDelegate += (sender, certificate, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == SslPolicyErrors.None; // Accept only certificates the platform validates
                    };
                }
                await connection.ConnectAsync(options.Server, options.Port);
                // Binds in down-level form, e.g. Domain "corp" and username "jdoe" give corp\jdoe.
                // A rejected bind throws LdapException, so reaching the next line means the
                // password was accepted.
                string userIdentity = options.Domain + "\\" + username;
                await connection.BindAsync(userIdentity, password);
                

                Console.WriteLine("LDAP bind succeeded for user" + username);

                // The username is escaped before it goes into the filter, so a value such as "a*"
                // matches only the literal name a* rather than every name starting with a.
                string userSearchFilter = $"(&(objectClass=user)(sAMAccountName={EscapeLdapFilterValue(username)}))";
                // Only memberOf is requested, and the final false asks for attribute values as
                // well as attribute names.
                var searchResults = await connection.SearchAsync(
                    options.BaseDN,
                    LdapConnection.ScopeSub,
                    userSearchFilter,
                    new[] { "memberOf" },
                    false);

                while (await searchResults.HasMoreAsync())
                {
                    LdapEntry entry = await searchResults.NextAsync();
                    LdapAttribute memberOfAttribute = entry.Get("memberOf");

                    if (memberOfAttribute != null)
                    {
                        // Each value is a full group DN; GetCn keeps its leading CN, and a DN that
                        // does not start with CN= adds an empty string to the list.
                        foreach (var dn in memberOfAttribute.StringValueArray)
                        {
                            adGroups.Add(GetCn(dn));
                        }

                        // Returns on the first entry that has memberOf, so any later matching
                        // entries are not read.
                        return (true, adGroups);
                    }
                }

                return (false, adGroups);
            }
        }
        catch (LdapException ex)
        {
            Console.WriteLine(ex.StackTrace);
            Console.WriteLine(ex.Message + "An error occurred while checking user {Username}." + username);
            // Result code 49 is the LDAP invalidCredentials code, so a wrong password gives false
            // even when ThrowException is set; other LDAP errors are rethrown only if that option
            // asks for it. Exceptions of other types are not caught here.
            if (ex.ResultCode == 49)
            {
                return (false, adGroups);
            }
            if (options.ThrowException)
            {
                throw;
            }
            return (false, adGroups);
        }
    }
    /// <summary>
    /// Takes the value of a DN's first RDN when it is a CN, keeping escaped characters inside it;
    /// e.g. "CN=Smith\, J,OU=G,DC=x" gives "Smith, J". Only escaped commas are unescaped, so other
    /// escapes stay as written. Null, blank or non-CN DNs give an empty string.
    /// </summary>
    static string GetCn(string dn)
    {
        if (string.IsNullOrWhiteSpace(dn))
        {
            return string.Empty;
        }
        var match = Regex.Match(dn, @"^CN=((?:\\.|[^,])+)", RegexOptions.IgnoreCase);

        if (!match.Success)
        {
            return string.Empty;
        }

        var cn = match.Groups[1].Value;
        return cn.Replace("\\,", ",");
    }
    /// <summary>
    /// Replaces each filter special character with a backslash and two hex digits, e.g. "a*(b)"
    /// becomes "a\2a\28b\29", so the value can only match literally. A null value returns an empty
    /// string.
    /// </summary>
    static string EscapeLdapFilterValue(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value ?? string.Empty;
        }
        var builder = new StringBuilder(value.Length);
        foreach (char ch in value)
        {
            switch (ch)
            {
                // The backslash is escaped in the same single pass as the others, so the escapes
                // added here are never escaped a second time.
                case '\\': builder.Append(@"\5c"); break;
                case '*': builder.Append(@"\2a"); break;
                case '(': builder.Append(@"\28"); break;
                case ')': builder.Append(@"\29"); break;
                case '\0': builder.Append(@"\00"); break;
                default: builder.Append(ch); break;
            }
        }
        return builder.ToString();
    }
    /// <summary>
    /// Runs the same bind and search as above but only reports whether the search returned at least
    /// one entry; memberOf is fetched but not read.
    /// </summary>
    public static async Task<bool> CheckUserLdapsAsync(string username, string password , LdapOptions options)
    {
        try
        {
            //decrypt pass word 
            if (options.IsPasswordEncrypt && !string.IsNullOrWhiteSpace(options.EncryptSecretKey))
            {
                password = CryptoJsCompatDecryptorHelper.Decrypt(password, options.EncryptSecretKey);
            }
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            using (var connection = new LdapConnection())
            {
                connection.SecureSocketLayer = options.IsSecure; // Use LDAPS
                if (options.IgnoreSslCertificateErrors)
                {
                    connection.UserDefinedServerCertValidationDelegate += (sender, certificate, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == SslPolicyErrors.None; // Accept only certificates the platform validates
                    };
                }
                await connection.ConnectAsync(options.Server, options.Port);

                string userIdentity = options.Domain + "\\" + username;
                await connection.BindAsync(userIdentity, password);

                Console.WriteLine("LDAP bind succeeded for user" + username);

                string userSearchFilter = $"(&(objectClass=user)(sAMAccountName={EscapeLdapFilterValue(username)}))";
                var searchResults = await connection.SearchAsync(
                    options.BaseDN,
                    LdapConnection.ScopeSub,
                    userSearchFilter,
                    new[] { "memberOf" },
                    false);

                // The body returns at once, so the loop only checks whether a first result exists.
                while (await searchResults.HasMoreAsync())
                {
                    return true;
                }

                return false;
            }
        }
        catch (LdapException ex)
        {
            Console.WriteLine(ex.StackTrace);
            Console.WriteLine(ex.Message + "An error occurred while checking user {Username}." + username);
            // As in ValidateAndGetADGroupsAsync, invalid credentials give false and are never
            // rethrown.
            if (ex.ResultCode == 49)
            {
                return false;
            }
            if (options.ThrowException)
            {
                throw;
            }
            return false;
        }
    }
    /// <summary>
    /// Succeeds only when one of the account's memberOf DNs equals an allowed group name expanded
    /// through GroupFormat. AllowedGroups has no default in LdapOptions, so it must be set before
    /// this is called.
    /// </summary>
    public static async Task<bool> CheckUserLdapsWithGroupAsync(string username, string password, LdapOptions options)
    {
        try
        {
            //decrypt pass word 
            if (options.IsPasswordEncrypt && !string.IsNullOrWhiteSpace(options.EncryptSecretKey))
            {
                password = CryptoJsCompatDecryptorHelper.Decrypt(password, options.EncryptSecretKey);
            }
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            using (var connection = new LdapConnection())
            {
                connection.SecureSocketLayer = options.IsSecure; // Use LDAPS
                if (options.IgnoreSslCertificateErrors)
                {
                    connection.UserDefinedServerCertValidationDelegate += (sender, certificate, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == SslPolicyErrors.None; // Accept only certificates the platform validates
                    };
                }
                await connection.ConnectAsync(options.Server, options.Port);

                string userIdentity = options.Domain + "\\" + username;
                await connection.BindAsync(userIdentity, password);

                Console.WriteLine("LDAP bind succeeded for user" + username);

                string userSearchFilter = $"(&(objectClass=user)(sAMAccountName={EscapeLdapFilterValue(username)}))";
                var searchResults = await connection.SearchAsync(
                    options.BaseDN,
                    LdapConnection.ScopeSub,
                    userSearchFilter,
                    new[] { "memberOf" },
                    false);

                while (await searchResults.HasMoreAsync())
                {
                    // A failure while reading one entry is logged and skipped, so the remaining
                    // entries are still checked.
                    try
                    {
                        LdapEntry entry = await searchResults.NextAsync();
                        LdapAttribute memberOfAttribute = entry.Get("memberOf");

                        if (memberOfAttribute != null)
                        {
                            // Check if the groups contain the required one
                            foreach (var group in memberOfAttribute.StringValueArray)
                            {
                                // Each allowed name is expanded to a full DN and compared ignoring
                                // case; e.g. with the default GroupFormat, "Admins" becomes
                                // CN=Admins,OU=Security Groups,OU=Company,DC=corp,DC=example. A DN
                                // that only contains that text does not match.
                                if (options.AllowedGroups.Exists(g => group.Equals(string.Format(options.GroupFormat, g), StringComparison.OrdinalIgnoreCase)))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    catch (LdapException ex) { 
                    

                    Console.WriteLine(ex.Message + ". LDAP entry processing error.");
                    continue;
                }
              }

                return false;
            }
        }
        catch (LdapException ex)
        {
            Console.WriteLine(ex.StackTrace);
            Console.WriteLine(ex.Message + "An error occurred while checking user {Username}." + username);

            // There is no result-code-49 case here, so when ThrowException is set a wrong password
            // is rethrown as well.
            if (options.ThrowException)
            {
                throw;
            }
            return false;
        }
    }
    /// <summary>
    /// Performs the same check as CheckUserLdapsWithGroupAsync and also returns the allowed names
    /// that match the first matching memberOf DN.
    /// </summary>
    public static async Task<(bool Success, IEnumerable<string> Alloweds)> CheckAndReturnUserLdapsWithGroupAsync(string username, string password, LdapOptions options)
    {
        try
        {


            //decrypt pass word 
            if (options.IsPasswordEncrypt && !string.IsNullOrWhiteSpace(options.EncryptSecretKey))
            {
                password = CryptoJsCompatDecryptorHelper.Decrypt(password, options.EncryptSecretKey);
            }
            if (string.IsNullOrEmpty(password))
            {
                return (false, Enumerable.Empty<string>());
            }
            using (var connection = new LdapConnection())
            {
                connection.SecureSocketLayer = options.IsSecure; // Use LDAPS
                if (options.IgnoreSslCertificateErrors)
                {
                    connection.UserDefinedServerCertValidationDelegate += (sender, certificate, chain, sslPolicyErrors) =>
                    {
                        return sslPolicyErrors == SslPolicyErrors.None; // Accept only certificates the platform validates
                    };
                }
                await connection.ConnectAsync(options.Server, options.Port);

                string userIdentity = options.Domain + "\\" + username;
                await connection.BindAsync(userIdentity, password);

                Console.WriteLine("LDAP bind succeeded for user" + username);

                string userSearchFilter = $"(&(objectClass=user)(sAMAccountName={EscapeLdapFilterValue(username)}))";
                var searchResults = await connection.SearchAsync(
                    options.BaseDN,
                    LdapConnection.ScopeSub,
                    userSearchFilter,
                    new[] { "memberOf" },
                    false);

                while (await searchResults.HasMoreAsync())
                {
                    try
                    {
                        LdapEntry entry = await searchResults.NextAsync();
                        LdapAttribute memberOfAttribute = entry.Get("memberOf");

                        if (memberOfAttribute != null)
                        {
                            // Check if the groups contain the required one
                            foreach (var group in memberOfAttribute.StringValueArray)
                            {
                                if (options.AllowedGroups.Exists(g => group.Equals(string.Format(options.GroupFormat, g), StringComparison.OrdinalIgnoreCase)))
                                {
                                    // Where is deferred, so the names are filtered only when the
                                    // caller enumerates the result, against AllowedGroups and
                                    // GroupFormat as they are at that time.
                                    return (true , options.AllowedGroups.Where(g => group.Equals(string.Format(options.GroupFormat, g), StringComparison.OrdinalIgnoreCase)));
                                }
                            }
                        }
                    }
                    catch (LdapException ex)
                    {

                        Console.WriteLine(ex.Message + ". LDAP entry processing error.");
                        continue;
                    }
                }

                return (false, Enumerable.Empty<string>());
            }
        }
        catch (LdapException ex)
        {
            // Only this method also writes the failure to StaticAppLogger before the console
            // output.
            StaticAppLogger.Error("An error occurred while checking user " + username + ".", ex) ;
            Console.WriteLine(ex.StackTrace);
            Console.WriteLine(ex.Message + "An error occurred while checking user {Username}." + username);

            if (options.ThrowException)
            {
                throw;
            }
            return (false, Enumerable.Empty<string>());
        }
    }
}
