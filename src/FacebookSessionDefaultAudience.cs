/// <summary>
/// Four audience choices with implicit values 0 through 3 in declared order, None being 0.
/// </summary>
public enum FacebookSessionDefaultAudience
{
    None,
    OnlyMe,
    Friends,
    Everyone,
}
