using System;
using System.Linq;

namespace Core.Shared
{
    /// <summary>
    /// This attribute is used in combination with an actual Enum for the respective message type. All
    /// fields decorated with this attribute will be masked if existing. By default, only the Meta
    /// field of a message mask will be skipped.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class MaskRequestResponseLoggingAttribute : Attribute
    {
        public string[] SkipProperties { get; } = [ "Meta" ];

        public MaskRequestResponseLoggingAttribute(MaskingScopeTypes maskingScope = MaskingScopeTypes.RequestAndResponse, params string[] skipProperties)
        {
            MaskingScope = maskingScope;
            // Meta is always kept; a null array is treated as empty, and duplicates are dropped
            // ignoring case, so "meta" adds nothing.
            SkipProperties = SkipProperties.Concat(skipProperties ?? Array.Empty<string>()).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public MaskingScopeTypes MaskingScope { get; }

        /// <summary>
        /// Never set by the constructor, so it stays null unless assigned in the attribute usage.
        /// </summary>
        public string[] MaskOnlyProperties { get; set; }

        public enum MaskingScopeTypes
        {
            RequestAndResponse ,
            RequestOnly ,
            ResponseOnly ,
        }
    }
}
