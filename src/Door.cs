/*
 * Temple door that, the first time the player enters its trigger, plays its opening animation and
 * sound, moves to the next background music and updates the environment. Enabling or disabling it
 * rewinds the animation to its first frame.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
  /// <summary>
  /// Blocks repeated triggers until the door is enabled again.
  /// </summary>
  bool entered;

  protected void OnTriggerEnter(Collider collision)
  {
    if(collision.gameObject.tag == "Player" && !entered)
    {
      AudioManager.Instance.Play(AudioClipSettingsBank.Instance.TempleDoor);
      GetComponent<Animation>().Play();

	  AudioManager.Instance.PlayNextBackgroundMusic();

	  EnvironmentState.Instance.UpdateEnvironmentVariables();

      entered = true;
    }
  }

  void OnEnable()
  {
	  entered = false;
	  GetComponent<Animation>().Stop();

	  GetComponent<Animation>().clip.SampleAnimation(gameObject, 0);
  }

  void OnDisable()
  {
	  GetComponent<Animation>().Stop();
	  GetComponent<Animation>().clip.SampleAnimation(gameObject, 0);
  }
}
