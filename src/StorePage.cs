/*
 * Store page where logged-in users trade gems for coins in fixed packs. BuyCoin(int) records the
 * chosen pack and opens a confirmation popup. Its callback, the private BuyCoin, checks the gem
 * balance, shows a waiting popup, then removes gems and adds coins through the user manager. The
 * currency handler refreshes labels and dismisses the waiting popup; the failure handler dismisses
 * it and shows an error. Both handlers are attached only between Open and Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorePage : Page
{
	public class CoinEntity
	{
		/// <summary>
		/// Every constructor call replaces these defaults.
		/// </summary>
		public int gemCost = 65;
		public int coinAmount = 65;

		public CoinEntity(int cost, int amount)
		{
			gemCost = cost;
			coinAmount = amount;
		}
	}

	public class CoinBuyType
	{
		/// <summary>
		/// Six fixed packs, given as gem cost then coin amount. Larger packs give more coins per
		/// gem: 60 gems give 1200 coins (20 each), while 2000 give 60000 (30 each).
		/// </summary>
		public static CoinEntity coin0 = new CoinEntity(60, 1200);
		public static CoinEntity coin1 = new CoinEntity(125, 2500);
		public static CoinEntity coin2 = new CoinEntity(250, 6000);
		public static CoinEntity coin3 = new CoinEntity(500, 13500);
		public static CoinEntity coin4 = new CoinEntity(1000, 28500);
		public static CoinEntity coin5 = new CoinEntity(2000, 60000);


		/// <summary>
		/// Returns the coin amount of packs 0 to 5, or -1 for any other index; this is the number
		/// shown in the confirm prompt.
		/// </summary>
		public static int getCost(int index)
		{
			switch (index)
			{
				case 0:
					return coin0.coinAmount;
				case 1:
					return coin1.coinAmount;
				case 2:
					return coin2.coinAmount;
				case 3:
					return coin3.coinAmount;
				case 4:
					return coin4.coinAmount;
				case 5:
					return coin5.coinAmount;
				default:
					return -1;
			}
		}
	}

	#region UI Elements
	public Text coinText;
	public Text gemText;
	#endregion

	/// <summary>
	/// Stays -1 until BuyCoin(int) stores the chosen pack; the confirm callback reads it.
	/// </summary>
	private int coinIndex = -1;


	public override void Open(int index = 0)
	{
		QuickCurrencyUpdate();

		UserManager.onUpdateCurrency += UpdateCurrency;
		UserManager.onUpdateCurrencyFail += FailUpdateCurrency;

		gameObject.SetActive(true);
	}

	public override void Close()
	{
		UserManager.onUpdateCurrency -= UpdateCurrency;
		UserManager.onUpdateCurrencyFail -= FailUpdateCurrency;

		gameObject.SetActive(false);
	}

	private void UpdateCurrency(string currency, bool increase)
	{
		if (currency == "GM")
		{
			gemText.text = Manager<UserManager>.GetInstance().Gem.ToString();
		}
		else if (currency == "CO")
		{
			coinText.text = Manager<UserManager>.GetInstance().Coin.ToString();
		}

		// A gem decrease, such as spending gems on coins, leaves the waiting popup up. Coin
		// changes and gem increases dismiss it.
		if (currency == "GM" && !increase)
		{
			return;
		}

		Manager<MainMenu>.GetInstance().ShowPopUp(string.Empty, false);
	}
	private void FailUpdateCurrency()
	{
		Manager<MainMenu>.GetInstance().ShowPopUp(string.Empty, false);
		Manager<MainMenu>.GetInstance().OpenPopUp("An Error Occurred");
	}
	private void QuickCurrencyUpdate()
	{
		// The "CO" call also passes through the popup dismissal in UpdateCurrency.
		UpdateCurrency("GM", false);
		UpdateCurrency("CO", false);
	}

	private void BuyCoin()
	{
		// Stays false if the gem check fails or coinIndex is outside 0 to 5; both cases report not
		// enough gem.
		bool hasBought = false;
		if (coinIndex == 0)
		{
			if (Manager<UserManager>.GetInstance().canBuyWithGem(CoinBuyType.coin0.gemCost))
			{
				// The waiting popup appears before the currency calls. The currency or failure
				// handler dismisses it later.
				Manager<MainMenu>.GetInstance().ShowPopUp("Getting Coins...", true);
				Manager<UserManager>.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin0.gemCost);
				Manager<UserManager>.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin0.coinAmount);
				hasBought = true;
			}
		}
		else if (coinIndex == 1)
		{
			if (Manager<UserManager>.GetInstance().canBuyWithGem(CoinBuyType.coin1.gemCost))
			{
				Manager<MainMenu>.GetInstance().ShowPopUp("Getting Coins...", true);
				Manager<UserManager>.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin1.gemCost);
				Manager<UserManager>.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin1.coinAmount);
				hasBought = true;
			}
		}
		else if (coinIndex == 2)
		{
			if (Manager<UserManager>.GetInstance().canBuyWithGem(CoinBuyType.coin2.gemCost))
			{
				Manager<MainMenu>.GetInstance().ShowPopUp("Getting Coins...", true);
				Manager<UserManager>.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin2.gemCost);
				Manager<UserManager>.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin2.coinAmount);
				hasBought = true;
			}
		}
		else if (coinIndex == 3)
		{
			if (Manager<UserManager>.GetInstance().canBuyWithGem(CoinBuyType.coin3.gemCost))
			{
				Manager<MainMenu>.GetInstance().ShowPopUp("Getting Coins...", true);
				Manager<UserManager>.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin3.gemCost);
				Manager<UserManager>.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin3.coinAmount);
				hasBought = true;
			}
		}
		else if (coinIndex == 4)
		{
			if (Manager<UserManager>.GetInstance().canBuyWithGem(CoinBuyType.coin4.gemCost))
			{
				Manager<MainMenu>.GetInstance().ShowPopUp("Getting Coins...", true);
				Manager<UserManager>.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin4.gemCost);
				Manager<UserManager>.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin4.coinAmount);
				hasBought = true;
			}
		}
		else if (coinIndex == 5)
		{
			if (Manager<UserManager>.GetInstance().canBuyWithGem(CoinBuyType.coin5.gemCost))
			{
				Manager<MainMenu>.GetInstance().ShowPopUp("Getting Coins...", true);
				Manager<UserManager>.GetInstance().removeVirtualCurrency("GM", CoinBuyType.coin5.gemCost);
				Manager<UserManager>.GetInstance().addVirtualCurrency("CO", CoinBuyType.coin5.coinAmount);
				hasBought = true;
			}
		}

		if (!hasBought)
		{
			Manager<MainMenu>.GetInstance().OpenPopUp("Not enough gem");
		}
	}

	public void BuyCoin(int buyType)
	{
		// Guests get a message, and coinIndex is left unchanged.
		if (AuthManager.isGuest)
		{
			Manager<MainMenu>.GetInstance().OpenPopUp("Must be logged in to buy Coins");
			return;
		}

		coinIndex = buyType;

		int _costAmount = CoinBuyType.getCost(buyType);
		// Passes the private overload as the confirm callback, so gems move only after the user
		// confirms. For example, type 2 prompts "Buy 6000 coin?".
		Manager<MainMenu>.GetInstance().OpenPopUp("Buy " + _costAmount + " coin?", BuyCoin);
	}
	public void BuyGem(int buyType)
	{
		if (AuthManager.isGuest)
		{
			Manager<MainMenu>.GetInstance().OpenPopUp("Must be logged in to buy Gems");
			return;
		}
	}
}
