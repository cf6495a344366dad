/// <summary>
/// Two queue modes with implicit values: Flush is 0 and Add is 1.
/// </summary>
public enum TTSQueueMode
{
    Flush,
    Add,
}
