/// <summary>
/// Event codes of NetworkPlayer's OnEvent RPC.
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
