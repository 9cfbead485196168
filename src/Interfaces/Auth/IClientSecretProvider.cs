/*
 * Looks up the secret for a client id, either synchronously or asynchronously.
 */
namespace Core.Shared.Interfaces.Auth;

public interface IClientSecretProvider
{
    public string GetSecret(string clientId);
    public Task<string> GetSecretAsync(string clientId);
}
