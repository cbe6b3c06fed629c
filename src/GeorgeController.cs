using UnityEngine;

/// <summary>
/// George on the main menu: stands at a gate's George point and walks on his own toward the point
/// he is given; plays a poke sound when tapped.
/// </summary>
public class GeorgeController : MonoBehaviour
{
    public static GeorgeController Instance;

    /// <summary>
    /// The point George walks to. MainMenu.SwitchGate repoints it to the shown gate's George point.
    /// </summary>
    public Transform mainMenuPosition;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (mainMenuPosition == null)
        {
            return;
        }
        // The same top walking speed as the player on the main menu.
        transform.position = Vector3.MoveTowards(transform.position, mainMenuPosition.position, Time.deltaTime * 20f);
    }

    /// <summary>
    /// Places George at once on the current gate's George point.
    /// </summary>
    public void SetMainMenuPosition(Gates gates)
    {
        mainMenuPosition = gates.CurrentGate.GeorgePoint;
        transform.position = mainMenuPosition.position;
    }

    /// <summary>
    /// Sends George walking to the George point of the gate after the current one.
    /// </summary>
    public void MoveToNextGate(Gates gates)
    {
        mainMenuPosition = gates.CurrentGate.NextGate.GeorgePoint;
    }

    /// <summary>
    /// Called when the player taps George on the main menu.
    /// </summary>
    public void GeorgePoked()
    {
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.GeorgePoke);
    }
}
