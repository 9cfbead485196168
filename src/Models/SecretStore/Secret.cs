/*
 * Tracking record whose constant StoreName serves as the last-resort engine path in
 * VaultOptions.StoreName.
 */
using System.Text.Json.Serialization;

namespace Core.Shared.Models.SecretStore;

public record Secret(string? traceId) : BaseTrackingRecord(traceId)
{
    public const string StoreName = "zenritor-secretstore";
}
