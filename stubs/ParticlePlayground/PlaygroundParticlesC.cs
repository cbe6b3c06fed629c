// Stand-in for Particle Playground (ParticlePlayground.PlaygroundParticlesC): a particle system
// component that keeps its particle count and whether it emits. Nothing is drawn.
using UnityEngine;

namespace ParticlePlayground
{
    /// <summary>
    /// A Particle Playground system.
    /// </summary>
    public class PlaygroundParticlesC : MonoBehaviour
    {
        /// <summary>
        /// Number of particles in the system.
        /// </summary>
        public int particleCount;

        /// <summary>
        /// Whether the system emits.
        /// </summary>
        public bool emit;

        /// <summary>
        /// Sets how many particles the system has. The count is applied at once.
        /// </summary>
        public static void SetParticleCount(PlaygroundParticlesC playgroundParticles, int amount)
        {
            playgroundParticles.particleCount = amount;
        }

        /// <summary>
        /// True while a new particle count is being applied; SetParticleCount applies it at once,
        /// so this is false.
        /// </summary>
        public bool IsSettingParticleCount()
        {
            return false;
        }

        /// <summary>
        /// Starts or stops emission.
        /// </summary>
        public void Emit(bool setEmission)
        {
            emit = setEmission;
        }
    }
}
