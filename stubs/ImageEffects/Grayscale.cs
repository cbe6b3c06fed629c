// Stand-in for the Standard Assets image effect UnityStandardAssets.ImageEffects.Grayscale: a camera
// behaviour that is switched on and off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Renders the camera image in grey while enabled.
    /// </summary>
    public class Grayscale : MonoBehaviour
    {
    }
}
