using System;

namespace Core.Shared
{
    /// <summary>
    /// This attribute is used to mark a header key as optional. By default all the header key
    /// values are mandatory. The attribute can be used either for a class declaration or for
    /// one or multiple methods. By setting an empty array 'HeaderKeys', all the header values
    /// can be optional.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class MakeDefaultHeaderValuesOptionalAttribute : Attribute
    {
        public string[] HeaderKeys { get; }

        /// <summary>
        /// Passing no keys gives an empty array, which the summary treats as making every header
        /// optional.
        /// </summary>
        public MakeDefaultHeaderValuesOptionalAttribute(params string[] headerKeys)
        {
            HeaderKeys = headerKeys;
        }
    }
}
