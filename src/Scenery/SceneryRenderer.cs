/*
 * Loads scenery object templates and draws placed objects as merged, culled vertex and index
 * buffers using a custom effect. LoadObjects must run first, because it creates the effect, keeps
 * only the catalogue templates that the placement text names, and queues that text. Each
 * BuildBatches call batches placements near the viewer and writes the far ones back into the queue
 * for a later call. DrawBatches draws the stored batches, and DrawMesh draws caller-supplied
 * geometry with the same effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Simulation2;

namespace Scenery
{
    internal class SceneryRenderer
    {
        private SimulationContext context;

        private TerrainMap terrain;

        private Microsoft.Xna.Framework.Content.ContentManager content;

        private Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice;

        private Microsoft.Xna.Framework.Graphics.Effect effect;

        /// <summary>
        /// Queue of placement text not yet batched. Groups are separated by '|' and lines by '\n'.
        /// BuildBatches rebuilds it each call from the lines it skips.
        /// </summary>
        private StringBuilder pendingObjects;

        private List<ObjectTemplate> templates = new List<ObjectTemplate>();

        private List<ModelBatch> batches = new List<ModelBatch>();

        /// <summary>
        /// Scratch list of placement lines for the group being batched. It is cleared after each
        /// batch is built.
        /// </summary>
        private List<string> nearbyObjects = new List<string>();

        private Dictionary<int, Microsoft.Xna.Framework.Graphics.Texture2D> textureCache = new Dictionary<int, Microsoft.Xna.Framework.Graphics.Texture2D>();

        /// <summary>
        /// After DrawBatches runs, this holds the number of stored batches as text.
        /// </summary>
        public string Status = Resources.StringTable.Text48();

        private string sceneryPath;

        public SceneryRenderer(Microsoft.Xna.Framework.Graphics.GraphicsDevice device, Microsoft.Xna.Framework.Content.ContentManager contentManager, SimulationContext simulationContext, TerrainMap terrainMap)
        {
            context = simulationContext;
            content = contentManager;
            graphicsDevice = device;
            terrain = terrainMap;
            pendingObjects = new StringBuilder();
        }

        /// <summary>
        /// Creates the effect from raw bytes, queues objectData, and reads the catalogue one
        /// '/'-separated line per template. Field 0 is the id, 3 and 4 are flags, 8 is the vertex
        /// list and 9 is the triangle list. A template is kept only when its file exists, its
        /// season flag allows it, and objectData mentions its id.
        /// </summary>
        public void LoadObjects(string objectData, string folder)
        {
            byte[] effectCode = System.IO.File.ReadAllBytes(Resources.StringTable.Text334());
            effect = new Microsoft.Xna.Framework.Graphics.Effect(graphicsDevice, effectCode);
            sceneryPath = folder;
            pendingObjects.Append(objectData);
            System.IO.Stream stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(Resources.StringTable.Text335());
            System.IO.StreamReader reader = new System.IO.StreamReader(stream, Encoding.Default, true);
            while (reader.Peek() > -1)
            {
                string[] fields = reader.ReadLine().Split(new char[]
                {
                '/'
                });
                // The name is the PadWithZeros prefix followed by the raw id text, used both for
                // the file check and for the texture load.
                string fileName = GeometryUtil.PadWithZeros((int)Convert.ToUInt16(fields[0]), 3) + fields[0];
                if (System.IO.File.Exists(folder + Resources.StringTable.Text336() + fileName + Resources.StringTable.Text337()))
                {
                    // When context.Light.jeZima is set, only templates whose field 3 equals Text94
                    // load.
                    if (fields[3] == Resources.StringTable.Text94() || !context.Light.jeZima)
                    {
                        if (objectData.Contains(Resources.StringTable.Text338() + fields[0] + Resources.StringTable.Text138()))
                        {
                            ObjectTemplate template = new ObjectTemplate();
                            // The alternative texture name is used only when jeZima is set and
                            // that file exists. Otherwise the plain name loads.
                            if (context.Light.jeZima && System.IO.File.Exists(folder + Resources.StringTable.Text336() + fileName + Resources.StringTable.Text339()))
                            {
                                template.Texture = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(Resources.StringTable.Text340() + fileName + Resources.StringTable.Text341());
                            }
                            else
                            {
                                template.Texture = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(Resources.StringTable.Text340() + fileName);
                            }
                            template.Id = Convert.ToInt16(fields[0]);
                            template.FollowTerrain = fields[4] == Resources.StringTable.Text94();
                            // Vertices are separated by '_' as x;y;z;u;v. Triangles are separated
                            // by '_' as three ';' separated indices into this template's own
                            // vertex list.
                            string[] vertexEntries = fields[8].Split(new char[]
                            {
                        '_'
                            });
                            string[] triangleEntries = fields[9].Split(new char[]
                            {
                        '_'
                            });
                            ushort indexPosition = 0;
                            template.Positions = new Microsoft.Xna.Framework.Vector3[vertexEntries.Length];
                            template.TexCoords = new Microsoft.Xna.Framework.Vector2[vertexEntries.Length];
                            template.Indices = new int[triangleEntries.Length * 3];
                            for (ushort vertex = 0; vertex < vertexEntries.Length; vertex++)
                            {
                                string[] values = vertexEntries[(int)vertex].Split(new char[]
                                {
                            ';'
                                });
                                template.Positions[(int)vertex] = GeometryUtil.ParseVector3Scaled(values[0], values[1], values[2], true);
                                template.TexCoords[(int)vertex] = new Microsoft.Xna.Framework.Vector2(Convert.ToSingle(values[3]), Convert.ToSingle(values[4]));
                            }
                            for (ushort triangle = 0; triangle < triangleEntries.Length; triangle++)
                            {
                                string[] corners = triangleEntries[(int)triangle].Split(new char[]
                                {
                            ';'
                                });
                                template.Indices[(int)indexPosition++] = Convert.ToUInt16(corners[0]);
                                template.Indices[(int)indexPosition++] = Convert.ToUInt16(corners[1]);
                                template.Indices[(int)indexPosition++] = Convert.ToUInt16(corners[2]);
                            }
                            templates.Add(template);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns queued groups into one ModelBatch per group for lines within twice
        /// context.Camera.dohledovaVzdalenost of the viewer, measured in X and Z with Y fixed at 0.
        /// Far lines are put back into pendingObjects, so later calls with a moved viewer can still
        /// batch them. Groups with no loaded template are dropped from the queue.
        /// </summary>
        public void BuildBatches(Microsoft.Xna.Framework.Vector3 viewerPosition)
        {
            Microsoft.Xna.Framework.Vector3 objectPosition = Microsoft.Xna.Framework.Vector3.Zero;
            ObjectTemplate template = null;
            string[] groups = pendingObjects.ToString().Split(new char[]
            {
            '|'
            });
            bool hasDeferred = false;
            // The queue is cleared before the loop so that only deferred lines are written back.
            pendingObjects.Clear();
            for (int groupIndex = 0; groupIndex < groups.Length; groupIndex++)
            {
                if (groups[groupIndex] != Resources.StringTable.Text48())
                {
                    // Text342 goes between deferred lines of different groups, and Text343 between
                    // deferred lines within a run. This is held back until the next non-empty
                    // group starts.
                    if (hasDeferred)
                    {
                        pendingObjects.Append(Resources.StringTable.Text342());
                        hasDeferred = false;
                    }
                    string[] lines = groups[groupIndex].Split(new char[]
                    {
                    '\n'
                    });
                    // The group's key is the first field of its first line. HasTemplate strips
                    // Text338 from it and parses the rest as an id.
                    string[] header = lines[0].Split(new char[]
                    {
                    '/'
                    });
                    if (HasTemplate(header[0]))
                    {
                        for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                        {
                            string[] parts = lines[lineIndex].Split(new char[]
                            {
                            '/'
                            });
                            objectPosition.X = Convert.ToInt32(parts[1]);
                            objectPosition.Z = Convert.ToInt32(parts[2]);
                            if (Microsoft.Xna.Framework.Vector3.Distance(viewerPosition, objectPosition) < (float)context.Camera.dohledovaVzdalenost * 2f)
                            {
                                nearbyObjects.Add(lines[lineIndex]);
                            }
                            else
                            {
                                pendingObjects.Append((hasDeferred ? Resources.StringTable.Text343() : Resources.StringTable.Text48()) + lines[lineIndex]);
                                hasDeferred = true;
                            }
                        }
                        if (nearbyObjects.Count > 0)
                        {
                            ModelBatch batch = new ModelBatch();
                            // The box starts inverted, so the corners expanded into it below set
                            // its real extent.
                            batch.Bounds = new Microsoft.Xna.Framework.BoundingBox(SimConstants.InfiniteBounds, -SimConstants.InfiniteBounds);
                            batch.TemplateId = FindTemplateIndex(header[0]);
                            template = templates[batch.TemplateId];
                            Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture[] vertices = new Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture[nearbyObjects.Count * template.Positions.Length];
                            int[] indices = new int[nearbyObjects.Count * template.Indices.Length];
                            batch.IndexCount = nearbyObjects.Count * template.Indices.Length;
                            float scale = 1f;
                            ushort fieldCount = 0;
                            int vertexPosition = 0;
                            int indexPosition = 0;
                            for (int objectIndex = 0; objectIndex < nearbyObjects.Count; objectIndex++)
                            {
                                string[] values = nearbyObjects[objectIndex].Split(new char[]
                            {
                            '/'
                                });
                                fieldCount = (ushort)Enumerable.Count(values);
                                // The fields are X, Z and Y rotation, then optional ones: field 4
                                // is scale times ten, 5 is a Y offset, 6 is X rotation and 7 is Z
                                // rotation. Missing optional fields default to 0, or to 1 for
                                // scale.
                                Microsoft.Xna.Framework.Vector3 position = new Microsoft.Xna.Framework.Vector3((float)Convert.ToInt32(values[1]), fieldCount > 5 ? Convert.ToSingle(values[5]) : 0f, (float)Convert.ToInt32(values[2]));
                                float rotationX = (float)(fieldCount <= 6 ? 0 : Convert.ToInt16(values[6]));
                                float rotationY = Convert.ToSingle(values[3]);
                                int rotationZ = (int)(fieldCount <= 7 ? 0 : Convert.ToInt16(values[7]));
                                Microsoft.Xna.Framework.Vector3 rotation = new Microsoft.Xna.Framework.Vector3(rotationX, rotationY, (float)rotationZ);
                                position.Y += terrain.GetHeightAt(position, true);
                                // A stored scale of 25 gives 2.5. A stored 1 gives 0.1, which is
                                // then replaced by 1. A stored 0 gives 0.
                                scale = (fieldCount > 4) ? Convert.ToUInt16(values[4]) / 10f : 1f;
                                if (scale == 0.1f)
                                {
                                    scale = 1f;
                                }
                                for (ushort vertex = 0; vertex < template.Positions.Length; vertex++)
                                {
                                    // Each template point is placed by moving X along the yaw
                                    // minus 90 degrees, then Z along the yaw, both scaled. Only
                                    // rotation.Y affects placement here.
                                    Microsoft.Xna.Framework.Vector3 corner = GeometryUtil.MoveAlongHeading(position, rotation.Y - 90f, template.Positions[(int)vertex].X * scale);
                                    corner = GeometryUtil.MoveAlongHeading(corner, rotation.Y, template.Positions[(int)vertex].Z * scale);
                                    // Terrain-following templates set each corner's height from
                                    // the terrain under that corner. Others use the object's base
                                    // height, so the shape stays rigid.
                                    if (template.FollowTerrain)
                                    {
                                        corner.Y = terrain.GetHeightAt(corner, true) + template.Positions[(int)vertex].Y * scale;
                                    }
                                    else
                                    {
                                        corner.Y += template.Positions[(int)vertex].Y * scale;
                                    }
                                    vertices[vertexPosition++] = new Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture(corner, Microsoft.Xna.Framework.Vector3.Up, template.TexCoords[(int)vertex]);
                                    GeometryUtil.ExpandBoundingBox(ref batch.Bounds, corner);
                                }
                                for (ushort index = 0; index < template.Indices.Length; index++)
                                {
                                    // Indices are moved by this object's first vertex. For
                                    // example, with a 4-vertex template, object 2's indices start
                                    // at 8.
                                    indices[indexPosition++] = objectIndex * template.Positions.Length + template.Indices[(int)index];
                                }
                            }
                            batch.Vertices = new Microsoft.Xna.Framework.Graphics.VertexBuffer(graphicsDevice, typeof(Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture), vertices.Length, Microsoft.Xna.Framework.Graphics.BufferUsage.WriteOnly);
                            batch.Vertices.SetData(vertices);
                            batch.Indices = new Microsoft.Xna.Framework.Graphics.IndexBuffer(graphicsDevice, Microsoft.Xna.Framework.Graphics.IndexElementSize.ThirtyTwoBits, indices.Length, Microsoft.Xna.Framework.Graphics.BufferUsage.WriteOnly);
                            batch.Indices.SetData(indices);
                            batches.Add(batch);
                            nearbyObjects.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the stripped, parsed key with each template Id. The key is parsed only if at
        /// least one template exists.
        /// </summary>
        private bool HasTemplate(string key)
        {
            int index = 0;
            while (index < templates.Count)
            {
                if (templates[index].Id == Convert.ToInt16(key.Replace(Resources.StringTable.Text338(), Resources.StringTable.Text48())))
                {
                    return true;
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when there is no match. BuildBatches calls it only after HasTemplate has
        /// succeeded.
        /// </summary>
        private int FindTemplateIndex(string key)
        {
            int index = 0;
            while (index < templates.Count)
            {
                if (templates[index].Id == Convert.ToInt16(key.Replace(Resources.StringTable.Text338(), Resources.StringTable.Text48())))
                {
                    return index;
                }
                index++;
            }
            return 0;
        }

        /// <summary>
        /// Culls each batch by its box and sets the full effect parameter set for each one. Most
        /// parameters come from context.Camera and context.Light, and the texture comes from the
        /// batch's template. Each batch is drawn as IndexCount / 3 triangles. The buffers are
        /// unbound afterwards.
        /// </summary>
        public void DrawBatches()
        {
            if (batches.Count > 0)
            {
                Status = string.Concat(new object[]
                {
                batches.Count
                });
                int drawnCount = 0;
                graphicsDevice.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend;
                graphicsDevice.RasterizerState = Microsoft.Xna.Framework.Graphics.RasterizerState.CullCounterClockwise;
                graphicsDevice.DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState.Default;
                for (int index = 0; index < batches.Count; index++)
                {
                    if (context.Camera.JeKolizeFrustum(batches[index].Bounds, 0))
                    {
                        drawnCount++;
                        graphicsDevice.SetVertexBuffer(batches[index].Vertices);
                        graphicsDevice.Indices = batches[index].Indices;
                        effect.Parameters[Resources.StringTable.Text344()].SetValue(context.Camera.MaticeView() * context.Camera.MaticeProjection());
                        effect.Parameters[Resources.StringTable.Text345()].SetValue(templates[batches[index].TemplateId].Texture);
                        effect.Parameters[Resources.StringTable.Text262()].SetValue(context.Light.smer);
                        effect.Parameters[Resources.StringTable.Text263()].SetValue(context.Light.barvaV2);
                        effect.Parameters[Resources.StringTable.Text264()].SetValue(context.Light.difuseV2);
                        effect.Parameters[Resources.StringTable.Text265()].SetValue(context.Light.ambientV2);
                        effect.Parameters[Resources.StringTable.Text346()].SetValue(context.Camera.PoziceKamery());
                        effect.Parameters[Resources.StringTable.Text347()].SetValue(context.Light.mlhaKonec);
                        effect.Parameters[Resources.StringTable.Text348()].SetValue(context.Light.mlhaBarva);
                        effect.Parameters[Resources.StringTable.Text349()].SetValue(context.Light.jeMlha);
                        effect.Parameters[Resources.StringTable.Text350()].SetValue(true);
                        // This parameter is 0.9 when context.Light.jeTma is set and 0.75
                        // otherwise.
                        effect.Parameters[Resources.StringTable.Text351()].SetValue(context.Light.jeTma ? 0.9f : 0.75f);
                        effect.Techniques[0].Passes[0].Apply();
                        graphicsDevice.DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, batches[index].IndexCount / 3);
                    }
                }
                graphicsDevice.SetVertexBuffer(null);
                graphicsDevice.Indices = null;
            }
        }

        /// <summary>
        /// Draws caller-owned vertices and indices in one call with the batch effect, which
        /// LoadObjects must have created. Any nonzero lightMode zeroes the light direction. Mode 1
        /// also sets the ambient colour to (0,1,0) and mode 2 to (1,0,0), while higher modes keep
        /// the scene ambient. Unlike DrawBatches, the Text349 parameter is forced false and flag
        /// feeds Text350.
        /// </summary>
        public void DrawMesh(ushort lightMode, bool flag, Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture[] vertices, int[] indices, Microsoft.Xna.Framework.Graphics.Texture2D texture)
        {
            Microsoft.Xna.Framework.Vector3 ambient = context.Light.ambientV2;
            Microsoft.Xna.Framework.Vector3 direction = context.Light.smer;
            if (lightMode > 0)
            {
                direction = Microsoft.Xna.Framework.Vector3.Zero;
            }
            if (lightMode == 1)
            {
                ambient = new Microsoft.Xna.Framework.Vector3(0f, 1f, 0f);
            }
            else
            {
                if (lightMode == 2)
                {
                    ambient = new Microsoft.Xna.Framework.Vector3(1f, 0f, 0f);
                }
            }
            graphicsDevice.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend;
            graphicsDevice.RasterizerState = Microsoft.Xna.Framework.Graphics.RasterizerState.CullCounterClockwise;
            graphicsDevice.DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState.Default;
            effect.Parameters[Resources.StringTable.Text344()].SetValue(context.Camera.MaticeView() * context.Camera.MaticeProjection());
            effect.Parameters[Resources.StringTable.Text345()].SetValue(texture);
            effect.Parameters[Resources.StringTable.Text262()].SetValue(direction);
            effect.Parameters[Resources.StringTable.Text263()].SetValue(context.Light.barvaV2);
            effect.Parameters[Resources.StringTable.Text264()].SetValue(context.Light.difuseV2);
            effect.Parameters[Resources.StringTable.Text265()].SetValue(ambient);
            effect.Parameters[Resources.StringTable.Text346()].SetValue(context.Camera.PoziceKamery());
            effect.Parameters[Resources.StringTable.Text347()].SetValue(context.Light.mlhaKonec);
            effect.Parameters[Resources.StringTable.Text348()].SetValue(context.Light.mlhaBarva);
            effect.Parameters[Resources.StringTable.Text349()].SetValue(false);
            effect.Parameters[Resources.StringTable.Text350()].SetValue(flag);
            effect.Parameters[Resources.StringTable.Text351()].SetValue(0.75f);
            effect.Techniques[0].Passes[0].Apply();
            graphicsDevice.DrawUserIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, vertices, 0, Enumerable.Count(vertices), indices, 0, Enumerable.Count(indices) / 3);
        }

        /// <summary>
        /// A parsed catalogue entry. Its Positions and TexCoords line up one to one, and Indices
        /// refer into Positions.
        /// </summary>
        private class ObjectTemplate
        {
            public int Id;

            public Microsoft.Xna.Framework.Graphics.Texture2D Texture;

            public bool FollowTerrain;

            public Microsoft.Xna.Framework.Vector3[] Positions;

            public Microsoft.Xna.Framework.Vector2[] TexCoords;

            public int[] Indices;
        }

        /// <summary>
        /// One merged, GPU-side draw for all nearby placements of a single template. TemplateId
        /// indexes templates and IndexCount sets the number of triangles drawn.
        /// </summary>
        private class ModelBatch
        {
            public int TemplateId;

            public Microsoft.Xna.Framework.Graphics.VertexBuffer Vertices;

            public Microsoft.Xna.Framework.Graphics.IndexBuffer Indices;

            public int IndexCount;

            public Microsoft.Xna.Framework.BoundingBox Bounds;
        }
    }
}
