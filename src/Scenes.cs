/// <summary>
/// Build indices, as LevelManager.Levels.
/// </summary>
public enum Scenes
{
    Matchmaking = 3
}
