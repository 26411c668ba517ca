/*
 * Plain data holders with public mutable fields: ViewOptions describes a start-and-length range
 * with enable, loop and delay settings, FrameInfo carries per-frame placement and text, and
 * ClipRegion pairs a rectangle with an origin point.
 */
namespace Simulation2
{
    internal class ViewOptions
    {
        public int Start;

        public int Length = 2;

        public bool Enabled = true;

        public bool Looping = false;

        /// <summary>
        /// The constructor never sets Delay, so it stays 0 unless assigned afterwards.
        /// </summary>
        public float Delay = 0f;

        public ViewOptions(int start, int length, bool enabled, bool looping)
        {
            this.Start = start;
            this.Length = length;
            this.Enabled = enabled;
            this.Looping = looping;
        }
    }

    internal class FrameInfo
    {
        public int Id;

        public int Row = 0;

        public int Column = 0;

        public int Frame;

        public int Layer = 0;

        public Microsoft.Xna.Framework.Rectangle SourceRect;

        public Microsoft.Xna.Framework.Vector2 Position;

        public Microsoft.Xna.Framework.Vector2 Size;

        public bool Visible = true;

        public bool Flipped = false;

        public string Label;

        /// <summary>
        /// Title and Caption start from the same string table entry, while Label starts null.
        /// </summary>
        public string Title = Resources.StringTable.Text48();

        public string Caption = Resources.StringTable.Text48();
    }

    internal class ClipRegion
    {
        public Microsoft.Xna.Framework.Rectangle Bounds;

        public Microsoft.Xna.Framework.Vector2 Origin;

        /// <summary>
        /// The origin comes first in the argument list and its ints are converted to float, while
        /// x, y, width and height form Bounds unchanged.
        /// </summary>
        public ClipRegion(int originX, int originY, int x, int y, int width, int height)
        {
            this.Bounds = new Microsoft.Xna.Framework.Rectangle(x, y, width, height);
            this.Origin = new Microsoft.Xna.Framework.Vector2((float)originX, (float)originY);
        }
    }
}
