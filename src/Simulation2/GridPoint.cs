/*
 * Holds an integer X and Y pair, both given to the constructor.
 */
namespace Simulation2
{
	internal class GridPoint
	{
		public GridPoint(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}

		public int X;

		public int Y;
	}
}
