using UnityEngine;

/// <summary>
/// Item shop opened before a level, or by a shop keeper during a run. The first tap on an item
/// buys it and the second sells it back, in the item's currency (1 gems, 2 social points).
/// </summary>
public class ShopMenu : Menu
{
	public tk2dSprite		avatar;
	public tk2dTextMesh		gems;
	public tk2dTextMesh		social;

	// Set in the scene.
	public int				threeSecondsPrice;
	public int				threeSecondsCurrency;
	public int				speedBoostPrice;
	public int				speedBoostCurrency;
	public int				babyMagnetPrice;
	public int				babyMagnetCurrency;
	public int				slowTrafficPrice;
	public int				slowTrafficCurrency;

	// Opened from the HUD during a run: Play and Back return to the run, and what is bought or sold counts in it at once.
	private bool			inGame;

	protected override void OnEnable()
	{
		base.OnEnable();
		setCoins();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			OnButtonBack();
	}

	/// <summary>
	/// Pauses the run and opens the shop over the HUD. The game stays paused while the shop is
	/// open, so a second call does nothing.
	/// </summary>
	public void OpenShopInGame()
	{
		if (!GameCtrl.IsRunning || GameCtrl.IsPaused)
			return;
		inGame = true;
		GameCtrl.IsPaused = true;
		menuManager.hud.Call(this);
	}

	public void OnThreeSeconds()
	{
		ShopItems items = GameCtrl.Instance.shopItems;
		items.threeSeconds = BuyOrSell(items.threeSeconds, threeSecondsPrice, threeSecondsCurrency);
	}

	public void OnSpeedBoost()
	{
		ShopItems items = GameCtrl.Instance.shopItems;
		items.speedBoost = BuyOrSell(items.speedBoost, speedBoostPrice, speedBoostCurrency);
		if (inGame)
			GameCtrl.Instance.items.speedBoost = items.speedBoost;
	}

	public void OnBabyMagnet()
	{
		ShopItems items = GameCtrl.Instance.shopItems;
		items.babyMagnet = BuyOrSell(items.babyMagnet, babyMagnetPrice, babyMagnetCurrency);
		if (inGame)
			GameCtrl.Instance.items.babyMagnet = items.babyMagnet;
	}

	public void OnSlowTraffic()
	{
		ShopItems items = GameCtrl.Instance.shopItems;
		items.slowTraffic = BuyOrSell(items.slowTraffic, slowTrafficPrice, slowTrafficCurrency);
		if (inGame)
			GameCtrl.Instance.items.slowTraffic = items.slowTraffic;
	}

	public void OnMoreGems()
	{
		Call(menuManager.gemShop);
	}

	/// <summary>
	/// Builds the selected level with its music and starts the run; opened during a run, it goes
	/// back to it instead.
	/// </summary>
	public void OnButtonPlay()
	{
		if (inGame)
		{
			OnButtonBack();
			return;
		}
		GameCtrl game = GameCtrl.Instance;
		LevelData data = game.levels.list[game.selectedLevel];
		game.level.Create(data);
		menuManager.SwitchLevelMusicTo(data.style);
		SwitchTo(menuManager.hud);
		game.StartGame();
	}

	public void OnButtonBack()
	{
		// During a run this returns to the HUD, whose OnReturn unpauses it.
		inGame = false;
		Return();
	}

	/// <summary>
	/// Returns whether the item is owned afterwards; a refused buy leaves it not owned.
	/// </summary>
	private bool BuyOrSell(bool owned, int price, int currency)
	{
		GameCtrl game = GameCtrl.Instance;
		if (owned)
			owned = !game.SellItem(price, currency);
		else
			owned = game.BuyItem(price, currency);
		setCoins();
		return owned;
	}

	private void setCoins()
	{
		gems.text = GameCtrl.Instance.Gems.ToString();
		social.text = GameCtrl.Instance.SocialPoints.ToString();
	}
}
