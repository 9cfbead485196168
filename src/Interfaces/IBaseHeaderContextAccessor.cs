/*
 * Holds a base header context that callers read through the getter or the property, replace with
 * SetBaseHeaderContext and reset with ClearContext.
 */
using Core.Shared.Models.Common;

namespace Core.Shared.Interfaces;

public interface IBaseHeaderContextAccessor : IScopedService
{
    BaseHeaderContext GetBaseHeaderContext();
    BaseHeaderContext BaseContext { get; }
    void SetBaseHeaderContext(BaseHeaderContext baseHeaderContext);
    void ClearContext();
}
