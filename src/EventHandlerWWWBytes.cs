/// <summary>
/// Callback type that takes one byte array and returns nothing.
/// </summary>
public delegate void EventHandlerWWWBytes(byte[] bytes);
