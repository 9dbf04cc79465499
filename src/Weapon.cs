/*
 * Holds a hand type plus position and rotation offsets; Fire, Reload, Equip and Holster have empty
 * bodies.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public int handType;

    public Vector3 positionOffset;
    public Vector3 rotationOffset;

    public void Fire()
    {
    }

    public void Reload()
    {
    }

    public void Equip(bool equip)
    {
    }

    public void Holster(bool hide)
    {
    }
}
