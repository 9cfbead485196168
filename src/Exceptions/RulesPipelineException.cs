/*
 * Exception with the fixed code "RULE_EXECUTION_EXCEPTION" and status 500. It also carries the
 * exception raised by a rule, if any, and the RulesPipelineState supplied by the thrower.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class RulesPipelineException<T> : CustomException
{
    public Exception? RuleException { get; set; }
    public RulesPipelineState State { get; set; }

    public RulesPipelineException(string message, Exception? ruleException, RulesPipelineState state)
        : base("RULE_EXECUTION_EXCEPTION", message, HttpStatusCode.InternalServerError)
    {
        State = state;
        RuleException = ruleException;
    }
}
