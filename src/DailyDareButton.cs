/*
 * A button that submits a daily dare after a high enough Infinite-level score, logging in to
 * Facebook first when needed. The static submitDailyDare flag hands the request to Update, which
 * saves once Facebook reports a logged-in user with a name, then hides the button.
 */
using UnityEngine;
using Soldevia;

public class DailyDareButton : DareButton
{
    public static bool submitDailyDare = false;

    void Start()
    {
        submitDailyDare = false;
        dareType = Type.DailyDare;
    }

    void Update()
    {
        if (submitDailyDare && Facebook.Unity.FB.IsLoggedIn && Facebook.Unity.FB.UserName != string.Empty && Facebook.Unity.FB.UserName != null)
        {
            submitDailyDare = false;
            LevelDecoder.Saver.SaveLevelData(string.Empty, string.Empty, true);
            gameObject.SetActive(false);
        }
    }

    public void ToggleDareButton()
    {
        gameObject.GetComponent<UnityEngine.UI.Button>().interactable = true;
        // The score must be strictly above DAILY_DARE_SCORE_LIMIT.
        gameObject.SetActive(PlayerRunStats.GetScore() > GameSettings.DAILY_DARE_SCORE_LIMIT && LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite);
    }

    public void SubmitDailyDare()
    {
        // The button stays disabled until ToggleDareButton runs again.
        gameObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            submitDailyDare = true;
        }
        else
        {
            Soldevia.Social.Instance.LoginViaFacebookWithCallback(SubmitDailyDare);
        }
    }
}
