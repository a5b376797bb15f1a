/// <summary>
/// The player's skill level.
/// </summary>
public enum LevelOption
{
    Beginner,
    Amateur,
    Pro,
}
