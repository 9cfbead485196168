/*
 * Base for models that carry extra string key-value pairs in AdditionalData. ConvertType builds
 * another BaseModel type from this object, taking values from same-named properties first. It
 * falls back to AdditionalData entries converted by ConvertToType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Core.Shared.Models;

public class BaseModel {
    public KeyValueList<string, string> AdditionalData { get; set; } = new();

    public TTarget ConvertType<TTarget>() where TTarget : BaseModel, new() {
        // Ensure AdditionalData is initialized
        AdditionalData ??= [];

        // Create an instance of the target type
        var target = new TTarget();
        var targetProperties = typeof(TTarget).GetProperties();

        foreach (var property in targetProperties) {
            // Check if the current object has a matching property
            var sourceProperty = GetType().GetProperty(property.Name);
            // GetProperty matches names with exact case; a match is copied as is, so its type must
            // fit the target property.
            if (sourceProperty != null) {
                property.SetValue(target, sourceProperty.GetValue(this));
            }
            else {
                // Check in AdditionalData for missing properties
                var additionalDataProperty = AdditionalData
                    .FirstOrDefault(x => x.Key.Equals(property.Name, StringComparison.InvariantCultureIgnoreCase));

                // Only target properties absent from this type reach here, matched by
                // case-insensitive key; the first matching entry wins, and a default pair means
                // none was found.
                if (!additionalDataProperty.Equals(default(KeyValuePair<string, string>)) &&
                    property is not null && property.CanWrite) {
                    var targetType = property.PropertyType;
                    var convertedValue = ConvertToType(additionalDataProperty.Value, targetType);
                    property.SetValue(target, convertedValue);
                }
            }
        }

        return target;
    }

    /// <summary>
    /// Values reaching here from ConvertType are strings, which are IConvertible; anything that is
    /// not IConvertible is returned unchanged.
    /// </summary>
    private static object ConvertToType(object value, Type targetType) {
        if (value is IConvertible) {
            // Handle nullable types
            if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                // For int? and long? a failed parse gives null, so "abc" becomes null and "42"
                // becomes 42; other nullable types continue with their underlying type.
                targetType = Nullable.GetUnderlyingType(targetType);
                if (targetType == typeof(int)) {
                    if (int.TryParse(value.ToString(), out var result)) {
                        return result;
                    }

                    return null;
                }

                if (targetType == typeof(long)) {
                    if (long.TryParse(value.ToString(), out var result)) {
                        return result;
                    }

                    return null;
                }
            }

            // Handle enum types
            if (targetType.IsEnum) {
                // Enum names parse ignoring case, so "active" sets a member named Active; unknown
                // names throw.
                if (value is int intValue) {
                    return Enum.ToObject(targetType, intValue);
                }
                else {
                    return Enum.Parse(targetType, value.ToString()!, true);
                }
            }

            // Convert other types
            return Convert.ChangeType(value, targetType,
                CultureInfo.InvariantCulture); // Use ChangeType for IConvertible
        }

        return value;
    }
}
