namespace Core.Shared.API
{
    public static class ExceptionDtoMapper
    {
        /// <summary>
        /// maxDepth caps the inner chain: with the default 2, at most three levels are mapped (top
        /// plus two inners); deeper ones are dropped.
        /// </summary>
        public static ExceptionDto ToDto(this System.Exception ex, string? traceId = null, int maxDepth = 2)
            => Map(ex, traceId, maxDepth);

        private static ExceptionDto Map(System.Exception ex, string? traceId, int depth)
        {
            var inner = ex.InnerException is null || depth <= 0
                ? null
                : Map(ex.InnerException, traceId, depth - 1);

            // Code is not passed here, so mapped DTOs always carry the default code; traceId is
            // threaded through but not stored.
            return new ExceptionDto(
                Message: ex.Message,
                Type: ex.GetType().FullName ?? ex.GetType().Name, // ensure non-null
                Source: ex.Source,                                 // string?
                StackTrace: ex.StackTrace,                            // string?
                Inner: inner
            );
        }

        /// <summary>Reconstruct a CLR exception from the DTO for logging/tracing.</summary>
        public static System.Exception FromDto(this ExceptionDto dto)
        {
            // Best effort activation of the original exception type if it has a (string) ctor.
            System.Exception top;
            try
            {
                // Lookup by full name without an assembly name finds only types in mscorlib or the
                // calling assembly; others fall back to ApplicationException.
                var exceptionType = System.Type.GetType(dto.Type, throwOnError: false);
                // Types without a (string) constructor make CreateInstance throw; the catch below
                // falls back.
                if (exceptionType is not null && typeof(System.Exception).IsAssignableFrom(exceptionType))
                    top = (System.Exception?)System.Activator.CreateInstance(exceptionType, dto.Message) ?? new System.ApplicationException(dto.Message);
                else
                    top = new System.ApplicationException(dto.Message);
            }
            catch
            {
                top = new System.ApplicationException(dto.Message);
            }

            // Nest the mapped inner exception if present
            if (dto.Inner is not null)
            {
                var inner = dto.Inner.FromDto();
                // When an inner exists the activated type is replaced by a wrapper whose message
                // is prefixed with that type's short name, e.g. "ArgumentException: bad arg".
                top = new ExceptionWithInner(
                    message: dto.Message,
                    inner: inner,
                    baseType: top.GetType()                            // remember original type
                );
            }

            // Best-effort preservations
            if (!string.IsNullOrWhiteSpace(dto.Source))
                top.Data["Source"] = dto.Source;
            // The stack trace cannot be restored on a new exception, so it is kept as text in
            // Data.
            if (!string.IsNullOrWhiteSpace(dto.StackTrace))
                top.Data["StackTraceString"] = dto.StackTrace;

            return top;
        }

        /// <summary>
        /// Simple wrapper that remembers the original exception type name and nests inner exceptions.
        /// </summary>
        private sealed class ExceptionWithInner : System.Exception
        {
            public ExceptionWithInner(string message, System.Exception inner, System.Type baseType)
                : base($"{baseType.Name}: {message}", inner) { }
        }
    }
}
