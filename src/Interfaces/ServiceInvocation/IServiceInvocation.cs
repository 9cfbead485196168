/*
 * Wraps Dapr service and actor invocation. Each call takes an input model and returns an output
 * model, which is typed when a response type is given, and the request body is typed when a
 * request type is given. InvokeGrpc instead takes a raw Dapr gRPC InvokeServiceRequest and returns
 * its response synchronously.
 */
using Dapr.Client.Autogen.Grpc.v1;
using Core.Shared.Models.API;

namespace Core.Shared.Interfaces.ServiceInvocation;

public interface IServiceInvocation : IScopedService
{
    ///<summary>
    /// Dapr Invoke Method
    ///</summary>
    Task<InvokeMethodOutput<TResponse>> InvokeMethodAsync<TRequest, TResponse>(
        InvokeMethodInput<TRequest> request);
    
    /// <summary>
    /// Pairs an untyped input with a typed TResponse output.
    /// </summary>
    Task<InvokeMethodOutput<TResponse>> InvokeMethodAsync<TResponse>(InvokeMethodInput request);
    Task<InvokeMethodOutput> InvokeMethodAsync(InvokeMethodInput request);
    Task<InvokeMethodOutput> InvokeMethodAsync<TRequest>(InvokeMethodInput<TRequest> request);

    ///<summary>
    /// Dapr Invoke Actor
    ///</summary>
    Task<InvokeActorOutput<TResponse>> InvokeActorAsync<TRequest, TResponse>(
        InvokeActorInput<TRequest> request);
    Task<InvokeActorOutput<TResponse>> InvokeActorAsync<TResponse>(InvokeActorInput request);
    Task<InvokeActorOutput> InvokeActorAsync(InvokeActorInput request); 
    
    ///<summary>
    /// Dapr Invoke Method via gRPC
    ///</summary>
    BaseResponse<TResponse> InvokeGrpc<TResponse>(InvokeServiceRequest request);
}
