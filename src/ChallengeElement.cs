/*
 * Fills a challenge panel with the active quest for a chapter and level, and plays its completion
 * effects. SetInfo reads quest data from LevelData and switches between the challenge view and a
 * completed-all view. UpdateChallengeAndGiveReward refreshes the level intro menu, pays out story
 * fragments and resets the animator. introMenu is looked up from MenuManager the first time it is
 * needed and then kept.
 */
using UnityEngine;
using UnityEngine.UI;
using Soldevia;

public class ChallengeElement : MonoBehaviour 
{
	[SerializeField]	public ParticleSystem completechallenge;
	[SerializeField]	public Animator challengecompletetext;
	private LevelIntroMenu introMenu;

	[SerializeField] private Text challengeName;
	[SerializeField] private Text challengeDescription;
	[SerializeField] private Text challengeNumber;
	[SerializeField] private Text challengeReward;

	[SerializeField] public Animator animator;

	/// <summary>
	/// Chapter and level are 1-based, and a zero in either leaves the panel untouched.
	/// </summary>
	public void SetInfo(int chapter, int level)
	{
        if (chapter == 0 || level == 0)
        {
            return;
        }

        // Indices are shifted to 0-based, so chapter 2, level 3 reads levelQuests[0][1][2].
        LevelQuests currentLevelQuests = LevelData.levelQuests[0][chapter-1][level-1];
        Quest activeChallenge = LevelData.GetActiveChallenge(0, chapter - 1, level - 1);

        if (activeChallenge == null)
        {
            // On a missing challenge the texts keep whatever they showed before.
            UnityEngine.Debug.LogErrorFormat("Failed to find active challenge for chapter {0} level {1}.", chapter, level);
            return;
        }

        challengeDescription.text = activeChallenge.Description;
        challengeName.text = activeChallenge.Title;

        int currentQuestIndex = currentLevelQuests.GetQuestIndexById(activeChallenge.ID);

        // This is true once every challenge of the level is done. The animator then stops and, if
        // the panel has a CompletedAll child, that child replaces the Challenge child.
        bool value = activeChallenge.ID == Quest.NO_QUEST;
        if (animator != null)
        {
            animator.enabled = !value;
        }
        Transform t = this.transform.FindChild("CompletedAll");

        if (t != null)
        {
            this.transform.FindChild("CompletedAll").gameObject.SetActive(value);
            this.transform.FindChild("Challenge").gameObject.SetActive(!value);
        }
        if (activeChallenge.ID != 0)
        {
            // Chapter 7, level 6 shows StoryCompleteReward instead of the reward at the quest's
            // index.
            if (chapter == 7 && level == 6)
            {
                challengeReward.text = LevelQuests.StoryCompleteReward.ToString();
            }
            else
            {
                challengeReward.text = LevelQuests.ChallengeRewards[currentQuestIndex].ToString();
            }
        }
    }
	
	void OnDisable()
	{
        if (introMenu == null)
        {
            introMenu = (LevelIntroMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro);
        }
    }

	public void UpdateChallengeAndGiveReward()
	{
        if (introMenu == null)
        {
            introMenu = (LevelIntroMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro);
        }
        introMenu.SetChallengeInfo(PlayerRunStats.level - 1);
		// The next level is unlocked only from the callback handed to EmitStoryFragments, through
		// the sibling ChallengeComplete object.
		InGameGUISwitcher.Instance.GetHUD (InGameGUISwitcher.HUD.Reward).GetComponent<RewareGuiFuncs> ().EmitStoryFragments(() =>
            {
		        transform.parent.FindChild ("ChallengeComplete").GetComponent<ChallengeCompleteFuncs>().UnlockNextLevel();
		    });
		introMenu.UpdateChallengeIndicators(PlayerRunStats.level - 1);

		animator.SetTrigger("ResetChallenge");
	}
	void Complete ()
	{
		AudioManager.Instance.Play (AudioClipSettingsBank.Instance.ChallengeCompleted);
		completechallenge.Play ();
	}
	void CompleteText ()
	{
		challengecompletetext.GetComponent<Animator> ().SetTrigger ("CompleteChallenge");
	}
	void NewChallenge ()
	{
		AudioManager.Instance.Play (AudioClipSettingsBank.Instance.ChallengeNew);
	}
}
