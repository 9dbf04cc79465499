/*
 * Coordinates a two-widget swipe selector. The active widget reports its horizontal drag here,
 * which fades and shrinks it while the background widget grows in. A release past half of
 * endDragPos raises onSelectorChange with the swipe direction, and then both widgets snap back.
 * The class also updates ammo text and weapon icons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SlideSelector : Manager<SlideSelector>
{
	public SlideSelectorWidget selector;
	public SlideSelectorWidget background;

    public GameObject ammoGO;
	public Text currAmmo;
    public Text maxAmmo;
    public Sprite[] selectorGO;
	private float endDragPos = 180;

	public delegate void tapEvent();
	public event tapEvent onTap;

	public delegate void voidEvent(bool next);
	public event voidEvent onSelectorChange;


	protected override void ManagerAwake()
	{
		selector.Initialize (this, true);
		background.Initialize (this, false);

	}

	public void CurrentWidgetDrag(float position)
	{
		// A drag of 90 gives per 0.5, which puts both widgets at half scale and alpha.
		float per = Mathf.Abs (position) / endDragPos;

		selector.setUndockPercentage (1 - per);
		background.setDockPercentage (per);
	}

	public void DragDone(float position)
	{
		float per = Mathf.Abs (position) / endDragPos;
		// The ratio must be strictly over half: a release at 120 gives per 0.67 and next = true,
		// while a release at -90 is exactly half and raises nothing.
		if (per > .5f) {
			if (onSelectorChange != null) {
				onSelectorChange (position > 0);
			}
		}

		selector.reset ();
		background.reset ();
	}

	public void Tap(){
		if (onTap != null) {
			onTap ();
		}
	}

	public void SetWidget(){
		
	}

  	public void ShowAmmoCount(bool show)
    {
        ammoGO.SetActive(show);
    }

    public void UpdateCurrAmmo(int _currAmmo)
    {
        currAmmo.text = _currAmmo.ToString();
    }

    public void UpdateAmmo(int _currAmmo, int _maxAmmo)
    {
        currAmmo.text = _currAmmo.ToString();
        maxAmmo.text = _maxAmmo.ToString();
    }

    public void SetSelectorIndex(int index)
    {
        selector.SetIcon(index);
    }

    public void InitializeSelectorImage(int pIndex, int sIndex)
    {
        // icon needs at least three entries, because slots 1 and 2 take the primary and secondary
        // weapon images.
        selector.icon[1].GetComponent<Image>().sprite = Manager<WeaponManager>.GetInstance().primaryWeapons[pIndex].WeaponImage;
        selector.icon[2].GetComponent<Image>().sprite = Manager<WeaponManager>.GetInstance().secondaryWeapons[sIndex].WeaponImage;
    }

}
