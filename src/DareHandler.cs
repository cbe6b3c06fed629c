/*
 * Holds a challenge run's score to beat, level seed and Parse challenge object, all set by Init.
 * Each physics step it checks the score left, and the first time that reaches zero or below it
 * turns the score highlight green. The component removes itself when the loading screen scene
 * loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Parse;

public class DareHandler : MonoBehaviour
{
  public int ScoreToBeat
  {
    get;
    private set;
  }
  public int LevelSeed
  {
    get;
    private set;
  }
  public ParseObject ChallengeObject
  {
    get;
    private set;
  }
  bool levelPassedLimit;
  bool playerPassedLimit;
  public void Init(int scoreToBeat, int levelSeed, ParseObject challengeObject)
  {
    ScoreToBeat = scoreToBeat;
    LevelSeed = levelSeed;
    ChallengeObject = challengeObject;
  }

  void FixedUpdate()
  {
    if(!playerPassedLimit && GetScoreLeft() <= 0)
      PlayerPassedLimit();
  }

  public bool HasLevelPassedLimit(float levelLength)
  {
    return levelPassedLimit;
  }
  public bool LevelPassedLimit()
  {
    // Returns true only on the first call, so a caller can act once.
    bool res = !levelPassedLimit;
    levelPassedLimit = true;
    return res;
  }
  public void PlayerPassedLimit()
  {
    InGameGUI.Instance.SetScoreHighlightColor(new Color(137f/255f, 1, 150f/255f));
    
    playerPassedLimit = true;
  }

  public int GetScoreLeft()
  {
    // For example, 5000 to beat with 4200 scored leaves 800; the result goes negative once the
    // target is passed.
    return ScoreToBeat - PlayerRunStats.GetScore();
  }
  
  void OnLevelWasLoaded(int scene)
  {
    if(scene == GameSettings.Scenes.LoadingScreen)
      Destroy(this);
  }
}
