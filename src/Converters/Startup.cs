/*
 * Extension method that adds the DateOnly converter and DateOnlyNullableConverter to a
 * System.Text.Json options instance. Call it before the options are first used, because
 * System.Text.Json rejects changes to options already in use.
 */
using System.Text.Json;
using Core.Shared.Converters.Json;

namespace Core.Shared.Converters;

public static class Startup
{
    public static void AddDateOnlyConverters(this JsonSerializerOptions options)
    {
        options.Converters.Add(new DateOnlyJsonConverter());
        options.Converters.Add(new DateOnlyNullableConverter());
    }
}
