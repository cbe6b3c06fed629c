/*
 * Declares the shared enums and one event delegate for the ParticlePlayground namespace, grouped
 * by region: system threading, controller, source, manipulator, color, event, transition,
 * turbulence and math. There is no logic here. Each enum member takes an implicit integer from
 * zero in declaration order, so inserting or reordering members changes the integers behind any
 * stored or cast values.
 */
using System;

namespace ParticlePlayground
{   
	#region System

    /// <summary>
    /// Shares several names with MANIPULATORPROPERTYTYPEC, but the ordinals differ: Attractor is 1
    /// here and 7 there, so the two enums cannot be converted by casting.
    /// </summary>
    public enum MANIPULATORTYPEC { None, Attractor, AttractorGravitational, Repellent, Property, Combined, Vortex };
	public enum ThreadMethod { NoThreads, OnePerSystem, OneForAll, Automatic };
	/// <summary>
	/// Inherit comes first, so NoThreads is 1 here but 0 in ThreadMethod; converting between the
	/// two needs a mapping, not a cast.
	/// </summary>
	public enum ThreadMethodLocal { Inherit, NoThreads, OnePerSystem, OneForAll };
	public enum ThreadMethodComponent { InsideParticleCalculation, OnePerSystem, OneForAll };
	
	#endregion

	#region Controller

	public enum SORTINGC { Scrambled, ScrambledLinear, Burst, Linear, Reversed, NearestNeighbor, NearestNeighborReversed, Custom };
    public enum COLLISIONTYPEC { Physics3D, Physics2D };

	///// Hose /////
	public enum OVERFLOWMODEC { SourceTransform, World, SourcePoint };

	///// Endless /////
	public enum ONDONE { Inactivate, Destroy };
    public enum EVENTBROADCASTC { Target, EventListeners, Both };
	
	///// Vortex /////
	public enum TrackingMethod { ManipulatorId, ParticleId };
	
	#endregion
    
	#region Source

	/// <summary>
	/// Selects where particles are emitted from; the Mask, Paint, Projection and Spline enums below
	/// each belong to one of these source modes.
	/// </summary>
	public enum SOURCEC { State, Transform, WorldObject, SkinnedWorldObject, Script, Paint, Projection, Spline };
	public enum NEARESTNEIGHBORORIGINMETHOD { SourcePoint, Vector3, Transform };

	///// Mask /////
	public enum MASKSORTINGC { Linear, Reversed, Scrambled };

	///// Paint /////
	public enum BRUSHDETAILC { Perfect, High, Medium, Low };
	/// <summary>
	/// Only two modes, so Bilinear is 0 and Pixel32 is 1.
	/// </summary>
	public enum PIXELMODEC { Bilinear, Pixel32 };

	///// Projection /////
	public enum DETAILC { Perfect, High, Medium, Low };
	
	///// Spline /////
	public enum SPLINETARGETMETHOD { SplineTime, ParticleTime };
	
	#endregion
	
	#region Manipulator
	
	public enum MANIPULATORSHAPEC { Sphere, Box };
	
	///// Property /////
	public enum MANIPULATORPROPERTYTYPEC { None, Color, Velocity, AdditiveVelocity, Size, Target, Death, Attractor, Gravitational, Repellent, LifetimeColor, Vortex, MeshTarget, SkinnedMeshTarget, Turbulence, StateTarget, SplineTarget, Math  };
	public enum MANIPULATORPROPERTYTRANSITIONC { None, Lerp, Linear };
	
	///// Color /////
	public enum MINMAXVECTOR3METHOD { Rectangular, RectangularLinear, Spherical, SphericalLinear };
	
	///// Death /////
	public enum TARGETSORTINGC { Scrambled, Linear, Reversed };
	
	///// Mesh Target /////
	public enum MESHTARGETMETHOD { Auto, Normal, Solid, Flat, Flow, Vortex, Inner };
	
	#endregion
	
	#region Color
	
	public enum VALUEMETHOD { Constant, RandomBetweenTwoValues };
	public enum LERPTYPEC { PositionColor, Position, Color };
	public enum COLORSOURCEC { Source, LifetimeColor, LifetimeColors };
	public enum COLORMETHOD { Lifetime, ParticleArray };
	public enum VELOCITYBENDINGTYPEC { SourcePosition, ParticleDeltaPosition };
	public enum GRADIENTMODE { Blend, Fixed, Distributed, DistributedContinuous };
	
	#endregion
	
	#region Event
	
	/// <summary>
	/// Handler signature for particle events; each handler receives the PlaygroundEventParticle
	/// that raised the event.
	/// </summary>
	public delegate void OnPlaygroundParticle(PlaygroundEventParticle particle);

	/// <summary>
	/// Picks the trigger of an event, while EVENTINHERITANCEC picks where the event's particle data
	/// comes from.
	/// </summary>
	public enum EVENTTYPEC { Birth, Death, Collision, Time };
	public enum EVENTINHERITANCEC { User, Particle, Source };

		
	#endregion

	#region Tranistion

	public enum TRANSITIONTYPEC { Linear, EaseIn, EaseOut };
	/// <summary>
	/// Inherit shifts the members of TRANSITIONTYPEC by one, so Linear is 1 here but 0 there.
	/// </summary>
	public enum INDIVIDUALTRANSITIONTYPEC { Inherit, Linear, EaseIn, EaseOut };

	#endregion
	
	#region Turbulence
	
	/// <summary>
	/// None is 0, so a zero-initialized field of this type means no turbulence.
	/// </summary>
	public enum TURBULENCETYPE { None, Simplex, Perlin };
	
	#endregion



    #region Math

    /// <summary>
    /// Operation used by a math manipulator; MATHMANIPULATORPROPERTY picks the particle value it
    /// changes, and MATHMANIPULATORCLAMP picks where clamping is applied.
    /// </summary>
    public enum MATHMANIPULATORTYPE { Sin, Cos, Lerp, Add, Subtract };
    public enum MATHMANIPULATORPROPERTY { Size, Rotation, Velocity, Position };
    public enum MATHMANIPULATORCLAMP { None, ClampInValue, ClampOutValue };

    #endregion
}
