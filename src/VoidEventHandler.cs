/// <summary>
/// Delegate type for a parameterless handler returning nothing, the same signature as Invokable.
/// </summary>
public delegate void VoidEventHandler();
