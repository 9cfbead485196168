namespace Core.Shared.Models.API;

/// <summary>
/// Inputs and outputs of IServiceInvocation; the service's implementation gives them their use.
/// </summary>
public class InvokeMethodInput
{
}

public class InvokeMethodInput<TRequest> : InvokeMethodInput
{
}

public class InvokeMethodOutput
{
}

public class InvokeMethodOutput<TResponse> : InvokeMethodOutput
{
}

public class InvokeActorInput
{
}

public class InvokeActorInput<TRequest> : InvokeActorInput
{
}

public class InvokeActorOutput
{
}

public class InvokeActorOutput<TResponse> : InvokeActorOutput
{
}
