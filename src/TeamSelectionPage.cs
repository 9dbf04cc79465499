/*
 * Team picker page that, while open, refreshes each team's head count against half the room size
 * once per second. A pick switches to a loading view and stops the refresh until a menu page event
 * brings the selection back. Open and Close pair both the repeating refresh and the page-event
 * subscription.
 */
using UnityEngine;
using OneShotMP;

public class TeamSelectionPage : Page {
	
	public enum PageState{Selection, Loading, None};
	public PageState pageState = PageState.None;


	/// <summary>
	/// Whole seconds of the last accepted pick. It starts at 0, so any pick made before 3 s of game
	/// time is ignored.
	/// </summary>
	int lastSelectionTime;

	public UnityEngine.GameObject loadingGO;
	public UnityEngine.GameObject selectionGO;
	public UnityEngine.UI.Text redCount;
	public UnityEngine.UI.Text blueCount;
	public override void Open(int index)
	{
		base.Open();
		SetState(PageState.Selection);
		InvokeRepeating("UpdateCount", 0f, 1f);
		Manager<GameMenu>.GetInstance().pageEvent += OnPageEvent;
		
	
		gameObject.SetActive(true);

	}
	
	public override void Close()
	{
		base.Close();
		CancelInvoke("UpdateCount");
		Manager<GameMenu>.GetInstance().pageEvent -= OnPageEvent;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// None hides both views, while Selection and Loading each show only their own.
	/// </summary>
	private void SetState(PageState _state)
	{
		pageState = _state;
		switch(_state)
		{
		case(PageState.Selection):
			loadingGO.SetActive(false);
			selectionGO.SetActive(true);
			break;
		case(PageState.Loading):
			loadingGO.SetActive(true);
			selectionGO.SetActive(false);
			break;
		case(PageState.None):
			loadingGO.SetActive(false);
			selectionGO.SetActive(false);
			break;
		default:break;
		}
	}

	/// <summary>
	/// Any page event while loading returns to selection and restarts the count refresh stopped by
	/// PickTeam.
	/// </summary>
	public override void OnPageEvent(int eventType)
	{
		if(pageState == PageState.Loading)
		{
			SetState(PageState.Selection);
			InvokeRepeating("UpdateCount", 0f, 1f);
		}
	}

	public void PickTeam(int choice)
	{
		// Picks within three seconds of the last one are ignored. A pick at 12.7 s stores 12, so
		// the next pick is accepted from 15.0 s.
		if(Time.time < lastSelectionTime + 3)
			return;

		// Loading first: on the master a full team's TeamFull runs at once and brings the
		// selection back.
		SetState(PageState.Loading);
		CancelInvoke("UpdateCount");

		MatchNetworkManager.GetInstance().SelectTeam(choice);
		lastSelectionTime = (int)Time.time;

	}

	private void UpdateCount()
	{
		int redC = MatchNetworkManager.GetInstance().GetPlayerInRedCount;
		int blueC = MatchNetworkManager.GetInstance().GetPlayerInBlueCount;

		// This is integer division, so a room of 9 shows a cap of 4 per team, as in "( 3 / 4 )".
		int maxC = MatchNetworkManager.GetInstance().GetMaxPlayers / 2;

		redCount.text = ("( "+ redC + " / " + maxC + " )");
		blueCount.text = "( "+ blueC + " / " + maxC + " )" ;


	}
}
