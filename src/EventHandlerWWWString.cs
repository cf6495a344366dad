/// <summary>
/// Callback type that takes one string of text and returns nothing.
/// </summary>
public delegate void EventHandlerWWWString(string text);
