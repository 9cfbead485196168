/*
 * Two abstract bases for integration event endpoints under integration-events, where TRequest must
 * be an IntegrationEvent. One base's ExecuteAsync returns a TResponse and the other's returns
 * nothing. Both allow anonymous calls, skip default header validation and the token check, and
 * share the same environment gate as a throwing check and as a boolean test. Only the
 * response-returning base adds CheckEnvironment, which reads the value from the request itself.
 */
using Core.Shared;
using Core.Shared.Exceptions;
using Core.Shared.Interfaces;
using Core.Shared.Models;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using System.Security.Claims;

namespace Core.Shared.API;

/// <summary>
/// Base class for integration event controllers.
/// </summary>
[Route("integration-events/[controller]")]
[DisableDefaultHeaderValidation]
[DisableHeaderTokenCheck]

public abstract class BaseIntegrationEventController<TRequest, TResponse> : BaseApiController
    where TRequest : IntegrationEvent
{
    /// <summary>
    /// Executes the action.
    /// </summary>
    [HttpPost]
    [AllowAnonymous]
    [SuppressValidation]
    [ModelStateValidationLogger]
    public abstract Task<TResponse> ExecuteAsync(TRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Checks the environment value.
    /// </summary>
    /// <exception cref="OkStatusCodeException"></exception>
    protected void CheckEnvironmentValue(string environmentValue)
    {
        // The comparison is ordinal and case-sensitive. A mismatch throws with code
        // ENVIRONMENT_NOT_MATCHED and puts the received value in the message.
        if (environmentValue != EnvironmentExtension.GetEnvironmentName())
        {
            throw new OkStatusCodeException("ENVIRONMENT_NOT_MATCHED", $"Request envrionment value is {environmentValue} ant it is not equals with machine envrionment value.");
        }
    }

    /// <summary>
    /// Same test as CheckEnvironmentValue, but it returns false instead of throwing, for handlers
    /// that should ignore the event.
    /// </summary>
    protected bool EnvironmentValueControl(string environmentValue)
    {
        if (environmentValue != EnvironmentExtension.GetEnvironmentName())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks the environment.
    /// </summary>
    /// <exception cref="Core.Shared.Exceptions.OkStatusCodeException"></exception>
    public void CheckEnvironment(TRequest request)
    {
        // Takes EnvironmentValue from the IntegrationEvent base, so callers need not extract it;
        // failure is reported exactly as in CheckEnvironmentValue.
        if (request.EnvironmentValue != EnvironmentExtension.GetEnvironmentName())
        {
            throw new OkStatusCodeException("ENVIRONMENT_NOT_MATCHED", $"Request envrionment value is {request.EnvironmentValue} ant it is not equals with machine envrionment value.");
        }
    }
}

/// <summary>
/// In the void variant, ExecuteAsync lacks the ModelStateValidationLogger attribute, and there is
/// no CheckEnvironment helper.
/// </summary>
[Route("integration-events/[controller]")]
[DisableDefaultHeaderValidation]
[DisableHeaderTokenCheck]
public abstract class BaseIntegrationEventController<TRequest> : BaseApiController
    where TRequest : IntegrationEvent
{
    [HttpPost]
    [AllowAnonymous]
    [SuppressValidation]
    public abstract Task ExecuteAsync(TRequest request, CancellationToken cancellationToken = default);

    /// <exception cref="OkStatusCodeException"></exception>
    protected void CheckEnvironmentValue(string environmentValue)
    {
        if (environmentValue != EnvironmentExtension.GetEnvironmentName())
        {
            throw new OkStatusCodeException("ENVIRONMENT_NOT_MATCHED", $"Request envrionment value is {environmentValue} ant it is not equals with machine envrionment value.");
        }
    }

    protected bool EnvironmentValueControl(string environmentValue)
    {
        if (environmentValue != EnvironmentExtension.GetEnvironmentName())
        {
            return false;
        }

        return true;
    }
}
