/*
 * Error body returned by the API and read back from other services' responses. Constructors set
 * the code and message, optionally adding error messages, an exception message and the exception.
 * Each Set method assigns one field and returns the same instance, so calls chain. Setters are
 * private, so only constructors, Set methods and the JSON serializers can change a result.
 * Deserialize turns unusable input into an empty instance instead of throwing.
 */
using Core.Shared.Exceptions;

using Newtonsoft.Json;

using System.Text.Json.Serialization;

namespace Core.Shared.API;

public class ErrorResult
{
    [JsonProperty("code")]
    public string Code { get; private set; }

    /// <summary>
    /// Status is left out of the JSON when it is null or equal to its default empty string, so it
    /// appears only after SetStatus gives it content.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Status { get; private set; }

    [JsonProperty("message")]
    public string Message { get; private set; }

    [JsonProperty("statusCode")]
    public int StatusCode { get; private set; }

    [JsonProperty("errorMessages")]
    public List<string> ErrorMessages { get; private set; } = new List<string>();

    [JsonProperty("source")]
    public string Source { get; private set; }

    [JsonProperty("exceptionMessage")]
    public string ExceptionMessage { get; private set; }

    [JsonProperty("supportMessage")]
    public string? SupportMessage { get; private set; }

    [JsonProperty("traceId")]
    public string? TraceId { get; private set; }

    [JsonProperty("error")]
    public CustomError? CustomError { get; private set; }

    [JsonProperty("request")]
    public object? Request { get; private set; }

    /// <summary>
    /// Both Newtonsoft.Json and System.Text.Json ignore this property, so the exception object
    /// never appears in the JSON.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Exception? Exception { get; private set; }

    /// <summary>
    /// Private constructor required for JSON deserialization.
    /// Allows Newtonsoft.Json and System.Text.Json to construct the instance
    /// via reflection without requiring a public parameterless constructor.
    /// </summary>
    [System.Text.Json.Serialization.JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    private ErrorResult()
    {
    }

    /// <summary>
    /// This form leaves ExceptionMessage, Source and Status null and StatusCode at 0 until they are
    /// set.
    /// </summary>
    public ErrorResult(string code, string message)
    {
        Code = code;
        Message = message;
    }

    public ErrorResult(string code, string message, List<string> errorMessages)
    {
        Code = code;
        Message = message;
        // A null list is swapped for an empty one, which keeps ErrorMessages non-null.
        ErrorMessages = errorMessages ?? new List<string>();
    }


    public ErrorResult(string code, string message, string exceptionMessage)
    {
        Code = code;
        Message = message;
        ExceptionMessage = exceptionMessage;
    }

    public ErrorResult(string code, string message, List<string> errorMessages, string exceptionMessage)
    {
        Code = code;
        Message = message;
        ErrorMessages = errorMessages ?? new List<string>();
        ExceptionMessage = exceptionMessage;
    }

    public ErrorResult(string code, string message, List<string> errorMessages, string exceptionMessage, Exception exception)
    {
        Code = code;
        Message = message;
        ErrorMessages = errorMessages ?? new List<string>();
        ExceptionMessage = exceptionMessage;
        Exception = exception;
    }

    /// <summary>
    /// Because each setter returns this, a result can be built as new ErrorResult(code,
    /// message).SetStatusCode(400).SetTraceId(id).
    /// </summary>
    public ErrorResult SetStatusCode(int statusCode)
    {
        StatusCode = statusCode;
        return this;
    }

    public ErrorResult SetCustomError(CustomError customError)
    {
        CustomError = customError;
        return this;
    }

    public ErrorResult SetSupportMessage(string supportMessage)
    {
        SupportMessage = supportMessage;
        return this;
    }

    public ErrorResult SetException(Exception exception)
    {
        Exception = exception;
        return this;
    }

    public ErrorResult SetExceptionMessage(string exceptionMessage)
    {
        ExceptionMessage = exceptionMessage;
        return this;
    }

    public ErrorResult SetTraceId(string traceId)
    {
        TraceId = traceId;
        return this;
    }

    public ErrorResult SetRequest(object request)
    {
        Request = request;
        return this;
    }

    public ErrorResult SetSource(string source)
    {
        Source = source;
        return this;
    }

    public ErrorResult SetMessage(string message)
    {
        Message = message;
        return this;
    }

    public ErrorResult SetCode(string code)
    {
        Code = code;
        return this;
    }

    public ErrorResult SetStatus(string status)
    {
        Status = status;
        return this;
    }


    /// <summary>
    /// Deserializes an <see cref="ErrorResult"/> from JSON using Newtonsoft.Json.
    /// Returns a safe empty instance if the JSON is null, empty, or malformed.
    /// </summary>
    public static ErrorResult Deserialize(string json)
    {
        // Any exception from parsing is caught and yields an empty ErrorResult with null Code and
        // Message, so callers should test those fields rather than catch.
        try
        {
            // Null, empty or whitespace input skips parsing and goes straight to an empty
            // instance.
            if (!string.IsNullOrWhiteSpace(json))
            {
                // Newtonsoft uses the private JsonConstructor, then fills the private setters
                // because the properties carry JsonProperty.
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<ErrorResult>(json);

                // Ensure Message is populated
                if (result != null && string.IsNullOrEmpty(result.Message) && result.Exception != null)
                    result.Message = result.Exception.Message;

                // A JSON literal null deserializes to null, which is replaced by an empty
                // instance.
                return result ?? new ErrorResult();
            }

            return new ErrorResult();
        }
        catch (Exception)
        {
            // Gracefully handle deserialization issues
            return new ErrorResult();
        }
    }

}
