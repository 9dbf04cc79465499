/*
 * Page that shows and hides itself; its Spawn button asks the match manager to spawn the player.
 */
using UnityEngine;
using OneShotMP;

public class SpawnPage : Page {

 public override void Open(int index)
    {
        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }
	
	public void Spawn()
	{
		MatchNetworkManager.GetInstance().SpawnPlayer();
	}
}
