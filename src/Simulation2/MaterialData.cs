/*
 * Field-only record of material and texture-sheet settings: frame, column and row counts, a UV
 * matrix, lighting vectors and colours, two texture references, a shader name, quality, shininess
 * and a two-sided flag.
 */
namespace Simulation2
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class MaterialData
    {
        public ushort Frames;

        public ushort Columns;

        public ushort Rows;

        public Matrix UvTransform;

        public ushort MipLevels;

        public Vector3 Ambient;

        public Vector3 Diffuse;

        public Texture2D DiffuseMap;

        public Texture2D NormalMap;

        public string ShaderName;

        public ushort Quality;

        public float Shininess;

        public Color AmbientColor;

        public Color DiffuseColor;

        public Color SpecularColor;

        public bool IsTwoSided;
    }
}
