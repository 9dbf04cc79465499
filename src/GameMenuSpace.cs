namespace GameMenuSpace
{
    /// <summary>
    /// The game scene's pages, as GameMenu opens them.
    /// </summary>
    public enum Pages
    {
        Load_Tut,
        TeamSelection,
        WaitPage,
        SpawnMenu,
        GamePlayMenu,
        Scoreboard,
        GameOver
    }
}
