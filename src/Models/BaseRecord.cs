/*
 * Record base that carries a string dictionary of extra request values beside its typed
 * properties, and can be turned into another BaseRecord type. ConvertType builds the target by
 * copying same-named properties from this instance's runtime type. For target properties with no
 * such match, it reads a key from AdditionalData, ignoring case, and converts that text through
 * ConvertToType.
 */
using System.Globalization;
using System.Reflection;

namespace Core.Shared.Models;

public record BaseRecord
{
    /// <summary>
    /// Record yapısında JSon Property serialize etirken sorun olduğundan, gerçek propery burada tutulmaktadır
    /// </summary>
    private KeyValueList<string, string>? _additionalData = new();

    /// <summary>
    /// JSon body parametresi haricinde gönderilebilecek paramter dictionary
    /// Ilgili istek pipeline boyunca erişilebilir additional data
    /// </summary>
    public KeyValueList<string, string> AdditionalData
    {
        get
        {
            // The backing field starts as an empty list, but the setter accepts null, so callers
            // may read null here; ConvertType replaces a null list before it uses it.
            return _additionalData!;
        }

        set
        {
            _additionalData = value!;
        }
    }

    public TTarget ConvertType<TTarget>() where TTarget : BaseRecord, new()
    {
        if (AdditionalData == null)
        {
            AdditionalData = new KeyValueList<string, string>();
        }

        var newObj = new TTarget();
        // Only public properties of the target are visited, and a matched source property is
        // copied by reference, so the new record shares the same AdditionalData instance as this
        // one.
        var properties = typeof(TTarget).GetProperties();

        foreach (var property in properties)
        {
            // The lookup is exact-case and runs on the runtime type of this rather than on
            // BaseRecord, so properties declared on derived records are found too.
            var sourceProperty = GetType().GetProperty(property.Name);

            if (sourceProperty != null)
            {
                // Eğer doğrudan property bulunursa, onu ata
                property.SetValue(newObj, sourceProperty.GetValue(this));
            }
            else
            {
                // Eğer doğrudan property bulunamazsa, AdditionalData'dan arar
                var value = AdditionalData.FirstOrDefault(x => x.Key.Equals(property.Name, StringComparison.InvariantCultureIgnoreCase));

                if (!value.Equals(default(KeyValuePair<string, string>)))
                {
                    if (property != null && property.CanWrite)
                    {
                        // Hedef property'nin tipi
                        Type targetType = property.PropertyType;

                        // convert value --> targetType
                        var convertedValue = ConvertToType(value.Value, targetType);

                        property.SetValue(newObj, convertedValue);
                    }
                }
            }
        }
        return newObj;
    }

    /// <summary>
    /// Strings from AdditionalData are IConvertible. A nullable int or long target is parsed with
    /// TryParse and yields null on bad text: "12" gives 12, and "abc" gives null.
    /// </summary>
    private static object? ConvertToType(object value, Type targetType)
    {
        if (value is IConvertible)
        {
            // Nullable<T> tiplerini kontrol et
            if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                // Nullable<int> tipini unwarp et
                targetType = Nullable.GetUnderlyingType(targetType);

                // int veya ilk özel türlere dönüşüm yap
                if (targetType == typeof(int))
                {
                    if (int.TryParse(value.ToString(), out int intValue))
                    {
                        return intValue;
                    }
                    return null;
                }
                else if (targetType == typeof(long))
                {
                    if (long.TryParse(value.ToString(), out long longValue))
                    {
                        return longValue;
                    }
                    return null;
                }
            }

            // Enum targets accept names in any case, so "active" matches a member named Active; an
            // unknown name makes Enum.Parse throw.
            if (targetType.IsEnum)
            {
                if (value is int intValue)
                {
                    return Enum.ToObject(targetType, intValue);
                }

                return Enum.Parse(targetType, value.ToString()!, true); // true = ignoreCase
            }

            // Invariant culture makes parsing independent of the server locale, so "1.5" becomes
            // 1.5 for a decimal target; text that cannot be parsed throws.
            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }
        return value;
    }
}
