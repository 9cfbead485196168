/*
 * Describes one registered service: its Dapr id, main endpoint with optional gRPC and worker
 * endpoints, company details, Hangfire queue name and online flag; Required marks the fields that
 * validation demands.
 */
using System.ComponentModel.DataAnnotations;
using Core.Shared.Enums;

namespace Core.Shared.Models.ServiceDiscovery;

public class Module
{
    [Required]
    public string DaprId { get; set; }

    [Required]
    public string Endpoint { get; set; }
    
    public string? GrpcEndpoint { get; set; }
    public string? WorkerEndpoint { get; set; }

    [Required]
    public string ServiceName { get; set; }
    public string CompanyName { get; set; }
    public string CompanyCode { get; set; }
    public string CompanyGroupCode { get; set; }


    [Required]
    public string HangfireQueueName { get; set; }
    public string TranCode { get; set; }
    /// <summary>
    /// A new instance counts as online until this is set to false.
    /// </summary>
    public bool IsOnline { get; set; } = true;
}
