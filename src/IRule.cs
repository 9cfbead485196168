/*
 * A rule asynchronously maps data derived from BaseRuleData to data of the same type.
 */
using Core.Shared.Interfaces;

namespace Core.Shared
{
    public interface IRule<T> : ITransientKeyedService where T : BaseRuleData
    {
        Task<T> ExecuteAsync(T data);
    }
}
