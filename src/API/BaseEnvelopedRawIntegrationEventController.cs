/*
 * Abstract base for pub/sub endpoints under raw-cloudevent-integration-events that use Dapr's raw
 * payload option. The body binds to a RawIntegrationEvent wrapper of TRequest rather than to
 * TRequest itself. Header validation and the header token check are turned off. Subclasses
 * implement ExecuteAsync and can gate work on the event's environment value, either by throwing or
 * by testing a boolean.
 */
using Core.Shared;
using Core.Shared.Exceptions;
using Core.Shared.Models;

using Dapr;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

using System.Text.Json.Serialization;

namespace Core.Shared.API;

/// <summary>
/// Base class for enveloped raw integration event controllers.
/// </summary>
[Route("raw-cloudevent-integration-events/[controller]")]
[DisableDefaultHeaderValidation]
[DisableHeaderTokenCheck]
public abstract class BaseEnvelopedRawIntegrationEventController<TRequest> : BaseApiController
{
    /// <summary>
    /// Executes the action.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.HttpPost]
    [AllowAnonymous]
    [DisableDefaultHeaderValidation]
    [DisableHeaderTokenCheck]
    [Consumes("application/cloudevents+json", "application/octet-stream", "application/json")]
    [TopicMetadata(name: "rawPayload", value: "true")]
    [TopicMetadata(name: "content-type", value: "application/json")]
    [SuppressValidation]
    [ModelStateValidationLogger]
    public abstract Task ExecuteAsync([FromBody] RawIntegrationEvent<TRequest> request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Checks the environment value.
    /// </summary>
    /// <exception cref="Core.Shared.Exceptions.OkStatusCodeException"></exception>
    protected void CheckEnvironmentValue(string environmentValue)
    {
        // String inequality is ordinal and case-sensitive, so a value that differs only in case
        // from the machine's environment name counts as a mismatch.
        if (environmentValue != EnvironmentExtension.GetEnvironmentName())
        {
            throw new OkStatusCodeException("ENVIRONMENT_NOT_MATCHED", $"Request envrionment value is {environmentValue} ant it is not equals with machine envrionment value.");
        }
    }

    /// <summary>
    /// This is the non-throwing form of CheckEnvironmentValue. It returns true only on an exact
    /// match, so a handler can skip the event quietly.
    /// </summary>
    protected bool EnvironmentValueControl(string environmentValue)
    {
        if (environmentValue != EnvironmentExtension.GetEnvironmentName())
        {
            return false;
        }

        return true;
    }
}
