/// <summary>
/// Primary and Secondary are the inventory slots; Rifle and Pistol the kinds WeaponManager gives
/// its primary and secondary guns.
/// </summary>
public enum WeaponType
{
    Primary,
    Secondary,
    Rifle,
    Pistol
}
