using System;


namespace Core.Shared
{
    /// <summary>
    /// This attribute is used to mark a header key as required. By default all the header key
    /// values are mandatory. The attribute can be used either for a class declaration or for one
    /// or multiple methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class MakeDefaultHeaderValuesRequiredAttribute : Attribute
    {
        public string[] HeaderKeys { get; }

        /// <summary>
        /// Passing no keys gives an empty array, not null, because of params.
        /// </summary>
        public MakeDefaultHeaderValuesRequiredAttribute(params string[] headerKeys)
        {
            HeaderKeys = headerKeys;
        }
    }
}
