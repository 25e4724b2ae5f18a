/// <summary>
/// Corker's face on the help screen; each value indexes HelpScreen.CorkerSprites.
/// </summary>
public enum CorkerMood
{
    JOY,
    LAUGHTER
}
