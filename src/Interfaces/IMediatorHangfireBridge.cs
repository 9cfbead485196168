/*
 * Exposes MediatR requests, with or without a response type, as methods that can run as named
 * background jobs.
 */
using MediatR;
using System.ComponentModel;

namespace Core.Shared.Interfaces;

public interface IMediatorHangfireBridge : IScopedService
{
    /// <summary>
    /// {0} is the first argument, so this shows the command itself, while the named overloads show
    /// jobName.
    /// </summary>
    [DisplayName("{0}")]
    public Task Send<TResponse>(IRequest<TResponse> command);
    [DisplayName("{0}")]
    public Task Send<TResponse>(string jobName, IRequest<TResponse> command);
    [DisplayName("{0}")]
    public Task Send(IRequest command);
    [DisplayName("{0}")]
    public Task Send(string jobName, IRequest command);
}
