using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Simulation2;

namespace Scenery
{
    internal class SurfaceRenderer
    {
        private GraphicsDevice graphicsDevice;

        private ContentManager content;

        private SimulationContext context;

        private TerrainMap terrain;

        private BasicEffect effect;

        private Texture2D blankTexture;

        private Dictionary<ushort, SurfaceType> surfaceTypes = new Dictionary<ushort, SurfaceType>();

        private Dictionary<ushort, Texture2D> textures = new Dictionary<ushort, Texture2D>();

        private List<Surface> surfaces = new List<Surface>();

        private List<Surface> visibleSurfaces = new List<Surface>();

        private string contentRoot = Resources.StringTable.Text48();

        private ushort detailLevel = 2;

        public const float InchesPerMeter = 39.36f;

        public SurfaceRenderer(GraphicsDevice device, ContentManager contentManager, SimulationContext simulationContext, TerrainMap terrainMap)
        {
            graphicsDevice = device;
            content = contentManager;
            context = simulationContext;
            terrain = terrainMap;
            effect = new BasicEffect(device);
            effect.TextureEnabled = true;
            blankTexture = new Texture2D(device, 1, 1);
            blankTexture.SetData(new Color[] { Color.Gray });
        }

        public void Load(string surfaceData, string root, ushort detail)
        {
            contentRoot = root;
            detailLevel = detail;
            foreach (Surface old in surfaces)
            {
                old.VertexData.Dispose();
                old.IndexData.Dispose();
            }
            surfaces.Clear();
            visibleSurfaces.Clear();
            LoadSurfaceTypes();
            string[] records = surfaceData.Replace(Resources.StringTable.GetString528(), Resources.StringTable.Text343()).Replace('\n', '|').Split('|');
            foreach (string record in records)
            {
                if (record.Trim() == Resources.StringTable.Text48())
                    continue;
                Surface surface = new Surface();
                int vertexCount;
                if (BuildSurface(record.Trim(), out vertexCount, out surface.TextureId, out surface.Bounds, out surface.VertexData, out surface.IndexData, out surface.IndexCount, out surface.Flags, detailLevel))
                    surfaces.Add(surface);
            }
        }

        public void UpdatePosition(Vector3 position)
        {
            visibleSurfaces.Clear();
            float range = Math.Max(context.Camera.dohledovaVzdalenost, 1f) * 2f;
            BoundingSphere area = new BoundingSphere(new Vector3(position.X, 0f, position.Z), range);
            foreach (Surface surface in surfaces)
            {
                BoundingBox flat = surface.Bounds;
                flat.Min.Y = -1f;
                flat.Max.Y = 1f;
                if (area.Intersects(flat))
                    visibleSurfaces.Add(surface);
            }
        }

        public void Draw()
        {
            Matrix view = context.Camera.MaticeView();
            Matrix projection = context.Camera.MaticeProjection();
            for (int index = 0; index < visibleSurfaces.Count; index++)
            {
                Surface surface = visibleSurfaces[index];
                if (context.Camera.JeKolizeFrustum(surface.Bounds, 0))
                    DrawIndexed((surface.Flags & FlagTransparent) != 0, 0, view, projection, GetTexture(surface.TextureId), surface.VertexData, surface.IndexData, surface.IndexCount);
            }
        }

        public void DrawMesh(VertexPositionNormalTexture[] vertices, int primitiveCount, Texture2D texture, Matrix world, bool unlit = false)
        {
            if (vertices == null || primitiveCount <= 0)
                return;
            primitiveCount = Math.Min(primitiveCount, vertices.Length / 3);
            if (primitiveCount == 0)
                return;
            ApplyEffect(world, context.Camera.MaticeView(), context.Camera.MaticeProjection(), texture, unlit ? (ushort)3 : (ushort)0);
            SetStates(false);
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, primitiveCount);
        }

        public void DrawMesh(VertexPositionNormalTexture[] vertices, int[] indices, Texture2D texture, Matrix world, bool unlit = false)
        {
            if (vertices == null || indices == null || vertices.Length == 0 || indices.Length < 3)
                return;
            ApplyEffect(world, context.Camera.MaticeView(), context.Camera.MaticeProjection(), texture, unlit ? (ushort)3 : (ushort)0);
            SetStates(false);
            graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
        }

        public void DrawIndexed(bool transparent, int lightMode, Matrix view, Matrix projection, Texture2D texture, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, int indexCount)
        {
            if (vertexBuffer == null || indexBuffer == null || indexCount < 3)
                return;
            ApplyEffect(Matrix.Identity, view, projection, texture, (ushort)lightMode);
            SetStates(transparent);
            graphicsDevice.SetVertexBuffer(vertexBuffer);
            graphicsDevice.Indices = indexBuffer;
            graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indexCount / 3);
            graphicsDevice.SetVertexBuffer(null);
            graphicsDevice.Indices = null;
        }

        public bool BuildSurface(string record, out int vertexCount, out ushort textureId, out BoundingBox bounds, out VertexBuffer vertexBuffer, out IndexBuffer indexBuffer, out int indexCount, out uint flags, int detail)
        {
            vertexCount = 0;
            textureId = 0;
            bounds = new BoundingBox();
            vertexBuffer = null;
            indexBuffer = null;
            indexCount = 0;
            flags = 0;
            string[] fields = record.Split('/');
            if (fields.Length < 13)
                return false;
            if (surfaceTypes.Count == 0)
                LoadSurfaceTypes();
            ushort code = Convert.ToUInt16(fields[0], CultureInfo.InvariantCulture);
            SurfaceType type;
            if (!surfaceTypes.TryGetValue(code, out type))
                type = SurfaceType.Default(code);
            textureId = type.TextureId;
            flags = type.Flags;

            Vector3 start = new Vector3(ParseFloat(fields[1]), ParseFloat(fields[4]), ParseFloat(fields[2]));
            Vector3 startRotation = new Vector3(ParseFloat(fields[5]), ParseFloat(fields[3]), ParseFloat(fields[6]));
            Vector3 end = new Vector3(ParseFloat(fields[7]), ParseFloat(fields[10]), ParseFloat(fields[8]));
            Vector3 endRotation = new Vector3(ParseFloat(fields[11]), ParseFloat(fields[9]), ParseFloat(fields[12]));

            VertexPositionNormalTexture[] vertices;
            int[] indices;
            SweepProfile(type, start, startRotation, end, endRotation, detail, out vertices, out indices);
            if (vertices.Length == 0 || indices.Length == 0)
                return false;

            vertexCount = vertices.Length;
            indexCount = indices.Length;
            bounds = GeometryUtil.ComputeBounds(ref vertices);
            vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionNormalTexture), vertices.Length, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices);
            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
            return true;
        }

        public Texture2D GetTexture(ushort textureId)
        {
            Texture2D texture;
            if (textures.TryGetValue(textureId, out texture))
                return texture;
            string name = Resources.StringTable.SurfaceTextureFolder() + textureId.ToString(CultureInfo.InvariantCulture);
            texture = blankTexture;
            if (File.Exists(Path.Combine(contentRoot, content.RootDirectory, name + Resources.StringTable.Text337())))
            {
                if (context.Light.jeZima && File.Exists(Path.Combine(contentRoot, content.RootDirectory, name + Resources.StringTable.SurfaceWinterSuffix() + Resources.StringTable.Text337())))
                    name += Resources.StringTable.SurfaceWinterSuffix();
                texture = content.Load<Texture2D>(name);
            }
            textures[textureId] = texture;
            return texture;
        }

        private void SweepProfile(SurfaceType type, Vector3 start, Vector3 startRotation, Vector3 end, Vector3 endRotation, int detail, out VertexPositionNormalTexture[] vertices, out int[] indices)
        {
            float chord = Vector3.Distance(new Vector3(start.X, 0f, start.Z), new Vector3(end.X, 0f, end.Z));
            if (chord < 1f)
            {
                vertices = new VertexPositionNormalTexture[0];
                indices = new int[0];
                return;
            }
            Vector3 control1 = GeometryUtil.MoveAlongHeading(start, startRotation.Y, chord / 2.93f);
            Vector3 control2 = GeometryUtil.MoveAlongHeading(end, endRotation.Y, -chord / 2.93f);
            float turn = Math.Abs(GeometryUtil.WrapAngleDifference(startRotation.Y, endRotation.Y, false));

            float step = (4f - MathHelper.Clamp(detail, 0, 3)) * 2f * InchesPerMeter;
            int segments = (int)Math.Ceiling(chord / step);
            if (turn < 0.5f)
                segments = Math.Max(1, (int)Math.Ceiling(chord / (step * 4f)));
            segments = MathHelper.Clamp(segments, 1, 200);

            int ring = type.Profile.Length;
            float profileLength = 0f;
            float[] profileU = new float[ring];
            for (int corner = 1; corner < ring; corner++)
            {
                profileLength += Vector2.Distance(type.Profile[corner - 1], type.Profile[corner]);
                profileU[corner] = profileLength;
            }
            for (int corner = 0; corner < ring; corner++)
                profileU[corner] = profileLength > 0f ? profileU[corner] / profileLength * type.TextureWidth : 0f;

            vertices = new VertexPositionNormalTexture[(segments + 1) * ring];
            indices = new int[segments * (ring - 1) * 6];
            float travelled = 0f;
            Vector3 previous = start;
            int cursor = 0;
            for (int point = 0; point <= segments; point++)
            {
                float t = point / (float)segments;
                Vector3 center = GeometryUtil.EvaluateBezier(t, start, control1, control2, end);
                Vector3 ahead = GeometryUtil.EvaluateBezier(Math.Min(1f, t + 0.01f), start, control1, control2, end);
                Vector3 behind = GeometryUtil.EvaluateBezier(Math.Max(0f, t - 0.01f), start, control1, control2, end);
                Vector3 direction = ahead - behind;
                direction.Y = 0f;
                if (direction.LengthSquared() < 0.0001f)
                    direction = Vector3.Forward;
                direction.Normalize();
                Vector3 side = Vector3.Cross(direction, Vector3.Up);
                side.Normalize();
                float bank = MathHelper.ToRadians(MathHelper.Lerp(startRotation.Z, endRotation.Z, t));
                Vector3 up = Vector3.Transform(Vector3.Up, Matrix.CreateFromAxisAngle(direction, bank));
                Vector3 bankedSide = Vector3.Transform(side, Matrix.CreateFromAxisAngle(direction, bank));
                travelled += Vector3.Distance(previous, center);
                previous = center;
                float ground = terrain.HeightLookupDisabled ? 0f : terrain.GetHeightAt(center, false);
                for (int corner = 0; corner < ring; corner++)
                {
                    Vector2 offset = type.Profile[corner] * InchesPerMeter;
                    Vector3 position = center + bankedSide * offset.X + up * offset.Y;
                    position.Y += ground;
                    vertices[cursor++] = new VertexPositionNormalTexture(position, up, new Vector2(profileU[corner], travelled / (type.TextureLength * InchesPerMeter)));
                }
            }

            cursor = 0;
            for (int segment = 0; segment < segments; segment++)
            {
                int first = segment * ring;
                int next = first + ring;
                for (int corner = 0; corner < ring - 1; corner++)
                {
                    indices[cursor++] = first + corner;
                    indices[cursor++] = next + corner;
                    indices[cursor++] = first + corner + 1;
                    indices[cursor++] = first + corner + 1;
                    indices[cursor++] = next + corner;
                    indices[cursor++] = next + corner + 1;
                }
            }
            ComputeNormals(vertices, indices);
        }

        private static void ComputeNormals(VertexPositionNormalTexture[] vertices, int[] indices)
        {
            Vector3[] normals = new Vector3[vertices.Length];
            for (int index = 0; index + 2 < indices.Length; index += 3)
            {
                Vector3 a = vertices[indices[index]].Position;
                Vector3 b = vertices[indices[index + 1]].Position;
                Vector3 c = vertices[indices[index + 2]].Position;
                Vector3 normal = Vector3.Cross(b - a, c - a);
                normals[indices[index]] += normal;
                normals[indices[index + 1]] += normal;
                normals[indices[index + 2]] += normal;
            }
            for (int index = 0; index < vertices.Length; index++)
            {
                Vector3 normal = normals[index];
                if (normal.LengthSquared() > 0f)
                {
                    normal.Normalize();
                    if (normal.Y < 0f)
                        normal = -normal;
                    vertices[index].Normal = normal;
                }
            }
        }

        private void LoadSurfaceTypes()
        {
            surfaceTypes.Clear();
            string path = Resources.StringTable.SurfaceTypesFile();
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Trim().Split('/');
                if (fields.Length < 6 || fields[0] == Resources.StringTable.Text48() || !char.IsDigit(fields[0][0]))
                    continue;
                SurfaceType type = new SurfaceType();
                type.Code = Convert.ToUInt16(fields[0], CultureInfo.InvariantCulture);
                type.TextureId = Convert.ToUInt16(fields[1], CultureInfo.InvariantCulture);
                type.TextureWidth = ParseFloat(fields[2]);
                type.TextureLength = Math.Max(0.01f, ParseFloat(fields[3]));
                type.Flags = Convert.ToUInt32(fields[4], CultureInfo.InvariantCulture);
                string[] corners = fields[5].Split('_');
                type.Profile = new Vector2[corners.Length];
                for (int corner = 0; corner < corners.Length; corner++)
                {
                    string[] values = corners[corner].Split(';');
                    type.Profile[corner] = new Vector2(ParseFloat(values[0]), ParseFloat(values[1]));
                }
                if (type.Profile.Length >= 2)
                    surfaceTypes[type.Code] = type;
            }
        }

        private void ApplyEffect(Matrix world, Matrix view, Matrix projection, Texture2D texture, ushort lightMode)
        {
            effect.World = world;
            effect.View = view;
            effect.Projection = projection;
            effect.Texture = texture ?? blankTexture;
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = false;
            effect.Alpha = 1f;
            effect.LightingEnabled = true;
            effect.DiffuseColor = Vector3.One;
            effect.EmissiveColor = Vector3.Zero;
            effect.SpecularColor = Vector3.Zero;
            effect.DirectionalLight1.Enabled = false;
            effect.DirectionalLight2.Enabled = false;
            Vector3 direction = context.Light.smer;
            effect.DirectionalLight0.Enabled = lightMode == 0 && direction != Vector3.Zero;
            if (effect.DirectionalLight0.Enabled)
            {
                direction.Normalize();
                effect.DirectionalLight0.Direction = direction;
                effect.DirectionalLight0.DiffuseColor = context.Light.barvaV2 * context.Light.difuseV2;
                effect.DirectionalLight0.SpecularColor = Vector3.Zero;
            }
            if (lightMode == 1)
                effect.AmbientLightColor = new Vector3(0f, 1f, 0f);
            else if (lightMode == 2)
                effect.AmbientLightColor = new Vector3(1f, 0f, 0f);
            else if (lightMode == 3)
                effect.AmbientLightColor = Vector3.One;
            else
                effect.AmbientLightColor = context.Light.ambientV2;
            effect.FogEnabled = context.Light.jeMlha && context.Light.mlhaKonec > 0f;
            if (effect.FogEnabled)
            {
                effect.FogColor = context.Light.mlhaBarva;
                effect.FogStart = context.Light.mlhaKonec * 0.25f;
                effect.FogEnd = context.Light.mlhaKonec;
            }
            effect.CurrentTechnique.Passes[0].Apply();
        }

        private void SetStates(bool transparent)
        {
            graphicsDevice.BlendState = transparent ? BlendState.AlphaBlend : BlendState.Opaque;
            graphicsDevice.DepthStencilState = transparent ? DepthStencilState.DepthRead : DepthStencilState.Default;
            graphicsDevice.RasterizerState = RasterizerState.CullNone;
            graphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }

        private static float ParseFloat(string value)
        {
            return Convert.ToSingle(value.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        public const uint FlagTransparent = 1;

        private class Surface
        {
            public VertexBuffer VertexData;
            public IndexBuffer IndexData;
            public int IndexCount;
            public ushort TextureId;
            public uint Flags;
            public BoundingBox Bounds;
        }

        private class SurfaceType
        {
            public ushort Code;
            public ushort TextureId;
            public float TextureWidth = 1f;
            public float TextureLength = 4f;
            public uint Flags;
            public Vector2[] Profile;

            public static SurfaceType Default(ushort code)
            {
                SurfaceType type = new SurfaceType();
                type.Code = code;
                type.TextureId = code;
                type.Profile = new Vector2[] { new Vector2(-1.5f, 0.05f), new Vector2(1.5f, 0.05f) };
                return type;
            }
        }
    }
}
