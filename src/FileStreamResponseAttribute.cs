/*
 * Memberless marker attribute for classes and methods, so only its presence matters.
 */
using System;

namespace Core.Shared
{
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class FileStreamResponseAttribute : Attribute
    {
    }
}
