using System.Text;
using UnityEngine;

/// <summary>
/// Records the game's analytics events. Each event is written to the log.
/// </summary>
public class AnalyticsManager
{
    private static AnalyticsManager instance;

    /// <summary>
    /// The one recorder, made on first use.
    /// </summary>
    public static AnalyticsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AnalyticsManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Records an event with its parameters: the names first, then their values in the same
    /// order, e.g. ("ChallengeCompleted", "chapter", "level", 2, 3) records chapter 2, level 3.
    /// </summary>
    public void SendAnalytic(string eventName, params object[] namesThenValues)
    {
        StringBuilder entry = new StringBuilder("[Analytics] " + eventName);
        int count = namesThenValues.Length / 2;
        for (int i = 0; i < count; i++)
        {
            entry.Append(i == 0 ? " " : ", ");
            entry.Append(namesThenValues[i]).Append('=').Append(namesThenValues[count + i]);
        }
        Debug.Log(entry.ToString());
    }
}
