/*
 * Base for controllers routed at api/[controller], with no version segment in the path.
 */
using Core.Shared.API;

using Microsoft.AspNetCore.Mvc;

namespace Core.Shared.API;

[Route("api/[controller]")]
public class VersionNeutralApiController : BaseApiController
{
}
