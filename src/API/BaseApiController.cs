namespace Core.Shared.API;

/// <summary>
/// Base class of the library's API controllers.
/// </summary>
public class BaseApiController : BaseRawApiController
{
}
