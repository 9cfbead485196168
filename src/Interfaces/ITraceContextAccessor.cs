/*
 * Holds a trace context that callers read, replace with SetTraceContext, or reset with
 * ClearContext.
 */
using Core.Shared.Models;
using Microsoft.AspNetCore.Http;

namespace Core.Shared.Interfaces;

public interface ITraceContextAccessor : IScopedService
{
    TraceContext GetTraceContext();
    TraceContext Context { get; }
    void SetTraceContext(TraceContext value);
    void ClearContext();
}
