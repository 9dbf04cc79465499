/*
 * Menu page that shows a tutorial first. On Continue it moves straight to team selection if the
 * match manager is ready; otherwise it switches to a loading view and polls readiness from Update
 * once per second until it is.
 */
using UnityEngine;
using OneShotMP;

public class LoadingPage : Page
{
	public GameObject tuts;
	public GameObject load;

	private float lastCheckTime;
	bool check = false;
    public override void Open(int index = 0)
    {
		// Open clears any pending poll and starts the one-second window from now.
		check = false;
		lastCheckTime = Time.time;
		tuts.SetActive(true);
		load.SetActive(false);
        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

	public void Continue()
	{
		if(MatchNetworkManager.GetInstance().isReady)
		{
			 Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.TeamSelection, 0);
		}
		else
		{
			check = true;
			tuts.SetActive(false);
			load.SetActive(true);
		}
	}


	private void Update()
	{
		// The flag is set only by Continue, and the window counts from Open or from the last
		// check, so a Continue more than a second after Open is checked on the next frame.
		if(Time.time - lastCheckTime > 1f && check)
		{
			lastCheckTime = Time.time;
			
			if(MatchNetworkManager.GetInstance().isReady)
			{
				Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.TeamSelection, 0);
			}
		}
	}
}
