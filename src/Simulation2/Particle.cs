/*
 * Holds per-particle state as public fields; nothing here updates them.
 */
namespace Simulation2
{
	internal class Particle
	{
		public int Frame;

		public Microsoft.Xna.Framework.Vector2 Velocity;

		public Microsoft.Xna.Framework.Vector3 Offset;

		public float Lifetime;

		public int Seed;

		public bool IsAlive;
	}
}
