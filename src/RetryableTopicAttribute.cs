/*
 * Memberless marker attribute allowed only on classes, so only its presence matters.
 */
using System;

namespace Core.Shared
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RetryableTopicAttribute : Attribute
    {
    }
}
