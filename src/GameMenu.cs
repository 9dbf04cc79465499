/*
 * Routes menu navigation. Serialized page entries are loaded once into a lookup by page type, and
 * OpenPage closes the current page before opening the requested one with an index. A crosshair
 * controller is set up when the manager wakes and exposes a static instance for showing the
 * crosshair, the hitmarker and the fire animation.
 */
using UnityEngine;
using System.Collections.Generic;
using GameMenuSpace;
using UnityEngine.UI;
using System;

[Serializable]
public class PageMenu {
	public Page page;
	public Pages pageType;

	public override string ToString ()
	{
		return pageType.ToString ();
	}
}

[Serializable]
public class CrosshairController{

	public GameObject crosshairGO;
	public GameObject HitmarkerGO;
	public MotionAnimator animator;

	public static CrosshairController instance;

	public void Init(){
		instance = this;
		ShowCrosshair (false);
		HitmarkerGO.SetActive (false);
	}
		
	public void ShowCrosshair(bool show){
		crosshairGO.SetActive (show);

		if (show) {
			animator.CrossFade ("Start", 0.1f, 0);
		} else {
			HitmarkerGO.SetActive (false);
		}
	}

	/// <summary>
	/// Turning the hitmarker off and then on re-enables it even while it is already shown, so
	/// whatever runs on enable starts again for each hit.
	/// </summary>
	public void ShowHitmarker(){
		HitmarkerGO.SetActive (false);
		HitmarkerGO.SetActive (true);
	}

	public void Shoot(){
		animator.CrossFade ("Fire", 0.1f, 0);
	}

}

public class GameMenu : Manager<GameMenu> {

	public List<PageMenu> allPageMenu;
	public CrosshairController crossHair;

	private Dictionary<Pages, Page> pageMenu;
	private Page currentPage;

	public delegate void voidEvent(int index);
	public event voidEvent pageEvent;

	#region Initialization
	protected override void ManagerAwake ()
	{
		crossHair.Init ();
	}

	/// <summary>
	/// Dictionary.Add throws if two entries share a page type. The serialized list is cleared and
	/// nulled afterwards, so this must run only once, which hasInit guards.
	/// </summary>
	void Init()
	{
		pageMenu = new Dictionary<Pages, Page>();

		for (int i = 0; i < allPageMenu.Count; i++) {
			allPageMenu [i].page.HardClose ();
			allPageMenu [i].page.Initialize ();
			pageMenu.Add (allPageMenu [i].pageType, allPageMenu[i].page);
		}

		allPageMenu.Clear ();
		allPageMenu = null;

		hasInit = true;
	}

	void Start()
	{
		if (!hasInit) {
			Init ();
		}

		MatchNetworkManager.GetInstance ().UpdateRoomScore += UpdateRoomScore;
	}

	void UpdateRoomScore()
	{
	}

	private bool hasInit;

	#endregion

	/// <summary>
	/// Initializes here in case this runs before Start. If the page type is not registered, the
	/// current page is still closed and nothing new opens.
	/// </summary>
	public void OpenPage(Pages page, int index = 0)
	{
		if (!hasInit) {
			Init ();
		}

		if (currentPage) {
			currentPage.Close ();
		}


		if (pageMenu.ContainsKey (page)) {
			currentPage = pageMenu [page];
			currentPage.Open (index);
		}
			
	}

	public void SetPageEvent(int eventType)
	{
		if (pageEvent != null) {
			pageEvent (eventType);
		}
	}


}
