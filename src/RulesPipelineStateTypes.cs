/*
 * Pipeline state kinds, ranging from None, the default, to the delay settings.
 */
namespace Core.Shared;

public enum RulesPipelineStateTypes
{
    None,
    Input,
    Output,
    Exception,
    DelayStart,
    DelayDuration,
    DelayCancellationToken
}
