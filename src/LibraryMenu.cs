/*
 * Runs the library screen: quests, symbols and story tabs whose panels SwitchMenu toggles, with
 * symbol upgrade rows and story chapter rows built from child transforms of this menu. On enable
 * it fills arrays indexed by the Tab values. It then draws the story rows from saved story-piece
 * status, builds the symbol rows from the shared Lists catalog and refreshes their prices. Buying
 * an upgrade either spends Mythions through PlayerPrefs or offers the smallest store bundle that
 * covers the shortfall. Lists is a lazily built singleton holding the power up, customization,
 * symbol and danger catalogs, with lookups by numeric ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using OnePF;
using SimpleJSON;
using PlayerPrefs = Soldevia.PlayerPrefs;

/// <summary>
/// The library where the player can buy and upgrade symbols.
/// </summary>
public class LibraryMenu : Soldevia.Menu
{
	[SerializeField] private GameObject questsMenu;
	[SerializeField] private GameObject symbolsMenu;
	[SerializeField] private GameObject storyMenu;
	[SerializeField] private GameObject storyReadGui;

	/// <summary>
	/// The values double as indices into availableItems, containers and both name arrays, and as
	/// the int that SwitchMenu receives, so QUESTS=0, SYMBOLS=1 and STORY=2 must keep this order.
	/// </summary>
	private enum Tab
	{
		QUESTS,
		SYMBOLS,
		STORY
	}

	/// <summary>
	/// One slot per Tab. The symbols slot and the story slot point to the same symbol list, while
	/// the quests slot stays null.
	/// </summary>
	private List<Symbol>[] availableItems;
	/// <summary>
	/// Row transforms per Tab, kept in the same order as availableItems so that row j shows item j.
	/// </summary>
	private List<Transform>[] containers;

	private bool powerUpSelected;

	private Lists itemLists;

	private Tab activeTab;

	/// <summary>
	/// Child names looked up under this menu's transform, indexed by Tab. Each panel name is
	/// searched inside the background with the same index.
	/// </summary>
	private string[] libraryRectPanelStrings;
	private string[] libraryBackgroundStrings;

	[SerializeField] private List<Sprite> itemIcons;

	private void OnEnable()
	{
		InitializeLists();
		SwitchMenu((int)Tab.STORY);
		UpdateStoryPieces();
		// The symbol rows come after: UpdateItems reads the story slot UpdateStoryPieces sets.
		InitializeItems();
	}

	/// <summary>
	/// Rebuilds the per-tab arrays on every enable. containers starts with all three slots null,
	/// and UpdateItems skips only the quests slot, so slots 1 and 2 must be filled before it runs.
	/// </summary>
	public void InitializeLists()
	{
		availableItems = new List<Symbol>[3];
		availableItems[1] = Lists.Instance.symbolsList;
		availableItems[2] = Lists.Instance.symbolsList;

		libraryRectPanelStrings = new string[3];
		libraryRectPanelStrings[0] = "QuestsScrollRectPanel";
		libraryRectPanelStrings[1] = "SymbolsScrollRectPanel";
		libraryRectPanelStrings[2] = "StoryScrollRectPanel";

		libraryBackgroundStrings = new string[3];
		libraryBackgroundStrings[0] = "QuestsScrollRectBackground";
		libraryBackgroundStrings[1] = "SymbolsScrollRectBackground";
		libraryBackgroundStrings[2] = "StoryScrollRectBackground";

		containers = new List<Transform>[3];
	}

	/// <summary>
	/// itemIndex is a row position in the list chosen by activeTab. The symbols and story slots
	/// share one list, so either tab resolves to the same symbol.
	/// </summary>
	public void UpgradeSymbol(int itemIndex)
	{
		Symbol item = availableItems[(int)activeTab][itemIndex];
		// The cost grows linearly with the current level. A symbol priced 1000 at level 2 costs
		// 2000 to reach level 3, and the cast drops any fraction.
		int upgradeCost = (int)(item.UpgradePrice * PlayerPrefs.GetSymbolLevel(item.SymbolPower));

		if (PlayerPrefs.Mythions >= upgradeCost)                         // If player can afford the item
		{
			PlayerPrefs.SymbolLevelUp(item.SymbolPower);
			PlayerPrefs.DeleteMythions(upgradeCost);
			PlayerRunStats.startMythions = PlayerPrefs.Mythions;                                        // Update current mythion count
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.ItemPurchase);
		}
		else
		{
			// Shortfall example: a cost of 3000 with 1200 Mythions gives 1800. That value is
			// handed to ProductManager to pick the smallest Mythion bundle that covers it.
			int mythionDeficit = upgradeCost - PlayerPrefs.Mythions;
			SkuDetails defproduct = ProductManager.Instance.GetSmallestBundle(mythionDeficit, RewardSystem.RewardType.Mythion);
			// With no bundle to offer, the method returns before UpdateItems and leaves the rows
			// as they were.
			if(defproduct == null)
			{
				return;
			}
			// The popup's Buy action calls ProductManager.Instance.Purchase with the bundle's SKU.
			// The popup object is only constructed here and is not kept in a field.
			var popup = new Popup("Oh no!", "You are missing " + mythionDeficit + " Mythions.\nBuy " + defproduct.Description + " for " + defproduct.Price + "?", "Buy", ProductManager.Instance.Purchase, defproduct.Sku, "No thanks");
		}
		// Refreshes the price labels so that a level-up shows its new cost, or LVL MAX, straight
		// away.
		UpdateItems();
	}

	/// <summary>
	/// Builds one row per symbol in the symbols panel and wires each buy button to UpgradeSymbol
	/// with that row's index. It then sizes the scroll content and refreshes prices through
	/// UpdateItems.
	/// </summary>
	private void InitializeItems()
	{
		Transform backgroundTransform = null;
		Transform scrollRectContainer = null;
		// Used only when the panel has fewer children than there are symbols.
		GameObject itemPrefab = Resources.Load("Prefabs/Shop/Item") as GameObject;
		for(int i = 0; i < libraryRectPanelStrings.Length; i++)
		{
			if(i != (int)Tab.SYMBOLS)
			{
				// Skip quests, and the story rows UpdateStoryPieces shows
				continue;
			}

			// Initialize containers
			containers[i] = new List<Transform>();

			backgroundTransform = transform.FindChild(libraryBackgroundStrings[i]);
			scrollRectContainer = backgroundTransform.FindChild(libraryRectPanelStrings[i]);

			// A missing panel ends the method here, which also skips the final UpdateItems call.
			if(scrollRectContainer == null)
			{
				return;
			}
			for (int j = 0; j < availableItems[i].Count; j++)
			{
				// This copy is for the click handler. The for-loop variable is a single variable
				// shared by all iterations, so capturing j directly would make every button use
				// its last value.
				int temp = j;
				// Get the power up info from our Item list and add the item to our menu
				Symbol item = availableItems[i][j];

				Transform itemTransform;

				// Existing children are reused by position, so re-enabling the menu does not stack
				// duplicate rows. Missing rows come from the Item prefab, and SetParent with false
				// keeps the prefab's local layout values.
				if(scrollRectContainer.childCount > j)
				{
					itemTransform = scrollRectContainer.GetChild(j);
				}
				else
				{
					// Instantiate a new item
					itemTransform = Object.Instantiate(itemPrefab).transform;
					itemTransform.SetParent(scrollRectContainer, false);
				}
				containers[i].Add(itemTransform);
				if (j >= availableItems[i].Count)
				{
					// Hide unnecessary items
					itemTransform.gameObject.SetActive(false);
				}
				else
				{
					int itemLevel = PlayerPrefs.GetSymbolLevel(item.SymbolPower);
					// Price uses the same formula as UpgradeSymbol. At level 3 with price 1000 the
					// label shows 3000, and at level 4 or above the label shows LVL MAX and the
					// button is disabled.
					float Price = item.UpgradePrice * itemLevel;

					// Set texts to correct values
					itemTransform.FindChild("ItemName").GetComponent<Text>().text = item.Name;
					itemTransform.FindChild("ItemDescription").GetComponent<Text>().text = item.Description;

					// Hide toggle
					Toggle toggle = itemTransform.FindChild("ItemEquipToggle").GetComponent<Toggle>();
					toggle.gameObject.SetActive(false);

					if (itemLevel < 4)
					{
						itemTransform.FindChild("ItemBuyButton").FindChild("ItemPrice").GetComponent<Text>().text = Price.ToString();
					}
					else
					{
						itemTransform.FindChild("ItemBuyButton").FindChild("ItemPrice").GetComponent<Text>().text = "LVL MAX";
						itemTransform.FindChild("ItemBuyButton").GetComponent<Button>().interactable = false;
					}

					itemTransform.FindChild("ItemIcon").FindChild("ItemQuantity").GetComponent<Transform>().gameObject.SetActive(false);

					Button buyButton = itemTransform.FindChild("ItemBuyButton").GetComponent<Button>();
					// Listeners are cleared first because reused rows still hold handlers from the
					// previous enable.
					buyButton.onClick.RemoveAllListeners();
					buyButton.onClick.AddListener(() => { UpgradeSymbol(temp); });
					itemTransform.gameObject.SetActive(true);
				}
			}

			// Content height is 310 units per symbol, with a floor of 1200. Five symbols give
			// 1550, while three would give 930 and be raised to 1200.
			Vector2 scrollSize = scrollRectContainer.GetComponent<RectTransform>().sizeDelta;
			// Adjust size of the scrollrect
			scrollSize.y = 310 * availableItems[i].Count;

			scrollSize.y = scrollSize.y < 1200 ? 1200 : scrollSize.y;

			scrollRectContainer.GetComponent<RectTransform>().sizeDelta = scrollSize;

			//Scroll to the top of the container
			scrollRectContainer.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
		}
		UpdateItems();
	}

	/// <summary>
	/// Re-reads each symbol's level from PlayerPrefs and rewrites the price label of every recorded
	/// row. Row j is paired with availableItems[i][j], so both lists must stay in the same order. A
	/// button disabled at max level is not set back to interactable here.
	/// </summary>
	private void UpdateItems()
	{
		for (int i = 0; i < containers.Length; i++)
		{
			if(i == (int)Tab.QUESTS)
			{
				// Skip quests since no data exists for them
				continue;
			}
			// UpdateStoryPieces creates the story slot but adds no rows to it, so this loop does
			// work only for the symbol rows.
			for (int j = 0; j < containers[i].Count; j++)
			{
				Transform child = containers[i][j];				// The transform of the item
				Symbol item = availableItems[i][j];		// The power up or customization item

				int itemLevel = PlayerPrefs.GetSymbolLevel(item.SymbolPower);

				if (i != (int)Tab.QUESTS)
				{
					float Price = item.UpgradePrice * itemLevel;

					if (itemLevel < 4)
					{
						child.FindChild("ItemBuyButton").FindChild("ItemPrice").GetComponent<Text>().text = Price.ToString();
					}
					else
					{
						child.FindChild("ItemBuyButton").FindChild("ItemPrice").GetComponent<Text>().text = "LVL MAX";
						child.FindChild("ItemBuyButton").GetComponent<Button>().interactable = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows exactly one panel for 0, 1 or 2 and hides the others. activeTab is what UpgradeSymbol
	/// uses to choose its item list.
	/// </summary>
	public void SwitchMenu(int selectedMenu)
	{
		questsMenu.SetActive(selectedMenu == (int)Tab.QUESTS);
		symbolsMenu.SetActive(selectedMenu == (int)Tab.SYMBOLS);
		storyMenu.SetActive(selectedMenu == (int)Tab.STORY);
		activeTab = (Tab)selectedMenu;
	}

	/// <summary>
	/// Story rows are the panel's existing children and are not instantiated. Unlocked chapters get
	/// a READ button bound to ReadStory, while locked ones show the lock and the description.
	/// Afterwards the unlocked pieces are marked as read, unless the panel was missing.
	/// </summary>
	private void UpdateStoryPieces()
	{
		Transform backgroundTransform = null;
		Transform scrollRectContainer = null;
		for(int i = 0; i < libraryRectPanelStrings.Length; i++)
		{
			if(i != (int)Tab.STORY)
			{
				continue;
			}

			// Initialize containers
			containers[i] = new List<Transform>();

			backgroundTransform = transform.FindChild(libraryBackgroundStrings[i]);
			scrollRectContainer = backgroundTransform.FindChild(libraryRectPanelStrings[i]);

			if(scrollRectContainer == null)
			{
				return;
			}
			for(int j = 0; j < scrollRectContainer.childCount; j++)
			{
				// chapter is declared inside the loop body, so each click handler captures its own
				// value. The first child is chapter 1 of mythology 1.
				int chapter = j+1;

				Transform itemTransform = scrollRectContainer.GetChild(j);
				Transform description = itemTransform.FindChild("ItemDescription");
				Button buyButton = itemTransform.FindChild("ItemBuyButton").GetComponent<Button>();

				// Any status other than Locked counts as readable.
				if(PlayerPrefs.GetStoryPieceStatus(1, chapter) != PlayerPrefs.StoryPieceStatus.Locked)
				{
					itemTransform.Find("ItemIcon/Lock").gameObject.SetActive(false);

					buyButton.interactable = true;
					itemTransform.Find("ItemBuyButton/Text").GetComponent<Text>().text = "READ";
					// Path example: chapter 3 loads storyimages/Chapter3, the same sprite
					// ReadStory puts in the reader.
					itemTransform.Find("ItemImage").GetComponent<Image>().sprite = ResourceManager.Instance.GetResource<Sprite>("storyimages/Chapter" + chapter);
					itemTransform.Find("ItemImage").gameObject.SetActive(true);
					itemTransform.Find("ItemDescriptionBg").gameObject.SetActive(false);
					buyButton.onClick.RemoveAllListeners();
					buyButton.onClick.AddListener(() => { ReadStory(1, chapter); });

					description.gameObject.SetActive(false);
				}
				else
				{
					itemTransform.Find("ItemIcon/Lock").gameObject.SetActive(true);
					itemTransform.Find("ItemBuyButton/Text").GetComponent<Text>().text = "LOCKED";
					itemTransform.Find("ItemImage").gameObject.SetActive(false);
					itemTransform.Find("ItemDescriptionBg").gameObject.SetActive(true);
					buyButton.interactable = false;
					description.gameObject.SetActive(true);
				}
			}
		}
		// Reached only when the story panel was found. It runs once per pass, after every row has
		// been drawn.
		MarkStoryPiecesAsRead();
	}

	/// <summary>
	/// Loads the chapter's JSON text asset and fills the reader's body text, title and picture. It
	/// then opens the reader and blocks gesture input until CloseStoryReadGui allows it again.
	/// </summary>
	private void ReadStory(int mythology, int chapter)
	{
		AnalyticsManager.Instance.SendAnalytic("StoryPieceRead", "StoryPiece", chapter.ToString());
		// Path example: mythology 1, chapter 3 gives StoryPieceTexts/M1G3. The parsed JSON is read
		// for its Text and Title keys.
		string path = "StoryPieceTexts/M" + mythology + "G" + chapter;
		TextAsset file = Resources.Load(path) as TextAsset;
		JSONNode data = JSON.Parse(file.text);

		{// Set text
			Text text = storyReadGui.transform.Find("StoryContent/StoryTextRect/StoryText").GetComponent<Text>();
			text.text = data["Text"];
		}

		{// Set header
			Text header = storyReadGui.transform.Find("Header/HeaderText").GetComponent<Text>();
			header.text = data["Title"];
		}

		{// Set picture
			Image picture = storyReadGui.transform.Find("StoryBg/Picture").GetComponent<Image>();
			picture.sprite = ResourceManager.Instance.GetResource<Sprite>("storyimages/Chapter" + chapter);
		}
		storyReadGui.SetActive(true);

		// Resets the scroll so each chapter opens at the top of its text, not where the previous
		// chapter was left.
		storyReadGui.transform.Find("StoryContent/StoryTextRect").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

		// Paired with the AllowInput call in CloseStoryReadGui.
		Gestures.Instance.BlockInput();
	}

	private void MarkStoryPiecesAsRead()
	{
		PlayerPrefs.MarkUnlockedStoryPiecesRead();
		MenuManager.Instance.ShowMenuSelectButtons();
	}

	/// <summary>
	/// Undoes ReadStory by restoring gesture input and hiding the reader.
	/// </summary>
	public void CloseStoryReadGui()
	{
		Gestures.Instance.AllowInput();
		storyReadGui.SetActive(false);
	}

	public override void CloseMenu()
	{
		// Switches off the library toggle in the menu select buttons so it matches the closed
		// menu, before the base class closes this one.
		MenuManager.Instance.GetMenu(Soldevia.Menu.Type.MenuSelectButtons).transform.FindChild("LibraryButton").GetComponent<Toggle>().isOn = false;
		base.CloseMenu();
	}
}

/// <summary>
/// A class containing the different item lists.
/// </summary>
public class Lists
{
	/// <summary>
	/// Created by the Instance getter on first access.
	/// </summary>
	private static Lists instance;

	public List<Item> powerUpsList;									// Power up list
	public List<Item> customizationItemsList;						// Customization list
	public List<Item> customizationItemsListHead;					// Customization list
	public List<Item> customizationItemsListBody;					// Customization list
	public List<Item> customizationItemsListRegalia;				// Customization list
	public List<Item> currenciesList;								// Currency list
	public List<Symbol> symbolsList;								// Symbols list
	public List<Danger> dangersList;								// Dangers Encountered

	/// <summary>
	/// Constructor. Loads all items into the lists.
	/// </summary>
	public Lists()
	{
		// Build order: power ups, customization, symbols, dangers. Customization icons and danger
		// sounds are fetched from ResourceManager and AudioClipSettingsBank here, so both must be
		// usable when Lists.Instance is first read.
		CreatePowerUpItemList();
		CreateCustomizationItemList();
		CreateSymbolsLists();
		CreateDangersList();
	}

	/// <summary>
	/// Gets the singleton instance.
	/// </summary>
	/// <value>The singleton instance.</value>
	public static Lists Instance
	{
		get
		{
			// The first read constructs and fills every list, and later reads return that same
			// object. Values captured during construction, such as symbol levels, are not
			// refreshed afterwards.
			if (instance == null)
			{
				instance = new Lists();
			}
			return instance;
		}
	}

	/// <summary>
	/// Creates the singleton Instance.
	/// </summary>
	public void CreateInstance() { }

	/// <summary>
	/// Gets the item by ID.
	/// </summary>
	/// <returns>The item with the ID.</returns>
	/// <param name="idToMatch">Identifier to match.</param>
	/// <param name="itemType">Item type.</param>
	public Item GetItemByID(int idToMatch, Item.Type itemType)
	{
		// Stays null for item types other than PowerUp and Customization, and when no ID matches.
		Item itemToReturn = null;                                   // The result

		if (itemType == Item.Type.PowerUp)                          // If the item is a power up
		{
			for (int i = 0; i < powerUpsList.Count; i++)
			{
				 // Find the match
				if (powerUpsList[i].id.Equals(idToMatch))
				{
					itemToReturn = powerUpsList[i];
					break;
				}
			}
		}
		else if (itemType == Item.Type.Customization)               // If the item is a customization item
		{
			// Customization IDs are searched in the body, head and regalia lists in that order.
			// break leaves only the current loop, so a match in a later list would replace an
			// earlier one. The IDs defined below, 1 to 24, are all distinct, so at most one list
			// matches.
			for (int i = 0; i < customizationItemsListBody.Count; i++)
			{
				 // Find the match
				if (customizationItemsListBody[i].id.Equals(idToMatch))
				{
					itemToReturn = customizationItemsListBody[i];
					break;
				}
			}
			for (int i = 0; i < customizationItemsListHead.Count; i++)
			{
				 // Find the match
				if (customizationItemsListHead[i].id.Equals(idToMatch))
				{
					itemToReturn = customizationItemsListHead[i];
					break;
				}
			}
			for (int i = 0; i < customizationItemsListRegalia.Count; i++)
			{
				 // Find the match
				if (customizationItemsListRegalia[i].id.Equals(idToMatch))
				{
					itemToReturn = customizationItemsListRegalia[i];
					break;
				}
			}
		}

		return itemToReturn;
	}

	/// <summary>
	/// Searches only the list named by customItemType. ID 1 with Head finds Wreath of Flowers,
	/// while ID 1 with Body returns null.
	/// </summary>
	public Item GetItemByID(int idToMatch, Item.Type itemType, Item.CustomizationItemType customItemType)
	{
		Item item = null;                                   // The result

		if (itemType == Item.Type.PowerUp)                          // If the item is a power up
		{ 
			 // Find the match
			foreach(Item powerup in powerUpsList)
            {
                if (powerup.id.Equals(idToMatch))
                {
                    item = powerup;
                    break;
                }
            }
		}
		else if (itemType == Item.Type.Customization)               // If the item is a customization item
		{
			switch(customItemType)
            {
				case Item.CustomizationItemType.Body:
					foreach (Item bodyItem in customizationItemsListBody)
					{
						if (bodyItem.id.Equals(idToMatch))
						{
							item = bodyItem;
							// This break leaves the foreach, and the break after the loop leaves
							// the switch.
							break;
						}
					}
					break;
				case Item.CustomizationItemType.Head:
					foreach (Item headItem in customizationItemsListHead)
					{
						if (headItem.id.Equals(idToMatch))
						{
							item = headItem;
							break;
						}
					}
					break;
				case Item.CustomizationItemType.Regalia:
					foreach (Item regaliaItem in customizationItemsListRegalia)
					{
						if (regaliaItem.id.Equals(idToMatch))
						{
							item = regaliaItem;
							break;
						}
					}
					break;
			}
		}

		return item;
	}

	/// <summary>
	/// Create the power up item list.
	/// </summary>
	public void CreatePowerUpItemList()
	{
		// Load items into the list.
		Item.Type type = Item.Type.PowerUp;
		// The list is recreated on each call, so calling this again replaces the entries rather
		// than appending to them.
		powerUpsList = new List<Item>();
		powerUpsList.Add(new Item((int)Item.ID.FREE_POWERUP, "Free Charms", type, "Watch a video and get one of each charm for free!", 0, false, "freepowerups"));
		powerUpsList.Add(new Item((int)Item.ID.MYTHION_MAGNET, "Mythion Magnet", type, "Eve draws mythions to herself.", 50, false, "MythionMagnet"));      // Add mythion magnet as powerup
		powerUpsList.Add(new Item((int)Item.ID.FLASHFREEZE, "Flashfreeze", type, "Freeze all enemies.", 100, false, "Flashfreeze"));
		powerUpsList.Add(new Item((int)Item.ID.WINGEDLEAP, "Winged Leap", type, "Jump a long distance.", 175, false, "WingedLeap"));

		powerUpsList.Add(new Item((int)Item.ID.GHOSTFORM, "Ghostform", type, "Become invulnerable.", 200, false, "Ghostform"));
	}

	/// <summary>
	/// Create symbols list.
	/// </summary>
	private void CreateSymbolsLists()
	{
		// Every symbol has an upgrade price of 1000. The level argument is read from PlayerPrefs
		// when the list is built, while LibraryMenu reads the current level each time it draws or
		// charges.
		symbolsList = new List<Symbol>();
		symbolsList.Add(new Symbol("The Hunt", "Shoot projectile", 1000, PlayerPrefs.GetSymbolLevel(SymbolDetection.Power.ARROW_ATTACK), true, SymbolDetection.Power.ARROW_ATTACK));
		symbolsList.Add(new Symbol("The Shield", "Gain protective buff.", 1000, PlayerPrefs.GetSymbolLevel(SymbolDetection.Power.TRIANGLE_DEFENCE), true, SymbolDetection.Power.TRIANGLE_DEFENCE));
		symbolsList.Add(new Symbol("The Great Spiral", "Eve transforms into valkyrie", 1000, PlayerPrefs.GetSymbolLevel(SymbolDetection.Power.SPIRAL), true, SymbolDetection.Power.SPIRAL));
		symbolsList.Add(new Symbol("The Leaf in the Wind", "Become light as leaf", 1000, PlayerPrefs.GetSymbolLevel(SymbolDetection.Power.LOLLIPOP), true, SymbolDetection.Power.LOLLIPOP));
		symbolsList.Add(new Symbol("The Clear Path", "Clear obstacles in your path", 1000, PlayerPrefs.GetSymbolLevel(SymbolDetection.Power.CLEAR_PATH), true, SymbolDetection.Power.CLEAR_PATH));
	}

	private void CreateCustomizationItemList()
	{
		Item.Type type = Item.Type.Customization;

		// Customization IDs follow theme groups of three, with head, body and regalia of one theme
		// taking consecutive numbers. For example, nature is 1, 2, 3 and ice is 10, 11, 12, so
		// heads are 1 mod 3, bodies 2 mod 3 and regalia multiples of 3.
		customizationItemsListHead = new List<Item>();
		customizationItemsListBody = new List<Item>();
		customizationItemsListRegalia = new List<Item>();

		// Load items into the list.
		customizationItemsListHead.Add(new CustomizationItem(Customization.Slot.Head, Customization.Theme.insect, 13, "Nightshade Bloom", type, Item.CustomizationItemType.Head, "The Mythion Magnet charm lasts 10% longer.", 1200, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/head_insect")));
		customizationItemsListHead.Add(new CustomizationItem(Customization.Slot.Head, Customization.Theme.nature, 1, "Wreath of Flowers", type, Item.CustomizationItemType.Head, "The Mythion Magnet charm lasts 25% longer.", 3000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/head_nature")));
		customizationItemsListHead.Add(new CustomizationItem(Customization.Slot.Head, Customization.Theme.chain, 16, "Warrior helmet", type, Item.CustomizationItemType.Head, "The Ghostform charm lasts 5% longer.", 600, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/head_chain")));
		customizationItemsListHead.Add(new CustomizationItem(Customization.Slot.Head, Customization.Theme.warrior, 4, "Spiral Coronet", type, Item.CustomizationItemType.Head, "The Ghostform charm lasts 25% longer.", 3000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/head_warrior")));
		customizationItemsListHead.Add(new CustomizationItem(Customization.Slot.Head, Customization.Theme.star, 19, "Starred Tiara", type, Item.CustomizationItemType.Head, "The Winged Leap charm jumps 10% further.", 1200, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/head_star")));
		customizationItemsListHead.Add(new CustomizationItem(Customization.Slot.Head, Customization.Theme.hunter, 7, "Horned Headband", type, Item.CustomizationItemType.Head, "The Winged Leap charm jumps 25% further.", 3000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/head_hunter")));
		customizationItemsListHead.Add(new CustomizationItem(Customization.Slot.Head, Customization.Theme.princess, 22, "Crown of Wisps", type, Item.CustomizationItemType.Head, "The Flashfreeze charm lasts 15% longer.", 1800, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/head_princess")));
		customizationItemsListHead.Add(new CustomizationItem(Customization.Slot.Head, Customization.Theme.ice, 10, "Diadem of Ice", type, Item.CustomizationItemType.Head, "The Flashfreeze charm lasts 25% longer.", 3000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/head_ice")));

		customizationItemsListBody.Add(new CustomizationItem(Customization.Slot.Body, Customization.Theme.insect, 14, "Threads of the Fen", type, Item.CustomizationItemType.Body, "Levitate 10% longer with the Leaf symbol.", 1600, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/dress_insect")));
		customizationItemsListBody.Add(new CustomizationItem(Customization.Slot.Body, Customization.Theme.nature, 2, "Tunic of Leaves", type, Item.CustomizationItemType.Body, "Levitate 25% longer with the Leaf symbol.", 4000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/dress_nature")));
		customizationItemsListBody.Add(new CustomizationItem(Customization.Slot.Body, Customization.Theme.chain, 17, "Guarded Chainmail", type, Item.CustomizationItemType.Body, "Dash 5% longer with the Shield symbol.", 800, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/dress_chain")));
		customizationItemsListBody.Add(new CustomizationItem(Customization.Slot.Body, Customization.Theme.warrior, 5, "The Bulwark", type, Item.CustomizationItemType.Body, "Dash 25% longer with the Shield symbol.", 4000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/dress_warrior")));
		customizationItemsListBody.Add(new CustomizationItem(Customization.Slot.Body, Customization.Theme.star, 20, "Night Sky Dress", type, Item.CustomizationItemType.Body, "The Shield dash affects 3 lanes 50% of the time.", 1600, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/dress_star")));
		customizationItemsListBody.Add(new CustomizationItem(Customization.Slot.Body, Customization.Theme.hunter, 8, "Oxhide Skirt", type, Item.CustomizationItemType.Body, "The Shield dash affects 3 lanes 100% of the time.", 4000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/dress_hunter")));
		customizationItemsListBody.Add(new CustomizationItem(Customization.Slot.Body, Customization.Theme.princess, 23, "Dress of Alabaster", type, Item.CustomizationItemType.Body, "Gain a 15% chance to turn invisible for 4 seconds after using a symbol power.", 2400, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/dress_princess")));
		customizationItemsListBody.Add(new CustomizationItem(Customization.Slot.Body, Customization.Theme.ice, 11, "Gown of Rime", type, Item.CustomizationItemType.Body, "Gain a 25% chance to turn invisible for 4 seconds after using a symbol power.", 4000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/dress_ice")));

		customizationItemsListRegalia.Add(new CustomizationItem(Customization.Slot.Regalia, Customization.Theme.insect, 15, "Mirewater Brace", type, Item.CustomizationItemType.Regalia, "Gain a 6% chance to spawn double Mythions.", 4800, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/regalia_insect")));
		customizationItemsListRegalia.Add(new CustomizationItem(Customization.Slot.Regalia, Customization.Theme.nature, 3, "Garland of Orchids", type, Item.CustomizationItemType.Regalia, "Gain a 10% chance to spawn double Mythions.", 8000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/regalia_nature")));
		customizationItemsListRegalia.Add(new CustomizationItem(Customization.Slot.Regalia, Customization.Theme.chain, 18, "Adventurer's Armguards", type, Item.CustomizationItemType.Regalia, "Gain a 4% chance to rejuvenate automatically when Eve dies.", 3200, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/regalia_chain")));
		customizationItemsListRegalia.Add(new CustomizationItem(Customization.Slot.Regalia, Customization.Theme.warrior, 6, "Belt of the Champion", type, Item.CustomizationItemType.Regalia, "Gain a 10% chance to rejuvenate automatically when Eve dies.", 8000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/regalia_warrior")));
		customizationItemsListRegalia.Add(new CustomizationItem(Customization.Slot.Regalia, Customization.Theme.star, 21, "Stellar Armlets", type, Item.CustomizationItemType.Regalia, "Collide with enemies and small obstacles to slightly extend the Shield powers duration", 3200, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/regalia_star")));
		customizationItemsListRegalia.Add(new CustomizationItem(Customization.Slot.Regalia, Customization.Theme.hunter, 9, "Wristbands of Bone", type, Item.CustomizationItemType.Regalia, "Collide with enemies and small obstacles to greatly extend the Shield powers duration.", 8000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/regalia_hunter")));
		customizationItemsListRegalia.Add(new CustomizationItem(Customization.Slot.Regalia, Customization.Theme.princess, 24, "Ivory Armband", type, Item.CustomizationItemType.Regalia, "Gain a 8% chance to spawn double Story Fragments in the Endless World.", 6400, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/regalia_princess")));
		customizationItemsListRegalia.Add(new CustomizationItem(Customization.Slot.Regalia, Customization.Theme.ice, 12, "Torque of Chill", type, Item.CustomizationItemType.Regalia, "Gain a 10% chance to spawn double Story Fragments in the Endless World.", 8000, false, ResourceManager.Instance.GetResource<Sprite>("Textures/ShopIcons/regalia_ice")));
	}

	/// <summary>
	/// Create dangers encountered list.
	/// </summary>
	private void CreateDangersList()
	{
		// Recreated on each call. Only LowObstacle passes a sound clip, and the other five use the
		// constructor without one.
		dangersList = new List<Danger>();

		dangersList.Add(new Danger("LowObstacle", PlayerController.LiveState.Alive, DeathBlurbs.DeathBy.LowObstacle, AudioClipSettingsBank.Instance.PlayerHit));
		dangersList.Add(new Danger("HighObstacle", PlayerController.LiveState.Hit, DeathBlurbs.DeathBy.HighObstacle));
		dangersList.Add(new Danger("Smashable", PlayerController.LiveState.Hit, DeathBlurbs.DeathBy.Smashable));
		// Water pits and falling pits share the Fall death cause but set different LiveState
		// values.
		dangersList.Add(new Danger("WaterPit", PlayerController.LiveState.Drowning, DeathBlurbs.DeathBy.Fall));
		dangersList.Add(new Danger("FallingPit", PlayerController.LiveState.Falling, DeathBlurbs.DeathBy.Fall));
		dangersList.Add(new Danger("KappaHand", PlayerController.LiveState.Enemy, DeathBlurbs.DeathBy.Kappa));
	}
}
