/*
 * Dictionary whose helpers work through its JSON form. ToString serializes the entries with
 * Newtonsoft.Json. Convert and GetDataObject deserialize that text, either into a new list or into
 * an object whose properties match the keys.
 */
using Newtonsoft.Json;

namespace Core.Shared.Models;

public class KeyValueList<TKey, TValue> : Dictionary<TKey, TValue>
{

    public string ConvertToQueryString()
    {
        if (this.Count == 0)
        {
            return string.Empty;
        }

        // Keys and values are percent-encoded and blank or null ones become empty, so {"a b":"1"}
        // gives "?a%20b=1".
        var queryString = string.Join("&", this.Select(kvp => $"{UrlEncode(kvp.Key.ToString()!)}={UrlEncode(kvp.Value?.ToString()!)}"));
        return "?" + queryString;
    }

    private string UrlEncode(string value)
    {
        return string.IsNullOrWhiteSpace(value) ? string.Empty : Uri.EscapeDataString(value);
    }

    public KeyValueList<TKey, TValue> Convert()
    {
        return JsonConvert.DeserializeObject<KeyValueList<TKey, TValue>>(this.ToString()) ?? new KeyValueList<TKey, TValue>();
    }

    public T GetDataObject<T>() where T : new()
    {
        var jsonObj = JsonConvert.DeserializeObject<T>(this.ToString());

        return jsonObj ?? new T();
    }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
