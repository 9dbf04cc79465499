/*
 * Fills one scoreboard row with name, kills and deaths, toggles the local player's marker, and
 * shows the row if it is hidden. DisableBoard hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerBoard : MonoBehaviour
{

	public Text playerName;
	public Text kills;
	public Text deaths;
	public GameObject isOwnerGO;


	public void UpdateBoard(string pName, int pKills, int pDeaths, bool isOwner)
	{
		playerName.text = pName;
		kills.text = pKills.ToString();
		deaths.text = pDeaths.ToString();
		isOwnerGO.SetActive(isOwner);

		if(!gameObject.activeInHierarchy)
			gameObject.SetActive(true);
	}

	public void DisableBoard()
	{
		gameObject.SetActive(false);
	}
}
