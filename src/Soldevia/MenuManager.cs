/*
 * Keeps one persistent MenuManager that owns a table of menus indexed by Soldevia.Menu.Type and a
 * single current menu, enabledMenu. Opening a menu through EnableMenu links it to the menu it
 * replaces through PreviousMenu and can close that menu. It then activates the new object and
 * blanks the main camera's culling mask unless the type is listed in menusWithBackground.
 * CloseEnabledMenu and ShowPreviousMenu walk those links back and restore the mask. Menu and its
 * subclasses send their show, close, next, previous and toggle actions through
 * MenuManager.Instance, and Popup builds modal dialogs from a prefab, suspends gesture listeners
 * while one is open and tracks live dialogs in static PopupStack and PopupCount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LevelDecoder;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Soldevia;
using Image = UnityEngine.UI.Image;

public class MenuManager : MonoBehaviour {

	[HideInInspector]
	public static MenuManager Instance = null;

	[SerializeField] private GameObject none;
	[SerializeField] private GameObject libraryMenu;
	[SerializeField] private GameObject itemsMenu;
	[SerializeField] private GameObject settingsMenu;
	[SerializeField] private GameObject socialMenu;
	[SerializeField] private GameObject levelIntroMenu;
	[SerializeField] private GameObject cheatMenu;
	[SerializeField] private GameObject rejuvenateMenu;
	[SerializeField] private GameObject deadMenu;
	[SerializeField] private GameObject pauseMenu;
	[SerializeField] private GameObject menuSelectButtons;
	[SerializeField] private GameObject settingsMenuButton;
	[SerializeField] private GameObject dareFriendList;
	[SerializeField] private GameObject creditsMenu;
	[SerializeField] private GameObject helpMenu;
	[SerializeField] private GameObject rankingMenu;
	[SerializeField] private GameObject fittingRoom;

	/// <summary>
	/// Static and shared, sized in Start to the number of Type values. Slots for Quests,
	/// LevelSelectStory, LevelSelectChooseItems, SymbolDetails, LevelOutro and ContinueTutorial are
	/// never filled and stay null.
	/// </summary>
	public static Soldevia.Menu[] menus;
	/// <summary>
	/// The menu currently on top, or null when none is open; navigation links hang off this object.
	/// </summary>
	public static Soldevia.Menu enabledMenu;
	/// <summary>
	/// Types whose menus leave the game view drawn behind them; opening any other type sets the
	/// camera's culling mask to 0.
	/// </summary>
	public Soldevia.Menu.Type[] menusWithBackground;

	//CONSTRUCTOR
	void Awake ()
	{
		//Check if instance already exists
		if (Instance == null)
		{
			//if not, set instance to this
			Instance = this;
			// Survives scene loads, so OnLevelWasLoaded can hide or show the shared buttons for
			// each scene.
			DontDestroyOnLoad (gameObject);
			// Assigned here, so any value set in the inspector is replaced.
			menusWithBackground = new Soldevia.Menu.Type[] {
				Soldevia.Menu.Type.None,
				Soldevia.Menu.Type.ContinueTutorial,
				Soldevia.Menu.Type.MenuSelectButtons,
				Soldevia.Menu.Type.Pause,
				Soldevia.Menu.Type.Rejuvenate
			};
		}
		//If instance already exists and it's not this:
		else if (Instance != this)
		{
			// A duplicate from a reloaded scene removes itself; Start repeats the guard so a
			// duplicate never rebuilds the shared static table.
			Destroy (gameObject);
			return;
		}
	}

	void Start ()
	{
		if (Instance != this)
		{
			return;
		}
		// Sizing by the enum's count lets each Type cast straight to an index, assuming the values
		// run 0 to n-1.
		menus = new Soldevia.Menu[Enum.GetValues (typeof(Soldevia.Menu.Type)).Length];

		GetMenusFromInspector ();

		// In the main menu, Social is closed, the selector toggles are cleared and the None menu
		// becomes the base, so later menus link back to it.
		if (SceneManager.GetActiveScene ().buildIndex == GameSettings.Scenes.MainMenu)
		{
			CloseMenu ( Soldevia.Menu.Type.Social );
			GetMenu ( Soldevia.Menu.Type.MenuSelectButtons ).transform.GetComponent<ToggleGroup> ().SetAllTogglesOff ();
			EnableMenu ( Soldevia.Menu.Type.None, true );
		}
	}
	
	//MONOBEHAVIOUR FUNCTIONS
	void OnLevelWasLoaded (int scene)
	{
		if ( scene == GameSettings.Scenes.LoadingScreen )
		{
			CloseEnabledMenu ();

			HideMenuSelectButtons ();
			HideSettingsMenuButton ();
		}
		else if ( scene == GameSettings.Scenes.MainMenu )
		{
			ShowMenuSelectButtons ();
			ShowSettingsMenuButton ();
		}
	}
	
	//OTHER Functions
	private void GetMenusFromInspector ()
	{
		// Only the types listed here get an entry; other slots stay null, and EnableMenu on those
		// types throws.
		menus[(int)Soldevia.Menu.Type.None] = none.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.MenuSelectButtons] = menuSelectButtons.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Library] = libraryMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Items] = itemsMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Settings] = settingsMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Social] = socialMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.LevelIntro] = levelIntroMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Cheats] = cheatMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Rejuvenate] = rejuvenateMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Dead] = deadMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Pause] = pauseMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.DareFriends] = dareFriendList.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Credits] = creditsMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Help] = helpMenu.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.FittingRoom] = fittingRoom.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.FittingRoom] = fittingRoom.GetComponent<Soldevia.Menu>();
		menus[(int)Soldevia.Menu.Type.Ranking] = rankingMenu.GetComponent<Soldevia.Menu>();
	}

	public void EnableMenu (Soldevia.Menu.Type menuType, bool closeEnabledMenu = true)
	{
		Soldevia.Menu menu = menus[(int)menuType];
		EnableMenu (menu, closeEnabledMenu);
	}

	public void EnableMenu (Soldevia.Menu menu, bool closeEnabledMenu = true)
	{
		if (enabledMenu != null)
		{
			//If menu to be enabled is different compared to previous menu, set enabled menu as previous
			if (enabledMenu.PreviousMenu != menu)
			{
				menu.PreviousMenu = enabledMenu;
			}

			// A None base menu is always closed. With closeEnabledMenu false, any other current
			// menu stays active underneath, and CloseEnabledMenu can return to it later.
			if (closeEnabledMenu || enabledMenu.type == Soldevia.Menu.Type.None)
			{
				CloseEnabledMenu ();
			}
		}

		enabledMenu = menu;
		menu.gameObject.SetActive (true);

		if (enabledMenu.type == Soldevia.Menu.Type.LevelIntro || enabledMenu.type == Soldevia.Menu.Type.LevelOutro)
		{
			HideMenuSelectButtons ();
		}
		else if (enabledMenu.type == Soldevia.Menu.Type.Social)
		{
			ShowMenuSelectButtons ();
		}

		// A zero mask stops the main camera rendering any layer. The mask goes through
		// CameraFollow when the main camera has one and is set directly otherwise.
		if (Array.IndexOf (menusWithBackground, enabledMenu.type) == -1)
		{
			if (Camera.main.GetComponent<CameraFollow> () != null)
			{
				Camera.main.GetComponent<CameraFollow> ().SetCullingMask (0);
			}
			else
			{
				Camera.main.cullingMask = 0;
			}
		}

        // Runs on every open, so the banner is hidden whenever any menu appears.
        Ads.HideBanner();
    }

    public void ShowNextMenu ()
	{
		// A menu must already be enabled, because enabledMenu is dereferenced without a null
		// check.
		Soldevia.Menu nextMenu = enabledMenu.NextMenu;

		if (nextMenu != null)
		{
			nextMenu.PreviousMenu = enabledMenu;
			EnableMenu (nextMenu);
		}
    }

    public void ShowPreviousMenu ()
	{
		Soldevia.Menu prevMenu = null;

		if (enabledMenu != null)
        {
			prevMenu = enabledMenu.PreviousMenu;
		}

		if (prevMenu != null)
        {
            // Stores the forward link so ShowNextMenu can step forward again after going back.
            prevMenu.NextMenu = enabledMenu;
            
            EnableMenu (prevMenu);
		}
		else
		{
			// With no previous menu, back simply closes the current one.
			CloseEnabledMenu ();
		}

		// When back leaves nothing open or lands on the None base, the main menu scene shows the
		// selector buttons again.
		if ( prevMenu == null || ( prevMenu != null && prevMenu.type == Soldevia.Menu.Type.None ) )
		{
			if (SceneManager.GetActiveScene ().buildIndex == GameSettings.Scenes.MainMenu)
			{
				ShowMenuSelectButtons ();
			}
		}
	}

	public void CloseEnabledMenu ()
	{
		if (enabledMenu != null)
		{
			//Disable previous menu correctly
			Soldevia.Menu prevMenu = enabledMenu.PreviousMenu;
			// The link is cleared so the next time this menu opens it gets a fresh PreviousMenu.
			enabledMenu.PreviousMenu = null;

			enabledMenu.gameObject.SetActive (false);

			//If the previous menu wasn't disabled, don't reenable it, but disable it
			if (prevMenu != null && !prevMenu.gameObject.activeInHierarchy)
			{
				prevMenu = null;
			}

			enabledMenu = prevMenu;

			if ((prevMenu != null && Array.IndexOf (menusWithBackground, prevMenu.type) > 0) || prevMenu == null)
			{
				if (Camera.main.GetComponent<CameraFollow> () != null)
				{
					Camera.main.GetComponent<CameraFollow> ().SetPreviousCullingMask ();
				}
				else
				{
					// -1 has every bit set, so all layers render again.
					Camera.main.cullingMask = -1;
				}
			}
		}
	}

	public void CloseMenu (Soldevia.Menu.Type menu)
	{
		// Closes by type without following links or touching the camera mask; enabledMenu is
		// cleared only when it is this menu.
		if (enabledMenu != null && enabledMenu.type == menu)
		{
			enabledMenu = null;
		}

		GetMenu (menu).gameObject.SetActive (false);
	}

	public bool IsMenuEnabled (Soldevia.Menu.Type menuType)
	{
		// Types with no assigned object report false instead of throwing.
		if (  menus[(int)menuType] == null )
		{
			return false;
		}

		return menus[(int)menuType].gameObject.activeInHierarchy;
	}

	public Soldevia.Menu GetMenu (Soldevia.Menu.Type menu)
	{
		return menus[(int)menu];
	}

	public void HideMenuSelectButtons ()
	{
		menuSelectButtons.SetActive (false);
	}

	public void ShowMenuSelectButtons ()
	{
		// The Library button's badge shows the unread count and is hidden at zero; the object path
		// must exist in menuSelectButtons.
		int unreadPieces = Soldevia.PlayerPrefs.UnreadStoryPieces ();
		
		if (unreadPieces != 0)
		{
			menuSelectButtons.transform.FindChild ("LibraryButton").FindChild("Notifications").FindChild("Amount").GetComponent<Text> ().text = unreadPieces.ToString ();
			menuSelectButtons.transform.FindChild ("LibraryButton").FindChild("Notifications").gameObject.SetActive (true);
		}
		else
		{
			menuSelectButtons.transform.FindChild ("LibraryButton").FindChild("Notifications").gameObject.SetActive (false);
		}

		menuSelectButtons.SetActive (true);
	}

	public bool IsMenuSelectButtonsActive ()
	{
		return menuSelectButtons.activeInHierarchy;
	}

	public void HideSettingsMenuButton ()
	{
		settingsMenuButton.SetActive (false);
	}

	public void ShowSettingsMenuButton ()
	{
		settingsMenuButton.SetActive (true);
	}

	public void EnableSettingsMenuButton ()
	{
		// Toggles only the Button component, so the button stays visible but stops taking clicks.
		settingsMenuButton.GetComponent<Button> ().enabled = true;
	}

	public void DisableSettingsMenuButton ()
	{
		settingsMenuButton.GetComponent<Button> ().enabled = false;
	}

	public void ShowDeadGUIButtons ()
	{
		deadMenu.transform.Find("Buttons/MainMenuButton").gameObject.SetActive (true);
		// Challenge levels never get a retry button; HideDeadGUIButtons turns both buttons off
		// regardless.
		if (Loader.levelToLoad.meta.type != LevelType.Challenge)
		{
			deadMenu.transform.Find ("Buttons/RetryButton").gameObject.SetActive (true);
		}
	}

	public void HideDeadGUIButtons ()
	{
		deadMenu.transform.Find("Buttons/MainMenuButton").gameObject.SetActive (false);
		deadMenu.transform.Find("Buttons/RetryButton").gameObject.SetActive (false);
	}
}

namespace Soldevia
{
	/// <summary>
	/// Base for each screen that MenuManager manages; type must match the slot MenuManager stores
	/// the component in.
	/// </summary>
	public class Menu : MonoBehaviour
	{
		/// <summary>
		/// Values double as indices into MenuManager.menus, and the count of values sizes that
		/// array.
		/// </summary>
		public enum Type
		{
			None,
			MenuSelectButtons,
			Quests,
			LevelSelectStory,
			LevelSelectChooseItems,
			Library,
			SymbolDetails,
			Items,
			Settings,
			Social,
			LevelIntro,
			LevelOutro,
			Dead,
			Rejuvenate,
			Pause,
			Cheats,
			ContinueTutorial,
			DareFriends,
			Credits,
			Help,
			Ranking,
			FittingRoom
		}

		//VARIABLES
		[SerializeField] public Type type;

		/// <summary>
		/// Forward link set by ShowPreviousMenu and read by ShowNextMenu.
		/// </summary>
		public Menu NextMenu { get; set; }

		/// <summary>
		/// Back link set by EnableMenu and ShowNextMenu, and cleared when the menu is closed
		/// through CloseEnabledMenu.
		/// </summary>
		public Menu PreviousMenu { get; set; }


		public virtual void ShowMenu (bool closeEnabledMenu = true)
		{
			MenuManager.Instance.EnableMenu(this, closeEnabledMenu);
		}

		public virtual void CloseMenu ()
		{
			MenuManager.Instance.CloseEnabledMenu ();
		}

		public virtual void ShowNextMenu ()
		{
			MenuManager.Instance.ShowNextMenu ();
		}

		public virtual void ShowPreviousMenu ()
		{
			MenuManager.Instance.ShowPreviousMenu ();
		}

		public virtual void ToggleMenu()
		{
			// The decision uses the object's active state, but closing goes through
			// CloseEnabledMenu, which acts on whichever menu is current.
			if( MenuManager.Instance.IsMenuEnabled(type) )
			{
				CloseMenu();
			}
			else
			{
				ShowMenu(true);
			}

		}
	}
}

/// <summary>
/// Each constructor builds one dialog GameObject; the Popup instance holds no state of its own.
/// </summary>
public class Popup
{
	//VARIABLES
	public static List<GameObject> PopupStack = new List<GameObject> ();
	/// <summary>
	/// Incremented and decremented alongside PopupStack, so it tracks the number of live dialogs.
	/// </summary>
	public static int PopupCount = 0;

	//CONSTRUCTOR
	public Popup (string title, string message, string acceptText, string flairPath = null, Action<int> closeCallback = null)
	{
		// Single-button dialog: the decline button is hidden, and accept calls closeCallback with
		// 0 when one is given.
		GameObject popup = InstantiatePopupObject (title, message, acceptText);

		popup.transform.FindChild ("ButtonGroup").FindChild ("DeclineMessageButton").gameObject.SetActive (false);

		popup.transform.FindChild ("ButtonGroup").FindChild ("AcceptMessageButton").GetComponent<Button> ().onClick.AddListener (delegate {
			if (closeCallback != null)
			{
				closeCallback(0);
			}
			DestroyPopup (popup);
		});

		if (flairPath != null)
        {
			Sprite flair = Resources.Load<Sprite> (flairPath);
			popup.transform.FindChild ("FlairImage").GetComponent<Image> ().sprite = flair;
			popup.transform.FindChild ("FlairImage").gameObject.SetActive (false);
        }
	}

	/// <summary>
	/// The callback is invoked on accept without a null check, so callers must supply one; a null
	/// declineText hides the decline button.
	/// </summary>
	public Popup (string title, string message, string acceptText, Action<int> callback, string declineText = null, string flairPath = null, Action<int> declineCallback = null)
	{
		GameObject popup = InstantiatePopupObject (title, message, acceptText, declineText);

		popup.transform.FindChild ("ButtonGroup").FindChild ("AcceptMessageButton").GetComponent<Button> ().onClick.AddListener (delegate {
			callback (0);
			DestroyPopup (popup);
		});

		popup.transform.FindChild ("ButtonGroup").FindChild ("DeclineMessageButton").GetComponent<Button> ().onClick.AddListener (delegate {
			if (declineCallback != null)
			{
				declineCallback (0);
			}
			DestroyPopup (popup);
		});

		if (declineText == null)
		{
			popup.transform.FindChild ("ButtonGroup").FindChild ("DeclineMessageButton").gameObject.SetActive (false);
		}

		if (flairPath != null)
		{
			Sprite flair = Resources.Load<Sprite> (flairPath);
			popup.transform.FindChild ("FlairImage").GetComponent<Image> ().sprite = flair;
			popup.transform.FindChild ("FlairImage").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Purchase-style dialog: accept hands the given sku back to callback.
	/// </summary>
	public Popup (string title, string message, string acceptText, Action<string> callback, string sku, string declineText, string flairPath = null, Action<int> declineCallback = null)
	{
		GameObject popup = InstantiatePopupObject (title, message, acceptText, declineText);

		popup.transform.FindChild ("ButtonGroup").FindChild ("AcceptMessageButton").GetComponent<Button> ().onClick.AddListener (delegate {
			callback (sku);
			DestroyPopup (popup);
		});

		popup.transform.FindChild ("ButtonGroup").FindChild ("DeclineMessageButton").GetComponent<Button> ().onClick.AddListener (delegate {
			if (declineCallback != null)
			{
				declineCallback (0);
			}
			DestroyPopup (popup);
		});

		if (flairPath != null)
		{
			Sprite flair = Resources.Load<Sprite> (flairPath);
			popup.transform.FindChild ("FlairImage").GetComponent<Image> ().sprite = flair;
			popup.transform.FindChild ("FlairImage").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Rating dialog, reached by ShowRateMePopup's five strings. Accept opens the store and sets
	/// GameRated to 1, the decline button also sets it, and the third button only closes the
	/// dialog.
	/// </summary>
	public Popup (string title, string message, string acceptText, string declineText, string thirdOptionText, string flairPath = null)
	{
		GameObject popup = InstantiatePopupObject (title, message, acceptText, declineText, thirdOptionText);

		popup.transform.FindChild ("ButtonGroup").FindChild ("AcceptMessageButton").GetComponent<Button> ().onClick.AddListener (delegate {
			OpenStore ();
			Soldevia.PlayerPrefs.GameRated = 1;
			DestroyPopup (popup);
		});

		popup.transform.FindChild ("ButtonGroup").FindChild ("DeclineMessageButton").GetComponent<Button> ().onClick.AddListener (delegate {
			Soldevia.PlayerPrefs.GameRated = 1;
			DestroyPopup (popup);
		});

		popup.transform.FindChild ("ButtonGroup").FindChild ("ThirdOptionMessageButton").GetComponent<Button> ().onClick.AddListener (delegate {
			DestroyPopup (popup);
		});

		if (flairPath != null)
		{
			Sprite flair = Resources.Load<Sprite> (flairPath);
			popup.transform.FindChild ("FlairImage").GetComponent<Image> ().sprite = flair;
			popup.transform.FindChild ("FlairImage").gameObject.SetActive (false);
		}
	}

	//OTHER FUNCTIONS
	public GameObject InstantiatePopupObject (string title, string message, string acceptText, string declineText = null, string thirdOptionText = null)
	{
		// Gesture listeners are removed so taps do not reach the menu or player behind the dialog;
		// DestroyPopup adds them back.
		if (Gestures.Instance != null)
		{
			Gestures.Instance.RemoveMainMenuListeners ();
			Gestures.Instance.RemovePlayerListeners ();
		}
		GameObject popup = UnityEngine.Object.Instantiate<GameObject> (ResourceManager.Instance.GetResource<GameObject> ( "Prefabs/Popup" ));
		popup.transform.FindChild ("MessageTitle").GetComponent<Text> ().text = title;
		popup.transform.FindChild ("MessageDescription").GetComponent<Text> ().text = message;

		popup.transform.FindChild ("ButtonGroup").FindChild ("AcceptMessageButton").FindChild ("Text").GetComponent<Text> ().text = acceptText;
		// The decline label is set even when declineText is null; constructors hide that button
		// when it is not wanted.
		popup.transform.FindChild ("ButtonGroup").FindChild ("DeclineMessageButton").FindChild ("Text").GetComponent<Text> ().text = declineText;

		if (thirdOptionText != null)
		{
			popup.transform.FindChild ("ButtonGroup").FindChild ("ThirdOptionMessageButton").gameObject.SetActive (true);
			popup.transform.FindChild ("ButtonGroup").FindChild ("ThirdOptionMessageButton").FindChild ("Text").GetComponent<Text> ().text = thirdOptionText;
		}

		// The dialog goes under InGameGUI when that exists; otherwise, in the LevelEditor scene,
		// it goes under EditorGUI at 0.4 scale, and elsewhere it is left unparented before being
		// centered.
		if (InGameGUI.Instance != null)
		{
			popup.transform.SetParent (InGameGUI.Instance.transform);
			popup.GetComponent<RectTransform>().localScale = Vector3.one;
		}
		else if( SceneManager.GetActiveScene().name == "LevelEditor" )
		{
			popup.transform.SetParent( GameObject.Find( "EditorGUI" ).transform );
			popup.GetComponent<RectTransform>().localScale = new Vector3( 0.4f, 0.4f, 0.4f );
		}
		popup.GetComponent<RectTransform>().localPosition = Vector3.zero;

		// Set anchors to the center of the screen
		popup.GetComponent<RectTransform>().anchorMin = new Vector2( 0.5f, 0.5f );
		popup.GetComponent<RectTransform>().anchorMax = new Vector2( 0.5f, 0.5f );

		PopupStack.Add (popup);
		PopupCount++;

		return popup;
	}

	private void OpenStore ()
	{
		// Opens the store page in the system's handler for the URL.
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.namidagames.spiralways");
	}

	public static void ShowRateMePopup ()
	{
		new Popup ("Like the game?", "Please rate it!", "Rate", "Never", "Later");
	}

	/// <summary>
	/// Static so button delegates can call it without the Popup instance. After removing the
	/// dialog, it casts the FittingRoom slot to FittingRoom and calls ShowEve, so
	/// MenuManager.Instance and that slot must be set.
	/// </summary>
	public static void DestroyPopup (GameObject popupToDestroy)
	{
		if (Gestures.Instance != null)
		{
			Gestures.Instance.AddMainMenuListeners ();
			Gestures.Instance.AddPlayerListeners ();
		}
		PopupStack.Remove (popupToDestroy);
		UnityEngine.Object.Destroy (popupToDestroy);
		PopupCount--;

		((FittingRoom)MenuManager.Instance.GetMenu (Soldevia.Menu.Type.FittingRoom)).ShowEve (true);
	}
}
