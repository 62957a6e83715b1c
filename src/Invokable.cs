/// <summary>
/// Delegate type for a parameterless method that returns nothing.
/// </summary>
public delegate void Invokable();
