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
    internal class DistanceGauge
    {
        private GraphicsDevice graphicsDevice;

        private ContentManager content;

        private SimulationContext context;

        private SurfaceRenderer surfaceRenderer;

        private TerrainMap terrain;

        private BasicEffect sparkEffect;

        private Texture2D blankTexture;

        private List<Piece> pieces = new List<Piece>();

        private Dictionary<ushort, Texture2D> textures = new Dictionary<ushort, Texture2D>();

        private List<WireNode> nodes = new List<WireNode>();

        private List<WireSpan> spans = new List<WireSpan>();

        private List<WireSwitch> switches = new List<WireSwitch>();

        private List<WireCable> cables = new List<WireCable>();

        private List<Vector3> crossings = new List<Vector3>();

        private List<Vector3> contacts = new List<Vector3>();

        private List<Spark> sparks = new List<Spark>();

        private Random random = new Random();

        private static readonly Piece emptyPiece = new Piece { vertices = new VertexPositionNormalTexture[0], primitiveCount = 0, textureId = 0, height = 0f, kind = 0 };

        public const float InchesPerMeter = 39.36f;

        public const float WireHeight = 216.48f;

        public const float WireOffset = 11.808001f;

        public const float WireWidth = 0.6f;

        public const float CurveRadius = 12f * InchesPerMeter;

        public const float SwitchSpeedLimit = 25f;

        public const float CrossingSpeedLimit = 35f;

        public const int SwitchSignalTexture = 40;

        public DistanceGauge(GraphicsDevice device, ContentManager contentManager, SimulationContext simulationContext, SurfaceRenderer renderer, TerrainMap terrainMap)
        {
            graphicsDevice = device;
            content = contentManager;
            context = simulationContext;
            surfaceRenderer = renderer;
            terrain = terrainMap;
            blankTexture = new Texture2D(device, 1, 1);
            blankTexture.SetData(new Color[] { new Color(60, 60, 60) });
            sparkEffect = new BasicEffect(device);
            sparkEffect.VertexColorEnabled = true;
            sparkEffect.TextureEnabled = false;
            sparkEffect.LightingEnabled = false;
            LoadPieces();
        }

        public void Load(string gaugeData)
        {
            nodes.Clear();
            spans.Clear();
            switches.Clear();
            cables.Clear();
            crossings.Clear();
            contacts.Clear();
            sparks.Clear();
            List<int[]> crossingPairs = new List<int[]>();
            foreach (string rawLine in gaugeData.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line == Resources.StringTable.Text48())
                    continue;
                string[] fields = line.Split('/');
                if (fields[0] == Resources.StringTable.Text391())
                {
                    if (fields.Length < 4)
                        continue;
                    WireSwitch wireSwitch = new WireSwitch();
                    wireSwitch.IsMerge = fields[1] == Resources.StringTable.Text94();
                    wireSwitch.NodeId = Convert.ToInt32(fields[2], CultureInfo.InvariantCulture);
                    wireSwitch.TargetId = Convert.ToInt32(fields[3], CultureInfo.InvariantCulture);
                    switches.Add(wireSwitch);
                }
                else if (fields[0] == Resources.StringTable.Text392())
                {
                    for (int field = 1; field < fields.Length; field++)
                    {
                        string[] pair = fields[field].Split('-');
                        if (pair.Length >= 2 && pair[0] != Resources.StringTable.Text48())
                            crossingPairs.Add(new int[] { Convert.ToInt32(pair[0], CultureInfo.InvariantCulture), Convert.ToInt32(pair[1], CultureInfo.InvariantCulture) });
                    }
                }
                else if (fields[0] == Resources.StringTable.Text182())
                {
                    Vector3[] points = new Vector3[fields.Length - 1];
                    for (int field = 1; field < fields.Length; field++)
                    {
                        string[] values = fields[field].Split('_');
                        Vector3 point = new Vector3(ParseFloat(values[0]), 0f, ParseFloat(values[2]));
                        point.Y = GroundHeight(point) + ParseFloat(values[1]);
                        points[field - 1] = point;
                    }
                    if (points.Length >= 2)
                    {
                        WireCable cable = new WireCable();
                        cable.Vertices = CreateRibbon(out cable.Indices, points, 3f);
                        cable.Bounds = GeometryUtil.ComputeBounds(ref cable.Vertices);
                        cables.Add(cable);
                    }
                }
                else if (fields.Length >= 6 && fields[0].Length > 0 && (char.IsDigit(fields[0][0]) || fields[0][0] == '-'))
                {
                    WireNode node = new WireNode();
                    node.Id = Convert.ToInt32(fields[0], CultureInfo.InvariantCulture);
                    node.ParentId = Convert.ToInt32(fields[1], CultureInfo.InvariantCulture);
                    node.Kind = Convert.ToUInt16(fields[2], CultureInfo.InvariantCulture);
                    node.Position = new Vector3(ParseFloat(fields[3]), 0f, ParseFloat(fields[5]));
                    node.HeightOffset = ParseFloat(fields[4]);
                    node.Position.Y = GroundHeight(node.Position) + node.HeightOffset + WireHeight;
                    nodes.Add(node);
                }
            }

            foreach (WireSwitch wireSwitch in switches)
            {
                wireSwitch.NodeIndex = FindNode(wireSwitch.NodeId);
                wireSwitch.TargetIndex = FindNode(wireSwitch.TargetId);
                if (wireSwitch.NodeIndex > -1)
                    nodes[wireSwitch.NodeIndex].SwitchIndex = switches.IndexOf(wireSwitch);
            }
            foreach (WireNode node in nodes)
                node.ParentIndex = FindNode(node.ParentId);
            for (int index = 0; index < nodes.Count; index++)
                PlaceNode(index);
            BuildSpans();
            foreach (int[] pair in crossingPairs)
            {
                int first = FindNode(pair[0]);
                int second = FindNode(pair[1]);
                if (first < 0 || second < 0 || nodes[first].ParentIndex < 0 || nodes[second].ParentIndex < 0)
                    continue;
                Vector3 crossing = GeometryUtil.IntersectLines2D(nodes[first].Position, nodes[nodes[first].ParentIndex].Position, nodes[second].Position, nodes[nodes[second].ParentIndex].Position);
                crossing.Y = nodes[first].Position.Y;
                crossings.Add(crossing);
            }
        }

        public void Update(float seconds)
        {
            for (int index = sparks.Count - 1; index >= 0; index--)
            {
                Spark spark = sparks[index];
                spark.Life -= seconds;
                if (spark.Life <= 0f)
                {
                    sparks.RemoveAt(index);
                    continue;
                }
                spark.Velocity.Y -= 9.81f * InchesPerMeter * seconds;
                spark.Position += spark.Velocity * seconds;
                sparks[index] = spark;
            }
        }

        public void Draw()
        {
            for (int index = 0; index < nodes.Count; index++)
            {
                WireNode node = nodes[index];
                if (node.Piece < 0 || !context.Camera.JeKolizeFrustum(GeometryUtil.CreateCubeBounds(node.Position, 80f), 1))
                    continue;
                Piece piece = GetMesh((ushort)node.Piece);
                surfaceRenderer.DrawMesh(piece.vertices, piece.primitiveCount, GetTexture(piece.textureId), GeometryUtil.RotationXDegrees(node.Pitch) * GeometryUtil.RotationYDegrees(node.Rotation) * Matrix.CreateTranslation(node.Position), false);
            }
            Texture2D wireTexture = GetTexture(0);
            for (int index = 0; index < spans.Count; index++)
            {
                WireSpan span = spans[index];
                if (!context.Camera.JeKolizeFrustum(span.Bounds, 1))
                    continue;
                if (contacts.Count > 0 && NearContact(span))
                {
                    int[] liftedIndices;
                    VertexPositionNormalTexture[] lifted = CreateRibbon(out liftedIndices, LiftedPoints(span), WireWidth);
                    surfaceRenderer.DrawMesh(lifted, liftedIndices, wireTexture, Matrix.Identity, false);
                }
                else
                    surfaceRenderer.DrawMesh(span.Vertices, span.Indices, wireTexture, Matrix.Identity, false);
            }
            for (int index = 0; index < cables.Count; index++)
            {
                if (context.Camera.JeKolizeFrustum(cables[index].Bounds, 1))
                    surfaceRenderer.DrawMesh(cables[index].Vertices, cables[index].Indices, wireTexture, Matrix.Identity, false);
            }
            contacts.Clear();
            DrawSparks();
        }

        public Piece GetMesh(ushort pieceId)
        {
            if (pieceId < pieces.Count)
                return pieces[pieceId];
            return emptyPiece;
        }

        public Texture2D GetTexture(ushort textureId)
        {
            Texture2D texture;
            if (textures.TryGetValue(textureId, out texture))
                return texture;
            string name = Resources.StringTable.OverheadTextureFolder() + textureId.ToString(CultureInfo.InvariantCulture);
            texture = blankTexture;
            if (File.Exists(Path.Combine(AppContext.BaseDirectory, content.RootDirectory, name + Resources.StringTable.Text337())))
                texture = content.Load<Texture2D>(name);
            textures[textureId] = texture;
            return texture;
        }

        public short GetPiece(ushort kind, float turnAngle, int variant, bool merge)
        {
            short fallback = -1;
            for (int index = 0; index < pieces.Count; index++)
            {
                Piece piece = pieces[index];
                if (piece.kind != kind || piece.merge != merge)
                    continue;
                if (turnAngle < piece.minTurn || turnAngle >= piece.maxTurn)
                    continue;
                if (piece.variant == variant)
                    return (short)index;
                if (piece.variant < 0 && fallback == -1)
                    fallback = (short)index;
            }
            return fallback;
        }

        public float GetTurnOffset(float turnAngle, ushort kind)
        {
            float turn = Math.Min(Math.Abs(turnAngle), 120f);
            if (kind == 2 || kind == 3 || kind == 10 || turn < 0.5f)
                return 1.3f;
            return 1.3f + CurveRadius * (float)Math.Tan(MathHelper.ToRadians(turn) / 2f);
        }

        public ushort BuildLinkMesh(ushort kind, bool active, ushort style, bool turnsLeft, float time)
        {
            int texture = SwitchSignalTexture + (kind * 8 + style) * 4 + (turnsLeft ? 0 : 1);
            if (active && (time <= 0f || (int)(time * 2f) % 2 == 0))
                texture += 2;
            return (ushort)texture;
        }

        public Vector3[] BuildCurvePoints(out Vector3[] control, Vector3 corner, Vector3 child, Vector3 parent, ushort segments, float turnAngle, float inBearing, float outBearing, float offset, bool left)
        {
            float inLength = Math.Max(1f, GeometryUtil.ComputeDistance2D(child, corner));
            float outLength = Math.Max(1f, GeometryUtil.ComputeDistance2D(corner, parent));
            float signedTurn = GeometryUtil.WrapAngleDifference(inBearing, outBearing, false);
            float sideOffset = offset;
            if ((signedTurn > 0f) == left)
                sideOffset = Math.Max(1.3f, offset - WireOffset * (float)Math.Tan(MathHelper.ToRadians(Math.Abs(turnAngle)) / 2f));
            else
                sideOffset = offset + WireOffset * (float)Math.Tan(MathHelper.ToRadians(Math.Abs(turnAngle)) / 2f);
            sideOffset = Math.Min(sideOffset, Math.Min(inLength, outLength) * 0.45f);

            Vector3 start = GeometryUtil.MoveAlongHeading(corner, inBearing, -sideOffset);
            start.Y = corner.Y + (child.Y - corner.Y) * (sideOffset / inLength);
            Vector3 end = GeometryUtil.MoveAlongHeading(corner, outBearing, sideOffset);
            end.Y = corner.Y + (parent.Y - corner.Y) * (sideOffset / outLength);
            control = new Vector3[] { start, corner, end };

            int count = Math.Max(2, (int)segments);
            Vector3[] points = new Vector3[count];
            for (int point = 0; point < count; point++)
            {
                float t = point / (float)(count - 1);
                float u = 1f - t;
                points[point] = u * u * start + 2f * u * t * corner + t * t * end;
            }
            return points;
        }

        public VertexPositionNormalTexture[] CreateRibbon(out int[] indices, Vector3[] points, float width)
        {
            if (points == null || points.Length < 2)
            {
                indices = new int[0];
                return new VertexPositionNormalTexture[0];
            }
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[points.Length * 4];
            indices = new int[(points.Length - 1) * 12];
            float half = width / 2f;
            float travelled = 0f;
            for (int point = 0; point < points.Length; point++)
            {
                Vector3 direction = point < points.Length - 1 ? points[point + 1] - points[point] : points[point] - points[point - 1];
                if (direction.LengthSquared() < 0.0001f)
                    direction = Vector3.Forward;
                direction.Normalize();
                Vector3 side = Vector3.Cross(direction, Vector3.Up);
                if (side.LengthSquared() < 0.0001f)
                    side = Vector3.Right;
                side.Normalize();
                Vector3 up = Vector3.Cross(side, direction);
                up.Normalize();
                if (point > 0)
                    travelled += Vector3.Distance(points[point - 1], points[point]);
                float v = travelled / InchesPerMeter;
                vertices[point * 4] = new VertexPositionNormalTexture(points[point] - side * half, up, new Vector2(0f, v));
                vertices[point * 4 + 1] = new VertexPositionNormalTexture(points[point] + side * half, up, new Vector2(1f, v));
                vertices[point * 4 + 2] = new VertexPositionNormalTexture(points[point] - up * half, side, new Vector2(0f, v));
                vertices[point * 4 + 3] = new VertexPositionNormalTexture(points[point] + up * half, side, new Vector2(1f, v));
            }
            int cursor = 0;
            for (int point = 0; point < points.Length - 1; point++)
            {
                for (int strip = 0; strip < 2; strip++)
                {
                    int a = point * 4 + strip * 2;
                    int b = a + 4;
                    indices[cursor++] = a;
                    indices[cursor++] = b;
                    indices[cursor++] = a + 1;
                    indices[cursor++] = a + 1;
                    indices[cursor++] = b;
                    indices[cursor++] = b + 1;
                }
            }
            return vertices;
        }

        public VertexPositionNormalTexture[] BuildQuad(out int[] indices, out BoundingBox bounds, Vector3 startLeft, Vector3 startRight, Vector3 endLeft, Vector3 endRight, float bearing)
        {
            float length = Vector3.Distance(startLeft, endLeft) / InchesPerMeter;
            Vector3 side = GeometryUtil.MoveAlongHeading(Vector3.Zero, bearing + 90f, 1f);
            Vector3[] ring = new Vector3[] { side, Vector3.Up, -side, -Vector3.Up, side };
            Vector3[] ends = new Vector3[] { startLeft, endLeft, startRight, endRight };
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[20];
            for (int end = 0; end < 4; end++)
                for (int corner = 0; corner < 5; corner++)
                    vertices[end * 5 + corner] = new VertexPositionNormalTexture(ends[end] + ring[corner] * 0.4f, ring[corner], new Vector2(corner / 4f, (end % 2) * length));
            indices = new int[48];
            int cursor = 0;
            for (int wire = 0; wire < 2; wire++)
                for (int corner = 0; corner < 4; corner++)
                {
                    int a = wire * 10 + corner;
                    int b = a + 5;
                    indices[cursor++] = a;
                    indices[cursor++] = b;
                    indices[cursor++] = a + 1;
                    indices[cursor++] = a + 1;
                    indices[cursor++] = b;
                    indices[cursor++] = b + 1;
                }
            bounds = GeometryUtil.ComputeBounds(ref vertices);
            return vertices;
        }

        public void SetSwitch(int direction, Vector3 position)
        {
            int best = -1;
            float bestDistance = 60f * InchesPerMeter;
            for (int index = 0; index < switches.Count; index++)
            {
                WireSwitch wireSwitch = switches[index];
                if (wireSwitch.IsMerge || wireSwitch.NodeIndex < 0)
                    continue;
                float distance = GeometryUtil.ComputeDistance2D(position, nodes[wireSwitch.NodeIndex].Position);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = index;
                }
            }
            if (best > -1)
                switches[best].Setting = direction;
        }

        public void RegisterContact(Vector3 head, Matrix transform)
        {
            if (head != Vector3.Zero)
                contacts.Add(head);
        }

        public Vector3 FindContact(out int spanIndex, out float along, bool positive, Vector3 poleBase, int currentSpan, float poleLength, float heading, bool searchAll, Vector3 lastContact, float power)
        {
            spanIndex = -1;
            along = 0f;
            Vector3 result = Vector3.Zero;
            if (spans.Count == 0 || poleLength <= 0f)
                return result;
            List<int> candidates = new List<int>();
            if (!searchAll && currentSpan > -1 && currentSpan < spans.Count)
            {
                candidates.Add(currentSpan);
                int next = NextSpan(currentSpan, power);
                if (next > -1)
                    candidates.Add(next);
                for (int index = 0; index < spans.Count; index++)
                    if (spans[index].Positive == positive && NextSpan(index, power) == currentSpan)
                        candidates.Add(index);
            }
            else
            {
                Vector3 around = lastContact != Vector3.Zero ? lastContact : poleBase;
                BoundingSphere reach = new BoundingSphere(around, poleLength + 2f * InchesPerMeter);
                for (int index = 0; index < spans.Count; index++)
                    if (spans[index].Positive == positive && reach.Intersects(spans[index].Bounds))
                        candidates.Add(index);
            }

            float backward = GeometryUtil.NormalizeAngle360(heading + 180f);
            float bestScore = float.MaxValue;
            foreach (int candidate in candidates)
            {
                WireSpan span = spans[candidate];
                float travelled = 0f;
                for (int point = 0; point < span.Points.Length - 1; point++)
                {
                    Vector3 a = span.Points[point];
                    Vector3 b = span.Points[point + 1];
                    float segment = Vector3.Distance(a, b);
                    float[] roots = SphereSegment(poleBase, poleLength, a, b);
                    foreach (float t in roots)
                    {
                        Vector3 hit = Vector3.Lerp(a, b, t);
                        float deviation = Math.Abs(GeometryUtil.WrapAngleDifference(GeometryUtil.ComputeBearing(poleBase, hit), backward, false));
                        if (deviation > 45f)
                            continue;
                        float score = deviation * 10f;
                        if (lastContact != Vector3.Zero)
                            score += Vector3.Distance(hit, lastContact);
                        if (candidate == currentSpan)
                            score -= 5f;
                        if (score < bestScore)
                        {
                            bestScore = score;
                            result = hit;
                            spanIndex = candidate;
                            along = travelled + segment * t;
                        }
                    }
                    travelled += segment;
                }
            }
            return result;
        }

        public bool CheckDewirement(out bool detached, int spanIndex, Vector3 contact, float speed, bool positive)
        {
            detached = false;
            if (spanIndex < 0 || spanIndex >= spans.Count)
            {
                detached = true;
                return false;
            }
            WireSpan span = spans[spanIndex];
            if (span.Positive != positive)
            {
                detached = true;
                return true;
            }
            WireNode end = nodes[span.To];
            if (span.Next < 0 && span.Branch < 0 && Vector3.Distance(contact, span.Points[span.Points.Length - 1]) < 0.5f * InchesPerMeter)
            {
                detached = true;
                return false;
            }
            if (end.SwitchIndex > -1 && speed > SwitchSpeedLimit && GeometryUtil.ComputeDistance2D(contact, end.Position) < 1.5f * InchesPerMeter)
            {
                detached = true;
                return true;
            }
            foreach (Vector3 crossing in crossings)
            {
                if (speed > CrossingSpeedLimit && GeometryUtil.ComputeDistance2D(contact, crossing) < 1f * InchesPerMeter)
                {
                    detached = true;
                    return true;
                }
            }
            return false;
        }

        public bool IsNearWire(Vector3 contact, bool positive)
        {
            if (contact == Vector3.Zero)
                return false;
            float limit = 0.4f * InchesPerMeter;
            foreach (WireSpan span in spans)
            {
                if (span.Positive != positive || DistanceToBox(span.Bounds, contact) > limit)
                    continue;
                for (int point = 0; point < span.Points.Length - 1; point++)
                    if (DistanceToSegment(contact, span.Points[point], span.Points[point + 1]) < limit)
                        return true;
            }
            return false;
        }

        public void EmitSpark(ref Vector3 contact)
        {
            if (contact != Vector3.Zero && random.NextDouble() < 0.02)
                AddSparks(contact, 4 + random.Next(6));
        }

        public void EmitArc(ref Vector3 contact, float power, bool heating, bool compressor, bool lights)
        {
            if (contact == Vector3.Zero)
                return;
            double chance = MathHelper.Clamp(power / 100f, 0f, 1f) * 0.05 + (heating ? 0.01 : 0) + (compressor ? 0.01 : 0) + (lights ? 0.005 : 0);
            if (random.NextDouble() < chance)
                AddSparks(contact, 8 + random.Next(12));
        }

        private void AddSparks(Vector3 origin, int count)
        {
            for (int index = 0; index < count && sparks.Count < 400; index++)
            {
                Spark spark = new Spark();
                spark.Position = origin;
                spark.Velocity = new Vector3((float)(random.NextDouble() - 0.5), (float)random.NextDouble() * 0.5f, (float)(random.NextDouble() - 0.5)) * 4f * InchesPerMeter;
                spark.Life = 0.2f + (float)random.NextDouble() * 0.4f;
                sparks.Add(spark);
            }
        }

        private void DrawSparks()
        {
            if (sparks.Count == 0)
                return;
            VertexPositionColor[] lines = new VertexPositionColor[sparks.Count * 2];
            for (int index = 0; index < sparks.Count; index++)
            {
                Spark spark = sparks[index];
                Color color = Color.Lerp(new Color(255, 120, 30), new Color(255, 255, 220), MathHelper.Clamp(spark.Life * 2f, 0f, 1f));
                lines[index * 2] = new VertexPositionColor(spark.Position, color);
                lines[index * 2 + 1] = new VertexPositionColor(spark.Position - spark.Velocity * 0.02f, color);
            }
            sparkEffect.World = Matrix.Identity;
            sparkEffect.View = context.Camera.MaticeView();
            sparkEffect.Projection = context.Camera.MaticeProjection();
            graphicsDevice.BlendState = BlendState.Additive;
            graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            sparkEffect.CurrentTechnique.Passes[0].Apply();
            graphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, lines, 0, sparks.Count);
            graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        private void LoadPieces()
        {
            pieces.Clear();
            string path = Resources.StringTable.OverheadPiecesFile();
            if (!File.Exists(path))
                return;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line == Resources.StringTable.Text48())
                    continue;
                string[] fields = line.Split('/');
                Piece piece = new Piece();
                if (fields.Length >= 9)
                {
                    piece.kind = Convert.ToUInt16(fields[0], CultureInfo.InvariantCulture);
                    piece.minTurn = ParseFloat(fields[1]);
                    piece.maxTurn = ParseFloat(fields[2]);
                    piece.variant = Convert.ToInt32(fields[3], CultureInfo.InvariantCulture);
                    piece.merge = fields[4] == Resources.StringTable.Text94();
                    piece.height = ParseFloat(fields[5]) * InchesPerMeter;
                    piece.textureId = Convert.ToUInt16(fields[6], CultureInfo.InvariantCulture);
                    int[] indices;
                    VertexPositionNormalTexture[] indexed = GeometryUtil.ParseMeshData(out indices, fields[7] + Resources.StringTable.Text138() + fields[8]);
                    piece.vertices = ExpandTriangles(indexed, indices);
                    piece.primitiveCount = piece.vertices.Length / 3;
                }
                else
                    piece.vertices = new VertexPositionNormalTexture[0];
                pieces.Add(piece);
            }
        }

        private static VertexPositionNormalTexture[] ExpandTriangles(VertexPositionNormalTexture[] indexed, int[] indices)
        {
            VertexPositionNormalTexture[] triangles = new VertexPositionNormalTexture[indices.Length - indices.Length % 3];
            for (int index = 0; index + 2 < indices.Length; index += 3)
            {
                VertexPositionNormalTexture a = indexed[indices[index]];
                VertexPositionNormalTexture b = indexed[indices[index + 1]];
                VertexPositionNormalTexture c = indexed[indices[index + 2]];
                Vector3 normal = Vector3.Cross(b.Position - a.Position, c.Position - a.Position);
                if (normal.LengthSquared() > 0f)
                    normal.Normalize();
                a.Normal = normal;
                b.Normal = normal;
                c.Normal = normal;
                triangles[index] = a;
                triangles[index + 1] = b;
                triangles[index + 2] = c;
            }
            return triangles;
        }

        private void PlaceNode(int index)
        {
            WireNode node = nodes[index];
            int childIndex = FindChild(node.Id);
            node.InBearing = node.OutBearing = 0f;
            if (node.ParentIndex > -1)
                node.OutBearing = GeometryUtil.ComputeBearing(node.Position, nodes[node.ParentIndex].Position);
            if (childIndex > -1)
                node.InBearing = GeometryUtil.ComputeBearing(nodes[childIndex].Position, node.Position);
            else
                node.InBearing = node.OutBearing;
            if (node.ParentIndex < 0)
                node.OutBearing = node.InBearing;
            node.TurnAngle = GeometryUtil.WrapAngleDifference(node.InBearing, node.OutBearing, true);
            float signedTurn = GeometryUtil.WrapAngleDifference(node.InBearing, node.OutBearing, false);
            node.Rotation = GeometryUtil.AverageAngle(node.InBearing, node.OutBearing);
            if (node.ParentIndex > -1)
                node.Pitch = GeometryUtil.ComputeSpeedCorrection(node.Position.Y, nodes[node.ParentIndex].Position.Y, Math.Max(1f, Vector3.Distance(node.Position, nodes[node.ParentIndex].Position)), 0.0003f);
            bool merge = node.SwitchIndex > -1 && switches[node.SwitchIndex].IsMerge;
            node.Piece = GetPiece(node.Kind, node.Kind == 2 || node.Kind == 3 ? signedTurn : node.TurnAngle, 0, merge);
        }

        private void BuildSpans()
        {
            for (int index = 0; index < nodes.Count; index++)
            {
                WireNode node = nodes[index];
                if (node.ParentIndex > -1)
                    AddSpanPair(index, node.ParentIndex, false);
                if (node.SwitchIndex > -1 && !switches[node.SwitchIndex].IsMerge && switches[node.SwitchIndex].TargetIndex > -1)
                    AddSpanPair(index, switches[node.SwitchIndex].TargetIndex, true);
            }
            for (int index = 0; index < spans.Count; index++)
            {
                WireSpan span = spans[index];
                span.Next = -1;
                span.Branch = -1;
                for (int other = 0; other < spans.Count; other++)
                {
                    WireSpan candidate = spans[other];
                    if (candidate.From != span.To || candidate.Positive != span.Positive)
                        continue;
                    if (candidate.IsBranch)
                        span.Branch = other;
                    else if (span.Next == -1)
                        span.Next = other;
                }
            }
        }

        private void AddSpanPair(int from, int to, bool isBranch)
        {
            for (int side = 0; side < 2; side++)
            {
                bool positive = side == 0;
                WireSpan span = new WireSpan();
                span.From = from;
                span.To = to;
                span.Positive = positive;
                span.IsBranch = isBranch;
                Vector3 start = WireCorner(from, positive);
                Vector3 end = WireCorner(to, positive);
                span.Points = SagPoints(start, end);
                span.Vertices = CreateRibbon(out span.Indices, span.Points, WireWidth);
                span.Bounds = GeometryUtil.ComputeBounds(ref span.Vertices);
                spans.Add(span);
            }
        }

        private Vector3 WireCorner(int index, bool positive)
        {
            WireNode node = nodes[index];
            float outBearing = node.OutBearing;
            float side = positive ? -90f : 90f;
            Vector3 first = GeometryUtil.MoveAlongHeading(node.Position, node.InBearing + side, WireOffset);
            if (Math.Abs(GeometryUtil.WrapAngleDifference(node.InBearing, outBearing, false)) < 1f)
                return first;
            Vector3 second = GeometryUtil.MoveAlongHeading(node.Position, outBearing + side, WireOffset);
            Vector3 corner = GeometryUtil.IntersectOffsetLines(first, second, node.InBearing, outBearing);
            if (float.IsNaN(corner.X) || float.IsNaN(corner.Z) || GeometryUtil.ComputeDistance2D(corner, node.Position) > WireOffset * 4f)
                corner = first;
            corner.Y = node.Position.Y;
            return corner;
        }

        private static Vector3[] SagPoints(Vector3 start, Vector3 end)
        {
            float length = Vector3.Distance(start, end);
            int count = MathHelper.Clamp((int)(length / (3f * InchesPerMeter)), 1, 40) + 1;
            float sag = length * 0.004f;
            Vector3[] points = new Vector3[count];
            for (int point = 0; point < count; point++)
            {
                float t = point / (float)(count - 1);
                points[point] = Vector3.Lerp(start, end, t);
                points[point].Y -= sag * 4f * t * (1f - t);
            }
            return points;
        }

        private Vector3[] LiftedPoints(WireSpan span)
        {
            Vector3[] points = (Vector3[])span.Points.Clone();
            float reach = 3f * InchesPerMeter;
            foreach (Vector3 contact in contacts)
            {
                for (int point = 0; point < points.Length; point++)
                {
                    float distance = GeometryUtil.ComputeDistance2D(points[point], contact);
                    if (distance >= reach)
                        continue;
                    float lift = contact.Y - points[point].Y;
                    if (lift > 0f && lift < 0.5f * InchesPerMeter)
                        points[point].Y += lift * (0.5f + 0.5f * (float)Math.Cos(Math.PI * distance / reach));
                }
            }
            return points;
        }

        private bool NearContact(WireSpan span)
        {
            foreach (Vector3 contact in contacts)
                if (DistanceToBox(span.Bounds, contact) < 3f * InchesPerMeter)
                    return true;
            return false;
        }

        private int NextSpan(int spanIndex, float power)
        {
            WireSpan span = spans[spanIndex];
            if (span.Branch < 0)
                return span.Next;
            if (span.Next < 0)
                return span.Branch;
            WireNode node = nodes[span.To];
            WireSwitch wireSwitch = node.SwitchIndex > -1 ? switches[node.SwitchIndex] : null;
            if (wireSwitch != null && wireSwitch.Setting > -1)
            {
                if (wireSwitch.Setting == 0)
                    return span.Next;
                float mainBearing = GeometryUtil.ComputeBearing(nodes[spans[span.Next].From].Position, nodes[spans[span.Next].To].Position);
                float branchBearing = GeometryUtil.ComputeBearing(nodes[spans[span.Branch].From].Position, nodes[spans[span.Branch].To].Position);
                bool branchIsLeft = GeometryUtil.WrapAngleDifference(mainBearing, branchBearing, false) < 0f;
                return (wireSwitch.Setting == 1) == branchIsLeft ? span.Branch : span.Next;
            }
            return power > 0f ? span.Branch : span.Next;
        }

        private static float[] SphereSegment(Vector3 center, float radius, Vector3 a, Vector3 b)
        {
            Vector3 direction = b - a;
            Vector3 offset = a - center;
            float qa = Vector3.Dot(direction, direction);
            if (qa < 0.0001f)
                return new float[0];
            float qb = 2f * Vector3.Dot(offset, direction);
            float qc = Vector3.Dot(offset, offset) - radius * radius;
            float discriminant = qb * qb - 4f * qa * qc;
            if (discriminant < 0f)
                return new float[0];
            float root = (float)Math.Sqrt(discriminant);
            List<float> result = new List<float>(2);
            float t1 = (-qb - root) / (2f * qa);
            float t2 = (-qb + root) / (2f * qa);
            if (t1 >= 0f && t1 <= 1f)
                result.Add(t1);
            if (t2 >= 0f && t2 <= 1f && Math.Abs(t2 - t1) > 0.00001f)
                result.Add(t2);
            return result.ToArray();
        }

        private static float DistanceToSegment(Vector3 point, Vector3 a, Vector3 b)
        {
            Vector3 direction = b - a;
            float lengthSquared = direction.LengthSquared();
            if (lengthSquared < 0.0001f)
                return Vector3.Distance(point, a);
            float t = MathHelper.Clamp(Vector3.Dot(point - a, direction) / lengthSquared, 0f, 1f);
            return Vector3.Distance(point, a + direction * t);
        }

        private static float DistanceToBox(BoundingBox box, Vector3 point)
        {
            Vector3 clamped = Vector3.Clamp(point, box.Min, box.Max);
            return Vector3.Distance(point, clamped);
        }

        private float GroundHeight(Vector3 position)
        {
            return terrain.HeightLookupDisabled ? 0f : terrain.GetHeightAt(position, true);
        }

        private int FindNode(int id)
        {
            for (int index = 0; index < nodes.Count; index++)
                if (nodes[index].Id == id)
                    return index;
            return -1;
        }

        private int FindChild(int id)
        {
            for (int index = 0; index < nodes.Count; index++)
                if (nodes[index].ParentId == id && nodes[index].Id != id)
                    return index;
            return -1;
        }

        private static float ParseFloat(string value)
        {
            return Convert.ToSingle(value.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        public class Piece
        {
            public VertexPositionNormalTexture[] vertices;
            public int primitiveCount;
            public ushort textureId;
            public float height;
            public ushort kind;
            public float minTurn;
            public float maxTurn = 360f;
            public int variant = -1;
            public bool merge;
        }

        private class WireNode
        {
            public int Id;
            public int ParentId;
            public int ParentIndex = -1;
            public ushort Kind;
            public Vector3 Position;
            public float HeightOffset;
            public float InBearing;
            public float OutBearing;
            public float TurnAngle;
            public float Rotation;
            public float Pitch;
            public short Piece = -1;
            public int SwitchIndex = -1;
        }

        private class WireSpan
        {
            public int From;
            public int To;
            public bool Positive;
            public bool IsBranch;
            public int Next = -1;
            public int Branch = -1;
            public Vector3[] Points;
            public VertexPositionNormalTexture[] Vertices;
            public int[] Indices;
            public BoundingBox Bounds;
        }

        private class WireSwitch
        {
            public int NodeId;
            public int TargetId;
            public int NodeIndex = -1;
            public int TargetIndex = -1;
            public bool IsMerge;
            public int Setting = -1;
        }

        private class WireCable
        {
            public VertexPositionNormalTexture[] Vertices;
            public int[] Indices;
            public BoundingBox Bounds;
        }

        private struct Spark
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public float Life;
        }
    }
}
