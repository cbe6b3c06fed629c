/*
 * Runs the shop menu, which has three tabs: power-ups bought with Mythions, customization, and
 * real-money currency bundles. OnEnable builds the per-tab item and scroll-list arrays, then
 * selects the power-up tab. That fills its rows through a per-row callback, after which
 * UpdateItems refreshes counts and toggles and turns row 0 into a free-video slot. Each frame,
 * Update consumes the static videoWatched flag to grant an ad reward and refreshes the countdown
 * on row 0 of the power-up or currency tab. Currency rows are added by UpdateCurrencies once
 * ProductManager.skuDetails has loaded, with a free-video entry placed first.
 */
using System;
using System.Collections.Generic;
using Parse;
using Soldevia;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using OnePF;
using Image = UnityEngine.UI.Image;

public class ItemsMenu: TabbedMenu
{
	/// <summary>
	/// Indexed by Tab value: 0 power-ups, 1 customization, 2 currencies, filled from Lists.Instance
	/// by InitializeLists.
	/// </summary>
	private List<Item>[] availableItems;
	/// <summary>
	/// Same indexing as availableItems, but slot 1 is set to null, so only the power-up and
	/// currency tabs have a list here.
	/// </summary>
	private ScrollRectList[] scrollLists;
	[SerializeField]
	private FittingRoom fittingRoom;

	/// <summary>
	/// Static flag raised outside this class. Update grants the reward once and clears it, so the
	/// reward goes to whichever tab is active in that frame.
	/// </summary>
	public static bool videoWatched = false;

	private void Update()
	{
		if (ItemsMenu.videoWatched)
		{
			GiveVideoReward();
			ItemsMenu.videoWatched = false;
		}

		if (gameObject.activeInHierarchy)
		{
			// Only these two tabs carry a free-video row with a countdown in row 0.
			if (activeTab == (int)Tab.POWERUPS || activeTab == (int)Tab.CURRENCIES)
			{
				DateTime lastFreeAdShown = DateTime.Now;
				DateTime nextFreeAd = DateTime.Now;

				if (activeTab == (int)Tab.POWERUPS)
				{
					// The stored timestamp is the DateTime.Now.ToString() string written by
					// GiveVideoReward, parsed back here. The power-up interval is added in minutes
					// and the currency interval in hours.
					lastFreeAdShown = Convert.ToDateTime(Soldevia.PlayerPrefs.GetFreePowerUpAdShown());
					nextFreeAd = lastFreeAdShown.AddMinutes(GameSettings.FREE_POWERUP_VIDEO_INTERVAL);
				}
				else if (activeTab == (int)Tab.CURRENCIES)
				{
					lastFreeAdShown = Convert.ToDateTime(Soldevia.PlayerPrefs.GetFreeCurrencyAdShown());
					nextFreeAd = lastFreeAdShown.AddHours(GameSettings.FREE_CURRENCY_VIDEO_INTERVAL);
				}

				Transform itemPanel = scrollLists[activeTab].Panel;
				// With no rows yet, for example a currency list before its SKUs load, nothing is
				// updated.
				if (itemPanel != null && itemPanel.childCount > 0)
				{
					if (DateTime.Now < nextFreeAd)
					{
						TimeSpan timeUntilNextFreeAd = nextFreeAd - DateTime.Now;

						// Pads each part to two digits by prefixing "0" and keeping the last two
						// characters: Hours 5 gives "05" and stays "05"; Hours 12 gives "012" and
						// becomes "12".
						string hours = ("0" + timeUntilNextFreeAd.Hours).Substring(("0" + timeUntilNextFreeAd.Hours).Length - 2);
						string minutes = ("0" + timeUntilNextFreeAd.Minutes).Substring(("0" + timeUntilNextFreeAd.Minutes).Length - 2);
						string seconds = ("0" + timeUntilNextFreeAd.Seconds).Substring(("0" + timeUntilNextFreeAd.Seconds).Length - 2);
						itemPanel.GetChild(0).Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text = string.Format("{0}:{1}:{2}", hours, minutes, seconds);
					}
					else
					{
						itemPanel.GetChild(0).Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text = "FREE";
					}

					Button buyButton = itemPanel.GetChild(0).FindChild("ItemBuyButton").GetComponent<Button>();
					// Uses a strict comparison, so the button stays disabled until the current
					// time passes nextFreeAd.
					buyButton.interactable = (DateTime.Now > nextFreeAd);
				}
			}
		}
	}

	public void InitializeLists()
	{
		// Rebuilt on every call. This runs from OnEnable, and lazily from UpdateFreeCurrencyItem
		// when scrollLists is still null.
		availableItems = new List<Item>[3];
		availableItems[0] = Lists.Instance.powerUpsList;
		availableItems[1] = Lists.Instance.customizationItemsList;
		availableItems[2] = Lists.Instance.currenciesList;

		scrollLists = new ScrollRectList[3];
		// tabContent is inherited from TabbedMenu. No ScrollRectList is taken for the
		// customization tab.
		scrollLists[0] = tabContent[0].GetComponent<ScrollRectList>();
		scrollLists[2] = tabContent[2].GetComponent<ScrollRectList>();
		scrollLists[1] = null;
	}

	/// <summary>
	/// Returns true only when the price was paid from the Mythion balance. Otherwise it offers a
	/// real-money bundle covering the shortfall and returns false; that purchase goes through
	/// ProductManager.Purchase from the popup.
	/// </summary>
	public bool BuyItem(Item itemToBuy)
	{
		// A balance equal to the price is enough: 100 Mythions buys a 100-Mythion item and leaves
		// 0.
		if (Soldevia.PlayerPrefs.Mythions >= itemToBuy.Price)
		{
			Soldevia.PlayerPrefs.AddItemCount(itemToBuy, 1);
			Soldevia.PlayerPrefs.DeleteMythions(itemToBuy.Price);
			// Resets the run's starting Mythion count to the balance left after the purchase.
			PlayerRunStats.startMythions = Soldevia.PlayerPrefs.Mythions;
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.ItemPurchase);
			// Refreshes rows on the active tab; UpdateItems acts only on the power-up tab.
			UpdateItems(activeTab);
			AnalyticsManager.Instance.SendAnalytic("MythionSpent", "Mythions", itemToBuy.Price);

			if (itemToBuy.type == Item.Type.PowerUp)
			{
				AnalyticsManager.Instance.SendAnalytic("PowerUpBought", "PowerUp", itemToBuy.Name);
			}
			else if (itemToBuy.type == Item.Type.Customization)
			{
				AnalyticsManager.Instance.SendAnalytic("ClothingBought", "CustomizationItem", itemToBuy.Name);
			}

			return true;
		}
		else
		{
			fittingRoom.ShowEve(false);
			// Missing Mythions
			int missingMythions = itemToBuy.Price - Soldevia.PlayerPrefs.Mythions;
			SkuDetails smallestBundle = ProductManager.Instance.GetSmallestBundle(missingMythions, RewardSystem.RewardType.Mythion);

			// no suitable bundle found, display 
			if (smallestBundle == null)
			{
				// A null bundle is reported as a connection problem, and only when no other popup
				// is open, so repeated presses don't stack popups.
				if (Popup.PopupCount == 0)
				{
					Popup popup = new Popup("No internet connection", "Please check your internet connection and try again", "OK");
				}

				return false;
			}

			// display popup
			Popup purchasePopup = new Popup("Oh no!", "You are missing " + missingMythions + " Mythions.\nBuy " + smallestBundle.Description + " for " + smallestBundle.Price + "?", "Buy", ProductManager.Instance.Purchase, smallestBundle.Sku, "No thanks", "Textures/George2");
			return false;
		}
	}

	public void BuyItem(int itemIndex, int actTab)
	{
		// actTab selects the list in availableItems and itemIndex the row within it. Power-up rows
		// always pass tab 0.
		Item itemToBuy = availableItems[actTab][itemIndex];

		BuyItem(itemToBuy);
	}

	public void EnableItem(bool enabled, int itemIndex)
	{
		if (activeTab == (int)Tab.POWERUPS)
		{
			// On the power-up tab, whichever row's toggle changed becomes the stored active
			// power-up; rows are then refreshed.
			Soldevia.PlayerPrefs.SetActivePowerUp(availableItems[activeTab][itemIndex]);

			// Power up is enabled for the first time
			if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.CustomizationTab))
			{
				// The two-step guide keeps starting on each equip until the CustomizationTab guide
				// text has been recorded as shown.
				UIGuideHandler.Instance.StartGuideFlow(new int[] { (int)UIGuideHandler.GuideTexts.UsePowerUp, (int)UIGuideHandler.GuideTexts.CustomizationTab }, 1f);
			}
		}

		UpdateItems(activeTab);
	}

	protected override void OnTabSelected(int selectedMenu)
	{
		// Only the power-up tab is built by InitializeShopPanel. Currency rows come from
		// UpdateCurrencies, and their free row is refreshed just below.
		InitializeShopPanel((Tab)selectedMenu);
		if (selectedMenu == (int)Tab.CURRENCIES)
		{
			UpdateFreeCurrencyItem();
		}

		if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.CustomizationInform) && selectedMenu == (int)Tab.CUSTOM)
		{
			// Recorded only together with the first showing of the customization guide.
			Soldevia.PlayerPrefs.PlayerOpenedCustomization = true;
			UIGuideHandler.Instance.StartGuideFlow(new int[] { (int)UIGuideHandler.GuideTexts.CustomizationInform });	// Customization item open
		}
	}

	// Use this for initialization
	void OnEnable()
	{
		if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
		{
			// In the level scene, ambient and outdoor lighting snap to their defaults with a
			// zero-length transition.
			EffectManager.Instance.ChangeAmbientLight(EffectManager.Instance.defaultAmbientLightSettings, 0.0f);
			EffectManager.Instance.ChangeOutdoorLight(EffectManager.Instance.defaultOutdoorLightSettings, 0.0f);
		}

		Soldevia.PlayerPrefs.PlayerOpenedShop = true;

		Transform continueMainMenuButtons = transform.FindChild("ContinueToRunButtons");
		// The continue-to-run buttons are hidden while the menu-select buttons are active.
		continueMainMenuButtons.gameObject.SetActive(!MenuManager.Instance.IsMenuSelectButtonsActive());
		InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.CurrencyCounters, true);
		InGameGUI.realTimeCurrencyUpdate = true;

		// The player counts as in play when alive, or when in the level scene with the level not
		// completed. In play shows the main-menu button; otherwise the back button.
		bool inPlay = PlayerController.IsAlive == PlayerController.LiveState.Alive || (!PlayerRunStats.levelCompleted && SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level);

		Transform mainButton = continueMainMenuButtons.FindChild("MainMenuButton");
		Transform backButton = continueMainMenuButtons.FindChild("BackButton");

		if (mainButton != null && backButton != null)
		{
			mainButton.gameObject.SetActive(inPlay);
			backButton.gameObject.SetActive(!inPlay);
		}

		// Lists must exist before the power-up tab is selected, because building that panel
		// indexes availableItems and scrollLists.
		InitializeLists();
		SimulateTabPress((int)Tab.POWERUPS);


		if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.BuyAndEquipPowerUp))
		{
			int[] ids = new int[] { (int)UIGuideHandler.GuideTexts.Mythions, (int)UIGuideHandler.GuideTexts.PowerUps, (int)UIGuideHandler.GuideTexts.BuyAndEquipPowerUp };
			// When the balance is below the Mythion magnet's price, the guide starts with the
			// NotEnoughMythions text.
			if (Soldevia.PlayerPrefs.Mythions < Lists.Instance.GetItemByID((int)Item.ID.MYTHION_MAGNET, Item.Type.PowerUp).Price)
			{
				ids = new int[] { (int)UIGuideHandler.GuideTexts.NotEnoughMythions, (int)UIGuideHandler.GuideTexts.Mythions, (int)UIGuideHandler.GuideTexts.PowerUps, (int)UIGuideHandler.GuideTexts.BuyAndEquipPowerUp };
			}

			UIGuideHandler.Instance.StartGuideFlow(ids);
		}

		// Make sure button is active
		MenuManager.Instance.ShowSettingsMenuButton();

		SettingsMenu settingsMenu = (SettingsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Settings);
		settingsMenu.ToggleRestoreButton(Facebook.Unity.FB.IsLoggedIn);   // Show 'Restore' button if user is logged in
	}

	public void LoadLevel()
	{
		// Restores normal time scale before the fade, so a paused game animates again;
		// LoadLevelDelayed runs as the fade's callback.
		Time.timeScale = 1.0f;
		EffectManager.Instance.FadeWhiteIn(0.2f, true, LoadLevelDelayed);
	}

	public void LoadLevelDelayed(bool temp)
	{
		// There are three paths. A daily dare stores today's date and marks the challenge active.
		// Any other challenge is activated by its ObjectId. With no challenge, difficulty and run
		// stats are reset and the loading screen opens for Cloud.Instance.levelName.
		EnvironmentState.Stall(false);

		if (Cloud.Instance.challengeData != null)
		{
			if (Cloud.Instance.dailyDare)
			{
				Soldevia.PlayerPrefs.SetDailyDarePlayed(DateTime.Today);
				Cloud.Instance.challengeSetActive = true;
			}
			else
			{
				Cloud.Instance.SetChallengeActive(Cloud.Instance.challengeData.ObjectId);
			}
		}
		else
		{
			Difficulty.Instance.Reset();
			PlayerRunStats.ResetRunStats();
			LoadingScreen.enterToLoadingScreen("Level", Cloud.Instance.levelName);
		}
	}

	public void WatchVideoFreeStuff()
	{
		// No reward is given here; it is granted in Update once videoWatched is set.
		Ads.ShowVideoAd();
	}

	private void GiveVideoReward()
	{
		// The reward depends on the tab active when the flag is seen. Both branches store the
		// current time as the new last-shown timestamp, which restarts the countdown parsed in
		// Update and the free-row updates.
		if (activeTab == (int)Tab.POWERUPS)
		{
			Soldevia.PlayerPrefs.SetFreePowerUpAdShown(DateTime.Now.ToString());
			AnalyticsManager.Instance.SendAnalytic("AdWatchedPowerUp");

			// One of each of the four power-ups per watched video.
			RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.MythionMagnet, 1);
			RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.FlashFreeze, 1);
			RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.WingedLeap, 1);
			RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.Ghostform, 1);

			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.ItemPurchase);
		}
		else if (activeTab == (int)Tab.CURRENCIES)
		{
			Soldevia.PlayerPrefs.SetFreeCurrencyAdShown(DateTime.Now.ToString());
			AnalyticsManager.Instance.SendAnalytic("AdWatchedCurrency");

			RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.StoryFragment, GameSettings.FREE_STORYFRAGMENT_VIDEO_AMOUNT);
			RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.Mythion, GameSettings.FREE_MYTHION_VIDEO_AMOUNT);

			UpdateFreeCurrencyItem();
		}

		UpdateItems(activeTab);
	}

	#region Item panel
	/// <summary>
	/// Values double as indices into availableItems, scrollLists and tabContent.
	/// </summary>
	private enum Tab { POWERUPS, CUSTOM, CURRENCIES };

	private void InitializeShopPanel(Tab panel, bool updateCustomInfo = true)
	{
		// Only the power-up tab is built here; every other tab returns at once.
		if (panel != Tab.POWERUPS)
		{
			return;
		}

		int tabIndex = (int) panel;

		// On child's selection, show preview of the selected item
		List<Item> items = availableItems[tabIndex];
		if (items == null || scrollLists[tabIndex] == null)
		{
			return;
		}

		// SetItems takes objects, so the Item list is converted element by element, and the
		// callback fills each row. UpdateItems then applies counts and rewrites row 0 as the free
		// slot.
		scrollLists[tabIndex].SetItems(items.ConvertAll(o => (object)o),
			scrollItem =>
			{
				UpdatePowerUpItemContainer(scrollLists[tabIndex], scrollItem);
			});

		UpdateItems(tabIndex);
	}

	/// <summary>
	/// Fills one power-up row with its text, price, icon, buy handler and equip handler. Listeners
	/// are removed first so that refilling a row does not add handlers on top of earlier ones.
	/// </summary>
	void UpdatePowerUpItemContainer(ScrollRectList list, ScrollRectList.ScrollItem listItem)
	{
		Transform itemContainer             = listItem.container;
		Item item                         = listItem.item as Item;
		int itemIndex                       = listItem.listIndex;

		itemContainer.FindChild("ItemName").GetComponent<Text>().text =
			item.Name;
		itemContainer.FindChild("ItemDescription").GetComponent<Text>().text =
			item.Description;
		itemContainer.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text =
			item.Price.ToString();

		Button buyButton = itemContainer.FindChild("ItemBuyButton").GetComponent<Button>();
		buyButton.onClick.RemoveAllListeners();
		buyButton.interactable = true;

		Toggle equipToggle = itemContainer.FindChild("ItemEquipToggle").GetComponent<Toggle>();
		equipToggle.onValueChanged.RemoveAllListeners();

		// is an in game purchasable item
		if (item.id != GameSettings.JUMP_POWERUP_ID)
		{
			buyButton.onClick.AddListener(() =>
			{
				BuyItem(itemIndex, 0);
			});
		}

		itemContainer.FindChild("ItemIcon").FindChild("Background").GetComponent<Image>().sprite = item.Icon;

		if (item.type == Item.Type.PowerUp)
		{
			equipToggle.group = list.Panel.GetComponent<ToggleGroup>();

			// Checked only when the item is the stored active power-up and has a count above 0.
			// isOn is set before the listener is attached, so this does not call EnableItem.
			if (Soldevia.PlayerPrefs.GetActivePowerUp() != null &&
				item.id == Soldevia.PlayerPrefs.GetActivePowerUp().id &&
				item.Count > 0)
			{
				equipToggle.isOn = true;
			}
			else
			{
				equipToggle.isOn = false;
			}
		}
		equipToggle.onValueChanged.AddListener((on) =>
		{
			EnableItem(on, itemIndex);
		});

		itemContainer.gameObject.SetActive(true);
	}

	/// <summary>
	/// Matches the row's string against the loaded SkuDetails. A row with no match, such as the
	/// "freecurrency" entry, is left untouched for UpdateFreeCurrencyItem.
	/// </summary>
	void UpdateCurrencyItemContainer(ScrollRectList list, ScrollRectList.ScrollItem scrollItem)
	{
		Transform itemContainer = scrollItem.container;
		string sku = scrollItem.item as string;

		foreach (SkuDetails skuDetail in ProductManager.skuDetails)
		{
			if (!skuDetail.Sku.Equals(sku))
			{
				continue;
			}

			string itemTitle = string.Empty;
			// Cuts the title before its first '(': "500 Mythions (Game)" becomes "500 Mythions ".
			// A title without a bracket is kept whole.
			int bracketIndex = skuDetail.Title.IndexOf('(');
			if (bracketIndex == -1)
			{
				bracketIndex = skuDetail.Title.Length;
			}
			itemTitle = skuDetail.Title.Substring(0, bracketIndex);

			itemContainer.FindChild("ItemName").GetComponent<Text>().text =
				itemTitle;
			itemContainer.FindChild("ItemDescription").GetComponent<Text>().text =
				skuDetail.Description;
			itemContainer.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text =
				skuDetail.Price;
			itemContainer.Find("ItemBuyButton/ItemButtonContent/MythCoin").gameObject.SetActive(false);
			itemContainer.FindChild("ItemIcon").FindChild("Background").GetComponent<Image>().sprite = ProductManager.Instance.skuSprites[skuDetail.Sku];
			itemContainer.FindChild("ItemIcon").FindChild("ItemQuantity").gameObject.SetActive(false);

			Button buyButton = itemContainer.FindChild("ItemBuyButton").GetComponent<Button>();
			buyButton.onClick.RemoveAllListeners();

			buyButton.onClick.AddListener(() =>
			{
				ProductManager.Instance.Purchase(skuDetail.Sku);
			});

			// Stops at the first matching SKU.
			return;
		}
	}

	/// <summary>
	/// Updates item counts, buttons and their states
	/// </summary>
	void UpdateItems(int container)
	{
		// Only the power-up tab has rows refreshed here.
		if (container != (int)Tab.POWERUPS)
		{
			return;
		}

		// Update items in the panel
		for (int itemIndex = 0; itemIndex < scrollLists[container].ScrollItems.Count; ++itemIndex)
		{
			ScrollRectList.ScrollItem listItem = scrollLists[container].ScrollItems[itemIndex];
			Transform itemContainer = listItem.container;
			Item item = listItem.item as Item;

			UpdateItemCountAndAlpha(item, itemContainer);

			Toggle equipToggle = itemContainer.FindChild("ItemEquipToggle").GetComponent<Toggle>();

			//Update Buying customization item buyButton
			if (item.type == Item.Type.Customization && item.Count != 0)
			{
				itemContainer.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text = "Owned";
				itemContainer.Find("ItemBuyButton/ItemButtonContent/MythCoin").gameObject.SetActive(false);

				Button buyButton = itemContainer.FindChild("ItemBuyButton").GetComponent<Button>();
				buyButton.interactable = false;
			}

			// An owned count of 0 disables the equip toggle, so an empty power-up can't be
			// equipped.
			if (item.Count == 0)
			{
				equipToggle.interactable = false;
			}
			else
			{
				equipToggle.interactable = true;
			}
		}

		// Runs last, so its row-0 settings override those made in the loop.
		UpdateFreePowerUpItem();
	}

	private void UpdateItemCountAndAlpha(Item item, Transform itemContainer)
	{
		// Customization items are skipped. A count of 0 dims the icon and quantity to half alpha,
		// except for the jump power-up, which stays opaque.
		if (item.type != Item.Type.Customization)
		{
			Text quantity = itemContainer.FindChild("ItemIcon/ItemQuantity").GetComponent<Text>();
			Image itemSprite = itemContainer.FindChild("ItemIcon/Background").GetComponent<Image>();

			quantity.text = (item.Count).ToString();
			Color itemSpriteColor = itemSprite.color;
			Color quantityColor = quantity.color;

			if (item.Count == 0 && item.id != GameSettings.JUMP_POWERUP_ID)
			{
				itemSpriteColor.a = 0.5f;
				quantityColor.a = 0.5f;
			}
			else
			{
				itemSpriteColor.a = 1f;
				quantityColor.a = 1f;
			}

			itemSprite.color = itemSpriteColor;
			quantity.color = quantityColor;
		}
	}

	#endregion

	public override void CloseMenu()
	{
		// In the level scene, closing leads to the main menu through InGameGUI. In the main menu,
		// the shop toggle in the menu-select buttons is unchecked before the base close.
		if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
		{
			InGameGUI.Instance.GoToMainMenu();
		}
		else	// Going back in main menu
		{
			Toggle shopButton = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.MenuSelectButtons).
				transform.FindChild("ItemsButton").GetComponent<Toggle>();
			shopButton.isOn = false;
			base.CloseMenu();
		}
	}

	public void UpdateCurrencies()
	{
		// not loaded yet. abort.
		if (ProductManager.skuDetails == null)
		{
			return;
		}

		tabContent[(int)Tab.CURRENCIES].transform.FindChild("LoadingShop").gameObject.SetActive(false);

		UpdateFreeCurrencyItem();
		List<string> skus = new List<string>(ProductManager.Instance.skus);
		// Placeholder entry at index 0 that matches no SkuDetails, so row 0 is left for the
		// free-video slot.
		skus.Insert(0, "freecurrency");

		scrollLists[(int)Tab.CURRENCIES].AddItems(skus.ConvertAll(o => (object)o),
			scrollItem =>
			{
				UpdateCurrencyItemContainer(scrollLists[(int)Tab.CURRENCIES], scrollItem);
			});
	}

	private void UpdateFreeCurrencyItem()
	{
		// May run before OnEnable has built the lists, for example via UpdateCurrencies, so they
		// are created on demand.
		if (scrollLists == null)
		{
			InitializeLists();
		}

		Transform currencyPanel = scrollLists[(int)Tab.CURRENCIES].Panel.transform;
		Transform itemContainer = currencyPanel.childCount > 0 ? currencyPanel.GetChild(0) : null;
		// Nothing is shown until both a row exists and the SKU details have loaded.
		if (itemContainer == null || ProductManager.skuDetails == null)
		{
			return;
		}

		DateTime lastFreeAdShown = Convert.ToDateTime(Soldevia.PlayerPrefs.GetFreeCurrencyAdShown());
		DateTime nextFreeAd = lastFreeAdShown.AddHours(GameSettings.FREE_CURRENCY_VIDEO_INTERVAL);

		TimeSpan timeUntilNextFreeAd = nextFreeAd - DateTime.Now;

		string hours = ("0" + timeUntilNextFreeAd.Hours).Substring(("0" + timeUntilNextFreeAd.Hours).Length - 2);
		string minutes = ("0" + timeUntilNextFreeAd.Minutes).Substring(("0" + timeUntilNextFreeAd.Minutes).Length - 2);
		string seconds = ("0" + timeUntilNextFreeAd.Seconds).Substring(("0" + timeUntilNextFreeAd.Seconds).Length - 2);

		itemContainer.FindChild("ItemName").GetComponent<Text>().text = "Free currency";
		// The two description fields show the story-fragment and Mythion amounts granted per
		// video.
		itemContainer.FindChild("ItemDescription").GetComponent<Text>().text = GameSettings.FREE_STORYFRAGMENT_VIDEO_AMOUNT.ToString();
		itemContainer.FindChild("ItemDescription (1)").GetComponent<Text>().text = GameSettings.FREE_MYTHION_VIDEO_AMOUNT.ToString();

		// Label reads FREE only once the current time is strictly past the interval.
		if (DateTime.Now > nextFreeAd)
		{
			itemContainer.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text = "FREE";
		}
		else
		{
			itemContainer.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text = string.Format("{0}:{1}:{2}", hours, minutes, seconds);
		}

		itemContainer.Find("ItemBuyButton/ItemButtonContent/MythCoin").gameObject.SetActive(false);
		itemContainer.FindChild("ItemIcon").FindChild("Background").GetComponent<Image>().sprite = ResourceManager.Instance.GetResource<Sprite>("Textures/SkuSprites/freecurrency");
		itemContainer.FindChild("ItemIcon").FindChild("ItemQuantity").gameObject.SetActive(false);

		Button buyButton = itemContainer.FindChild("ItemBuyButton").GetComponent<Button>();
		buyButton.onClick.RemoveAllListeners();

		buyButton.onClick.AddListener(() =>
		{
			WatchVideoFreeStuff();
		});

		itemContainer.gameObject.SetActive(true);
	}

	private void UpdateFreePowerUpItem()
	{
		// Acts only while the power-up tab is active. It rewrites row 0 with the first power-up: a
		// countdown price, a video button, a hidden quantity and a disabled equip toggle.
		if (activeTab != (int)Tab.POWERUPS)
		{
			return;
		}

		Item powerUp = availableItems[0][0];

		Transform itemContainer = scrollLists[(int)Tab.POWERUPS].ScrollItems[0].container;
		if (powerUp == null || itemContainer == null)
		{
			return;
		}

		DateTime lastFreeAdShown = Convert.ToDateTime(Soldevia.PlayerPrefs.GetFreePowerUpAdShown());
		DateTime nextFreeAd = lastFreeAdShown.AddMinutes(GameSettings.FREE_POWERUP_VIDEO_INTERVAL);

		itemContainer.FindChild("ItemName").GetComponent<Text>().text = powerUp.Name;
		itemContainer.FindChild("ItemDescription").GetComponent<Text>().text = powerUp.Description;

		TimeSpan timeUntilNextFreeAd = nextFreeAd - DateTime.Now;

		string hours = ("0" + timeUntilNextFreeAd.Hours).Substring(("0" + timeUntilNextFreeAd.Hours).Length - 2);
		string minutes = ("0" + timeUntilNextFreeAd.Minutes).Substring(("0" + timeUntilNextFreeAd.Minutes).Length - 2);
		string seconds = ("0" + timeUntilNextFreeAd.Seconds).Substring(("0" + timeUntilNextFreeAd.Seconds).Length - 2);

		if (DateTime.Now > nextFreeAd)
		{
			itemContainer.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text = "FREE";
		}
		else
		{
			itemContainer.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text = string.Format("{0}:{1}:{2}", hours, minutes, seconds);
		}

		itemContainer.FindChild("ItemIcon").FindChild("ItemQuantity").gameObject.SetActive(false);

		itemContainer.Find("ItemBuyButton/ItemButtonContent/MythCoin").gameObject.SetActive(false);

		Button buyButton = itemContainer.FindChild("ItemBuyButton").GetComponent<Button>();
		buyButton.onClick.RemoveAllListeners();
		// Enabled only after the interval has passed; Update keeps the label and state current
		// while the menu is open.
		buyButton.interactable = (DateTime.Now > nextFreeAd);

		buyButton.onClick.AddListener(() =>
		{
			WatchVideoFreeStuff();
		});

		Toggle equipToggle = itemContainer.FindChild("ItemEquipToggle").GetComponent<Toggle>();
		equipToggle.onValueChanged.RemoveAllListeners();
		// Listeners are removed and the toggle disabled, so this row can't equip its item.
		equipToggle.interactable = false;

		itemContainer.FindChild("ItemIcon").FindChild("Background").GetComponent<Image>().sprite = powerUp.Icon;

		itemContainer.gameObject.SetActive(true);
	}

	public void ShopNotAvailable()
	{
		// Shown only while the SKU details have not loaded.
		if (ProductManager.skuDetails == null)
		{
			Popup popup = new Popup("Oh no!", "Shop is not available right now. Please check back later", "OK");
		}
	}

	public override void ShowPreviousMenu()
	{
		// Clear challenge data on going back to main menu
		if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu)
		{
			// Dare data is cleared whenever the menu is left in the main-menu scene.
			Cloud.Instance.UnsetDare();
		}

		if (PreviousMenu == null)
		{
			// With no previous menu in the level scene, it goes to the main menu and returns
			// without the base call.
			if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
			{
				InGameGUI.Instance.GoToMainMenu();
				return;
			}
		}

		if (PreviousMenu != null)
		{
			if (PreviousMenu.type == Soldevia.Menu.Type.MenuSelectButtons)
			{
				// Returning to the menu-select buttons in the main menu unchecks the shop toggle
				// before the base call.
				if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu)
				{
					Toggle shopButton = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.MenuSelectButtons).
						transform.FindChild("ItemsButton").GetComponent<Toggle>();
					shopButton.isOn = false;
				}
			}
		}

		base.ShowPreviousMenu();
	}
}
