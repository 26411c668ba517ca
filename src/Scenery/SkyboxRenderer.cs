/*
 * Renders a sky around the camera: a loaded model textured from the current light state, plus a
 * band of quads drawn with a custom effect. The constructor only stores the device, content
 * manager and simulation context. LoadContent must run before Draw, because it loads the model,
 * effect and textures and builds the vertex and index buffers. Update advances a rotation angle
 * that Draw applies to the model, and Draw centres both parts on the camera position so the sky
 * moves with the viewer. Nothing is drawn while context.Light.jeMlha is true.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using JalnoNex;

namespace Scenery
{
    internal class SkyboxRenderer
    {
        private SimulationContext context;
        private ContentManager content;
        private GraphicsDevice graphicsDevice;
        private Effect effect;
        private Texture2D[] textures;
        private VertexBuffer ringVertexBuffer;
        private IndexBuffer ringIndexBuffer;
        private int ringIndexCount;
        private VertexBuffer domeVertexBuffer;
        private IndexBuffer domeIndexBuffer;
        private Model skyModel;
        private Matrix modelScale;
        /// <summary>
        /// Absolute bone matrices, copied once at load; Draw picks each mesh's entry by its parent
        /// bone index.
        /// </summary>
        private Matrix[] boneTransforms;
        private int domeIndexCount;
        private const float RotationSpeed = 0.05f;
        /// <summary>
        /// Angle in degrees, passed to RotationYDegrees and kept near the 0 to 360 range by Update.
        /// </summary>
        private float rotation = 0f;

        public SkyboxRenderer(GraphicsDevice graphicsDevice, ContentManager content, SimulationContext context)
        {
            this.context = context;
            this.content = content;
            this.graphicsDevice = graphicsDevice;
        }

        public void LoadContent(float scale)
        {
            skyModel = content.Load<Model>(Resources.StringTable.Text394());
            // Sized to the model's bone count so CopyAbsoluteBoneTransformsTo can fill one matrix
            // per bone.
            boneTransforms = new Matrix[skyModel.Bones.Count];
            skyModel.CopyAbsoluteBoneTransformsTo(boneTransforms);
            // The effect is built from raw bytes read from a file path rather than through the
            // content manager, so that file must hold effect bytecode the device can load.
            var effectCode = System.IO.File.ReadAllBytes(Resources.StringTable.Text395());
            effect = new Effect(graphicsDevice, effectCode);
            VertexMultitextured[] domeVertices, ringVertices;
            // Seventeen columns of two vertices (y of 0.1 and -0.1) on a unit circle in
            // 22.5-degree steps; the last pair repeats the first position so the band closes with
            // its own texture coordinates at the seam.
            Vector3[] ringPositions = new Vector3[] { new Vector3(0.0f, 0.1f, 1f), new Vector3(0.3828f, -0.1f, 0.9241f), new Vector3(0.0f, -0.1f, 1f), new Vector3(0.3828f, 0.1f, 0.9241f), new Vector3(0.7073f, -0.1f, 0.7073f), new Vector3(0.7073f, 0.1f, 0.7073f), new Vector3(0.9241f, -0.1f, 0.3828f), new Vector3(0.9241f, 0.1f, 0.3828f), new Vector3(1f, -0.1f, 0.0f), new Vector3(1f, 0.1f, 0.0f), new Vector3(0.9241f, -0.1f, -0.3828f), new Vector3(0.9241f, 0.1f, -0.3828f), new Vector3(0.7073f, -0.1f, -0.7073f), new Vector3(0.7073f, 0.1f, -0.7073f), new Vector3(0.3828f, -0.1f, -0.9241f), new Vector3(0.3828f, 0.1f, -0.9241f), new Vector3(0.0f, -0.1f, -1f), new Vector3(0.0f, 0.1f, -1f), new Vector3(-0.3828f, -0.1f, -0.9241f), new Vector3(-0.3828f, 0.1f, -0.9241f), new Vector3(-0.7073f, -0.1f, -0.7073f), new Vector3(-0.7073f, 0.1f, -0.7073f), new Vector3(-0.9241f, -0.1f, -0.3828f), new Vector3(-0.9241f, 0.1f, -0.3828f), new Vector3(-1f, -0.1f, 0.0f), new Vector3(-1f, 0.1f, 0.0f), new Vector3(-0.9241f, -0.1f, 0.3828f), new Vector3(-0.9241f, 0.1f, 0.3828f), new Vector3(-0.7073f, -0.1f, 0.7073f), new Vector3(-0.7073f, 0.1f, 0.7073f), new Vector3(-0.3828f, -0.1f, 0.9241f), new Vector3(-0.3828f, 0.1f, 0.9241f), new Vector3(0.0f, -0.1f, 1f), new Vector3(0.0f, 0.1f, 1f) };
            // U falls from 3 to 0 in steps of 0.1875, so the texture repeats three times around
            // the ring; V runs from 0.02 to 0.99, staying just inside the texture edges.
            Vector2[] ringUVs = new Vector2[] { new Vector2(3f, 0.02f), new Vector2(2.8125f, 0.99f), new Vector2(3f, 0.99f), new Vector2(2.8125f, 0.02f), new Vector2(2.625f, 0.99f), new Vector2(2.625f, 0.02f), new Vector2(2.4375f, 0.99f), new Vector2(2.4375f, 0.02f), new Vector2(2.25f, 0.99f), new Vector2(2.25f, 0.02f), new Vector2(2.0625f, 0.99f), new Vector2(2.0625f, 0.02f), new Vector2(1.875f, 0.99f), new Vector2(1.875f, 0.02f), new Vector2(1.6875f, 0.99f), new Vector2(1.6875f, 0.02f), new Vector2(1.5f, 0.99f), new Vector2(1.5f, 0.02f), new Vector2(1.3125f, 0.99f), new Vector2(1.3125f, 0.02f), new Vector2(1.125f, 0.99f), new Vector2(1.125f, 0.02f), new Vector2(0.9375f, 0.99f), new Vector2(0.9375f, 0.02f), new Vector2(0.75f, 0.99f), new Vector2(0.75f, 0.02f), new Vector2(0.5625f, 0.99f), new Vector2(0.5625f, 0.02f), new Vector2(0.375f, 0.99f), new Vector2(0.375f, 0.02f), new Vector2(0.1875f, 0.99f), new Vector2(0.1875f, 0.02f), new Vector2(0.0f, 0.99f), new Vector2(0.0f, 0.02f) };
            // 96 indices make 32 triangles, two for each of the 16 segments between neighbouring
            // columns.
            int[] ringIndices = new int[] { 33, 31, 32, 30, 32, 31, 31, 29, 30, 28, 30, 29, 29, 27, 28, 26, 28, 27, 27, 25, 26, 24, 26, 25, 25, 23, 24, 22, 24, 23, 23, 21, 22, 20, 22, 21, 21, 19, 20, 18, 20, 19, 19, 17, 18, 16, 18, 17, 17, 15, 16, 14, 16, 15, 15, 13, 14, 12, 14, 13, 13, 11, 12, 10, 12, 11, 11, 9, 10, 8, 10, 9, 9, 7, 8, 6, 8, 7, 7, 5, 6, 4, 6, 5, 5, 3, 4, 1, 4, 3, 3, 0, 1, 2, 1, 0 };
            ringVertices = new VertexMultitextured[ringPositions.Count()];
            // Positions are multiplied by the caller's scale and then by 1.4; normals stay zero
            // and the second coordinate is fixed at (1, 0, 0, 0).
            for (ushort i = 0; i < ringPositions.Count(); ++i)
                ringVertices[i] = new VertexMultitextured(ringPositions[i] * scale * 1.4f, Vector3.Zero, ringUVs[i], new Vector4(1f, 0.0f, 0.0f, 0.0f));
            // Model scale, applied before rotation in Draw, divides scale by InchesPerMeter and
            // enlarges the result by 1.5.
            modelScale = Matrix.CreateScale(scale / Simulation2.SimConstants.InchesPerMeter * 1.5f);
            ringVertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexMultitextured), ringVertices.Length, BufferUsage.WriteOnly);
            ringVertexBuffer.SetData(ringVertices);
            // Thirty-two-bit elements match the int array passed to SetData.
            ringIndexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.ThirtyTwoBits, ringIndices.Length, BufferUsage.WriteOnly);
            ringIndexBuffer.SetData(ringIndices);
            ringIndexCount = ringIndices.Count();
            float top = 0.45f;
            float bottom = -0.15f;
            // Twelve vertices between the heights top and bottom, scaled by scale times 2.1; the
            // 30 indices below form 10 triangles.
            Vector3[] domePositions = new Vector3[] { new Vector3(0.0f, top, 1f), new Vector3(1f, bottom, 0.0f), new Vector3(0.0f, bottom, 1f), new Vector3(1f, top, 0.0f), new Vector3(0.0f, bottom, -1f), new Vector3(0.0f, top, -1f), new Vector3(0.0f, top, -1f), new Vector3(-1f, bottom, 0.0f), new Vector3(0.0f, bottom, -1f), new Vector3(-1f, top, 0.0f), new Vector3(0.0f, top, -1f), new Vector3(-1f, top, 0.0f) };
            Vector2[] domeUVs = new Vector2[] { new Vector2(0.5f, 0.635091f), new Vector2(0.25f, 1f), new Vector2(0.5f, 1f), new Vector2(0.25f, 0.635091f), new Vector2(0.0f, 1f), new Vector2(0.0f, 0.635091f), new Vector2(1f, 0.635091f), new Vector2(0.75f, 1f), new Vector2(1f, 1f), new Vector2(0.75f, 0.635091f), new Vector2(0.25f, 0.005205f), new Vector2(0.5f, 0.005205f) };
            int[] domeIndices = new int[] { 11, 0, 10, 3, 10, 0, 0, 9, 2, 7, 2, 9, 9, 6, 7, 8, 7, 6, 5, 3, 4, 1, 4, 3, 3, 0, 1, 2, 1, 0 };
            domeVertices = new VertexMultitextured[domePositions.Count()];
            for (ushort i = 0; i < domePositions.Count(); ++i)
                domeVertices[i] = new VertexMultitextured(domePositions[i] * scale * 2.1f, Vector3.Zero, domeUVs[i], new Vector4(1f, 0.0f, 0.0f, 0.0f));
            domeVertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexMultitextured), domeVertices.Length, BufferUsage.WriteOnly);
            domeVertexBuffer.SetData(domeVertices);
            domeIndexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.ThirtyTwoBits, domeIndices.Length, BufferUsage.WriteOnly);
            domeIndexBuffer.SetData(domeIndices);
            domeIndexCount = domeIndices.Count();
            textures = new Texture2D[4];
            textures[0] = content.Load<Texture2D>(Resources.StringTable.Text396());
            // Random.Next excludes its upper bound, so this load picks name variant 0, 1 or 2, and
            // the following load picks 0 to 3.
            textures[1] = content.Load<Texture2D>(Resources.StringTable.Text397() + Simulation2.GeometryUtil.SharedRandom.Next(0, 3) + Resources.StringTable.Text398());
            textures[2] = content.Load<Texture2D>(Resources.StringTable.Text399() + Simulation2.GeometryUtil.SharedRandom.Next(0, 4) + Resources.StringTable.Text398());
            textures[3] = content.Load<Texture2D>(Resources.StringTable.Text400());
        }

        public void Update(float elapsed)
        {
            // For example, elapsed 10 adds 0.5 degrees. Only one 360 is subtracted per call, so a
            // single step that pushes the angle past 720 takes several calls to come back under
            // 360.
            rotation += 0.05f * elapsed;
            if (rotation > 360f) rotation -= 360f;
        }

        public void Draw()
        {
            if (!context.Light.jeMlha)
            {
                foreach (ModelMesh meshe in skyModel.Meshes)
                {
                    foreach (BasicEffect basicEffect in meshe.Effects)
                    {
                        basicEffect.FogEnabled = false;
                        basicEffect.LightingEnabled = false;
                        basicEffect.DirectionalLight0.Enabled = false;
                        // indexTexturySkyboxu must be 0 to 3, the four slots filled in
                        // LoadContent.
                        basicEffect.Texture = textures[context.Light.indexTexturySkyboxu];
                        basicEffect.View = context.Camera.MaticeView();
                        basicEffect.Projection = context.Camera.MaticeProjection();
                        // Bone, scale, Y rotation, then translation to the camera position: the
                        // model spins about its own origin and then follows the camera, so the
                        // viewer never gets closer to it.
                        basicEffect.World = boneTransforms[meshe.ParentBone.Index] * modelScale * Simulation2.GeometryUtil.RotationYDegrees(rotation) * Matrix.CreateTranslation(context.Camera.PoziceKamery());
                    }
                    meshe.Draw();
                }
                var ambient = context.Light.ambientV2;
                // Adds 0.2 to each ambient channel, so an ambient of 0.3 becomes 0.5 for the ring.
                ambient += new Vector3(0.2f);
                effect.Parameters[Resources.StringTable.Text263()].SetValue(context.Light.barvaV2);
                // When jeTma is true the diffuse colour is replaced by a flat 0.05 grey instead of
                // difuseV2.
                effect.Parameters[Resources.StringTable.Text264()].SetValue(context.Light.jeTma ? new Vector3(0.05f) : context.Light.difuseV2);
                effect.Parameters[Resources.StringTable.Text265()].SetValue(ambient);
                effect.Parameters[Resources.StringTable.Text262()].SetValue(Vector3.Zero);
                effect.Parameters[Resources.StringTable.Text268()].SetValue(textures[0]);
                // The ring's world matrix is only a translation to the camera, so the ring neither
                // rotates nor changes its apparent size with distance.
                effect.Parameters[Resources.StringTable.Text260()].SetValue(Matrix.CreateTranslation(context.Camera.PoziceKamery()));
                effect.Parameters[Resources.StringTable.Text401()].SetValue(context.Camera.MaticeView());
                effect.Parameters[Resources.StringTable.Text402()].SetValue(context.Camera.MaticeProjection());
                effect.Parameters[Resources.StringTable.Text346()].SetValue(context.Camera.PoziceKamery());
                // All parameters must be set before Apply, which pushes them and the pass's
                // shaders to the device for the draw below.
                effect.Techniques[0].Passes[0].Apply();
                graphicsDevice.SetVertexBuffer(ringVertexBuffer);
                graphicsDevice.Indices = ringIndexBuffer;
                // Primitive count is in triangles, not indices: 96 / 3 = 32.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, ringIndexCount / 3);
                // Unbinds the ring buffer so it is not left bound for later drawing.
                graphicsDevice.SetVertexBuffer(null);
            }
        }
    }
}
