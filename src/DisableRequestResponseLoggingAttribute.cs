using System;

namespace Core.Shared
{
    /// <summary>
    /// This attribute is used to disable the request/response logger for the given class or class-method
    /// (for all decorated class methods). The attribute can be used either for a class declaration or for
    /// one or multiple methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class DisableRequestResponseLoggingAttribute : Attribute
    {
        /// <summary>
        /// The default of All means a bare attribute suppresses both request and response logging.
        /// </summary>
        public DisableRequestResponseLoggingAttribute(DisableTypes disableType = DisableTypes.All)
        {
            DisableType = disableType;
        }

        /// <summary>
        /// Nullable even though the constructor always sets a value.
        /// </summary>
        public DisableTypes? DisableType { get; }

        public enum DisableTypes
        {
            All ,
            RequestOnly ,
            ResponseOnly ,
        }
    }
}
