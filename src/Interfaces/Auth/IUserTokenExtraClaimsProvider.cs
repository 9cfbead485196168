/*
 * Appends extra claims for a user name into the caller's claim list, which it changes in place
 * instead of returning a new one.
 */
using System.Security.Claims;

namespace Core.Shared.Interfaces.Auth;

    public interface IUserTokenExtraClaimsProvider
    {
        Task AppendClaimsAsync(string userName, IList<Claim> claims, CancellationToken cancellationToken = default);
    }
