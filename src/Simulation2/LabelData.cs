/*
 * Declares LabelData, a mutable class made only of public fields with no methods or checks, so
 * whoever holds an instance sets each value directly.
 */
using Microsoft.Xna.Framework;

namespace Simulation2 {
	class LabelData {
		public string Name;
		public Vector2 position;
		public Vector2 size;
		public Vector2 offset;
		public int rows;
		public int columns;
		public string text;
		public int fontIndex;
		public float scale;
		public int colorIndex;
		public bool isVisible;
		public string tooltip;
		public ushort left;
		public ushort top;
		public ushort right;
		public ushort bottom;
		public ushort layer;
		public ushort group;
		public ushort priority;
		public ushort flags;
	}
}
