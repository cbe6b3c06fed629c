// Stand-in for the Unity engine: animation. Nothing moves; an Animator keeps its parameters and the
// state last played, an Animation its play state. There is no state machine: a trigger stays set
// until ResetTrigger, and the current state is the one last passed to Animator.Play (none before).
// A trigger set, a bool turned on or a state played starts the clip of that name where the host
// program registered one (Host.RegisterClip): after the clip's length its events are sent to the
// animator's own object. Activating the object plays the default state's clip (Host.EntryState),
// which any other clip started on the animator ends at once. A clip whose animator is disabled,
// deactivated or destroyed sends nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }

        /// <summary>Poses the object as at this time of the clip: nothing to pose here.</summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    /// <summary>An animator controller asset; a blank one has no clips.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string name) { stateName = name; }

        public bool IsName(string name) { return stateName != null && stateName == name; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        string state;

        public float speed { get; set; } = 1f;
        /// <summary>The controller the scene gave the animator: a blank placeholder.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

        /// <summary>A trigger is a bool that stays set until ResetTrigger (GetBool reads it, as in the engine).</summary>
        public void SetTrigger(string name) { bools[name] = true; Host.StartClip(this, name); }
        public void ResetTrigger(string name) { bools[name] = false; }
        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value && !was) Host.StartClip(this, name);
        }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public void SetInteger(string name, int value) { ints[name] = value; }

        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; Host.StartClip(this, stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }

        internal override void OnCloned(Dictionary<Object, Object> map)
        {
            bools = new Dictionary<string, bool>(bools);
            floats = new Dictionary<string, float>(floats);
            ints = new Dictionary<string, int>(ints);
        }
    }

    /// <summary>The legacy animation component: plays its clip until stopped.</summary>
    public class Animation : Behaviour
    {
        /// <summary>The clip the scene gave the component: a blank placeholder.</summary>
        public AnimationClip clip { get; set; } = new AnimationClip();
        public bool isPlaying { get; private set; }

        public bool Play() { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }
}
