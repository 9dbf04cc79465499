/// <summary>
/// The lobby's Team value for a player who has just connected. It must read as 0, which the
/// match takes as "no team picked yet" (OneShotMP.Team.None).
/// </summary>
public enum Teams
{
    Red = 0
}
