/*
 * Base for controllers whose path carries the API version, such as api/v1/orders.
 */
using Core.Shared.API;

using Microsoft.AspNetCore.Mvc;

namespace Core.Shared.API;

[Route("api/v{version:apiVersion}/[controller]")]
public class VersionedApiController : BaseApiController
{
}
