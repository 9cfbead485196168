/*
 * Models for the JSON error payload of an actor call. ActorErrorResult carries a code and message
 * plus an output block describing the failure by message, type, source and stack trace. That block
 * can also hold an ExceptionDto, either directly or wrapped in InnerExceptionDto. ExceptionDto
 * links to further ExceptionDto values through Inner, forming a chain.
 */
using Newtonsoft.Json;

namespace Core.Shared.API;

public class ActorErrorResult
{
    public string? ErrorCode { get; set; }
    public string? Message { get; set; }

    /// <summary>
    /// The output object binds by the explicit JSON name output, while ErrorCode and Message rely
    /// on Newtonsoft's default name matching.
    /// </summary>
    [JsonProperty("output")]
    public ActorErrorResultOutput? Output { get; set; }
}

public class ActorErrorResultOutput
{
    public string? Message { get; set; }

    public string? Type { get; set; }

    public string? Source { get; set; }

    public string? StackTrace { get; set; }

    [JsonProperty("actorException")]
    public ExceptionDto? ActorException { get; set; }

    [JsonProperty("innerException")]
    public InnerExceptionDto? InnerException { get; set; }
}

public record InnerExceptionDto
    ([JsonProperty("actorException")]
    ExceptionDto? ActorException)
{
    public ExceptionDto? ActorException { get; init; } = ActorException;
}

public record ExceptionDto
{
    /// <summary>
    /// Code defaults to SYSTEM_EXCEPTION, so callers that omit it, as ExceptionDtoMapper.Map does,
    /// still get a non-empty code.
    /// </summary>
    public ExceptionDto(string Message, string Type, string? Source, string? StackTrace, string Code = "SYSTEM_EXCEPTION", ExceptionDto? Inner = null)
    {
        this.Message = Message;
        this.Type = Type;
        this.Source = Source;
        this.StackTrace = StackTrace;
        this.Code = Code;    // <- always set
        this.Inner = Inner;
    }

    public string Message { get; init; }
    public string Type { get; init; }
    public string? Source { get; init; }
    public string? StackTrace { get; init; }
    public string Code { get; init; }
    public ExceptionDto? Inner { get; init; }

    /// <summary>
    /// The out parameters follow the constructor's order, so var (msg, type, src, stack, code,
    /// inner) = dto lines up with how the record was built.
    /// </summary>
    public void Deconstruct(out string Message, out string Type, out string? Source, out string? StackTrace, out string Code, out ExceptionDto? Inner)
    {
        Message = this.Message;
        Type = this.Type;
        Source = this.Source;
        StackTrace = this.StackTrace;
        Code = this.Code;
        Inner = this.Inner;
    }
}
