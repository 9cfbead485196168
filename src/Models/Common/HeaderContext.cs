namespace Core.Shared.Models.Common;

/// <summary>
/// The full header context of the incoming call.
/// </summary>
public class HeaderContext : BaseHeaderContext
{
}
