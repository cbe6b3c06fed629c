/*
 * Shows a frame rate averaged every half second and a per-scene running average, and refreshes
 * heap size every twentieth frame; scene totals restart when a level loads.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays FPS to a set of Text attributes, it also counts average FPS per scene
/// </summary>
public class FPSCounter : MonoBehaviour {
    const float UpdateInterval = .5f;
    float timeToNextUpdate;
    [SerializeField]
    Text framerateText;
    [SerializeField]
    Text averageFramerateText;
    [SerializeField]
    Text memoryText;

    int frameCount = 0;
    int sceneFrameCount = 0;
    float FPSCount = 0;
    float sceneFPSCount = 0;

    void Start() {
        if (framerateText == null || averageFramerateText == null) {
            Debug.LogWarning ("Framerate text components not set.");
            Destroy (gameObject);
        }

        timeToNextUpdate = UpdateInterval;
    }

    void Update() {
        // A paused game gives zero deltaTime, so skipping it avoids dividing by zero.
        if (Time.deltaTime > 0) {
            // deltaTime is scaled, so timeScale/deltaTime gives the unscaled rate: timeScale 0.5
            // with deltaTime 0.01 gives 50.
            FPSCount += Time.timeScale / Time.deltaTime;
            frameCount++;
        }

        timeToNextUpdate -= Time.deltaTime;

        if (timeToNextUpdate <= 0) {
            // This is the mean of per-frame rate samples, not frames divided by elapsed time.
            framerateText.text = (FPSCount/frameCount).ToString("0") + " FPS";
            sceneFPSCount += FPSCount;
            sceneFrameCount += frameCount;

            averageFramerateText.text = "scene avg: " + (sceneFPSCount/sceneFrameCount).ToString ("0");

            FPSCount = 0;
            frameCount = 0;

            timeToNextUpdate = UpdateInterval;
        }

        if (Time.frameCount % 20 == 0) {
			// Integer division by 1,000,000 bytes truncates to whole megabytes.
			memoryText.text = "Heap: " + (Profiler.usedHeapSize/1000000).ToString () + "MB";
		}
    }

    void OnLevelWasLoaded(int scene) {
        sceneFrameCount = 0;
        sceneFPSCount = 0;
    }
}
