/// <summary>
/// Players in a round; the int value is the count.
/// </summary>
public enum GM_NumOfPlayerOption
{
    One = 1,
    Two = 2,
    Three = 3,
    Four = 4,
}
