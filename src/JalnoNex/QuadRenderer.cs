/*
 * Draws a textured rectangle as two indexed triangles from a four-vertex array kept between calls.
 * The constructor places the corners over -1 to 1 at depth 1, and RenderQuad rewrites only their X
 * and Y, so depth and texture coordinates stay fixed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JalnoNex
{
    public class QuadRenderer
    {
        private readonly VertexPositionTexture[] _QuaddVertices;
        private readonly short[] _Quadl_Indices;
        public QuadRenderer(GraphicsDevice graphicsDevice)
        {
            _QuaddVertices = new VertexPositionTexture[4];
            _QuaddVertices[0] = new VertexPositionTexture(new Vector3(-1, 1, 1), new Vector2(0, 0));
            _QuaddVertices[1] = new VertexPositionTexture(new Vector3(1, 1, 1), new Vector2(1, 0));
            _QuaddVertices[2] = new VertexPositionTexture(new Vector3(-1, -1, 1), new Vector2(0, 1));
            _QuaddVertices[3] = new VertexPositionTexture(new Vector3(1, -1, 1), new Vector2(1, 1));
            _Quadl_Indices = new short[] { 0, 3, 2, 0, 1, 3 };
        }
        /// <summary>
        /// v1 sets the corner textured at (0,1) and v2 the one at (1,0): v1 = (0,0) and v2 = (2,3)
        /// cover X 0 to 2 and Y 0 to 3.
        /// </summary>
        public void RenderQuad(GraphicsDevice graphicsDevice, Vector2 v1, Vector2 v2)
        {
            _QuaddVertices[0].Position.X = v1.X;
            _QuaddVertices[0].Position.Y = v2.Y;
            _QuaddVertices[1].Position.X = v2.X;
            _QuaddVertices[1].Position.Y = v2.Y;
            _QuaddVertices[2].Position.X = v1.X;
            _QuaddVertices[2].Position.Y = v1.Y;
            _QuaddVertices[3].Position.X = v2.X;
            _QuaddVertices[3].Position.Y = v1.Y;
            graphicsDevice.DrawUserIndexedPrimitives
            (
                PrimitiveType.TriangleList,
                _QuaddVertices,
                0,
                4,
                _Quadl_Indices,
                0,
                2
            );
        }
    }
}
