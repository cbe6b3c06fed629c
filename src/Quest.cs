/*
 * Holds one quest's text, target, reward and progress, copied from a QuestData at construction,
 * with progress read from and written to stored quest progress under its prefix and ID. Progress
 * grows through IncreaseProgress, called directly or from PlayerController and PlayerSymbolPowers
 * events once CheckEventListen subscribes. CheckCompletion turns stored progress that reaches the
 * target into the completed state plus a reward popup.
 */
using UnityEngine;

public class Quest
{
    public const int NO_QUEST = 0;

    public Quest(Quests.QuestData questData)
    {
        Title = questData.title;
        Description = questData.description;
        TargetProgress = questData.targetNumber;
        ID = questData.id;
        Active = questData.active;
        Prefix = questData.prefix;
        RewardType = questData.rewardType;
        RewardAmount = questData.rewardAmount;
        listeningEvent = false;

        CurrentProgress = Soldevia.PlayerPrefs.GetQuestProgress(Prefix, ID);
    }

    public string Title { get; private set; }
    public string Description { get; private set; }
    public string RewardDescription { get; private set; }

    public bool Active { get; set; }

    public bool Locked
    {
        get
        {
            return !Active && !Completed;
        }
    }

    public int TargetProgress { get; set; }
    public int CurrentProgress { get; set; }

    /// <summary>
    /// Returns current progress over target as a float, so 3 of 4 gives 0.75. A zero target raises
    /// no exception but yields an infinite or NaN value.
    /// </summary>
    public float PercentageProgress
    {
        get
        {
            return (float)CurrentProgress / (float)TargetProgress;
        }
    }

    public int ID { get; private set; }

    public bool Completed { get; private set; }

    public string Prefix { get; private set; }
    public RewardSystem.RewardType RewardType { get; private set; }
    public int RewardAmount { get; set; }

    private bool listeningEvent;

    public void IncreaseProgress(int amount)
    {
        CurrentProgress += amount;

        // Progress is clamped at the target: with a target of 5 and progress of 4, an amount of 3
        // stores 5.
        if (CurrentProgress > TargetProgress)
            CurrentProgress = TargetProgress;

        Soldevia.PlayerPrefs.SetQuestProgress(Prefix, ID, CurrentProgress);
    }

    public void ResetProgress()
    {
        CurrentProgress = 0;
        Soldevia.PlayerPrefs.SetQuestProgress(Prefix, ID, CurrentProgress);
        Completed = false;
    }

    public void CheckCompletion()
    {
        // Reads the stored value rather than CurrentProgress. The Completed flag limits the popup
        // to once, until ResetProgress clears it.
        int progress = Soldevia.PlayerPrefs.GetQuestProgress(Prefix, ID);

        if (progress >= TargetProgress && !Completed)
        {
            Completed = true;

            new Popup("Quest completed!", "You completed " + Title, "Collect reward", GiveReward);
        }
    }

    public void CheckEventListen()
    {
        // The flag stops the handler from being added twice to the static events, which would
        // double every progress step.
        if (!listeningEvent)
        {
            PlayerController.QuestProgress += QuestProgress;
            PlayerSymbolPowers.QuestProgress += QuestProgress;

            listeningEvent = true;
        }
    }

    public void GiveReward(int randomNumber)
    {
        RewardSystem.GetInstance().GiveReward(RewardType, RewardAmount);
        AnalyticsManager.Instance.SendAnalytic("StoryFragmentRewarded", "StoryFragment", RewardAmount);
    }

    private void QuestProgress(int questID, int amount)
    {
        // Both events reach every listening quest, so only the active quest with the matching ID
        // takes the amount.
        if (Active && ID == questID)
            IncreaseProgress(amount);
    }
}
