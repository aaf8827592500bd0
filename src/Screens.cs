/// <summary>
/// Four screen states, MAIN through RETURN, numbered 0 to 3 by default.
/// </summary>
public enum Screens
{
    MAIN,
    GAME,
    END,
    RETURN
}
