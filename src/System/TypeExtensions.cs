/*
 * Reads public static field values from a type by reflection. GetAllPublicConstantValues keeps
 * only const fields, that is literal and not init-only, whose declared type is exactly T, and
 * includes inherited ones. GetNestedClassesStaticStringValues looks only at the type's public
 * nested types and collects every public static field from them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System;

public static class TypeExtensions
{
    public static List<T> GetAllPublicConstantValues<T>(this Type type)
    {
        return type
            .GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
            .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(T))
            .Select(x => x.GetRawConstantValue())
            .Where(x => x != null)
            .Cast<T>()
            .ToList();
    }

    public static List<string> GetNestedClassesStaticStringValues(this Type type)
    {
        var values = new List<string>();
        foreach (var fi in type.GetNestedTypes().SelectMany(c => c.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)))
        {
            // Fields of any type are taken, converted with ToString. A field whose value is null
            // is skipped instead of being added as null.
            var value = fi.GetValue(null)?.ToString();
            if (value != null)
            {
                values.Add(value);
            }
        }
        return values;
    }
}
