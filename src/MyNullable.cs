/// <summary>
/// Common base of the plain data records (Field, Friend, FriendScore, Gift, Jewel, Level,
/// Location): reference types that are null until the controllers fill them.
/// </summary>
public class MyNullable
{
}
