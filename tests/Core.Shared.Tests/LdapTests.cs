/*
 * Tests of LdapLoginHelper against a live directory server. They check binds with right and wrong
 * passwords, group lookups against allowed groups, LDAPS failure with and without exceptions, and
 * the CryptoJS-compatible password encryption. Options is called afresh each time, so changes a
 * test makes to one options object never carry over to the next call.
 */
using System.Diagnostics;
using Core.Shared.Authorization.Ldap;
using Core.Shared.Helpers;
using Microsoft.Extensions.Configuration;
using Novell.Directory.Ldap;

namespace Core.Shared.Tests;

/// <summary>
/// Runs against the Samba AD domain controller that tests/run-tests.sh starts; the Ldap__* variables it
/// sets point the options at it, as a service binds them from configuration.
/// </summary>
public class LdapTests
{
    private const string AlicePassword = "Al1ce!Pass";

    private static LdapOptions Options(params string[] allowedGroups)
    {
        // Binds the Ldap section from environment variables, where a double underscore in a
        // variable name stands for the section separator.
        var options = new ConfigurationBuilder().AddEnvironmentVariables().Build().GetSection("Ldap").Get<LdapOptions>()!;
        // Turns a group name into a DN under the Users container, so Payments becomes
        // CN=Payments,CN=Users, followed by BaseDN.
        options.GroupFormat = "CN={0},CN=Users," + options.BaseDN;
        options.AllowedGroups = [.. allowedGroups];
        return options;
    }

    [Fact]
    public async Task ValidateAndGetADGroups_returns_the_groups_cn_for_right_credentials_only()
    {
        // Expects the cn of each group, including one whose name holds a comma; Order removes any
        // dependence on the order the server returns.
        var (success, groups) = await LdapLoginHelper.ValidateAndGetADGroupsAsync("alice", AlicePassword, Options());
        Assert.True(success);
        Assert.Equal(["Payments", "Sales, East"], groups.Order());

        var options = Options();
        // ThrowException is on here, yet the wrong password is still expected to give Success
        // false rather than an exception.
        options.ThrowException = true;
        Assert.False((await LdapLoginHelper.ValidateAndGetADGroupsAsync("alice", "wrong", options)).Success);
        Assert.False((await LdapLoginHelper.ValidateAndGetADGroupsAsync("bob", "B0b!Pass", Options())).Success);
        // A wildcard and a filter fragment given as the user name are both expected to fail, so
        // filter characters in the name do not act as search syntax.
        Assert.False((await LdapLoginHelper.ValidateAndGetADGroupsAsync("ali*", AlicePassword, Options())).Success);
        Assert.False((await LdapLoginHelper.ValidateAndGetADGroupsAsync("alice)(sAMAccountName=*", AlicePassword, Options())).Success);
    }

    [Fact]
    public async Task CheckUserLdaps_checks_the_password_and_throws_for_an_unreachable_server_only_when_asked()
    {
        Assert.True(await LdapLoginHelper.CheckUserLdapsAsync("alice", AlicePassword, Options()));
        Assert.False(await LdapLoginHelper.CheckUserLdapsAsync("alice", "wrong", Options()));
        var ignoringCertificates = Options();
        ignoringCertificates.IgnoreSslCertificateErrors = true;
        Assert.True(await LdapLoginHelper.CheckUserLdapsAsync("alice", AlicePassword, ignoringCertificates));

        var unreachable = Options();
        // Nothing listens on port 1, so the connect fails: false by default, and LdapException
        // once ThrowException is set.
        unreachable.Port = 1;
        Assert.False(await LdapLoginHelper.CheckUserLdapsAsync("alice", AlicePassword, unreachable));
        unreachable.ThrowException = true;
        await Assert.ThrowsAsync<LdapException>(() => LdapLoginHelper.CheckUserLdapsAsync("alice", AlicePassword, unreachable));
    }

    [Fact]
    public async Task Group_checks_match_memberOf_against_the_group_format()
    {
        // Passes when any listed group, formatted with GroupFormat, is among the user's memberOf
        // values.
        Assert.True(await LdapLoginHelper.CheckUserLdapsWithGroupAsync("alice", AlicePassword, Options("Admins", "Payments")));
        Assert.False(await LdapLoginHelper.CheckUserLdapsWithGroupAsync("alice", AlicePassword, Options("Admins")));

        var (success, alloweds) = await LdapLoginHelper.CheckAndReturnUserLdapsWithGroupAsync("alice", AlicePassword, Options("Admins", "Payments"));
        Assert.True(success);
        // Only the allowed groups the user actually belongs to come back.
        Assert.Equal(["Payments"], alloweds);
        Assert.False((await LdapLoginHelper.CheckAndReturnUserLdapsWithGroupAsync("alice", AlicePassword, Options("Admins"))).Success);
    }

    [Fact]
    public async Task An_encrypted_password_is_decrypted_before_the_bind()
    {
        var options = Options();
        options.IsPasswordEncrypt = true;
        options.EncryptSecretKey = "client-key";

        // The password is encrypted with the same key that EncryptSecretKey holds;
        // IsPasswordEncrypt makes the helper decrypt it before it binds.
        Assert.True(await LdapLoginHelper.CheckUserLdapsAsync("alice", CryptoJsCompatDecryptorHelper.Encrypt(AlicePassword, "client-key"), options));
    }

    [Fact]
    public void CryptoJs_compatible_values_round_trip_and_openssl_output_decrypts()
    {
        Assert.Equal("şifre 123", CryptoJsCompatDecryptorHelper.Decrypt(CryptoJsCompatDecryptorHelper.Encrypt("şifre 123", "k"), "k"));

        // Uses the openssl command line with an MD5-based key derivation and a salt, the format
        // CryptoJS also produces, so Decrypt is checked against output from another tool. Needs
        // openssl on the path.
        var openssl = Process.Start(new ProcessStartInfo("openssl", "enc -aes-256-cbc -md md5 -salt -base64 -A -pass pass:k")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        })!;
        // Closing stdin ends the input so openssl writes its result and exits; -A keeps the base64
        // on one line.
        openssl.StandardInput.Write("from openssl");
        openssl.StandardInput.Close();
        var encrypted = openssl.StandardOutput.ReadToEnd();
        openssl.WaitForExit();
        Assert.Equal("from openssl", CryptoJsCompatDecryptorHelper.Decrypt(encrypted, "k"));

        // Input without the Salted__ header is expected to throw an exception whose message names
        // that prefix.
        var error = Assert.Throws<Exception>(() => CryptoJsCompatDecryptorHelper.Decrypt(Convert.ToBase64String(new byte[32]), "k"));
        Assert.Contains("Salted__", error.Message);
    }
}
