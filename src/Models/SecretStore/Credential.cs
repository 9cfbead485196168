/*
 * Holds named connection credentials (host, username, password) grouped in a list container.
 */
namespace Core.Shared.Models.SecretStore;

public class CredentialInfo
{
    public List<Credential> Credentials { get; set; } = new();
}

public class Credential
{
    
    public string Name { get; set; }
    public string Host { get; set; }
    public string Username { get; set; } 
    public string Password { get; set; }
}
