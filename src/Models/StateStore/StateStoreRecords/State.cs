/*
 * Builds on the base State record to define entries for dispatcher status, untyped data, typed
 * data, per-day keys and scheduled-job settings. Each type fixes its own equality type and the
 * form of its key. JobStateRequest carries the same job fields outside the store.
 */
using System;
using Core.Shared.Enums;
using Core.Shared.Interfaces;

namespace Core.Shared.Models.StateStore.StateStoreRecords;

public record DispatchersState(string Key) : State(Key)
{
    /// <summary>
    /// Records compare this in Equals, so an instance equals only another instance of the same
    /// type.
    /// </summary>
    protected override Type EqualityContract => typeof(DispatchersState);

    /// <summary>
    /// Leaves Key empty until a caller sets it.
    /// </summary>
    public DispatchersState() : this(string.Empty)
    {
    }

    public bool IsActive { get; set; } = false;
}

public record GenericState(string Key) : State(Key)
{
    protected override Type EqualityContract => typeof(GenericState);
    public GenericState() : this(string.Empty)
    {
        
    }

    public object? Data { get; set; }
}
public record GenericState<T>(string Key) : State(Key)
{
    protected override Type EqualityContract => typeof(GenericState<T>);
    public GenericState() : this(string.Empty)
    {
        
    }

    public T? Data { get; set; }
}
public record KKBState : State
{
    
    protected override Type EqualityContract =>typeof(KKBState);
    public KKBState() : base(string.Empty)
    {
    }
    /// <summary>
    /// Appends the local date as MMddyyyy, so key "kkb" becomes "kkb-" plus a two-digit month, a
    /// two-digit day and a four-digit year; each new day gives a new key.
    /// </summary>
    public KKBState(string key) : base(key + "-" + DateTime.Now.ToString("MMddyyyy"))
    {
    }
}

public record JobState : State
{
    protected override Type EqualityContract => typeof(JobState);
    public JobState() : base(string.Empty)
    {
    }
    /// <summary>
    /// The key is id plus "-jobinformation", so id "sync" gives "sync-jobinformation"; the id is
    /// also kept in Id.
    /// </summary>
    public JobState(string id,bool? isDisabled ,string? cronExpression = null) : 
        base(id+"-jobinformation")
    {
        IsDisabled = isDisabled;
        CronExpression = cronExpression;
        Id = id;
    }

    public string? Id { get; set; }
    public bool? IsDisabled { get; set; }
    public string? CronExpression { get; set; }
}

public record JobStateRequest
{
    public string? Id { get; set; }
    /// <summary>
    /// Null when the request leaves it out, so the stored flag is kept.
    /// </summary>
    public bool? IsDisabled { get; set; }
    public string? CronExpression { get; set; }
}
