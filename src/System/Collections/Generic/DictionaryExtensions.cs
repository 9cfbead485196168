using System.Globalization;
using System.Reflection;
using Core.Shared.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Collections.Generic;

public static class DictionaryExtensions
{
    /// <summary>
    /// Gets a value from dictionary with type conversion, returns default if conversion fails
    /// </summary>
    /// <typeparam name="T">Target type for conversion</typeparam>
    /// <param name="input">The dictionary to search in</param>
    /// <param name="key">The key to look for</param>
    /// <param name="defaultValue">Default value if key not found or conversion fails</param>
    /// <returns>The value converted to type T, or default if conversion fails</returns>
    public static T? GetSafeValueOrDefault<T>(this Dictionary<string, object?>? input, string key, T? defaultValue = default)
    {
        // The key must be present and not null. Failed conversions return defaultValue rather than
        // throwing.
        if (input == null || !input.ContainsKey(key))
        {
            return defaultValue;
        }

        object? value = input[key];
        if (value is null)
        {
            return defaultValue;
        }

        return ConvertValue(value, defaultValue);
    }

    public static T? GetSafeValueOrDefault<T>(this Dictionary<string, string> input, string key, T? defaultValue = default)
    {
        if (input == null || !input.ContainsKey(key))
        {
            return defaultValue;
        }

        var value = input[key];
        // An empty string counts the same as a missing key.
        if (string.IsNullOrEmpty(value))
        {
            return defaultValue;
        }

        return ConvertValue(value, defaultValue);
    }

    /// <summary>
    /// Convert an arbitrary object to type T
    /// </summary>
    /// <typeparam name="T">Target type</typeparam>
    /// <param name="value">Value to convert (can be string, int, etc.)</param>
    /// <param name="defaultValue">Default if conversion fails</param>
    /// <returns>The resulting object of type T or defaultValue</returns>
    private static T? ConvertValue<T>(object? value, T? defaultValue)
    {
        if (value == null)
        {
            return defaultValue;
        }

        Type targetType = typeof(T);

        try
        {
            // If already the exact type, return directly
            if (value is T directT)
            {
                return directT;
            }

            // Handle nullable types by getting underlying type
            Type? underlyingType = Nullable.GetUnderlyingType(targetType);
            if (underlyingType != null)
            {
                targetType = underlyingType;
            }

            // If the source is a string, handle special cases first
            if (value is string stringValue)
            {
                // Treat empty or whitespace string as null -> default
                if (string.IsNullOrEmpty(stringValue))
                {
                    return defaultValue;
                }

                // Special handling for string type itself
                if (targetType == typeof(string))
                {
                    return (T)(object)stringValue;
                }

                // Handle enums
                if (targetType.IsEnum)
                {
                    // Enum names match ignoring case. A numeric string also parses, even when the
                    // number is not a defined member.
                    return (T)Enum.Parse(targetType, stringValue, true);
                }

                // Handle primitive types and basic data types with Convert.ChangeType; Guid, which
                // it cannot convert, goes on to the Parse branch.
                if (targetType.IsPrimitive || targetType == typeof(DateTime) ||
                    targetType == typeof(decimal))
                {
                    return (T)Convert.ChangeType(stringValue, targetType, CultureInfo.InvariantCulture);
                }

                // Check if the type has a Parse method
                MethodInfo? parseMethod = targetType.GetMethod("Parse",
                                                         BindingFlags.Static | BindingFlags.Public,
                                                         null,
                                                         new[] { typeof(string) },
                                                         null);

                if (parseMethod != null)
                {
                    return (T)parseMethod.Invoke(null, new object[] { stringValue })!;
                }

                // Check if type has constructor with string parameter
                ConstructorInfo? constructor = targetType.GetConstructor(new Type[] { typeof(string) });
                if (constructor != null)
                {
                    return (T)constructor.Invoke(new object[] { stringValue })!;
                }

                // Try using TypeConverter
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(targetType);
                if (converter != null && converter.CanConvertFrom(typeof(string)))
                {
                    return (T)converter.ConvertFromInvariantString(stringValue)!;
                }
            }

            // Try direct conversion using C#'s built-in conversion
            try
            {
                // This cast succeeds only for reference or boxing matches, since unboxing to a
                // different numeric type throws. That is why the more specific conversions follow.
                return (T)(object)value;
            }
            catch
            {
                // Direct cast failed, continue with more specific conversions
            }

            // Handle specific conversions based on value type and target type
            // Enum conversions
            if (targetType.IsEnum)
            {
                if (value is int intValue)
                {
                    return (T)Enum.ToObject(targetType, intValue);
                }
                else
                {
                    return (T)Enum.Parse(targetType, value.ToString()!, true);
                }
            }

            // Convert between primitive types and basic value types
            if (targetType.IsPrimitive || targetType == typeof(DateTime) ||
                targetType == typeof(decimal) || targetType == typeof(Guid) ||
                targetType == typeof(string))
            {
                return (T)Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
            }

            // Last resort: Try to convert object to JSON then back to target type
            // This handles complex object conversions
            var obj = value is string s ? s : JsonConvert.SerializeObject(value);
            return JsonConvert.DeserializeObject<T>(obj) ?? defaultValue;
        }
        catch (Exception)
        {
            // All conversion attempts failed, return default value
            return defaultValue;
        }
    }

    /// <summary>
    /// Gets a value from dictionary by enum key with type conversion, returns default if conversion fails
    /// </summary>
    /// <typeparam name="T">Target type for conversion</typeparam>
    /// <typeparam name="TEnum">Enum type for dictionary key</typeparam>
    /// <param name="input">The dictionary to search in</param>
    /// <param name="key">The enum key to look for</param>
    /// <param name="defaultValue">Default value if key not found or conversion fails</param>
    /// <returns>The value converted to type T, or default if conversion fails</returns>
    public static T? GetSafeValueOrDefault<T, TEnum>(this Dictionary<TEnum, object?>? input, TEnum key, T? defaultValue = default)
        where TEnum : Enum
    {
        if (input == null || !input.ContainsKey(key))
        {
            return defaultValue;
        }

        try
        {
            object? value = input[key];
            if (value is null)
            {
                return defaultValue;
            }

            // Handle JSON objects specifically
            if (value is Newtonsoft.Json.Linq.JObject jObj)
            {
                // Convert JSON object directly to target type
                T? result = jObj.ToObject<T>();
                return result ?? defaultValue;
            }
            else if (value is System.Text.Json.JsonElement jsonElement)
            {
                // A value read by System.Text.Json is read from its JSON text, as a JObject is.
                return JsonConvert.DeserializeObject<T>(jsonElement.GetRawText()) ?? defaultValue;
            }
            else
            {
                // Unlike the string-key overloads, every value here goes through a JSON round
                // trip. A bare string that is not valid JSON cannot be read as a number and falls
                // back to the default.
                return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value)) ?? defaultValue;
            }
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public static void AddOrUpdate(this Dictionary<string, object> input, string key, object value)
    {
        if (input == null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        if (input.ContainsKey(key))
        {
            input[key] = value;
        }
        else
        {
            // TryAdd cannot fail here, because the key was just confirmed to be missing.
            input.TryAdd(key, value);
        }
    }

    /// <summary>
    /// This is not an extension method. It only returns values already of type T and performs no
    /// conversion.
    /// </summary>
    public static T? GetValue<T>(Dictionary<string, object> dict, string key, T? defaultValue = default)
    {
        if (dict == null)
        {
            return defaultValue;
        }

        // Attempt to get the value and check if it matches the expected type
        if (dict.TryGetValue(key, out var o) && o is T value)
        {
            return value;
        }

        return defaultValue;
    }

    /// <summary>
    /// Converts a Dictionary to a KeyValueList containing KeyValuePair objects
    /// </summary>
    /// <typeparam name="TKey">Type of dictionary keys</typeparam>
    /// <typeparam name="TValue">Type of dictionary values</typeparam>
    /// <param name="dictionary">The dictionary to convert</param>
    /// <returns>A KeyValueList containing KeyValuePair objects from the dictionary</returns>
    public static KeyValueList<TKey, TValue> ToKeyValueList<TKey, TValue>(this Dictionary<TKey, TValue> dictionary) 
        where TKey : notnull
    {
        KeyValueList<TKey, TValue> keyValueList = new();

        foreach (KeyValuePair<TKey, TValue> kvp in dictionary)
        {
            // When the list rejects a key, the pair is dropped and no error is raised.
            keyValueList.TryAdd(kvp.Key, kvp.Value);
        }

        return keyValueList;
    }
}
