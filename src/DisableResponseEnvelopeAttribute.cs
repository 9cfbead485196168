using System;

namespace Core.Shared
{
    /// <summary>
    /// This attribute is used to disable the global response envelope for the given class or class-method
    /// (for all decorated class methods). The attribute can be used either for a class declaration or for
    /// one or multiple methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class DisableResponseEnvelopeAttribute : Attribute
    {
        /// <summary>
        /// Left unset, this holds the enum's default member.
        /// </summary>
        public EnvelopeDisableType DisableType { get; set; }
    }
}
