/*
 * Query string key names: Code is the lowercase literal code, and the others equal their
 * identifiers, such as UserId.
 */
namespace Core.Shared.Constants
{
    public static class QueryStringKeys
    {
        public const string Code = "code";
        public const string UserId = nameof(UserId);
        public const string TraceId = nameof(TraceId);
        public const string HeaderContext = nameof(HeaderContext);
    }
}
