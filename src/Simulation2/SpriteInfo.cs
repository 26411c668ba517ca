/*
 * Holds sprite data as public fields, pairing ushort Width and Height with a floating-point
 * Vector2 Size.
 */
namespace Simulation2
{
	internal class SpriteInfo
	{
		public ushort Width;

		public string Text;

		public Microsoft.Xna.Framework.Vector3 Position;

		public Microsoft.Xna.Framework.Vector2 Size;

		public ushort Height;

		public string Label;

		public bool IsFlipped;

		public ushort Layer;

		public bool IsSolid;
	}
}
