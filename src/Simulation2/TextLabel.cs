/*
 * Wraps text with GeometryUtil.WrapText and derives a label box from the wrapped result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Simulation2
{
	internal class TextLabel
	{
		public TextLabel(SpriteFont font, float x, float y, int originX, int originY, ushort width, ushort height, string text)
		{
			this.Width = (int)width;
			this.Height = (int)height;
			this.WrappedText = GeometryUtil.WrapText(font, text, 280f, 0.5f, false);
			this.Position = new Vector2(x, y);
			this.Origin = new Vector2(originX, originY);
			// Size.Y is the half-scale measured height plus 20, while Size.X is fixed at 300; a
			// 100-pixel measurement gives 300 by 70.
			this.Size = font.MeasureString(this.WrappedText) * 0.5f;
			this.Size.X = 300f;
			this.Size.Y = this.Size.Y + 20f;
		}

		public Vector2 Position;

		public Vector2 Size;

		public Vector2 Origin;

		public int Width;

		public int Height;

		public string WrappedText;
	}
}
