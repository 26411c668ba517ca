using Microsoft.Xna.Framework;

namespace Simulation2 {
	/// <summary>
	/// Holds only public fields with no methods or validation. Each field keeps its type's default
	/// until a caller assigns it.
	/// </summary>
	class SignData {
		public string Title;
		public Vector2 anchor;
		public int lineCount;
		public string Caption;
		public int sortOrder;
		public string Tag;
		public int iconIndex;
		public ushort code;
		public float width;
		public float height;
		public bool isActive;
		public int level;
		public ushort category;
		public short delta;
		public bool isLocked;
	}
}
