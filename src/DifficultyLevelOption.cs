/// <summary>
/// Three levels, Easy, Medium and Hard, with the values 0, 1 and 2.
/// </summary>
public enum DifficultyLevelOption
{
    Easy,
    Medium,
    Hard,
}
