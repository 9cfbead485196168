using System;

namespace Core.Shared
{
    /// <summary>
    /// This attribute is used to disable the global Submodule validation this attribute is the
    /// default can be used to override global behavior which is added by 'EnableSubModuleValidationAttribute'.
    /// It can be used either for a class declaration or for
    /// one or multiple methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class DisableSubModuleValidationAttribute : Attribute
    {
        /// <summary>
        /// A marker with no state; its presence on a class or method is what takes effect.
        /// </summary>
        public DisableSubModuleValidationAttribute() {}
    }
}
