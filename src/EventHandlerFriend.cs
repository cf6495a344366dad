/// <summary>
/// Callback type that takes a single Friend and returns nothing.
/// </summary>
public delegate void EventHandlerFriend(Friend friend);
