/*
 * Plain field holder grouping a texture, a transform, bounds, several vectors, name, path and tag
 * strings and numeric settings; only Visible is initialized, to false, and there are no methods.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Scenery
{
	internal class PartData
	{
		public Texture2D Texture;

		public Matrix Transform;

		public BoundingBox Bounds;

		public Vector3 Center;

		public Vector3 Offset;

		public string Name;

		public string Path;

		public int Layer;

		public string Tag;

		public float Weight;

		public float Length;

		public float Scale;

		public float Rotation;

		public float Radius;

		public int Order;

		public int Group;

		public bool Visible = false;

		public Vector3 Position;

		public Vector3 Target;
	}
}
