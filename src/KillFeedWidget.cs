/*
 * Shows one feed row as two colored texts plus a CanvasGroup whose alpha the feed drives. The
 * group and the object are cached for use every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class KillFeedWidget : MonoBehaviour {

	public Text killerText;
	public Text deadText;
	public Image wepImage;
	public CanvasGroup _canvas;

	private GameObject gObject;

	// Use this for initialization
	void Awake () {
		_canvas = gameObject.GetComponent<CanvasGroup>();

	}


	public void Display(string killer, string deadPlayer, Color killerColor, Color deadColor)
	{
		killerText.text = killer;
		deadText.text = deadPlayer;
		killerText.color = killerColor;
		deadText.color = deadColor;
	}

	/// <summary>
	/// The chat form recolors only the name text, so the message text keeps whatever color it last
	/// had.
	/// </summary>
	public void Display(string pName, string message, Color pColor)
	{
		killerText.text = pName;
		deadText.text = message;
		killerText.color = pColor;
	}

	/// <summary>
	/// Fetches the group lazily as well, so this also works if it is called before Awake has run.
	/// </summary>
	public CanvasGroup getCanvas()
	{
		if(_canvas == null)
		{
			_canvas = GetComponent<CanvasGroup>();
		}

		return _canvas;
	}

	public GameObject GetGameObject()
	{
		if(gObject == null)
		{
			gObject = gameObject;
		}

		return gObject;
	}

}
