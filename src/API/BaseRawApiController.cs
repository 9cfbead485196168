/*
 * Base for JSON API controllers under api/[controller], built on plain ControllerBase, that gives
 * subclasses MediatR's ISender and IMediator.
 */
using MediatR;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Core.Shared.API;

/// <summary>
/// Base class for raw API controllers.
/// </summary>
[ApiController]
[Produces("application/json")]
[Consumes("application/json")]
[Route("api/[controller]")]
public class BaseRawApiController : ControllerBase
{
    private ISender? _sender;
    private IMediator? _mediator;

    /// <summary>
    /// Resolved from the request's services on first use and cached for the controller instance, so
    /// it needs an active HttpContext.
    /// </summary>
    protected ISender Sender => _sender ??= HttpContext.RequestServices.GetRequiredService<ISender>();
    protected IMediator Mediator => _mediator ??= HttpContext.RequestServices.GetRequiredService<IMediator>();
}
