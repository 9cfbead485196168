using System;

namespace Core.Shared
{
    /// <summary>
    /// This attribute is used to disable the service registration inside the 'RuleEngine' used for
    /// internal classification purposes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DontRegisteredServiceAttribute : Attribute
    {
        /// <summary>
        /// A marker with no data; only its presence on a class counts.
        /// </summary>
        public DontRegisteredServiceAttribute() {}
    }
}
