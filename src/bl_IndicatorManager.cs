using UnityEngine;

/// <summary>
/// Keeps the local player, against whom the team indicators are shown.
/// </summary>
public class bl_IndicatorManager : Manager<bl_IndicatorManager>
{
    private Transform localPlayer;

    public Transform LocalPlayer
    {
        get
        {
            return localPlayer;
        }
    }

    public void SetLocalPlayer(Transform player)
    {
        localPlayer = player;
    }
}
