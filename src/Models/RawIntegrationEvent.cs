/*
 * Generic holder for an event as it arrives from Dapr, whose envelope fields are bound to their
 * lowercase CloudEvents JSON names by both Newtonsoft.Json and System.Text.Json. The payload
 * arrives base64-encoded in DataBase64. It is turned into TRequest only when Data is read, unless
 * a value was assigned directly. ToString gives the topic and the runtime type name.
 */
using Newtonsoft.Json;
using System.Text;

namespace Core.Shared.Models;

/// <summary>
/// Dapr Üzerinden Gelen Event Sonrası Diğerlerine Göreceli Başlangıç
/// Consume Edilen Servisten Sonra Her serviste createRawEvent(subscription) ile bu yapıya aktarılır
/// Böylece diğer servislere bunun üzerinden aktarılır
/// </summary>
public class RawIntegrationEvent<TRequest>
{
    private TRequest? _data;

    /// <summary>
    /// Lazy Parse işlemi için nesne kullanılacağı zaman parse edilir
    /// </summary>
    public TRequest? Data
    {
        get
        {
            if (_data != null)
                return _data;

            // When no value has been assigned, the first read decodes DataBase64 as UTF-8 JSON and
            // keeps the result for later reads. Invalid base64 makes Convert.FromBase64String
            // throw, and an empty or whitespace string gives default.
            if (!string.IsNullOrWhiteSpace(DataBase64))
                return _data = JsonConvert.DeserializeObject<TRequest>(Encoding.UTF8.GetString(Convert.FromBase64String(DataBase64)));

            return default;
        }
        set => _data = value;
    }

    [Newtonsoft.Json.JsonProperty("data_base64")]
    [System.Text.Json.Serialization.JsonPropertyName("data_base64")]
    public string? DataBase64 { get; set; }

    [Newtonsoft.Json.JsonProperty("datacontenttype")]
    [System.Text.Json.Serialization.JsonPropertyName("datacontenttype")]
    public string? Datacontenttype { get; set; }

    [Newtonsoft.Json.JsonProperty("id")]
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public string? Id { get; set; }

    [Newtonsoft.Json.JsonProperty("pubsubname")]
    [System.Text.Json.Serialization.JsonPropertyName("pubsubname")]
    public string? Pubsubname { get; set; }

    [Newtonsoft.Json.JsonProperty("source")]
    [System.Text.Json.Serialization.JsonPropertyName("source")]
    public string? Source { get; set; }

    [Newtonsoft.Json.JsonProperty("specversion")]
    [System.Text.Json.Serialization.JsonPropertyName("specversion")]
    public string? Specversion { get; set; }

    [Newtonsoft.Json.JsonProperty("topic")]
    [System.Text.Json.Serialization.JsonPropertyName("topic")]
    public string? Topic { get; set; }

    [Newtonsoft.Json.JsonProperty("type")]
    [System.Text.Json.Serialization.JsonPropertyName("type")]
    public string? Type { get; set; }

    public override string ToString()
    {
        return $"[{Topic}]-[{GetType().Name}]";
    }
}
