/*
 * Exception carrying an integer status code and either a message or a response object.
 */
namespace Core.Shared.Exceptions
{
    /// <summary>
    /// Used to create exceptions that contain client's both business and validation errors. NOT FOR INTERNAL SERVER ERROS
    /// </summary>
    public class ForaException : Exception, IApmCaptureException
    {
        /// <summary>
        /// By default the message is wrapped in double quotes, e.g. Invalid becomes "Invalid" with
        /// the quotes included.
        /// </summary>
        public ForaException(string message, int statusCode, bool useQuotes = true) : base(useQuotes ? "\"" + message + "\"" : message) =>
            StatusCode = statusCode;

        /// <summary>
        /// This form passes no message to the base, so ResponseModel carries the content.
        /// </summary>
        public ForaException(object response, int statusCode)
        {
            StatusCode = statusCode;
            ResponseModel = response;
        }

        public int StatusCode { get; set; }

        public object ResponseModel { get; set; }
        public bool CaptureException2Apm { get; set; }
    }
}
