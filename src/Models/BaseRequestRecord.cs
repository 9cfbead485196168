namespace Core.Shared.Models;

/// <summary>
/// Servislere gelen requestlerde Inputs base recordunu extend eder
/// </summary>
public record BaseRequestRecord : BaseRecord
{
}
