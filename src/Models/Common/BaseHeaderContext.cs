namespace Core.Shared.Models.Common;

/// <summary>
/// Headers of the incoming call that outgoing calls forward.
/// </summary>
public class BaseHeaderContext
{
    public Dictionary<string, string> XHeaders { get; set; } = new();
    public Dictionary<string, string> DLFHeaders { get; set; } = new();
    public Dictionary<string, string> NDLFHeaders { get; set; } = new();
}
