/*
 * Loads brush definitions from a slash-delimited content file, turns placement text into
 * attachment meshes fitted to the terrain, and keeps two linked structures up to date. In
 * anchors2, each node links to a parent through LinkedId and forms a Bezier curve that ends at
 * that parent; CreateHeightSamples and ComputeNodePosition sample these curves. In landmarks, each
 * segment chains forward through NextId, and UpdateSegment rebuilds its angle and mesh from its
 * neighbours. Brush settings must be loaded before any placement is matched against them, and
 * LoadParts keeps that order itself.
 */
using Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using System.IO;
using System.Text;
using Simulation2;

namespace Scenery
{
    partial class LevelEditor
    {
        /// <summary>
        /// Only definition lines whose texture file exists become brush settings. Fields are read
        /// by position: 0 id, 1 category, 4 terrain-follow flag, 5 width, 6 depth, 8 vertices and 9
        /// triangles. Within a vertex, values are split by ';' as x;y;z;u;v, and each triangle
        /// holds three ';' indices.
        /// </summary>
        private void LoadParts(string placements)
        {
            System.IO.Stream stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(StringTable.Text335());
            System.IO.StreamReader reader = new System.IO.StreamReader(stream, Encoding.Default, true);
            while (reader.Peek() > -1)
            {
                string[] fields = reader.ReadLine().Split(new Char[] { '/' });
                // The key joins the PadWithZeros result for the id (width 3) with the id itself.
                // The same key names both the file whose existence is checked and the texture that
                // is loaded.
                string key = GeometryUtil.PadWithZeros(Convert.ToUInt16(fields[0]), 3) + fields[0];
                if (System.IO.File.Exists(contentLocation.ContentRoot + StringTable.Text336() + key + StringTable.Text337()))
                {
                    BrushSetting setting = new BrushSetting();
                    setting.Category = Convert.ToUInt16(fields[1]);
                    setting.Texture = content.Load<Texture2D>(StringTable.Text340() + key);
                    setting.Id = Convert.ToUInt16(fields[0]);
                    setting.FollowTerrain = fields[4] == StringTable.Text94();
                    setting.Width = Convert.ToUInt16(fields[5]);
                    setting.Depth = Convert.ToUInt16(fields[6]);
                    string[] vertexFields = fields[8].Split(new Char[] { '_' });
                    string[] triangleFields = fields[9].Split(new Char[] { '_' });
                    ushort next = 0;
                    setting.Vertices = new VertexPositionNormalTexture[vertexFields.Length];
                    // Each '_' item in the triangle field supplies three indices, so two triangles
                    // give six slots, and next walks through them in order.
                    setting.Indices = new int[triangleFields.Length * 3];
                    for (ushort v = 0; v < vertexFields.Length; v++)
                    {
                        string[] parts = vertexFields[v].Split(new Char[] { ';' });
                        // Every brush vertex gets an upward normal; only position and texture
                        // coordinates come from the file.
                        setting.Vertices[v] = new VertexPositionNormalTexture(GeometryUtil.ParseVector3Scaled(parts[0], parts[1], parts[2], true), Vector3.Up, new Vector2(Convert.ToSingle(parts[3]), Convert.ToSingle(parts[4])));
                    }
                    for (ushort t = 0; t < triangleFields.Length; t++)
                    {
                        string[] parts = triangleFields[t].Split(new Char[] { ';' });
                        setting.Indices[next++] = Convert.ToUInt16(parts[0]);
                        setting.Indices[next++] = Convert.ToUInt16(parts[1]);
                        setting.Indices[next++] = Convert.ToUInt16(parts[2]);
                    }
                    brushSettings.Add(setting);
                }
            }
            // The whole placement pass is skipped when the text equals StringTable.Text48().
            if (placements != StringTable.Text48())
            {
                string[] groups = placements.Split(new Char[] { '|' });
                for (ushort g = 0; g < groups.Length; g++)
                {
                    // Groups are separated by '|' and records within a group by newlines, with
                    // each record split by '/'.
                    string[] lines = groups[g].Split(new Char[] { '\n' });
                    ushort fieldCount = 0;
                    for (int l = 0; l < lines.Count(); l++)
                    {
                        string[] values = lines[l].Split(new Char[] { '/' });
                        values[0] = values[0].Replace(StringTable.Text338(), StringTable.Text48());
                        BrushSetting brush = this.FindBrushSetting(Convert.ToUInt16(values[0]));
                        // A record becomes an attachment only when the setting that
                        // FindBrushSetting returns carries the requested id.
                        if (brush.Id == Convert.ToUInt16(values[0]))
                        {
                            // Trailing fields are optional, and fieldCount picks the defaults: 4
                            // scale tenths (10), 5 height (0), 6 X rotation (0) and 7 Z rotation
                            // (0). For "5/100/200/90" the origin is (100,0,200), the rotation is
                            // (0,90,0) and the scale is 10.
                            fieldCount = (ushort)values.Count();
                            Attachment attachment = new Attachment();
                            attachment.VertexCount = Convert.ToUInt16(values[0]);
                            float x = Convert.ToInt32(values[1]);
                            int y; if (fieldCount <= 5) y = 0; else y = Convert.ToInt16(values[5]);
                            attachment.Origin = new Vector3(x, y, Convert.ToInt32(values[2]));
                            int rotationX; if (fieldCount <= 6) rotationX = 0; else rotationX = Convert.ToInt16(values[6]);
                            float pitch = rotationX; float heading = Convert.ToInt16(values[3]);
                            int rotationZ; if (fieldCount <= 7) rotationZ = 0; else rotationZ = Convert.ToInt16(values[7]);
                            // Size holds the rotation triple and is passed to BuildVertices as its
                            // rotation argument, where only the Y component (heading) is used.
                            attachment.Size = new Vector3(pitch, heading, rotationZ);
                            int scale; if (fieldCount <= 4) scale = 10; else scale = Convert.ToUInt16(values[4]);
                            // The scale in tenths is clamped to 1..80, which is 0.1 to 8 times. A
                            // written 0 becomes 1, and BuildVertices then treats 1 as full size.
                            attachment.IndexCount = (ushort)scale; attachment.IndexCount = (ushort)MathHelper.Clamp(attachment.IndexCount, 1, 80);
                            attachment.Vertices = this.BuildVertices(attachment.Origin, attachment.Size, brush, attachment.IndexCount, out attachment.Indices, out attachment.Bounds);
                            attachments.Add(attachment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places each brush vertex relative to a terrain-raised origin. Local X moves sideways
        /// along heading minus 90, and local Z moves along the heading. The vertex height comes
        /// either from the terrain under that point or from the origin height, plus the scaled
        /// local Y.
        /// </summary>
        private VertexPositionNormalTexture[] BuildVertices(Vector3 origin, Vector3 rotation, BrushSetting brush, ushort scaleTenths, out int[] indices, out BoundingBox bounds)
        {
            float scale = scaleTenths / 10f;
            // A scale of exactly 0.1 (scaleTenths 1) is replaced by full size, so both 0 and 1 in
            // a record render at 1x.
            if (scale == 0.1f) scale = 1f;
            origin.Y += this.GetHeightAt(origin, true);
            // extents holds the running minimum and maximum, seeded at plus and minus 50000000. A
            // brush with no vertices therefore leaves the box inverted at those seeds.
            Vector3 position; Vector3[] extents = new Vector3[] { new Vector3(50000000f), new Vector3(-50000000f) };
            indices = new int[brush.Indices.Count()];
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[brush.Vertices.Count()];
            for (ushort i = 0; i < brush.Vertices.Count(); i++)
            {
                position = GeometryUtil.MoveAlongHeading(origin, rotation.Y - 90f, brush.Vertices[i].Position.X * scale);
                position = GeometryUtil.MoveAlongHeading(position, rotation.Y, brush.Vertices[i].Position.Z * scale);
                // FollowTerrain drapes each vertex over the ground at its own XZ position;
                // otherwise the whole shape keeps the single height taken at the origin.
                if (brush.FollowTerrain) position.Y = this.GetHeightAt(position, true) + brush.Vertices[i].Position.Y * scale; else position.Y += brush.Vertices[i].Position.Y * scale;
                GeometryUtil.ExpandVectorBounds(ref extents, position);
                vertices[i] = new VertexPositionNormalTexture(position, Vector3.Up, brush.Vertices[i].TextureCoordinate);
            }
            // The indices are copied into a new array, so each attachment owns its index data
            // separately from the brush.
            for (ushort i = 0; i < brush.Indices.Count(); i++) indices[i] = brush.Indices[i];
            bounds = new BoundingBox(extents[0], extents[1]);
            return vertices;
        }

        /// <summary>
        /// Returns [anchorId, t, x, y, z] for the sampled curve point nearest in XZ to position.
        /// When no curve is sampled, it returns id -1, t 0 and the input position. A positive
        /// radius skips anchors whose start lies farther than Length plus radius.
        /// </summary>
        private float[] CreateHeightSamples(Vector3 position, float radius = 0f)
        {
            float[] nearest = new float[] { -1f, 0f, position.X, position.Y, position.Z };
            float bestDistance = float.MaxValue;
            Vector2 ground = new Vector2(position.X, position.Z);
            for (ushort i = 0; i < anchors2.Count; i++)
            {
                Anchor anchor = anchors2[i];
                if (anchor.LinkedId < 0) continue;
                if (radius > 0f && Vector2.Distance(new Vector2(anchor.Position.X, anchor.Position.Z), ground) > anchor.Length + radius) continue;
                // The sample count grows with curve length, with at least two steps. A Length of
                // 130 gives 5 steps (t = 0, 0.2, ... 1), and a Length of 40 gives 2 steps. Length
                // must be current (see RefreshNode) for this spacing to hold.
                int steps = Math.Max(2, (int)(anchor.Length / 25f));
                for (int step = 0; step <= steps; step++)
                {
                    float t = step / (float)steps;
                    Vector3 point = this.ComputeNodePosition(anchor.Id, t);
                    float distance = Vector2.Distance(new Vector2(point.X, point.Z), ground);
                    // The strict comparison keeps the earliest sample when two are equally near.
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        nearest = new float[] { anchor.Id, t, point.X, point.Y, point.Z };
                    }
                }
            }
            return nearest;
        }

        /// <summary>
        /// Evaluates the cubic Bezier that runs from the node through ControlA and ControlB to its
        /// parent's position. If the id or its parent is not found, the index stays at 0 and the
        /// first anchor is used.
        /// </summary>
        private Vector3 ComputeNodePosition(int id, float t)
        {
            int nodeIndex = 0; int parentIndex = 0;
            for (ushort i = 0; i < anchors2.Count; i++)
            {
                if (anchors2[i].Id == id) { nodeIndex = i; break; }
            }
            for (ushort i = 0; i < anchors2.Count; i++)
            {
                if (anchors2[i].Id == anchors2[nodeIndex].LinkedId) { parentIndex = i; break; }
            }
            return GeometryUtil.EvaluateBezier(t, anchors2[nodeIndex].Position, anchors2[nodeIndex].ControlA, anchors2[nodeIndex].ControlB, anchors2[parentIndex].Position);
        }

        private short FindSegmentIndex(int id)
        {
            for (short i = 0; i < landmarks.Count; i++)
            {
                Building building = landmarks[i];
                if (building.Id == id) return i;
            }
            return -1;
        }

        /// <summary>
        /// Finds the predecessor, the first segment whose NextId points at id, or returns -1.
        /// </summary>
        private int FindSegmentIndexByLink(int id)
        {
            for (short i = 0; i < landmarks.Count; i++)
            {
                Building building = landmarks[i];
                if (building.NextId == id) return i;
            }
            return -1;
        }

        /// <summary>
        /// Recomputes one segment's angle, mesh, transform and bounds from its neighbours. The
        /// recursive calls pass false for both flags, so at most one neighbour on each side is
        /// refreshed and the chain does not walk on.
        /// </summary>
        private void UpdateSegment(int index, bool updatePrevious = false, bool updateNext = false)
        {
            Building segment = landmarks[index];
            int previous = this.FindSegmentIndexByLink(segment.Id);
            if (previous > -1 & updatePrevious) this.UpdateSegment(previous, false, false);
            int next = -1; float signedTurn = 0f; float turn = 0f;
            if (segment.NextId > -1)
            {
                // NextId must name an existing segment, because a -1 result would index landmarks
                // out of range.
                next = this.FindSegmentIndex(segment.NextId);
                Building target = landmarks[next];
                float bearing = GeometryUtil.ComputeBearing(segment.Position, target.Position);
                if (previous > -1)
                {
                    Building before = landmarks[previous]; float incoming = GeometryUtil.ComputeBearing(before.Position, segment.Position);
                    turn = GeometryUtil.WrapAngleDifference(incoming, bearing, true); signedTurn = GeometryUtil.WrapAngleDifference(incoming, bearing, false);
                    // With a predecessor, the angle bisects the turn: a bearing of 90 with an
                    // unsigned turn of 90 and a positive signed turn gives 135. A negative signed
                    // turn instead subtracts half the turn and adds 180, and the result is then
                    // normalized to 0..360.
                    if (signedTurn < 0f) segment.Angle = bearing - turn / 2f + 180f; else segment.Angle = bearing + turn / 2f;
                    segment.Angle = GeometryUtil.NormalizeAngle360(segment.Angle);
                }
                else segment.Angle = GeometryUtil.ComputeBearing(segment.Position, target.Position);
                segment.Vertices = audioManager.BuildSegmentMesh(out segment.Indices, out segment.Bounds, this.OffsetHeight(segment.Position, segment.Height, 1), this.OffsetHeight(target.Position, target.Height, 1));
                segment.Transform = GeometryUtil.RotationYDegrees(segment.Angle) * Matrix.CreateTranslation(this.OffsetHeight(segment.Position, segment.Height, 1));
                segment.WaypointIndex = audioManager.FindWaypointIndex(segment.Kind, false);
                // For kinds 3 and 4, when the mesh starts within 5 units of the raised segment
                // start, the first five vertices move 9.28 along the angle toward the turn side.
                // The predecessor's vertices 5–9 move the opposite way so the two meshes meet, and
                // the changed predecessor is stored back at its index.
                if (segment.Kind == 3 || segment.Kind == 4)
                {
                    if (Vector3.Distance(segment.Vertices[0].Position, this.OffsetHeight(segment.Position, segment.Height, 1)) < 5f)
                    {
                        for (ushort v = 0; v < 5; v++)
                            segment.Vertices[v].Position = GeometryUtil.MoveAlongHeading(segment.Vertices[v].Position, segment.Angle, signedTurn > 0f ? 9.28f : -9.28f);
                        if (previous > -1)
                        {
                            Building before = landmarks[previous];
                            if (before.Vertices != null)
                            {
                                for (ushort v = 5; v < 10; v++)
                                    before.Vertices[v].Position = GeometryUtil.MoveAlongHeading(before.Vertices[v].Position, segment.Angle, signedTurn > 0f ? -9.28f : 9.28f);
                            }
                            landmarks[previous] = before;
                        }
                    }
                }
                // Kinds 5 and 6 apply the same joint adjustment with an offset of 59 instead of
                // 9.28.
                if (segment.Kind == 5 || segment.Kind == 6)
                {
                    if (Vector3.Distance(segment.Vertices[0].Position, this.OffsetHeight(segment.Position, segment.Height, 1)) < 5f)
                    {
                        for (ushort v = 0; v < 5; v++)
                            segment.Vertices[v].Position = GeometryUtil.MoveAlongHeading(segment.Vertices[v].Position, segment.Angle, signedTurn > 0f ? 59f : -59f);
                        if (previous > -1)
                        {
                            Building before = landmarks[previous];
                            if (before.Vertices != null)
                            {
                                for (ushort v = 5; v < 10; v++)
                                    before.Vertices[v].Position = GeometryUtil.MoveAlongHeading(before.Vertices[v].Position, segment.Angle, signedTurn > 0f ? -59f : 59f);
                            }
                            landmarks[previous] = before;
                        }
                    }
                }
            }
            else if (previous > -1)
            {
                // A last segment in a chain takes its incoming bearing as its angle and gets only
                // a 20-unit sphere at its raised position; no mesh is built.
                Building before = landmarks[previous]; segment.Angle = GeometryUtil.ComputeBearing(before.Position, segment.Position);
                segment.Bounds.Center = this.OffsetHeight(segment.Position, segment.Height, 1);
                segment.Bounds.Radius = 20f;
            }
            else { segment.Bounds.Center = this.OffsetHeight(segment.Position, segment.Height, 1); segment.Bounds.Radius = 20f; }
            landmarks[index] = segment;
            if (next > -1 & updateNext) this.UpdateSegment(next, false, false);
        }

        /// <summary>
        /// Returns the smallest non-negative id not used by any segment, stepping over excludedId
        /// when an increment lands on it. With ids {0,1} and excludedId 2, the candidates go 0, 1,
        /// then 2 is skipped, so the result is 3. An empty list gives 0.
        /// </summary>
        private int NextFreeId(int excludedId = -1)
        {
            if (landmarks.Count == 0) return 0;
            int candidate = 0; bool taken = false;
            while (true)
            {
                for (int i = 0; i < landmarks.Count; i++)
                {
                    Building building = landmarks[i];
                    if (building.Id == candidate) taken = true;
                }
                if (taken) { taken = false; candidate++; if (candidate == excludedId) candidate++; }
                else return candidate;
            }
        }

        public ushort AddNode(Vector3 position, Vector3 rotation, ushort kind = 1, int parentId = -1, float heightOffset = 0f)
        {
            // The new id is one above GetMaxPointId(), cast to ushort. A parentId of -1 leaves the
            // node unlinked, so it has no curve for sampling or meshing.
            ushort id = (ushort)(this.GetMaxPointId() + 1); Anchor node = new Anchor();
            node.Rotation = rotation; node.Id = id; node.LinkedId = parentId; node.Position = position;
            node.Kind = kind; node.IsSelected = false; node.Height = heightOffset;
            anchors2.Add(node);
            return id;
        }

        /// <summary>
        /// Returns the first node linked to parentId, with its Height added to Y. Vector3.Zero
        /// comes back when none is found, which cannot be told apart from a real node at the
        /// origin.
        /// </summary>
        private Vector3 GetChildPosition(int parentId)
        {
            Vector3 result = Vector3.Zero;
            for (ushort i = 0; i < anchors2.Count; i++)
            {
                Anchor node = anchors2[i];
                if (node.LinkedId == parentId) { result = node.Position; result.Y += node.Height; return result; }
            }
            return result;
        }

        private Vector3 GetNodePosition(int id)
        {
            Vector3 result = Vector3.Zero;
            for (ushort i = 0; i < anchors2.Count; i++)
            {
                Anchor node = anchors2[i];
                if (node.Id == id) { result = node.Position; result.Y += node.Height; return result; }
            }
            return result;
        }

        /// <summary>
        /// Linear search that returns the list position of the node with the given id, or -1.
        /// </summary>
        private int FindNodeIndex(int id)
        {
            for (ushort i = 0; i < anchors2.Count; i++)
            {
                Anchor node = anchors2[i];
                if (node.Id == id) return i;
            }
            return -1;
        }

        /// <summary>
        /// For a linked node, measures the curve length to its parent and, when its kind maps to a
        /// code of -1 or above, builds the surface mesh, bounds and texture from a record line.
        /// Unlinked nodes and unmapped kinds get 20-unit cube bounds instead.
        /// </summary>
        private void RefreshNode(int index, bool refreshChild = false)
        {
            if (index > -1)
            {
                Anchor node = anchors2[index];
                if (node.LinkedId > -1)
                {
                    Anchor parent = anchors2[this.FindNodeIndex2(node.LinkedId)];
                    node.Length = MeasureCurveLength(node.Position, node.Rotation.Y, parent.Position, parent.Rotation.Y, borderWidth);
                    int code = gameTimer.MapIndexToCode(node.Kind);
                    if (code > -1)
                    {
                        string line = gameTimer.BuildRecordLine(code, this.OffsetHeight(node.Position, node.Height - node.Position.Y, 0), node.Rotation, this.OffsetHeight(parent.Position, parent.Height - parent.Position.Y, 0), parent.Rotation);
                        int vertexCount;
                        ushort textureId;
                        uint flags;
                        meshBuilder.BuildSurface(line, out vertexCount, out textureId, out node.Bounds, out node.VertexData, out node.IndexData, out node.IndexCount, out flags, 2);
                        node.TextureId = textureId;
                    }
                    else node.Bounds = GeometryUtil.CreateCubeBounds(node.Position, 20f);
                    anchors2[index] = node;
                }
                else anchors2[index].Bounds = GeometryUtil.CreateCubeBounds(anchors2[index].Position, 20f);
                // A node's position is also the end point of its child's curve, so the first child
                // found is refreshed too. It is called with false so the refresh stops there.
                if (refreshChild)
                {
                    for (ushort i = 0; i < anchors2.Count; i++)
                    {
                        Anchor child = anchors2[i];
                        if (child.LinkedId == node.Id) { this.RefreshNode(i, false); break; }
                    }
                }
            }
        }
    }
}
