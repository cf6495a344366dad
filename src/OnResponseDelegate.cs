/// <summary>
/// Callback type that receives a single untyped object as response data.
/// </summary>
public delegate void OnResponseDelegate(object data);
