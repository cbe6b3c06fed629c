/*
 * Runs the startup sequence with two coroutines side by side. One fades between two logos and then
 * starts loading resources and piece files. The other loads the cloud prefab and initializes
 * products and level parsing. FadeToMainMenu, started by the second, polls every frame until both
 * have finished and the store, resources and asset bundles report ready, then starts music and
 * skyboxes and moves to the main menu through the loading screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Soldevia;

using LevelDecoder;
using Image = UnityEngine.UI.Image;

public class SplashScreen : MonoBehaviour
{
    public static bool OpenIABInitialized = false;
    public static bool logoChanged;
    private GameObject cloud;
    private List<string> loadingTexts = new List<string>()
    {
        "Dreaming...",
        "Drawing spirals...",
        "Telling stories...",
        "Chasing George...",
        "Repairing gates...",
        "Making mythions...",
        "Tickling tenglins...",
    };

    void Awake()
    {
        Application.targetFrameRate = 60;
        StartCoroutine(CreateSoldeviaCloud());
        StartCoroutine(ChangeSoldeviaToSpiralways());
        LevelData.GetLevelChallenges();
    }

    /// <summary>
    /// Removes the chosen text from the list so that later calls don't show the same text again.
    /// </summary>
    public void SetNewLoadingText()
    {
        int randomLoadingTextIndex = Random.Range(0, loadingTexts.Count);
        string newLoadingText = loadingTexts[randomLoadingTextIndex];
        loadingTexts.RemoveAt(randomLoadingTextIndex);
        transform.Find("SpiralwaysLogo/Loading").GetComponent<Text>().text = newLoadingText;
    }

    /// <summary>
    /// Each fade changes alpha by deltaTime/0.5 per frame, about half a second each: the first logo
    /// fades out, the sound plays, then the second logo's background fades in, followed by the logo
    /// itself.
    /// </summary>
    IEnumerator ChangeSoldeviaToSpiralways()
    {
        Transform splashScreenCanvas = GameObject.Find("SplashScreenCanvas").transform;
        Image soldeviaLogo = splashScreenCanvas.FindChild("SoldeviaLogo").GetComponent<Image>();
        Image spiralwaysLogo = splashScreenCanvas.Find("SpiralwaysLogo/Logo").GetComponent<Image>();
        Image spiralwaysLogoBg = splashScreenCanvas.Find("SpiralwaysLogo/Background").GetComponent<Image>();

        while (soldeviaLogo.color.a > 0)
        {
            Color temp = soldeviaLogo.color;
            temp.a -= Time.deltaTime / 0.5f;
            soldeviaLogo.color = temp;
            yield return null;
        }
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.LogoSound);
        while (spiralwaysLogoBg.color.a < 1)
        {
            Color temp = spiralwaysLogoBg.color;
            temp.a += Time.deltaTime / 0.5f;
            spiralwaysLogoBg.color = temp;
            yield return null;
        }
        while (spiralwaysLogo.color.a < 1)
        {
            Color temp = spiralwaysLogo.color;
            temp.a += Time.deltaTime / 0.5f;
            spiralwaysLogo.color = temp;
            yield return null;
        }
        SetNewLoadingText();
        transform.Find("SpiralwaysLogo/Loading").gameObject.SetActive(true);
        // Resource loading starts only after the logo fades finish; logoChanged is set last, so
        // FadeToMainMenu waits for all of this.
        StartCoroutine(ResourceManager.Instance.InitializeAssetBundleManager());
        ResourceManager.Instance.LoadResources();
        PieceDataStorage.Instance.ReadAllPieceFiles();
        logoChanged = true;
        yield return null;
    }

    IEnumerator CreateSoldeviaCloud()
    {
        ResourceRequest req = Resources.LoadAsync("Prefabs/SoldeviaCloud", typeof(GameObject));
        while (!req.isDone)
        {
            yield return null;
        }

        // Reuses an existing object tagged Server and instantiates the loaded prefab only when
        // none is found.
        cloud = GameObject.FindGameObjectWithTag("Server");
        if (cloud == null)
            cloud = Instantiate(req.asset as GameObject);

        GameObject.Find("ProductManager").GetComponent<ProductManager>().Init();

        Core.Init(false);
        Core.ParseLevelData("Levels/Story/1-1");
        StartCoroutine(FadeToMainMenu());

        yield return null;
    }

    IEnumerator FadeToMainMenu()
    {
        // All conditions are checked again once per frame; OpenIABInitialized is only read here,
        // and an asset bundle error keeps the loop waiting.
        while (!OpenIABInitialized || cloud == null || !logoChanged || !ResourceManager.Instance.resourcesLoaded 
            || ResourceManager.Instance.assetsLeftToLoad > 0 || AssetBundles.AssetBundleManager.showingError)
        {
            yield return null;
        }

        AudioManager.Instance.AddBackgroundMusicToPlay("SpiralwaysTheme", true);
        EffectManager.Instance.InitializeSkyBoxes();
        LoadingScreen.enterToLoadingScreen("MainMenu");

        yield return null;
    }
}
