/*
 * Defines a vertex layout holding a position, a normal, one texture coordinate and a second
 * four-component coordinate, and describes that layout to the graphics device.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JalnoNex
{
    public struct VertexMultitextured : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 UV;
        public Vector4 Textura;

        public VertexMultitextured(Vector3 position, Vector3 normal, Vector2 uv, Vector4 textura)
        {
            Position = position;
            Normal = normal;
            UV = uv;
            Textura = textura;
        }

        /// <summary>
        /// Offsets 0, 12, 24 and 32 follow the field sizes in declaration order (12, 12, 8, 16
        /// bytes), so reordering the fields breaks this declaration.
        /// </summary>
        public VertexDeclaration VertexDeclaration => new VertexDeclaration(new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0), new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0), new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0), new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1));
    }
}
