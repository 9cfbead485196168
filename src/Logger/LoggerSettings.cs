namespace Core.Shared.Logger;

/// <summary>
/// Masking settings, bound by the service from configuration.
/// </summary>
public class LoggerSettings
{
    public List<string>? MaskedPropertyList { get; set; }
    public List<string>? MaskedExcludePropertyList { get; set; }
    public List<string>? MaskAllExcludePropertyList { get; set; }
}
