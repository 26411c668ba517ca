/*
 * Builds a road from node text and a waypoint catalogue, and answers height queries along it.
 * LoadRoad reads the waypoint meshes and the nodes, turns each node's link id into an array index,
 * and then runs three passes in a fixed order. ComputeHeadings comes first because BuildNodeMeshes
 * uses each Heading for the node Transform. BuildNodeMeshes comes next because ApplyCurveOffsets
 * moves the vertices it creates and tests the remapped Kind values. DrawRoad, SampleHeights and
 * GetNodeHeights all read the shared nodes array and need LoadRoad to have run first.
 */
using System;
using System.Collections.Generic;
using Simulation2;

namespace Scenery
{
    /// <summary>
    /// Owns the road nodes, the waypoint meshes and the road texture. It draws them through the
    /// SurfaceRenderer passed to its constructor.
    /// </summary>
    internal class RoadBuilder
    {
        private SimulationContext context;

        private SurfaceRenderer surfaceRenderer;

        private TerrainMap terrain;

        private Microsoft.Xna.Framework.Content.ContentManager content;

        private Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice;

        /// <summary>
        /// Holds one entry per parsed node line, in file order. LoadRoad allocates the array, so
        /// entries past NodeCount stay null.
        /// </summary>
        private RoadBuilder.RoadNode[] nodes;

        /// <summary>
        /// Holds the waypoint catalogue in file order. A node's Kind becomes an index into this
        /// array once BuildNodeMeshes has run.
        /// </summary>
        private MeshData[] waypoints;

        /// <summary>
        /// Has room for 19 textures, but LoadRoad fills only slot 0. Every road mesh is drawn with
        /// slot 0.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Texture2D[] textures;

        private Microsoft.Xna.Framework.Vector2[] profile;

        private Microsoft.Xna.Framework.Vector3[] points;

        /// <summary>
        /// Read as the array capacity when LoadRoad starts, then reset and counted up to the number
        /// of nodes actually parsed. A caller must set it to at least the number of node lines
        /// before LoadRoad runs.
        /// </summary>
        public uint NodeCount = 0U;

        private ushort pointCount = 0;

        /// <summary>
        /// Its radius, 31.488, is the same as the hit distance in SampleHeights. Only its Center
        /// changes per query.
        /// </summary>
        private Microsoft.Xna.Framework.BoundingSphere probe = new Microsoft.Xna.Framework.BoundingSphere(Microsoft.Xna.Framework.Vector3.Zero, 31.488f);

        public RoadBuilder(Microsoft.Xna.Framework.Graphics.GraphicsDevice device, Microsoft.Xna.Framework.Content.ContentManager contentManager, SimulationContext simulationContext, SurfaceRenderer renderer, TerrainMap terrainMap)
        {
            context = simulationContext;
            surfaceRenderer = renderer;
            terrain = terrainMap;
            content = contentManager;
            graphicsDevice = device;
        }

        /// <summary>
        /// Parses roadData one line per node, with '/' between fields: marker, own id, link id,
        /// kind id, X, Y, Z. It resolves the links and builds the meshes. It also reads the
        /// waypoint catalogue, whose lines use '.' between fields: id, weight, vertex count, mesh
        /// text.
        /// </summary>
        public void LoadRoad(string roadData)
        {
            // The cross-section is a closed outline, so its last point repeats its first. Here it
            // has 4 points and forms a triangle. The other branch has 5 points and forms a
            // rectangle, which gives 8 vertices and 24 indices per segment.
            if (context.IsSuspended)
            {
                profile = new Microsoft.Xna.Framework.Vector2[]
                {
                    new Microsoft.Xna.Framework.Vector2(-0.25f, 0f),
                    new Microsoft.Xna.Framework.Vector2(0f, 0.45f),
                    new Microsoft.Xna.Framework.Vector2(0.25f, 0f),
                    new Microsoft.Xna.Framework.Vector2(-0.25f, 0f)
                };
            }
            else
            {
                profile = new Microsoft.Xna.Framework.Vector2[]
                {
                    new Microsoft.Xna.Framework.Vector2(-0.2f, 0f),
                    new Microsoft.Xna.Framework.Vector2(-0.2f, 0.4f),
                    new Microsoft.Xna.Framework.Vector2(0.2f, 0.4f),
                    new Microsoft.Xna.Framework.Vector2(0.2f, 0f),
                    new Microsoft.Xna.Framework.Vector2(-0.2f, 0f)
                };
            }
            // The array is sized before NodeCount is reset, so the incoming value acts as the
            // capacity.
            nodes = new RoadBuilder.RoadNode[NodeCount];
            NodeCount = 0U;
            List<int> linkIds = new List<int>();
            System.IO.Stream stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(Resources.StringTable.Text352());
            System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.Default, true);
            List<MeshData> waypointList = new List<MeshData>();
            while (reader.Peek() > -1)
            {
                MeshData waypoint = default(MeshData);
                string[] fields = reader.ReadLine().Split(new char[]
                {
                    '.'
                });
                // IndexCount holds the catalogue id that FindWaypointIndex matches against. Weight
                // is the second field scaled by SimConstants.InchesPerMeter.
                waypoint.IndexCount = Convert.ToUInt16(fields[0]);
                waypoint.Weight = Convert.ToSingle(fields[1]) * SimConstants.InchesPerMeter;
                waypoint.VertexCount = Convert.ToUInt16(fields[2]);
                // An entry with id 0 gets no parsed mesh, so its Vertices and Indices stay null.
                if (waypoint.IndexCount > 0)
                {
                    waypoint.Vertices = GeometryUtil.ParseMeshData(out waypoint.Indices, fields[3]);
                }
                waypointList.Add(waypoint);
            }
            waypoints = waypointList.ToArray();
            textures = new Microsoft.Xna.Framework.Graphics.Texture2D[19];
            textures[0] = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(Resources.StringTable.Text353());
            string[] lines = roadData.Split(new char[]
            {
                '\n'
            });
            foreach (string line in lines)
            {
                // Lines equal to StringTable.Text48 are skipped. Only lines whose first field
                // equals Text341 become nodes; any other line is ignored.
                if (line != Resources.StringTable.Text48())
                {
                    string[] parts = line.Split(new char[]
                    {
                        '/'
                    });
                    if (parts[0] == Resources.StringTable.Text341())
                    {
                        RoadBuilder.RoadNode node = new RoadBuilder.RoadNode
                        {
                            LinkIndex = Convert.ToInt16(parts[2]), 
                            Kind = Convert.ToUInt16(parts[3]), 
                            Position = new Microsoft.Xna.Framework.Vector3(Convert.ToInt32(parts[4]), Convert.ToInt16(parts[5]), Convert.ToInt32(parts[6]))
                        };
                        // The node's own id is kept in linkIds at the same position as the node.
                        // That lets the later pass turn link ids into array indices.
                        linkIds.Add((int)Convert.ToInt16(parts[1]));
                        // The file's Y value is an offset. The terrain height at the node and a
                        // fixed 216.48001 are added to it.
                        node.Position.Y += terrain.GetHeightAt(node.Position, true) + 216.48001f;
                        nodes[NodeCount] = node;
                        NodeCount += 1U;
                    }
                }
            }
            // IndexOf returns -1 for a link id that no node has. This makes -1 the marker for an
            // end node with no link throughout the class. If two nodes share an id, the first one
            // wins.
            int nodeIndex = 0;
            while (nodeIndex < NodeCount)
            {
                nodes[nodeIndex].LinkIndex = linkIds.IndexOf(nodes[nodeIndex].LinkIndex);
                nodeIndex++;
            }
            List<Microsoft.Xna.Framework.Vector3> pointList = new List<Microsoft.Xna.Framework.Vector3>();
            // This order is required: headings feed the transforms built in BuildNodeMeshes, and
            // ApplyCurveOffsets moves the vertices that BuildNodeMeshes creates.
            ComputeHeadings();
            BuildNodeMeshes();
            ApplyCurveOffsets();
            points = pointList.ToArray();
            pointCount = (ushort)points.Length;
        }

        /// <summary>
        /// Culls each node by its Bounds. It draws the segment mesh with the identity matrix,
        /// because those vertices are already in world space. The waypoint mesh is local, so it is
        /// placed by the node Transform.
        /// </summary>
        public void DrawRoad()
        {
            ushort index = 0;
            while (index < NodeCount)
            {
                if (context.Camera.JeKolizeFrustum(nodes[index].Bounds, 1))
                {
                    if (nodes[index].Vertices != null)
                    {
                        surfaceRenderer.DrawMesh(nodes[index].Vertices, nodes[index].Indices, textures[0], Microsoft.Xna.Framework.Matrix.Identity, false);
                    }
                    // Kind 50, an unmatched id, and Kind 51, id 0, fail this test, so those nodes
                    // draw no waypoint mesh.
                    if (nodes[index].Kind < 50)
                    {
                        surfaceRenderer.DrawMesh(waypoints[nodes[index].Kind].Vertices, waypoints[nodes[index].Kind].Indices, textures[0], nodes[index].Transform, false);
                    }
                }
                index += 1;
            }
        }

        /// <summary>
        /// Returns the heights at both ends of a node's segment. The node must have a link, since
        /// its LinkIndex is used directly as an array index.
        /// </summary>
        public float[] GetNodeHeights(int index)
        {
            return new float[]
            {
                nodes[index].Position.Y,
                nodes[nodes[index].LinkIndex].Position.Y
            };
        }

        /// <summary>
        /// Returns { height, node index } for the first segment that has a sample within 31.488 of
        /// position. Height is compared horizontally only. It returns { 0, -1 } when nothing is
        /// hit. With nodeIndex -1 it scans every linked node. With a non-negative nodeIndex it
        /// tests only that node, and a miss returns { 0, -1 } without searching the others.
        /// </summary>
        public float[] SampleHeights(Microsoft.Xna.Framework.Vector3 position, int nodeIndex = -1)
        {
            probe.Center = position;
            // Position.Y is reset here and later copied from each sample, so the distance checks
            // compare only X and Z.
            position.Y = 0f;
            if (nodeIndex > -1 && NodeCount != 0U)
            {
                // The probe takes the node's own height, so the sphere test against Bounds ignores
                // the queried height.
                probe.Center.Y = nodes[nodeIndex].Position.Y;
                if (nodes[nodeIndex].Bounds.Intersects(probe))
                {
                    Microsoft.Xna.Framework.Vector3 start = nodes[nodeIndex].Position;
                    Microsoft.Xna.Framework.Vector3 end = nodes[nodes[nodeIndex].LinkIndex].Position;
                    float step = 3f;
                    float distanceToSample = 0f;
                    float remaining = Microsoft.Xna.Framework.Vector3.Distance(start, end);
                    float length = Microsoft.Xna.Framework.Vector3.Distance(start, end);
                    float travelled = 0f;
                    float bearing = GeometryUtil.ComputeBearing(start, end);
                    Microsoft.Xna.Framework.Vector3 sample = start;
                    // Walks from start toward end. The step starts at 3 and then becomes half the
                    // current horizontal gap, so it grows when far away and shrinks near the
                    // point. The walk ends once the remaining budget drops below 3. The budget is
                    // reduced by the step in force before each update.
                    while (remaining >= 3f)
                    {
                        sample = GeometryUtil.MoveAlongHeading(start, bearing, travelled);
                        remaining -= step;
                        sample.Y = GeometryUtil.InterpolateByRatio(start.Y, end.Y, length, travelled);
                        position.Y = sample.Y;
                        distanceToSample = Microsoft.Xna.Framework.Vector3.Distance(sample, position);
                        step = distanceToSample / 2f;
                        if (distanceToSample < 31.488f)
                        {
                            // The returned height is taken at the sample's distance along the
                            // segment, not at the point's own projection. For example, a point 10
                            // units past start is already within range of the first sample at
                            // travelled 0, so the result is start.Y.
                            return new float[]
                            {
                        GeometryUtil.InterpolateByRatio(start.Y, end.Y, length, travelled),
                        (float)nodeIndex
                            };
                        }
                        travelled += step;
                    }
                }
            }
            if (nodeIndex == -1)
            {
                int index = 0;
                while (index < NodeCount)
                {
                    probe.Center.Y = nodes[index].Position.Y;
                    if (nodes[index].Bounds.Intersects(probe))
                    {
                        // Unlinked end nodes have no segment to sample.
                        if (nodes[index].LinkIndex > -1)
                        {
                            Microsoft.Xna.Framework.Vector3 start = nodes[index].Position;
                            Microsoft.Xna.Framework.Vector3 end = nodes[nodes[index].LinkIndex].Position;
                            float step = 3f;
                            float distanceToSample = 0f;
                            float remaining = Microsoft.Xna.Framework.Vector3.Distance(start, end);
                            float length = Microsoft.Xna.Framework.Vector3.Distance(start, end);
                            float travelled = 0f;
                            float bearing = GeometryUtil.ComputeBearing(start, end);
                            Microsoft.Xna.Framework.Vector3 sample = start;
                            while (remaining >= 3f)
                            {
                                sample = GeometryUtil.MoveAlongHeading(start, bearing, travelled);
                                remaining -= step;
                                sample.Y = GeometryUtil.InterpolateByRatio(start.Y, end.Y, length, travelled);
                                position.Y = sample.Y;
                                distanceToSample = Microsoft.Xna.Framework.Vector3.Distance(sample, position);
                                step = distanceToSample / 2f;
                                if (distanceToSample < 31.488f)
                                {
                                    return new float[]
                                    {
                                GeometryUtil.InterpolateByRatio(start.Y, end.Y, length, travelled),
                                (float)index
                                    };
                                }
                                travelled += step;
                            }
                        }
                    }
                    index++;
                }
            }
            return new float[]
            {
                0f,
                -1f
            };
        }

        /// <summary>
        /// Sets each node's Heading from the bearings of its incoming and outgoing segments. It
        /// uses FindPreviousNode, which returns the first node that links here. An unlinked node
        /// with no predecessor keeps its default heading of 0.
        /// </summary>
        private void ComputeHeadings()
        {
            float incomingBearing = 0f;
            float outgoingBearing = 0f;
            float turn = 0f;
            int index = 0;
            while (index < NodeCount)
            {
                int previous = FindPreviousNode(index);
                // An end node faces along the segment that arrives at it.
                if (nodes[index].LinkIndex <= -1)
                {
                    if (previous > -1)
                    {
                        nodes[index].Heading = GeometryUtil.ComputeBearing(nodes[previous].Position, nodes[index].Position);
                    }
                }
                else
                {
                    if (previous > -1)
                    {
                        outgoingBearing = GeometryUtil.ComputeBearing(nodes[index].Position, nodes[nodes[index].LinkIndex].Position);
                        incomingBearing = GeometryUtil.ComputeBearing(nodes[previous].Position, nodes[index].Position);
                        // The turn value sets the size of the adjustment, and the signed
                        // difference picks the formula. For example, with an outgoing bearing of
                        // 90, a turn of 90 and a positive signed difference, the heading becomes
                        // 90 + 45 = 135.
                        turn = GeometryUtil.WrapAngleDifference(incomingBearing, outgoingBearing, true);
                        if (GeometryUtil.WrapAngleDifference(incomingBearing, outgoingBearing, false) < 0f)
                        {
                            // A negative signed difference uses the opposite side of the bisector,
                            // which is why 180 is added.
                            nodes[index].Heading = outgoingBearing - turn / 2f + 180f;
                        }
                        else
                        {
                            nodes[index].Heading = outgoingBearing + turn / 2f;
                        }
                        nodes[index].Heading = GeometryUtil.NormalizeAngle360(nodes[index].Heading);
                    }
                    else
                    {
                        // A start node with no predecessor faces straight along its own segment.
                        nodes[index].Heading = GeometryUtil.ComputeBearing(nodes[index].Position, nodes[nodes[index].LinkIndex].Position);
                    }
                }
                index++;
            }
        }

        public MeshData GetWaypoint(ushort index)
        {
            return waypoints[(int)index];
        }

        /// <summary>
        /// Maps a catalogue id to a waypoints index by matching IndexCount, and returns the first
        /// match. When useMarkers is set, id 0 gives 51 and an id that is not found gives 50.
        /// Otherwise both cases give 0, which cannot be told apart from a real match at index 0.
        /// </summary>
        public ushort FindWaypointIndex(ushort id, bool useMarkers = false)
        {
            if (id == 0)
            {
                if (useMarkers)
                {
                    return 51;
                }
                return 0;
            }
            else
            {
                int index = 0;
                while (index < waypoints.Length)
                {
                    if (waypoints[index].IndexCount == id)
                    {
                        return (ushort)index;
                    }
                    index++;
                }
                if (useMarkers)
                {
                    return 50;
                }
                return 0;
            }
        }

        /// <summary>
        /// Slots other than 0 are null unless set elsewhere.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Texture2D GetTexture(ushort index)
        {
            return textures[(int)index];
        }

        /// <summary>
        /// For linked nodes, replaces the kind id with a waypoints index and builds the segment
        /// mesh to the linked node. It also sets Transform as a rotation by Heading followed by a
        /// move to Position. Unlinked nodes get Kind 0 and no mesh.
        /// </summary>
        private void BuildNodeMeshes()
        {
            int index = 0;
            while (index < NodeCount)
            {
                if (nodes[index].LinkIndex > -1)
                {
                    RoadBuilder.RoadNode node = nodes[index];
                    RoadBuilder.RoadNode linked = nodes[node.LinkIndex];
                    node.Kind = FindWaypointIndex(node.Kind, true);
                    // Id 0 maps to 51. Such nodes get no segment mesh and keep their default
                    // Bounds.
                    if ((int)node.Kind == 51)
                    {
                        node.Vertices = null;
                    }
                    else
                    {
                        node.Vertices = BuildSegmentMesh(out node.Indices, out node.Bounds, node.Position, linked.Position);
                    }
                    node.Transform = GeometryUtil.RotationYDegrees(node.Heading) * Microsoft.Xna.Framework.Matrix.CreateTranslation(node.Position);
                    nodes[index] = node;
                }
                else
                {
                    nodes[index].Kind = 0;
                }
                index++;
            }
        }

        /// <summary>
        /// Linear search for the first node whose LinkIndex points at nodeIndex. Returns -1 if none
        /// does. If several nodes link here, only the lowest index is found.
        /// </summary>
        private int FindPreviousNode(int nodeIndex)
        {
            int index = 0;
            while (index < NodeCount)
            {
                if (nodes[index].LinkIndex == nodeIndex)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Builds a straight prism segment. It has two rings of profile.Length vertices, one at
        /// start and one at end, and strips of two triangles joining each pair of adjacent outline
        /// points. All normals are Up and all texture coordinates are zero. Bounds is a sphere
        /// around the segment's midpoint.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture[] BuildSegmentMesh(out int[] indices, out Microsoft.Xna.Framework.BoundingSphere bounds, Microsoft.Xna.Framework.Vector3 start, Microsoft.Xna.Framework.Vector3 end)
        {
            Microsoft.Xna.Framework.Vector3[] ends = new Microsoft.Xna.Framework.Vector3[]
            {
                start,
                end
            };
            Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture[] vertices = new Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture[2 * profile.Length];
            indices = new int[(profile.Length - 1) * 6];
            Microsoft.Xna.Framework.Matrix rotation = GeometryUtil.EulerRotationOrdered(new Microsoft.Xna.Framework.Vector3(0f, GeometryUtil.ComputeBearing(start, end), 0f), false);
            Microsoft.Xna.Framework.Vector3 forward = Microsoft.Xna.Framework.Vector3.Transform(Microsoft.Xna.Framework.Vector3.Forward, rotation);
            // ringSpan is (n - 1) * 2 and ringOffset is n - 1. In the index formulas below,
            // ringSpan cancels out, leaving baseIndex + offset.
            ushort ringSpan = (ushort)((profile.Length - 1) * 2f);
            ushort ringOffset = (ushort)((float)ringSpan / 2f);
            int position = 0;
            for (ushort endIndex = 0; endIndex < ends.Length; endIndex++)
            {
                for (ushort profileIndex = 0; profileIndex < profile.Length; profileIndex++)
                {
                    // Each outline point is pushed sideways by its X along Cross(forward, Up) and
                    // raised by its Y. This keeps the cross-section square to the segment's
                    // bearing.
                    Microsoft.Xna.Framework.Vector3 corner = ends[endIndex] - Microsoft.Xna.Framework.Vector3.Cross(forward, Microsoft.Xna.Framework.Vector3.Up) * profile[(int)profileIndex].X;
                    corner.Y += profile[(int)profileIndex].Y;
                    vertices[position++] = new Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture(corner, Microsoft.Xna.Framework.Vector3.Up, Microsoft.Xna.Framework.Vector2.Zero);
                }
            }
            // The radius is half the segment length plus 10. For example, start (0,0,0) and end
            // (100,0,0) give center (50,0,0) and radius 60.
            bounds.Center = (start + end) / 2f;
            bounds.Radius = Microsoft.Xna.Framework.Vector3.Distance(start, bounds.Center) + 10f;
            position = 0;
            ushort offset = 0;
            int baseIndex = 0;
            // With only two rings, this loop runs once with baseIndex 0.
            for (ushort segment = 0; segment < ends.Length - 1; segment++)
            {
                offset = 0;
                baseIndex = (int)(segment * profile.Length);
                for (ushort edge = 0; edge < profile.Length - 1; edge++)
                {
                    // For outline point o and n points, the triangles are (o, o+1, o+n) and (o+n,
                    // o+1, o+n+1). With n = 5, edge 0 gives 0,1,5,5,1,6.
                    indices[position++] = baseIndex + (int)ringSpan - ((int)ringSpan - (int)offset);
                    indices[position++] = baseIndex + (int)ringSpan - ((int)ringSpan - (int)offset) + 1;
                    indices[position++] = baseIndex + (int)ringSpan - ((int)ringSpan - (int)offset) + (int)ringOffset + 1;
                    indices[position++] = baseIndex + (int)ringSpan - ((int)ringSpan - (int)offset) + (int)ringOffset + 1;
                    indices[position++] = baseIndex + (int)ringSpan - ((int)ringSpan - (int)offset) + 1;
                    indices[position++] = baseIndex + (int)ringSpan - ((int)ringSpan - (int)offset) + (int)ringOffset + 2;
                    offset += 1;
                }
            }
            return vertices;
        }

        /// <summary>
        /// Shifts the joints of segments whose node, or whose linked node, has a waypoints index
        /// from 2 to 4. It moves this node's start ring and the previous node's end ring by equal
        /// and opposite amounts along this node's heading. Index 2 uses the narrow offset and
        /// indices 3 and 4 use the wide one. It must run after BuildNodeMeshes.
        /// </summary>
        private void ApplyCurveOffsets()
        {
            // Vertices 0 to n-1 form the start ring and n to 2n-1 form the end ring. For example,
            // with n = 5 that is 0–4 and 5–9.
            int vertexTotal = profile.Length * 2;
            int firstRingEnd = profile.Length - 1;
            int secondRingStart = profile.Length;
            int index = 0;
            while (index < NodeCount)
            {
                if (nodes[index].LinkIndex > -1)
                {
                    // If only the linked node matches, the sign is still worked out below but no
                    // vertex moves, because the kind checks that follow test this node alone.
                    if ((int)nodes[index].Kind >= 2 && (int)nodes[index].Kind <= 4 || ((int)nodes[nodes[index].LinkIndex].Kind >= 2 && (int)nodes[nodes[index].LinkIndex].Kind <= 4))
                    {
                        RoadBuilder.RoadNode node = nodes[index];
                        RoadBuilder.RoadNode linked = nodes[node.LinkIndex];
                        float turnAngle = GeometryUtil.WrapAngleDifference(node.Heading, linked.Heading, false);
                        float bearingOffset = GeometryUtil.WrapAngleDifference(node.Heading, GeometryUtil.ComputeBearing(node.Position, linked.Position), false);
                        float narrowOffset = 9.28f;
                        float wideOffset = 59f;
                        // The sign flips once for a negative turn, and flips again in either of
                        // the two sharp-turn cases. For example, turnAngle -100 with bearingOffset
                        // 10 flips twice, giving +9.28 and +59.
                        if (turnAngle < 0f)
                        {
                            narrowOffset *= -1f;
                            wideOffset *= -1f;
                        }
                        if (turnAngle > 90f && bearingOffset > 90f)
                        {
                            narrowOffset *= -1f;
                            wideOffset *= -1f;
                        }
                        if (turnAngle < -90f && bearingOffset > 0f && bearingOffset < 20f)
                        {
                            narrowOffset *= -1f;
                            wideOffset *= -1f;
                        }
                        if ((int)node.Kind == 2)
                        {
                            int previous = FindPreviousNode(index);
                            ushort vertex = 0;
                            while (vertex < vertexTotal)
                            {
                                if (vertex >= 0 && vertex <= (ushort)firstRingEnd)
                                {
                                    node.Vertices[(int)vertex].Position = GeometryUtil.MoveAlongHeading(node.Vertices[(int)vertex].Position, node.Heading, narrowOffset);
                                }
                                vertex += 1;
                            }
                            // The previous segment's end ring lies at this node, so it is pulled
                            // the other way. A predecessor with no mesh, Kind 51, is skipped.
                            if (previous > -1 && nodes[previous].Vertices != null)
                            {
                                ushort previousVertex = 0;
                                while (previousVertex < vertexTotal)
                                {
                                    if (previousVertex >= secondRingStart && previousVertex <= (ushort)(vertexTotal - 1))
                                    {
                                        nodes[previous].Vertices[(int)previousVertex].Position = GeometryUtil.MoveAlongHeading(nodes[previous].Vertices[(int)previousVertex].Position, node.Heading, narrowOffset * -1f);
                                    }
                                    previousVertex += 1;
                                }
                            }
                        }
                        if ((int)node.Kind == 3 || (int)node.Kind == 4)
                        {
                            ushort vertex = 0;
                            while (vertex < vertexTotal)
                            {
                                if (vertex >= 0 && vertex <= (ushort)firstRingEnd)
                                {
                                    node.Vertices[(int)vertex].Position = GeometryUtil.MoveAlongHeading(node.Vertices[(int)vertex].Position, node.Heading, wideOffset);
                                }
                                vertex += 1;
                            }
                            int previous = FindPreviousNode(index);
                            if (previous > -1 && nodes[previous].Vertices != null)
                            {
                                ushort previousVertex = 0;
                                while (previousVertex < vertexTotal)
                                {
                                    if (previousVertex >= secondRingStart && previousVertex <= (ushort)(vertexTotal - 1))
                                    {
                                        nodes[previous].Vertices[(int)previousVertex].Position = GeometryUtil.MoveAlongHeading(nodes[previous].Vertices[(int)previousVertex].Position, node.Heading, wideOffset * -1f);
                                    }
                                    previousVertex += 1;
                                }
                            }
                        }
                        nodes[index] = node;
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// A reference type, so changes made through a local copy also change the array entry.
        /// </summary>
        private class RoadNode
        {
            /// <summary>
            /// Holds the linked node's array index after LoadRoad, or -1 for an end node.
            /// </summary>
            public int LinkIndex;

            public float Heading;

            /// <summary>
            /// Holds the catalogue id when parsed. BuildNodeMeshes then turns it into a waypoints
            /// index, or 50 or 51, and unlinked nodes get 0.
            /// </summary>
            public ushort Kind;

            public Microsoft.Xna.Framework.Vector3 Position;

            public Microsoft.Xna.Framework.Graphics.VertexPositionNormalTexture[] Vertices;

            public int[] Indices;

            public Microsoft.Xna.Framework.BoundingSphere Bounds;

            public Microsoft.Xna.Framework.Matrix Transform;
        }
    }
}
