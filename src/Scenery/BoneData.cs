/*
 * Plain data record for one skeleton bone: name, bind matrix, index and parent index.
 */
using Microsoft.Xna.Framework;

namespace Scenery
{
	internal class BoneData
	{
		public string BoneName;

		public Matrix Bind;

		public int Index;

		public int ParentIndex;
	}
}
