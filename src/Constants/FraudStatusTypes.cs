/*
 * Single-character fraud status codes; Hold uses 'W', not 'H'.
 */
namespace Core.Shared.Constants;

public class FraudStatusTypes
{
    public const char Reject = 'R';
    public const char Success = 'S';
    public const char Hold = 'W';
    public const char Error = 'E';
}
