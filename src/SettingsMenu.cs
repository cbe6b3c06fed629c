/*
 * Drives the settings screen as a `Menu` subclass. `Start` loads the audio toggles from stored
 * mute flags and wires them to `AudioManager`, shows the stored push-notification flag, and hooks
 * up buttons that open the Credits and Help menus, open the terms page, or request non-consumables
 * from `Cloud`. `OnEnable` hides the intro button and, in the main menu scene, makes the restore
 * button usable only when logged in. `ToggleMenu` and `CloseMenu` work as a pair: opening hides
 * the fitting-room character and the menu select buttons and remembers whether those buttons were
 * visible, so closing restores them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using Facebook.Unity;
using Soldevia;

public class SettingsMenu : Menu
{
    [SerializeField]
    private Toggle enableMusicToggle;
    [SerializeField]
    private Toggle enableSoundFxToggle;
    [SerializeField]
    private Toggle enablePushNotifications;
    [SerializeField]
    private Button creditsButton;
    [SerializeField]
    private Button helpButton;
    [SerializeField]
    private Button tosButton;
    [SerializeField]
    private Button restoreButton;

    private bool wereMenuButtonsEnabled;

    void Start()
    {
        // The toggles show "enabled" while the stored prefs hold mute flags, which is why the
        // values are inverted.
        if (enableMusicToggle != null)
        {
            enableMusicToggle.isOn = !Soldevia.PlayerPrefs.MuteBackgroundMusic;
            // `isOn` is set before the handler is attached, so the initial value does not reach
            // `AudioManager` through it. `RemoveAllListeners` clears only listeners added by
            // script, not persistent ones set in the Inspector.
            enableMusicToggle.onValueChanged.RemoveAllListeners();
            enableMusicToggle.onValueChanged.AddListener((value) =>
            {
                // The handler does nothing while no `AudioManager` instance exists.
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.ToggleBackgroundMusic(value);
                }
            });
        }
        else
        {
            Debug.LogWarning("enableMusicToggle variable was not set");
        }

        if (enableSoundFxToggle != null)
        {
            enableSoundFxToggle.isOn = !Soldevia.PlayerPrefs.MuteSoundFx;
            enableSoundFxToggle.onValueChanged.RemoveAllListeners();
            enableSoundFxToggle.onValueChanged.AddListener((value) =>
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.ToggleSoundFx(value);
                }
            });
        }
        else
        {
            Debug.LogWarning("enableSoundFxToggle variable was not set");
        }

        if (enablePushNotifications != null)
        {
            // This toggle gets no listener here; its value is written back to prefs by
            // `EnablePushNotifications`.
            enablePushNotifications.isOn = Soldevia.PlayerPrefs.PushNotificationsEnabled;
        }
        else
        {
            Debug.LogWarning("enablePushNotifications variable was not set");
        }


        // Unlike the toggles, these buttons are not null-checked, so they must be assigned or
        // `Start` throws.
        creditsButton.onClick.AddListener(() =>
        {
            MenuManager.Instance.EnableMenu(Type.Credits, false);
        });

        helpButton.onClick.AddListener(() =>
        {
            MenuManager.Instance.EnableMenu(Type.Help, false);
        });

        tosButton.onClick.AddListener(() =>
        {
            // Opens the terms-of-service page outside the game.
            Application.OpenURL("http://support.gamestudio.example/tos/");
        });

        restoreButton.onClick.AddListener(() =>
        {
            Cloud.Instance.GetNonConsumablesFromCloud();
        });
    }

    void OnEnable()
    {
        // The intro button is looked up by path under this menu and hidden each time the menu is
        // enabled.
        var playIntroButton = transform.FindChild("Settings/PlayIntroSequence");
        playIntroButton.gameObject.SetActive(false);

        // The restore button is tied to login state only in the main menu scene; elsewhere it
        // keeps whatever state was last set, such as by `SetRestoreButtonDuringRun`.
        if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu)
        {
            ToggleRestoreButton(FB.IsLoggedIn);
        }
    }

    void OnGUI()
    {
        // `OnGUI` can run several times per frame, and `FBLoginRead` is called on each run while
        // `loginPressed` stays set.
        if (Soldevia.Social.Instance.loginPressed)
        {
            Soldevia.Social.Instance.FBLoginRead();
        }
    }

    public void ToggleRestoreButton(bool enable)
    {
        transform.Find("Settings/RestoreButton").GetComponent<Button>().interactable = enable;
        var color = transform.Find("Settings/RestoreButton/Text").GetComponent<Text>().color;
        // Dims the button text to half alpha while the button is not interactable.
        color.a = (enable) ? 1f : 0.5f;
        transform.Find("Settings/RestoreButton/Text").GetComponent<Text>().color = color;
        // Each call rewrites the explanatory label, replacing any text set by
        // `SetRestoreButtonDuringRun`.
        transform.Find("Settings/RestoreButton/Label (2)").GetComponent<Text>().text = "This game uses Facebook login to save your progress including in-game item purchases. Without using Facebook login we cannot retrieve your progress nor in-game item purchases in the event of changing platform, device or new game install.";
    }

    public void SetRestoreButtonDuringRun()
    {
        ToggleRestoreButton(false);
        // The order matters here: `ToggleRestoreButton` writes its own label text first, and this
        // line then overwrites it.
        transform.Find("Settings/RestoreButton/Label (2)").GetComponent<Text>().text = "Restoring purchases not available while running.";
    }

    public void EnablePushNotifications()
    {
        Soldevia.PlayerPrefs.PushNotificationsEnabled = enablePushNotifications.isOn;
    }

    public void ChangeVolume(float value)
    {
        // Squaring the slider value makes the volume rise slowly at the low end: 0.5 gives 0.25,
        // and 1 stays 1.
        AudioListener.volume = Mathf.Pow(value, 2);
    }

    public override void ToggleMenu()
    {
        if (MenuManager.Instance.IsMenuEnabled(Type.Settings))
        {
            CloseMenu();
        }
        else
        {
            ShowMenu(false);
            ((FittingRoom)MenuManager.Instance.GetMenu(Type.FittingRoom)).ShowEve(false);
            // The visibility is recorded before the buttons are hidden, so `CloseMenu` can restore
            // the state from before this menu opened.
            wereMenuButtonsEnabled = MenuManager.Instance.IsMenuSelectButtonsActive();
            MenuManager.Instance.HideMenuSelectButtons();
        }
    }

    public override void CloseMenu()
    {
        base.CloseMenu();
        ((FittingRoom)MenuManager.Instance.GetMenu(Type.FittingRoom)).ShowEve(true);
        // The field defaults to false, so if the menu is closed without having been opened through
        // `ToggleMenu`, the buttons stay hidden.
        if (wereMenuButtonsEnabled)
        {
            MenuManager.Instance.ShowMenuSelectButtons();
        }
    }
}
