/*
 * Builds the cheat menu at start-up from two prefabs loaded from Resources. Nine cheats from
 * Cheats get buttons in ButtonGroup. Two persisted flags in Soldevia.PlayerPrefs get toggles that
 * write back on change, and the close button calls CloseMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using Soldevia;
using System;

/// <summary>
/// This menu is where all the cheats are implemented. 
/// </summary>
public class CheatMenu : Menu
{
    private UnityEngine.Object button;
    private UnityEngine.Object toggle;

    private Transform buttonGroup;
    private Transform toggleGroup;

    void Start()
    {
        // Both prefabs must be loaded and both group parents found before any AddButton or
        // AddToggle call, since those instantiate the prefabs and parent the copies under the
        // groups.
        button = Resources.Load("Prefabs/MenuComponents/BlueButton");
        toggle = Resources.Load("Prefabs/MenuComponents/Toggle");

        buttonGroup = transform.FindChild("ButtonGroup");
        toggleGroup = transform.FindChild("CheckBoxSection").FindChild("ToggleGroup");

        AddButton("Reset playerprefs", Cheats.ResetPlayerPrefs);
        AddButton("Reset introductions", Cheats.ResetIntroductions);
        AddButton("All infinity unlocks", Cheats.UnlockAllInfinityUnlocks);
        AddButton("Unlock symbols", Cheats.UnlockSymbols);
        AddButton("Give mythions", Cheats.MythionCheat);
        AddButton("Give story fragments", Cheats.StoryFragmentCheat);
        AddButton("Give power ups", Cheats.PowerUpCheat);
        AddButton("Unlock Story Pieces", Cheats.UnlockStoryPieces);
        AddButton("Unlock all levels", Cheats.UnlockAllLevels);

        // AddToggle sets isOn before this listener is attached, so showing the saved value does
        // not write it straight back.
        AddToggle("Immortality", Soldevia.PlayerPrefs.ImmortalityCheat).onValueChanged.AddListener(delegate(bool value)
        {
            Soldevia.PlayerPrefs.ImmortalityCheat = value;
        });
        AddToggle("FPS display", Soldevia.PlayerPrefs.ShowFPS).onValueChanged.AddListener(delegate(bool value)
        {
            Soldevia.PlayerPrefs.ShowFPS = value;
        });

        transform.FindChild("CloseButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            CloseMenu();
        });
    }

    /// <summary>
    /// Makes one button per call, and the action runs on every click. Passing false to SetParent
    /// keeps the prefab's local layout under the group instead of its world position.
    /// </summary>
    Button AddButton(string text, Action buttonAction)
    {
        GameObject newItem = Instantiate(button) as GameObject;
        newItem.transform.SetParent(buttonGroup, false);
        newItem.GetComponent<Button>().onClick.AddListener(() => { buttonAction(); });
        newItem.transform.FindChild("Text").GetComponent<Text>().text = text;

        Button newButton = newItem.GetComponent<Button>();
        return newButton;
    }

    Toggle AddToggle(string label, bool toggleValue)
    {
        GameObject newItem = Instantiate(toggle) as GameObject;
        newItem.transform.SetParent(toggleGroup, false);
        Toggle newToggle = newItem.GetComponent<Toggle>();
        newToggle.isOn = toggleValue;

        // The label is found by the child name Label, and the toggle is returned so the caller can
        // attach its own listener.
        newItem.transform.FindChild("Label").GetComponent<Text>().text = label;
        return newToggle;
    }
}
