/*
 * Drives a progress slider during a run, either by the distance covered in the level or by the
 * current score against a dare target. Enable sets the mode, maximum and starting colour and shows
 * the meter. Update refreshes the value each frame outside encounter tracks and switches the fill
 * to fullColor at the maximum. Disable zeroes and hides the meter.
 */
using UnityEngine;
using UnityEngine.UI;

public class DistanceMeter : MonoBehaviour
{
    public enum Mode
    {
        LevelLength,
        DareScore
    }

    [SerializeField]
    private Slider meterSlider;
    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Image topImage;
    [SerializeField]
    private Sprite defaultTopSprite;
    [SerializeField]
    private Text dareScore;

    public Text DareScore
    {
        get
        {
            return dareScore;
        }
    }

    private Mode mode;

    private Color32 defaultColor = new Color32(93, 110, 152, 255);
    private Color32 fullColor = new Color32(93, 182, 110, 255);

    void Update()
    {
        // Encounter tracks hold the meter at its last value.
        if(PlayerController.Instance.CurrentTrack.IsEncounter() || meterSlider == null)
        {
            return;
        }

        if(mode == Mode.LevelLength)
        {
            float meterValue = PlayerMovement.Instance.Distance - LevelDecoder.Core.DistanceOffset;
            
            // Each encounter piece past the first adds 200, so with 3 pieces, 400 is added to the
            // distance.
            if(EnvironmentState.CurrentEncounter != null && Encounter.GetPieceCountForCurrent() > 1) {
                meterValue += ((Encounter.GetPieceCountForCurrent()-1)*200.0f);
            }

            meterSlider.value = meterValue;
        }
        else if(mode == Mode.DareScore)
        {
            meterSlider.value = PlayerRunStats.GetScore();
        }

        // Slider clamps its value to maxValue, so any overshoot reads as equal and the fill turns
        // fullColor. Only Enable sets it back to defaultColor.
        if(meterSlider.value == meterSlider.maxValue)
        {
            SetMeterColor(fullColor);
        }
    }

    public void Enable(Mode meterMode, float maxValue)
    {
        if (meterSlider == null)
        {
            return;
        }

        this.enabled = true;
        // The dare score label's parent is shown only in DareScore mode.
        DareScore.transform.parent.gameObject.SetActive(meterMode == Mode.DareScore);
        mode = meterMode;
        meterSlider.maxValue = maxValue;
        SetMeterColor(defaultColor);
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        this.enabled = false;
        meterSlider.value = 0;
        gameObject.SetActive(false);
    }

    private void SetMeterColor(Color32 color)
    {
        if (fillImage == null)
        {
            return;
        }

        fillImage.color = color;
    }

    public void SetTopImageSprite(Sprite sprite)
    {
        topImage.sprite = sprite;
    }

    public void SetDefaultTopImageSprite()
    {
        topImage.sprite = defaultTopSprite;
    }
}
