// Stand-in for the Unity engine: particles. Nothing is emitted; a particle system keeps its play
// state, and the legacy MeshParticleEmitter and ParticleAnimator what the game sets on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        /// <summary>Removes the particles shown: there are none here.</summary>
        public void Clear() { }
    }

    /// <summary>The legacy emitter of particles from a mesh.</summary>
    public class MeshParticleEmitter : Component
    {
        public Vector3 localVelocity { get; set; }
        public Vector3 rndVelocity { get; set; }

        /// <summary>Emits a burst: nothing to emit here.</summary>
        public void Emit() { }
    }

    /// <summary>The legacy animator of particle colours: five colour keys, read and written as copies.</summary>
    public class ParticleAnimator : Component
    {
        Color[] colors = { Color.white, Color.white, Color.white, Color.white, Color.white };

        public Color[] colorAnimation { get { return (Color[])colors.Clone(); } set { colors = (Color[])value.Clone(); } }

        internal override void OnCloned(Dictionary<Object, Object> map) { colors = (Color[])colors.Clone(); }
    }
}
