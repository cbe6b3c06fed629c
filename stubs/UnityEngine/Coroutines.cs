// Stand-in for the Unity engine: coroutine handles, yield instructions and asynchronous operations,
// resumed by the frame loop in Host.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly object state;
        internal Coroutine(object state) { this.state = state; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action onActivate;
        bool activated;

        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Loading takes a frame to reach 0.9; activation follows once it is allowed.</summary>
        internal virtual void FrameElapsed()
        {
            // Unity raises progress while the asset or scene actually loads, which can take many
            // frames; here the first frame that elapses is enough to reach 0.9.
            if (progress < 0.9f) progress = 0.9f;
            if (allowSceneActivation && !activated)
            {
                activated = true;
                if (onActivate != null) onActivate();
                else Complete();
            }
        }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }
}
