/*
 * Maps animation moments to particle effects. The correct-draw, win, speak and exit handlers also
 * call the God component on the parent transform, so a God must sit there for them to work.
 */
using UnityEngine;
/// <summary>
/// Interfaces between Inari animator and game
/// </summary>
public class InariAnimFx : MonoBehaviour {

    public ParticleSystem smokesymbol;
    public ParticleSystem smokeexit;
    public ParticleSystem watersplash;
    public ParticleSystem drawcorrect;
    public ParticleSystem drawIncorrect;
    public ParticleSystem win;
    public ParticleSystem mytheons;
    public GameObject fox;
    public GameObject inari;

    private void BlowSmoke()
    {
        smokesymbol.Play();
    }

    private void BlowSmokeExit()
    {
        smokeexit.Play();
    }

    private void DestroyGod()
    {
    }

    private void DrawCorrect()
    {
        drawcorrect.Play();
        mytheons.Play();
        // A correct draw plays two effects before telling the God.
        transform.parent.GetComponent<God>().OnDrawCorrectAnimation();
    }

    private void DrawInorrect()
    {
        drawIncorrect.Play();
    }

    private void Win()
    {
        win.Play();
        // The win effect starts before the God is told that the finish animation has ended.
        transform.parent.GetComponent<God>().OnFinishAnimationEnd();
    }

    private void Speak()
    {
        transform.parent.GetComponent<God>().OnSpeakAnimation();
    }

	private void Exit() {
		transform.parent.GetComponent<God>().OnExitAnimationEnd();
	}
}
