using System;

namespace Core.Shared
{
    /// <summary>
    /// This attribute is used to set immutable class definition as SAGA 'data'.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ImmutableAttribute : Attribute
    {
        /// <summary>
        /// A marker with no state; AllowMultiple is false, so it appears at most once per target.
        /// </summary>
        public ImmutableAttribute()
        {
            
        }
    }
}
