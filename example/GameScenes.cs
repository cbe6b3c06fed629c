// The engine's part of the start: the scenes that the code loads, with their build indices
// (GameSettings.Scenes) and the root objects, holding the project's behaviours, that the code shows
// each scene holds (GameObject.Find names, tags, singletons set in Awake), and the prefabs that the
// code instantiates for its cloud service and its shop and social rows. What else a scene held is
// answered by the stand-in engine with blank placeholders. Holds no game logic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public static class GameScenes
{
    /// <summary>A fresh engine: data in dataFolder, the Resources of this checkout, the scenes registered.</summary>
    public static void Setup(string dataFolder)
    {
        Host.Reset();
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        Resources.Folder = FindResources();
        Application.dataPath = Path.GetDirectoryName(Resources.Folder);

        Host.RegisterScene("SplashScreen", GameSettings.Scenes.SplashScreen, BuildSplashScreen);
        Host.RegisterScene("LoadingScreen", GameSettings.Scenes.LoadingScreen, BuildLoadingScreen);
        Host.RegisterScene("MainMenu", GameSettings.Scenes.MainMenu, BuildMainMenu);
        Host.RegisterScene("Level", GameSettings.Scenes.Level, BuildLevel);
        Host.RegisterPrefab("Prefabs/SoldeviaCloud", "Server", go =>
        {
            go.tag = "Server";
            Host.AddPrefabComponent(go, typeof(Soldevia.Cloud));
        });
        // A shop or social row, whose icon shows a medal until a friend's picture replaces it (SocialMenu).
        Host.RegisterPrefab("Prefabs/Shop/Item", null, go =>
            ((Image)Host.AddPrefabComponent(go.transform.Find("ItemIcon/Background").gameObject, typeof(Image))).sprite.name = "Medal");
        LevelModels.Register();
        // The minor enemy that the track pieces in Resources place: a trigger box of a body standing
        // in its lane, which MinorEnemy.OnTriggerEnter meets the runner with, its animator and its
        // shadow, and nothing more (it is no LanternGhostFlock, which MinorEnemy asks it).
        Host.RegisterPrefab("Enemies/Tengling", null, go =>
        {
            go.tag = "Tenglin";
            Host.AddPrefabComponent(go, typeof(Animator));
            Host.CreateSceneChild(go.transform, "Shadow");
            ((MinorEnemy)Host.AddPrefabComponent(go, typeof(Tenglins))).enemyType = EnemyBarrack.EnemyTypes.Tengling;
            Box(go, new Vector3(4, 4, 2), 2, true);
            Host.Seal(go);
        });
        StoryFinale.Register();
        RunPrefabs.Register();
        AnimationClips.Register();
    }

    /// <summary>A box collider of this size whose centre is lift above the object's origin.</summary>
    internal static BoxCollider Box(GameObject go, Vector3 size, float lift, bool trigger)
    {
        BoxCollider box = (BoxCollider)Host.AddPrefabComponent(go, typeof(BoxCollider));
        box.size = size;
        box.center = new Vector3(0, lift, 0);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>The Resources folder of this checkout, found above the working folder, the program or this source file.</summary>
    static string FindResources([CallerFilePath] string sourceFile = "")
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(sourceFile) })
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "Resources", "Levels"))) return Path.Combine(dir.FullName, "Resources");
        throw new DirectoryNotFoundException("No Resources folder above " + Directory.GetCurrentDirectory());
    }

    static void BuildSplashScreen()
    {
        Host.CreateSceneObject("AudioManager", null, typeof(AudioManager));
        Host.CreateSceneObject("EffectManager", null, typeof(EffectManager));
        Host.CreateSceneObject("MainBezierController", null, typeof(MainBezierController));
        Host.CreateSceneObject("ProductManager", null, typeof(ProductManager));
        Host.CreateSceneObject("SplashScreen", null, typeof(SplashScreen));
        Host.Seal(Host.CreateSceneObject("Main Camera", "MainCamera", typeof(Camera)));
    }

    static void BuildLoadingScreen()
    {
        Host.CreateSceneObject("LoadingScreen", null, typeof(LoadingScreen));
        Host.Seal(Host.CreateSceneObject("Main Camera", "MainCamera", typeof(Camera)));
    }

    static void BuildMainMenu()
    {
        if (PlayerController.Instance == null) BuildPersistentObjects();
        Host.Seal(Host.CreateSceneObject("Main Camera", "MainCamera", typeof(Camera), typeof(MenuCameraController), typeof(MainMenu)));
        GameObject gates = Host.CreateSceneObject("Gates", "Gates");
        // The gates stand on a ring, 45 degrees and about 30 units apart.
        for (int i = 0; i < Gates.GateFixCosts.Length; i++)
            Host.CreateSceneChild(gates.transform, "Gate" + i, typeof(Gate)).transform.position = Quaternion.Euler(0, 45 * i, 0) * new Vector3(0, 0, 40);
        gates.AddComponent<Gates>();
        Host.CreateSceneObject("George", "George", typeof(GeorgeController));
    }

    /// <summary>The player, the level constructor and the in-game GUI, which live on across scenes.</summary>
    static void BuildPersistentObjects()
    {
        GameObject root = Host.CreateSceneObject("PlayerDontDestroyOnLoad", null);
        // The player rides the follower that PlayerMovement moves along the track.
        Transform pathFollower = Host.CreateSceneChild(root.transform, "PathFollower").transform;
        // Her box is her body standing in her lane (PlayerMovement keeps it there when she changes
        // lanes), not a trigger: the pickups, obstacles and enemies she meets are.
        GameObject player = Host.CreateSceneChild(pathFollower, "Player", typeof(PlayerController), typeof(PlayerMovement), typeof(Customization),
            typeof(SymbolDetection));
        player.tag = "Player";
        Box(player, new Vector3(2, 4, 2), 2, false);
        // Her shadow beside her on the follower, which PlayerController keeps on the ground under her.
        player.GetComponent<PlayerController>().shadowTransform = Host.CreateSceneChild(pathFollower, "Shadow").transform;
        Host.CreateSceneChild(root.transform, "LevelConstructor", typeof(ObstaclePool), typeof(TrackInitializer), typeof(EnvironmentState),
            typeof(Tutorial), typeof(Ads), typeof(EnemyBarrack)).tag = "LevelConstructor";
        GameObject gui = Host.CreateSceneChild(root.transform, "InGameGUI", typeof(InGameGUI), typeof(InGameGUISwitcher), typeof(Gestures),
            typeof(UIGuideHandler), typeof(IntroduceElement));
        Host.CreateSceneChild(gui.transform, "DistanceMeter", typeof(DistanceMeter));
        // The first launch's start screen, hidden until MainMenu.StartIntroSequence shows it.
        Host.CreateSceneChild(gui.transform, "StartJourney").SetActive(false);
        BuildMenus(gui);
        // The end-of-level reward HUD, whose animator plays the reward (InGameGUISwitcher "RewardGui").
        Host.CreateSceneChild(gui.transform, "RewardGui", typeof(Animator), typeof(RewareGuiFuncs));
        QuestsPage(gui.transform.Find("LibraryMenu").GetComponent<LibraryMenu>());
    }

    /// <summary>The menus MenuManager holds, each a child of the GUI with its menu behaviour and type.</summary>
    static void BuildMenus(GameObject gui)
    {
        MenuManager manager = (MenuManager)Host.AddPrefabComponent(gui, typeof(MenuManager));
        Menu(manager, gui, "none", "None", typeof(Soldevia.Menu), Soldevia.Menu.Type.None);
        Menu(manager, gui, "menuSelectButtons", "MenuSelectButtons", typeof(Soldevia.Menu), Soldevia.Menu.Type.MenuSelectButtons);
        Menu(manager, gui, "libraryMenu", "LibraryMenu", typeof(LibraryMenu), Soldevia.Menu.Type.Library);
        Menu(manager, gui, "itemsMenu", "ItemsMenu", typeof(ItemsMenu), Soldevia.Menu.Type.Items);
        Menu(manager, gui, "settingsMenu", "SettingsMenu", typeof(SettingsMenu), Soldevia.Menu.Type.Settings);
        Menu(manager, gui, "socialMenu", "SocialMenu", typeof(SocialMenu), Soldevia.Menu.Type.Social);
        Menu(manager, gui, "levelIntroMenu", "LevelIntroMenu", typeof(LevelIntroMenu), Soldevia.Menu.Type.LevelIntro);
        Menu(manager, gui, "cheatMenu", "CheatMenu", typeof(CheatMenu), Soldevia.Menu.Type.Cheats);
        Menu(manager, gui, "rejuvenateMenu", "RejuvenateMenu", typeof(RejuvenateMenu), Soldevia.Menu.Type.Rejuvenate);
        Menu(manager, gui, "deadMenu", "DeadMenu", typeof(Soldevia.Menu), Soldevia.Menu.Type.Dead);
        Menu(manager, gui, "pauseMenu", "PauseMenu", typeof(Soldevia.Menu), Soldevia.Menu.Type.Pause);
        Menu(manager, gui, "dareFriendList", "DareFriendList", typeof(Soldevia.Menu), Soldevia.Menu.Type.DareFriends);
        Menu(manager, gui, "creditsMenu", "CreditsMenu", typeof(Soldevia.Menu), Soldevia.Menu.Type.Credits);
        Menu(manager, gui, "helpMenu", "HelpMenu", typeof(Soldevia.Menu), Soldevia.Menu.Type.Help);
        Menu(manager, gui, "rankingMenu", "RankingMenu", typeof(RankingMenu), Soldevia.Menu.Type.Ranking);
        Menu(manager, gui, "fittingRoom", "FittingRoom", typeof(FittingRoom), Soldevia.Menu.Type.FittingRoom);
        LevelSelectButtons(gui.transform.Find("LevelIntroMenu").GetComponent<LevelIntroMenu>());
        StoryRows(gui.transform.Find("LibraryMenu"));
        // The settings' restore button is the one under "Settings" (SettingsMenu.ToggleRestoreButton).
        Transform settings = gui.transform.Find("SettingsMenu");
        typeof(SettingsMenu).GetField("restoreButton", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(settings.GetComponent<SettingsMenu>(), Host.CreateSceneChild(settings.Find("Settings"), "RestoreButton", typeof(Button)).GetComponent<Button>());
        // The ranking menu's invite button, in the container shown while signed in (RankingMenu), and the tweet button beside it.
        Transform ranking = gui.transform.Find("RankingMenu");
        Host.CreateSceneChild(Host.CreateSceneChild(ranking, "InviteFacebookFriends").transform, "InviteButton", typeof(Button), typeof(FriendInviteButton));
        SoMePosting tweet = Host.CreateSceneChild(ranking, "TweetButton", typeof(Button), typeof(SoMePosting)).GetComponent<SoMePosting>();
        tweet.GetComponent<Button>().onClick.AddListener(() => tweet.postTweet(""));
        // The daily dare's row shows George until a dare's sender is shown (SocialMenu.UpdateDailyDare).
        ((Image)Host.AddPrefabComponent(gui.transform.Find("SocialMenu/FbLoggedIn/DaresScrollRectBackground/DaresScrollRectPanel/NoDare/ItemIcon/Background").gameObject, typeof(Image)))
            .sprite.name = "SpeakerSpriteGeorge";
    }

    /// <summary>
    /// A level button per level of the longest chapter; each toggle shows its level's info when
    /// switched and holds its lock graphic, whose animator plays the unlock (UnlockLevelFuncs). The
    /// challenge panel plays its animations on its own animator (ChallengeElement).
    /// </summary>
    static void LevelSelectButtons(LevelIntroMenu menu)
    {
        Transform buttons = Host.CreateSceneChild(menu.transform, "LevelSelectButtons").transform;
        for (int i = 0; i < 6; i++)
        {
            int level = i;
            GameObject button = Host.CreateSceneChild(buttons, "LevelButton" + (i + 1), typeof(UnityEngine.UI.Toggle));
            button.GetComponent<UnityEngine.UI.Toggle>().onValueChanged.AddListener(on => menu.ShowLevelInfo(level));
            Host.CreateSceneChild(button.transform, "GraphicLocked", typeof(Animator), typeof(UnlockLevelFuncs));
        }
        GameObject challenge = Host.CreateSceneChild(menu.transform, "Challenge", typeof(Animator), typeof(ChallengeElement));
        challenge.GetComponent<ChallengeElement>().animator = challenge.GetComponent<Animator>();
    }

    /// <summary>The library's story list: a row per chapter of the first mythology (LibraryMenu.UpdateStoryPieces).</summary>
    static void StoryRows(Transform library)
    {
        Transform panel = Host.CreateSceneChild(Host.CreateSceneChild(library, "StoryScrollRectBackground").transform, "StoryScrollRectPanel").transform;
        for (int chapter = 1; chapter <= 7; chapter++) Host.CreateSceneChild(panel, "StoryPiece" + chapter);
    }

    /// <summary>A menu starts hidden until MenuManager shows it; a tabbed menu holds a toggle and a page per tab.</summary>
    static void Menu(MenuManager manager, GameObject gui, string field, string name, Type menuType, Soldevia.Menu.Type type)
    {
        GameObject menu = Host.CreateSceneChild(gui.transform, name, menuType);
        menu.SetActive(false);
        menu.GetComponent<Soldevia.Menu>().type = type;
        if (menu.GetComponent<TabbedMenu>() != null)
        {
            Held(menu.GetComponent<TabbedMenu>(), typeof(TabbedMenu), "tabToggles", 3);
            Held(menu.GetComponent<TabbedMenu>(), typeof(TabbedMenu), "tabContent", 3);
        }
        typeof(MenuManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, menu);
    }

    /// <summary>The library's quests tab: the quests menu with a row per global quest slot and one for the social quest.</summary>
    static void QuestsPage(LibraryMenu library)
    {
        GameObject page = Host.CreateSceneChild(library.transform, "QuestsMenu", typeof(QuestsMenu));
        page.SetActive(false);
        typeof(LibraryMenu).GetField("questsMenu", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(library, page);
        QuestsMenu quests = page.GetComponent<QuestsMenu>();
        quests.questTitles = new List<Text>();
        quests.questDescriptions = new List<Text>();
        quests.questIcons = new List<Image>();
        quests.progressBars = new List<Image>();
        quests.progressBarsNumerals = new List<Text>();
        for (int row = 0; row < 4; row++)
        {
            Transform item = Host.CreateSceneChild(page.transform, "Quest" + row).transform;
            quests.questTitles.Add(Host.CreateSceneChild(item, "Title", typeof(Text)).GetComponent<Text>());
            quests.questDescriptions.Add(Host.CreateSceneChild(item, "Description", typeof(Text)).GetComponent<Text>());
            quests.questIcons.Add(Host.CreateSceneChild(item, "Icon", typeof(Image)).GetComponent<Image>());
            quests.progressBars.Add(Host.CreateSceneChild(item, "ProgressBar", typeof(Image)).GetComponent<Image>());
            quests.progressBarsNumerals.Add(Host.CreateSceneChild(item, "Progress", typeof(Text)).GetComponent<Text>());
        }
    }

    /// <summary>Fills an array field of a scene component with count objects held under it.</summary>
    static void Held(Component owner, Type declaring, string field, int count)
    {
        FieldInfo f = declaring.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Type element = f.FieldType.GetElementType();
        Array items = Array.CreateInstance(element, count);
        for (int i = 0; i < count; i++)
        {
            GameObject held = Host.CreateSceneChild(owner.transform, field + i);
            items.SetValue(element == typeof(GameObject) ? (object)held : held.GetComponent(element), i);
        }
        f.SetValue(owner, items);
    }

    static void BuildLevel()
    {
        Host.Seal(Host.CreateSceneObject("Main Camera", "MainCamera", typeof(Camera), typeof(AudioListener), typeof(CameraFollow), typeof(CameraShaker), typeof(PlayerRunStats),
            typeof(UnityStandardAssets.ImageEffects.Grayscale)));
    }
}
