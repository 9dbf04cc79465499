/*
 * Fills a menu page with the user's name, level, gem and coin counts from UserManager. Open writes
 * the current values, then subscribes to currency updates so the texts stay current. Close
 * unsubscribes before hiding the page.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainPage : Page {

	public Text coinText;
	public Text gemText;

	public Text userNameText;
	public Text userLevel;

	public override void Open(int index = 0)
	{
		QuickCurrencyUpdate ();
		UpdateUser ();

		// Each Open adds this handler again, so it must be paired with the removal in Close.
		UserManager.onUpdateCurrency+=UpdateCurrency;
		gameObject.SetActive (true);
	}
	public override void Close(){
		UserManager.onUpdateCurrency-=UpdateCurrency;
		gameObject.SetActive (false);
	}

	void QuickCurrencyUpdate()
	{
		UpdateCurrency ("GM",false);
		UpdateCurrency ("CO",false);
	}

	public void OpenPanel(int pages)
	{
		// The int is cast to a MainMenu.Pages value, so it must match that enum's numbering.
		MainMenu.Pages pageEnum = (MainMenu.Pages)pages;
		Manager<MainMenu>.GetInstance().OpenPage(pageEnum);
	}

	void UpdateUser()
	{
		userNameText.text = Manager<UserManager> .GetInstance().UserName;
		userLevel.text = Manager<UserManager>.GetInstance ().Level.ToString ();
	}

	/// <summary>
	/// Only "GM" and "CO" change a text. Any other code leaves both texts as they are.
	/// </summary>
	void UpdateCurrency(string currency, bool increase)
	{
		if (currency == "GM") 
		{
			gemText.text = Manager<UserManager> .GetInstance().Gem.ToString ();
		}
		else if (currency == "CO") 
		{
			coinText.text = Manager<UserManager> .GetInstance().Coin.ToString ();
		}
	}
}
