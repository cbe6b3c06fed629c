/*
 * Carries a scene request across a synchronous switch into a loading scene, then loads the target
 * scene asynchronously and holds back its activation until the load is ready. enterToLoadingScreen
 * stores the target scene, an optional level name and the scene being left in static fields, which
 * Start reads once the loading scene is running. Start either begins loading right away (splash
 * screen to main menu) or first resets the player and fills Cloud.Instance.levelData from the
 * server or from Resources. Update drives the progress bar and triggers activation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Soldevia;
using Image = UnityEngine.UI.Image;

public class LoadingScreen : MonoBehaviour
{
    public static int previousScene;
    private static string levelToLoad;
    private static AsyncOperation loadLevelAsyncTask;
    private static string sceneName;
    [SerializeField]
    private Image loadingBar;

    /// <summary>
    /// Closes any open menu, stops sound effects and restores normal time scale before leaving.
    /// LoadScene takes effect on a later frame, so levelToLoad, which is set after the call, is in
    /// place before Start reads it.
    /// </summary>
    public static void enterToLoadingScreen(string sceneToLoadBackground, string level=null)
    {
        previousScene = SceneManager.GetActiveScene().buildIndex;

        if (MenuManager.Instance != null)
            MenuManager.Instance.CloseEnabledMenu();

        if (AudioManager.Instance != null)
            AudioManager.Instance.StopAllSoundFx();

        Time.timeScale = 1;

        sceneName = sceneToLoadBackground;
        SceneManager.LoadScene(GameSettings.Scenes.LoadingScreen);
        levelToLoad = level;
    }

    void Start()
    {
        Image whiteImage = GameObject.Find("UI").transform.FindChild("White").GetComponent<Image>();

        // When coming from the splash screen, the white overlay starts transparent so
        // waitAndActivate can fade it in; otherwise it starts fully opaque.
        if (sceneName == "MainMenu" && previousScene == GameSettings.Scenes.SplashScreen)
        {
            Color tempColor = whiteImage.color;
            tempColor.a = 0;
            whiteImage.color = tempColor;
            StartCoroutine("StartLevelSceneLoading");
        }
        else
        {
            Color tempColor = whiteImage.color;
            tempColor.a = 1;
            whiteImage.color = tempColor;
            InGameGUI.Instance.transform.FindChild("StartJourney").gameObject.SetActive(false);

            Soldevia.PlayerPrefs.ShowStartScreen = 0;
            Soldevia.PlayerPrefs.ResetRejuvenateCost();
            PlayerController.Instance.ResetPlayer();
            
            if (Cloud.Instance.useServerMap)
            {
                StartCoroutine("LoadLevelFromServer");
            }
            else
            {
                // With no level name given, the level data defaults to the infinity level in
                // Resources.
                string levelPath = "Levels/infinity";
                if (levelToLoad != null)
                {
                    levelPath = "Levels/" + levelToLoad;
                }
                Cloud.Instance.levelData = (Resources.Load(levelPath) as TextAsset).ToString();
                Cloud.Instance.levelName = levelToLoad;
                StartCoroutine("StartLevelSceneLoading");
            }
        }
    }
    void Update()
    {
        if (loadLevelAsyncTask == null)
        {
            return;
        }
        loadingBar.fillAmount = loadLevelAsyncTask.progress;

        // While allowSceneActivation is false, Unity holds progress at 0.9 until activation is
        // allowed, so 0.9 marks a finished load.
        if (loadLevelAsyncTask.progress >= 0.9f)
        {
            StartCoroutine(waitAndActivate());
        }
    }

    void OnDestroy()
    {
        Ads.HideBanner();
    }

    IEnumerator waitAndActivate()
    {
        // Alpha rises by deltaTime/0.5 per step, which gives a fade of about half a second before
        // the scene is let in.
        if (previousScene == GameSettings.Scenes.SplashScreen)
        {
            Image white = GameObject.Find("UI").transform.FindChild("White").GetComponent<Image>();

            while (white.color.a < 1)
            {
                Color temp = white.color;
                temp.a += Time.deltaTime / 0.5f;
                white.color = temp;
                yield return Wait.FixedUpdate;
            }
        }
        
        loadingBar.fillAmount = 1;
        loadLevelAsyncTask.allowSceneActivation = true;
        yield return null;
    }

    IEnumerator StartLevelSceneLoading()
    {
        loadLevelAsyncTask = SceneManager.LoadSceneAsync(sceneName);
        loadLevelAsyncTask.allowSceneActivation = false;
        yield return loadLevelAsyncTask;
    }

    /// <summary>
    /// Downloads the LevelData file attached to the current challenge. Any failure (no challenge,
    /// an exception while getting the file, a request error or empty text) sends the player to the
    /// main menu, and the popup is shown only when no other popup is open.
    /// </summary>
    public IEnumerator LoadLevelFromServer()
    {
        bool gotFile = false;
        if (Cloud.Instance.challengeData != null)
        {
            WWW resumeTextRequest = null;
            try
            {
                Parse.ParseFile applicantResumeFile = Cloud.Instance.challengeData.Get<Parse.ParseFile>("LevelData");
                resumeTextRequest = new WWW(applicantResumeFile.Url.AbsoluteUri);
                gotFile = true;
            }
            catch
            {

            }

            if (gotFile)
            {
                yield return resumeTextRequest;
                gotFile = string.IsNullOrEmpty(resumeTextRequest.error) && !string.IsNullOrEmpty(resumeTextRequest.text);
                if (gotFile)
                {
                    Cloud.Instance.levelData = resumeTextRequest.text;
                    StartCoroutine("StartLevelSceneLoading");
                }
            }
        }

        if (!gotFile)
        {
            yield return null;
            SceneManager.LoadScene(GameSettings.Scenes.MainMenu);

            if (Popup.PopupCount == 0)
                new Popup("No internet connection", "Please check your internet connection and try again", "OK", null, null);
        }
    }
}
