/*
 * Not wraps a predicate in a new delegate that returns the opposite result on every call.
 */
namespace System;

public static class PredicateExtensions
{
    public static Func<T, bool> Not<T>(this Func<T, bool> predicate)
    {
        return x => !predicate(x);
    }
}
