/*
 * Holds vertex and index arrays, their ushort counts (at most 65535), and a weight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Scenery {
  internal struct MeshData {
    public VertexPositionNormalTexture[] Vertices;

    public int[] Indices;

    public ushort VertexCount;

    public ushort IndexCount;

    public float Weight;
  }
}
