using System;

namespace Core.Shared
{
    /// <summary>
    /// This attribute is used to mark a controller action as requiring default request header
    /// validation. By default, the request header validation is disabled.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class EnableDefaultHeaderValidationAttribute : Attribute
    {
        /// <summary>
        /// A marker with no state; header validation applies only where it is present.
        /// </summary>
        public EnableDefaultHeaderValidationAttribute() {}
    }
}
