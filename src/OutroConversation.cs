/*
 * Plays a fixed closing dialogue. A coroutine shows each line through InGameGUI, then waits until
 * a tap clears waitingForInput before moving on. ShowBubble sets that flag, and TapListener,
 * registered with the tap gesture when the conversation starts, clears it. The last line advances
 * on a timer; after that the story is marked complete and the game returns to the main menu.
 */
using UnityEngine;
using System.Collections;

public class OutroConversation : MonoBehaviour
{
    private bool waitingForInput;
    public static bool OutroInProgress=false;
    [SerializeField]
    private Animator eveAnimator;
    [SerializeField]
    private Animator adamAnimator;
    [SerializeField]
    private Animator georgeAnimator;

    public void StartConversation()
    {
        OutroInProgress = true;
        StartCoroutine("Conversation");
    }

    private IEnumerator Conversation()
    {
        Gestures.Instance.tap.AddSingleTapListener(TapListener);
        ShowBubble("Eve! I found you finally! I'm so sorry for everything.", "AdamBubble", true);
        while (waitingForInput)
        {
            yield return null;
        }
        ShowBubble("You found me? I think I found you, you silly thing.", "EveBubble", true);
        while (waitingForInput)
        {
            yield return null;
        }
        ShowBubble("I’ve been lost here for so long… I thought I’d never see you again!", "AdamBubble", true);
        while (waitingForInput)
        {
            yield return null;
        }
        ShowBubble("All is forgiven. We’re together now.", "EveBubble", true);
        while (waitingForInput)
        {
            yield return null;
        }
        ShowBubble("Yeehaaw! We showed those nightmares!", "GeorgeBubble", true);
        while (waitingForInput)
        {
            yield return null;
        }
        // The final line needs no tap: it shows for 2.5 seconds, the bubble hides, and End runs
        // 3.5 seconds later.
        ShowBubble("Can we go get cake now? I'm hungry!", "GeorgeBubble", false);
        yield return new WaitForSeconds(2.5f);
        HideBubble();
        yield return new WaitForSeconds(3.5f);
        End();
    }

    private void TapListener()
    {
        waitingForInput = false;
    }

    /// <summary>
    /// Each line also fires the Next trigger on all three character animators, so their animations
    /// step along with the dialogue.
    /// </summary>
    private void ShowBubble(string bubbleText, string speakerBubbleName, bool tapToContinue)
    {
        eveAnimator.SetTrigger("Next");
        adamAnimator.SetTrigger("Next");
        georgeAnimator.SetTrigger("Next");
        
        InGameGUI.Instance.SetOutroBubbleText(bubbleText, speakerBubbleName, tapToContinue);
        waitingForInput = tapToContinue;
    }

    private void HideBubble()
    {
        InGameGUI.Instance.SetOutroBubbleText("", "", false);
    }

    /// <summary>
    /// Story 1 is marked completed and flagged as recently completed only the first time;
    /// OutroInProgress is cleared in either case before returning to the menu.
    /// </summary>
    private void End()
    {
        if (!Soldevia.PlayerPrefs.IsStoryCompleted(1))
        {
            Soldevia.PlayerPrefs.SetStoryCompleted(1);
            PlayerRunStats.storyRecentlyCompleted = 1;
        }
        OutroInProgress = false;
        GoToMainMenu();
    }

    private void GoToMainMenu()
    {
        InGameGUI.Instance.GoToMainMenu();
        Destroy(this);
    }
}
