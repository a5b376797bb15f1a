/// <summary>
/// Two values: Right (0, the type's default) and Left (1).
/// </summary>
public enum HandedOption
{
    Right,
    Left,
}
