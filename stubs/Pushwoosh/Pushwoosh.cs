// Stand-in for the Pushwoosh push notification SDK: gives this device's id and an empty push token
// (no push notification is ever delivered).
using UnityEngine;

/// <summary>
/// The push notification behaviour; platform classes in src derive from it.
/// </summary>
public class Pushwoosh : MonoBehaviour
{
    static Pushwoosh instance;

    /// <summary>
    /// The behaviour in the game, put on a new kept object when there is none.
    /// </summary>
    public static Pushwoosh Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Pushwoosh");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Pushwoosh>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The device id.
    /// </summary>
    public string HWID { get { return SystemInfo.deviceUniqueIdentifier; } }

    /// <summary>
    /// Empty: the device is never registered for pushes.
    /// </summary>
    public string PushToken { get { return ""; } }
}
