// Stand-in for the Unity engine: UnityEngine.EventSystems. The event system keeps the selected
// object; nothing selects by itself. A touch that begins lands on no UI object (the stand-in has no
// screen to hit), so, as in Unity, it clears the selection before the game's scripts run that frame.
// When the scene holds none, EventSystem.current answers with a
// placeholder object "EventSystem", as the other lookups of what an absent scene held do.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        GameObject selected;

        /// <summary>The active event system of the scene.</summary>
        public static EventSystem current
        {
            get
            {
                foreach (EventSystem found in Host.FindObjects<EventSystem>())
                    if (found.isActiveAndEnabled) return found;
                return Host.PlaceholderRoot("EventSystem", null).AddComponent<EventSystem>();
            }
        }

        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

        /// <summary>Called by Host at the start of a frame in which a touch began.</summary>
        internal static void Deselect()
        {
            foreach (EventSystem found in Host.FindObjects<EventSystem>()) found.selected = null;
        }
    }
}
