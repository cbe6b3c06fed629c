using UnityEngine;
using UnityEngine.UI;

// this is the root class every menu must extend
public class Menu : MonoBehaviour
{
    /// <summary>
    /// Unity stores this enum as its index, so inserting or reordering members changes which menu
    /// already saved scenes point to.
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
        Credits
    }

    [SerializeField] public Type type;

    // menu that is shown when clicking on next button
    public Menu NextMenu
    {
        get; set;
    }

    // menu that is shown on previous button
    public Menu PreviousMenu
    {
        get; set;
    }

    // base function that changes from one menu to another
    // all children menu can override this function
    public virtual void ShowMenu(bool closeEnabledMenu = true)
    {
        // With closeEnabledMenu false, the menu that is already open is left open alongside this
        // one.
        MenuManager.Instance.EnableMenu(this, closeEnabledMenu);
    }

    // base function that closes a menu
    // all children menu can override this function
    public virtual void CloseMenu()
    {
        MenuManager.Instance.CloseEnabledMenu();
    }

    // override this to show the next menu
    public virtual void ShowNextMenu()
    {
        // Moving between menus goes through the MenuManager singleton rather than reading NextMenu
        // or PreviousMenu here.
        MenuManager.Instance.ShowNextMenu();
    }

    // override this to show the previous menu
    public virtual void ShowPreviousMenu()
    {
        MenuManager.Instance.ShowPreviousMenu();
    }
}
