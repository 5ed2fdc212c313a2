// Stand-in for Unity's ParticleSystem: nothing is emitted; it keeps the values that ParticleScaler
// scales (start size and speed, shape, velocity, clamp velocity and force), with Unity's defaults.
// As in Unity the modules are structs that write through to their system:
// `var m = ps.main; m.startSizeMultiplier = x;` changes the system.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float startSize = 1f, startSpeed = 5f;
		float shapeRadius = 1f;
		Vector3 shapeScale = Vector3.one;
		Vector3 velocity, force;
		float speedLimit = 1f;

		public MainModule main { get { return new MainModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }
		public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }
		public LimitVelocityOverLifetimeModule limitVelocityOverLifetime { get { return new LimitVelocityOverLifetimeModule(this); } }
		public ForceOverLifetimeModule forceOverLifetime { get { return new ForceOverLifetimeModule(this); } }

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public float startSizeMultiplier { get { return ps.startSize; } set { ps.startSize = value; } }
			public float startSpeedMultiplier { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem ps;
			internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
			public float radius { get { return ps.shapeRadius; } set { ps.shapeRadius = value; } }
			public Vector3 scale { get { return ps.shapeScale; } set { ps.shapeScale = value; } }
		}

		public struct VelocityOverLifetimeModule
		{
			readonly ParticleSystem ps;
			internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
			public float xMultiplier { get { return ps.velocity.x; } set { ps.velocity.x = value; } }
			public float yMultiplier { get { return ps.velocity.y; } set { ps.velocity.y = value; } }
			public float zMultiplier { get { return ps.velocity.z; } set { ps.velocity.z = value; } }
		}

		public struct LimitVelocityOverLifetimeModule
		{
			readonly ParticleSystem ps;
			internal LimitVelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
			public float limitMultiplier { get { return ps.speedLimit; } set { ps.speedLimit = value; } }
		}

		public struct ForceOverLifetimeModule
		{
			readonly ParticleSystem ps;
			internal ForceOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
			public float xMultiplier { get { return ps.force.x; } set { ps.force.x = value; } }
			public float yMultiplier { get { return ps.force.y; } set { ps.force.y = value; } }
			public float zMultiplier { get { return ps.force.z; } set { ps.force.z = value; } }
		}
	}
}
