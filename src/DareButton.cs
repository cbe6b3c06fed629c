/*
 * A base for dare buttons that stores the dare type and polls the Facebook login state. It lets
 * subclasses hide or show the Retry and MainMenu buttons of the Dead menu.
 */
using UnityEngine;
using Soldevia;

public class DareButton : MonoBehaviour
{
    public enum Type
    {
        PlayerToPlayer,
        DailyDare
    }

    [SerializeField]
    protected Type dareType;

    /// <summary>
    /// OnGUI can run several times per frame, so FBLoginRead may be called more than once while
    /// loginPressed stays set.
    /// </summary>
    void OnGUI()
    {
        if (Soldevia.Social.Instance.loginPressed)
        {
            Soldevia.Social.Instance.FBLoginRead();
        }
    }

    protected void DisableControlButtons()
    {
        MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead).transform.Find("Buttons/RetryButton").gameObject.SetActive(false);
        MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead).transform.Find("Buttons/MainMenuButton").gameObject.SetActive(false);
    }

    protected void EnableControlButtons()
    {
        MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead).transform.Find("Buttons/RetryButton").gameObject.SetActive(true);
        MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead).transform.Find("Buttons/MainMenuButton").gameObject.SetActive(true);
    }
}
