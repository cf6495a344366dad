/// <summary>
/// Callback type that takes an ITask; the complete and fail events of ITask use it.
/// </summary>
public delegate void OnTaskDelegate(ITask task);
