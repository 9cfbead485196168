/*
 * Abstract base for pub/sub endpoints under raw-payload-integration-events that bind the body
 * straight to TRequest, with no IntegrationEvent constraint. Its topic metadata sets rawPayload to
 * false and marks the content as JSON, unlike the enveloped base. Header validation and the token
 * check are off. The environment helpers behave as in the other integration event bases.
 */
using Core.Shared;
using Core.Shared.Exceptions;
using Core.Shared.Interfaces;
using Core.Shared.Models;

using Dapr;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using System.Security.Claims;
using System.Threading;

namespace Core.Shared.API;

[Route("raw-payload-integration-events/[controller]")]
[DisableDefaultHeaderValidation]
[DisableHeaderTokenCheck]
public abstract class BaseRawIntegrationEventController<TRequest> : BaseApiController
{
    [HttpPost]
    [AllowAnonymous]
    [DisableDefaultHeaderValidation]
    [DisableHeaderTokenCheck]
    [Consumes("application/cloudevents+json", "application/octet-stream", "application/json")]
    [TopicMetadata(name: "rawPayload", value: "false")]
    [TopicMetadata(name: "content-type", value: "application/json")]
    [TopicMetadata(name: "jsonContent", value: "true")]
    [SuppressValidation]
    [ModelStateValidationLogger]
    public abstract Task ExecuteAsync([FromBody] TRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Throws OkStatusCodeException with ENVIRONMENT_NOT_MATCHED when the value differs, by ordinal
    /// comparison, from the machine's environment name.
    /// </summary>
    protected void CheckEnvironmentValue(string environmentValue)
    {
        if (environmentValue != EnvironmentExtension.GetEnvironmentName())
        {
            throw new OkStatusCodeException("ENVIRONMENT_NOT_MATCHED", $"Request envrionment value is {environmentValue} ant it is not equals with machine envrionment value.");
        }
    }

    /// <summary>
    /// Gives the same comparison as a boolean, leaving the handler to decide whether to skip the
    /// event.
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
