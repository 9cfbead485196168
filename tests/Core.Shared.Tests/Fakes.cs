// The service's part in the tests: the smallest fakes of the contracts a service hands in.
using System.Collections.Concurrent;
using System.Reflection;
using Core.Shared.Interfaces;
using Core.Shared.Interfaces.StateStore;
using Core.Shared.Logger;
using Core.Shared.Models;
using Core.Shared.Models.Common;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Shared.Tests;

/// <summary>
/// Records every log call in order with its level name, so a test can count entries and read back
/// the LoggerInput a handler built.
/// </summary>
public class FakeLogger : ILogger
{
    /// <summary>
    /// A ConcurrentQueue keeps enqueue order and accepts writes from more than one thread; tests
    /// clear it between cases and read First, Last or Single.
    /// </summary>
    public ConcurrentQueue<(string Level, LoggerInput Input)> Entries { get; } = new();

    public void Info(LoggerInput input) => Entries.Enqueue(("Info", input));

    public void Warn(LoggerInput input) => Entries.Enqueue(("Warn", input));

    public void Error(LoggerInput input) => Entries.Enqueue(("Error", input));

    /// <summary>
    /// Goes into the same Error level as Error, with the message and exception wrapped in a
    /// LoggerInput.
    /// </summary>
    public void LogError(Exception exception, string message, params object[] args) =>
        Entries.Enqueue(("Error", new LoggerInput { Message = message, Exception = exception }));
}

/// <summary>
/// IStateStore over a dictionary: the calls the library makes (GetStateAsync, SaveAsync,
/// SaveStateAsync with a key); a state read back has HasData set, as a real store does.
/// </summary>
public class FakeStateStore : DispatchProxy
{
    /// <summary>
    /// Keyed by the state key passed as the first argument; each value is the object that was
    /// saved, held as that same reference.
    /// </summary>
    public ConcurrentDictionary<string, object> Items { get; } = new();

    /// <summary>
    /// DispatchProxy generates a class that implements IStateStore and derives from FakeStateStore.
    /// The one object is handed to the code under test as the interface and, through the out
    /// parameter, to the test as the fake whose Items it inspects.
    /// </summary>
    public static IStateStore Create(out FakeStateStore store)
    {
        var proxy = DispatchProxy.Create<IStateStore, FakeStateStore>();
        // The cast goes through object because the compiler sees no relation between IStateStore
        // and FakeStateStore, though the runtime proxy is both.
        store = (FakeStateStore)(object)proxy;
        return proxy;
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        // Dispatch is by method name only, so overloads that share a name take the same branch.
        switch (method!.Name)
        {
            case nameof(IStateStore.GetStateAsync):
                // GetStateAsync returns Task<T>; T is read off the return type so that a missing
                // key can still produce an instance of it.
                var type = method.ReturnType.GetGenericArguments()[0];
                // When the key is absent, found stays null and a new T is made with its
                // parameterless constructor.
                var state = (IState)(Items.TryGetValue((string)args![0]!, out var found) ? found : Activator.CreateInstance(type)!);
                // For example, a save under "k" followed by a read of "k" gives the saved object
                // with HasData true, while a read of "other" gives a fresh state with HasData
                // false.
                state.HasData = found != null;
                // Task.FromResult is generic, so it is bound to T by reflection to return the
                // Task<T> the interface method expects.
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type).Invoke(null, [state]);
            case nameof(IStateStore.SaveAsync):
            case nameof(IStateStore.SaveStateAsync):
                // Both save methods take the key and then the value; a second save under the same
                // key overwrites the first.
                Items[(string)args![0]!] = args[1]!;
                return Task.CompletedTask;
            default:
                // Any other member throws with its name, so the missing case is plain to see.
                throw new NotSupportedException(method.Name);
        }
    }
}

public class FakeTraceContextAccessor : ITraceContextAccessor
{
    /// <summary>
    /// Inspector tests expect this trace-1 id to appear as the X-TraceId header.
    /// </summary>
    public TraceContext Context { get; private set; } = new() { TraceId = "trace-1" };

    public TraceContext GetTraceContext() => Context;

    public void SetTraceContext(TraceContext value) => Context = value;

    /// <summary>
    /// Clearing leaves a new empty context rather than null.
    /// </summary>
    public void ClearContext() => Context = new();
}

public class FakeBaseHeaderContextAccessor : IBaseHeaderContextAccessor
{
    public BaseHeaderContext BaseContext { get; private set; } = new();

    public BaseHeaderContext GetBaseHeaderContext() => BaseContext;

    public void SetBaseHeaderContext(BaseHeaderContext baseHeaderContext) => BaseContext = baseHeaderContext;

    /// <summary>
    /// As with the trace accessor, clearing gives a new empty context, not null.
    /// </summary>
    public void ClearContext() => BaseContext = new();
}
