// Stand-in for Particle Playground (ParticlePlayground.PlaygroundEventParticle): the particle passed
// to event handlers (the delegate in src/ParticlePlayground). The game reads none of its data.
namespace ParticlePlayground
{
    /// <summary>
    /// A particle passed to a particle event.
    /// </summary>
    public class PlaygroundEventParticle
    {
    }
}
