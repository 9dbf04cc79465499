/*
 * Base for menu pages. Open, Close, page events and Initialize do nothing here, while HardClose
 * hides the object without running any Close override.
 */
using UnityEngine;

public class Page : MonoBehaviour
{
    protected GameObject pObject;

    public virtual void Open(int index = 0)
    {

    }

    public virtual void Close()
    {

    }

    public virtual void OnPageEvent(int eventType)
    {

    }

    public virtual void Initialize()
    {

    }

    public void HardClose()
    {
        gameObject.SetActive(false);
    }
}
