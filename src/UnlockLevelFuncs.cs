/*
 * Plays the unlock sound and lock-break particles, then on completion re-enables the level intro
 * menu's back, replay, next-chapter and next-level buttons.
 */
using static Soldevia.Menu;
using UnityEngine;

public class UnlockLevelFuncs : MonoBehaviour
{
    public ParticleSystem lockbroken;

	void Unlock()
    {
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.UnlockLevel);
        lockbroken.Play();
    }
    
    void UnlockComplete()
    {
		((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).EnableBackButton(true);
		((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).CheckReplayButton();
		((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).CheckNextChapterButton();
		((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).EnableNextLevelButton(true);
	}

}
