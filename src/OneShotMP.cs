namespace OneShotMP
{
    /// <summary>
    /// Kept as a byte in a player's "Team" property. The match reads 0 as "no team picked yet".
    /// Free is the FFA victor GameOver sends.
    /// </summary>
    public enum Team
    {
        None = 0,
        Red = 1,
        Blue = 2,
        Free = 3
    }

    /// <summary>
    /// Kept as a byte in the room's "GameMode" property.
    /// </summary>
    public enum GameMode
    {
        FFA = 0,
        TDM = 1
    }
}
