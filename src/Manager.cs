/*
 * Gives each subclass one static instance: the first component to run Awake claims Instance and
 * runs ManagerAwake, and any later copy destroys itself.
 */
using UnityEngine;

public abstract class Manager<T> : Photon.PunBehaviour where T : Manager<T>
{
    public static T Instance;
    protected Manager() { }

    public void Awake()
    {
        if (Manager<T>.Instance == null)
        {
            Manager<T>.Instance = (T)this;
            this.ManagerAwake();
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    protected virtual void ManagerAwake()
    {
    }

    public static T GetInstance()
    {
        return Manager<T>.Instance;
    }
}
