/// <summary>
/// Event codes of NetworkPlayer's OnEvent RPC. Revive must be 21: NetworkPlayer.Revive sends the
/// raw code.
/// </summary>
public enum PlayerNetworkEvents : byte
{
    StateChange = 10,
    SprintEvent,
    AimEvent,
    FireAimEvent,
    fallEvent,
    FireEvent,
    StopEvent,
    ReloadEvent,
    WeaponSwitchEvent,
    OnDamage,
    OnDead,
    Revive
}
