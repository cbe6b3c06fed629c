/*
 * Opens the Twitter tweet-intent page in the browser with a fixed URL-escaped hashtag text and the
 * English language code.
 */
using UnityEngine;

public class SoMePosting : MonoBehaviour {

    private const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";
    private const string TWEET_LANGUAGE = "en";
    
    public void postTweet(string textToDisplay)
    {   
        Application.OpenURL(TWITTER_ADDRESS +
                "?text=" + WWW.EscapeURL("Check out #Spiralways") +
                "&lang=" + WWW.EscapeURL(TWEET_LANGUAGE));
    }


}
