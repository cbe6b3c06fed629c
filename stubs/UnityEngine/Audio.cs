// Stand-in for the Unity engine: audio. Nothing is heard; sources keep their clip and play state.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }
}
