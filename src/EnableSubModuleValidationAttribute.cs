using System;

namespace Core.Shared
{
    /// <summary>
    /// This attribute is used to enable the global Submodule validation this attribute is the
    /// default can be used to override global configuration by 'DisableSubModuleValidationAttribute'.
    /// It can be used either for a class declaration or for
    /// one or multiple methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class EnableSubModuleValidationAttribute : Attribute
    {
        /// <summary>
        /// A marker with no state, paired with the disable marker for per-class or per-method
        /// overrides.
        /// </summary>
        public EnableSubModuleValidationAttribute() {}
    }
}
