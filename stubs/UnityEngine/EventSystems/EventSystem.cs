// Stand-in for the Unity engine: UnityEngine.EventSystems. The event system keeps the selected
// object; nothing selects by itself. When the scene holds none, EventSystem.current answers with a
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
                GameObject go = Host.PlaceholderRoot("EventSystem", null);
                return go.AddComponent<EventSystem>();
            }
        }

        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
    }
}
