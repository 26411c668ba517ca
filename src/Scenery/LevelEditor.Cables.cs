/*
 * Implements the cable, link and placement side of the level editor: mouse picking of anchors and
 * cables, attaching links at sampled points along anchors, rebuilding cable and placement meshes,
 * snapping to nearby objects, exporting route data and drawing all of it. Picking works by moving
 * the shared boundingSphere along geometry and testing it against pickRay, so boundingSphere's
 * radius and center are overwritten by whichever method ran last. Selection state (selectedIndex,
 * focusedIndex, selectedPosition) is written by the picking and snapping methods and read by
 * DrawScene to choose highlight textures and the live preview ribbon. Placement geometry depends
 * on parent and child links found by id, so RefreshPlacement must run after a node's position,
 * height or parent changes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Simulation2;

namespace Scenery
{
  internal partial class LevelEditor
  {
    /// <summary>
    /// Sets focusedIndex to the first anchor, in list order, whose sphere the pick ray hits, or -1
    /// if none is hit. Each sphere has radius 30 and sits at the anchor position raised by the
    /// anchor's Height, but selectedPosition gets the unraised position. Anchors whose Bounds fail
    /// the JeKolizeFrustum check are skipped, so hidden anchors cannot be hovered.
    /// </summary>
    private void FindHoveredAnchor()
    {
      // Reset first so that a miss leaves no stale focus or position behind.
      this.focusedIndex = -1;
      this.selectedPosition = Vector3.Zero;
      // The radius is set here because other methods in this class reuse boundingSphere with
      // different radii.
      this.boundingSphere.Radius = 30f;
      for (ushort index = 0; (int) index < this.anchors2.Count; ++index)
      {
        LevelEditor.Anchor anchor = this.anchors2[(int) index];
        if (this.scene.Camera.JeKolizeFrustum(anchor.Bounds, (ushort) 1))
        {
          this.boundingSphere.Center = anchor.Position;
          this.boundingSphere.Center.Y += anchor.Height;
          if (this.pickRay.Intersects(this.boundingSphere).HasValue)
          {
            this.focusedIndex = (int) index;
            this.selectedPosition = anchor.Position;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Builds the measurement text in fieldValues[3] from the straight line between two points. The
    /// height difference, horizontal distance and direct distance are the sides of a right
    /// triangle, and the two GeometryUtil helpers return angles from those sides. When onGround is
    /// true, each point's Y is taken as a height above the terrain and the terrain height at that
    /// point is added first.
    /// </summary>
    private void UpdateMeasureLabel(Vector3 start, Vector3 end, bool onGround)
    {
      if (onGround)
      {
        start.Y += this.GetHeightAt(start, true);
        end.Y += this.GetHeightAt(end, true);
      }
      Vector2 flatStart = new Vector2(start.X, start.Z);
      Vector2 flatEnd = new Vector2(end.X, end.Z);
      // Positive when start is higher than end, so the sign of the slope follows the direction of
      // measurement.
      float heightDifference = start.Y - end.Y;
      float flatDistance = Vector2.Distance(flatStart, flatEnd);
      float directDistance = Vector3.Distance(start, end);
      float slope = GeometryUtil.AngleOppositeFirst(heightDifference, flatDistance, directDistance);
      // Subtracting from 90 gives the complement of the angle the helper returns.
      float angle = 90f - GeometryUtil.AngleOppositeSecond(heightDifference, flatDistance, directDistance);
      this.fieldValues[3] = StringTable.ng().ToString() + slope.ToString() + StringTable.nH().ToString() + angle.ToString();
    }

    /// <summary>
    /// Moves the link at selectedIndex onto the first anchor point within 30 units of
    /// cameraPosition2, then clears the selection and switches to Step9. Only anchors with LinkedId
    /// above -1 are scanned, and only when the camera is within 12000 units and within the anchor's
    /// Length plus 400. If no sample point is close enough, nothing changes and the link stays
    /// selected.
    /// </summary>
    private void AttachLinkToAnchor()
    {
      for (int index = 0; index < this.anchors2.Count; ++index)
      {
        if (this.anchors2[index].LinkedId > -1 && (double) Vector3.Distance(this.anchors2[index].Position, this.cameraPosition2) < 12000.0 && (double) Vector3.Distance(this.anchors2[index].Position, this.cameraPosition2) < (double) this.anchors2[index].Length + 400.0)
        {
          float offset = 0.0f;
          // Length divided by (Length / 25) is 25, so step is 1/25 = 0.04 whatever the anchor
          // length, and the offsets 0, 0.04, 0.08 … 0.96 give 25 samples along the anchor.
          float step = 1f / ((float) ((double) this.anchors2[index].Length / ((double) this.anchors2[index].Length / 25.0)));
          while ((double) offset < 1.0)
          {
            Vector3 point = this.ComputeNodePosition((int) this.anchors2[index].Id, offset);
            if ((double) Vector3.Distance(point, this.cameraPosition2) < 30.0)
            {
              this.links2[this.selectedIndex].Position = point;
              this.links2[this.selectedIndex].NodeIndex = this.anchors2[index].Id;
              this.links2[this.selectedIndex].Offset = offset;
              // A second point 0.05 further along the anchor gives the direction, so the bearing
              // follows the anchor's local heading at the attachment point.
              double aheadOffset = (double) this.links2[this.selectedIndex].Offset + 0.0500000007450581;
              point = this.ComputeNodePosition((int) this.links2[this.selectedIndex].NodeIndex, (float) aheadOffset);
              this.links2[this.selectedIndex].Bearing = GeometryUtil.ComputeBearing(point, this.links2[this.selectedIndex].Position);
              this.currentState = LevelEditor.BrushState.Step9;
              // Clearing the selection ends the drag, so the next click starts a fresh pick.
              this.selectedIndex = -1;
              return;
            }
            offset += step;
          }
        }
      }
    }

    /// <summary>
    /// Uses the same anchor filter and 25-sample search as AttachLinkToAnchor, but appends a new
    /// link at the first sample within 30 units of the camera point. The new link becomes the
    /// selection and the panel position is clamped. TargetId and Id start at 0, and Name and Extra
    /// both get the same StringTable text.
    /// </summary>
    private void StartLinkAtAnchor()
    {
      for (int index = 0; index < this.anchors2.Count; ++index)
      {
        if (this.anchors2[index].LinkedId > -1 && (double) Vector3.Distance(this.anchors2[index].Position, this.cameraPosition2) < 12000.0 && (double) Vector3.Distance(this.anchors2[index].Position, this.cameraPosition2) < (double) this.anchors2[index].Length + 400.0)
        {
          float offset = 0.0f;
          float step = 1f / ((float) ((double) this.anchors2[index].Length / ((double) this.anchors2[index].Length / 25.0)));
          while ((double) offset < 1.0)
          {
            Vector3 point = this.ComputeNodePosition((int) this.anchors2[index].Id, offset);
            if ((double) Vector3.Distance(point, this.cameraPosition2) < 30.0)
            {
              LevelEditor.Link link = new LevelEditor.Link();
              link.NodeIndex = this.anchors2[index].Id;
              link.Offset = offset;
              link.TargetId = 0;
              link.Id = 0;
              link.Position = point;
              double aheadOffset = (double) link.Offset + 0.0500000007450581;
              point = this.ComputeNodePosition((int) link.NodeIndex, (float) aheadOffset);
              link.Bearing = GeometryUtil.ComputeBearing(point, link.Position);
              link.Name = StringTable.Text48();
              link.Extra = StringTable.Text48();
              this.links2.Add(link);
              this.currentState = LevelEditor.BrushState.Step9;
              // The new link is last in links2, so selecting Count - 1 lets later edits address it
              // directly.
              this.selectedIndex = this.links2.Count - 1;
              this.ClampPanelPosition(true);
              return;
            }
            offset += step;
          }
        }
      }
    }

    /// <summary>
    /// Draws a preview model at cameraPosition2, scaled by 20, and only in Select mode on the
    /// State24 layer. The texture depends on the keys held while mouse button 0 is pressed.
    /// RightShift is checked first, so it wins when both Shift and Control are held. With no
    /// modifier the third texture is used.
    /// </summary>
    public void DrawPreviewModel()
    {
      if (this.currentMode != LevelEditor.EditMode.Select || this.currentLayer != LevelEditor.EditState.State24)
        return;
      if (this.keyboard.IsKeyDown(Keys.RightShift) && this.IsMouseButtonPressed((ushort) 0, true))
        this.DrawModel(this.modelCache[StringTable.GetString606()], Matrix.CreateScale(20f) * Matrix.CreateTranslation(this.cameraPosition2), false, StringTable.GetString745(), false, false, 0.2f);
      else if (this.keyboard.IsKeyDown(Keys.RightControl) && this.IsMouseButtonPressed((ushort) 0, true))
        this.DrawModel(this.modelCache[StringTable.GetString606()], Matrix.CreateScale(20f) * Matrix.CreateTranslation(this.cameraPosition2), false, StringTable.GetString747(), false, false, 0.2f);
      else
        this.DrawModel(this.modelCache[StringTable.GetString606()], Matrix.CreateScale(20f) * Matrix.CreateTranslation(this.cameraPosition2), false, StringTable.GetString744(), false, false, 0.2f);
    }

    /// <summary>
    /// Writes one route file for each button that belongs to group 28 and has a non-negative Y
    /// position. The part after '=' in the button's Command picks which serializer runs, and a
    /// matching value writes the terrain description, nodes, segments or groups. Every file name is
    /// a common prefix plus the route name, and each kind has its own third argument. isExporting
    /// is true only for the length of the loop.
    /// </summary>
    public void ExportDirectives()
    {
      this.isExporting = true;
      for (int index = 0; index < this.buttons.Count; ++index)
      {
        string[] strArray = this.buttons[index].Command.Split('=');
        if (this.buttons[index].GroupIndex == (short) 28 && (double) this.buttons[index].Position.Y >= 0.0)
        {
          if (strArray[1] == StringTable.Text94())
            this.contentLocation.WriteFile(this.terrain.BuildDescription(), StringTable.nh() + this.contentLocation.GetRouteName(), StringTable.nI());
          else if (strArray[1] == StringTable.GetString529())
            this.contentLocation.WriteFile(this.SerializeNodes(false), StringTable.nh() + this.contentLocation.GetRouteName(), StringTable.ni());
          else if (strArray[1] == StringTable.GetString534())
            this.contentLocation.WriteFile(this.SerializeSegments(false), StringTable.nh() + this.contentLocation.GetRouteName(), StringTable.nJ());
          else if (strArray[1] == StringTable.nj())
            this.contentLocation.WriteFile(this.SerializeGroups(false), StringTable.nh() + this.contentLocation.GetRouteName(), StringTable.nK());
        }
      }
      this.isExporting = false;
    }

    /// <summary>
    /// Draws the editor scene in a fixed order: the gate preview, the cables, the constraint
    /// assemblies, then the nodes with their pieces and fittings. Textures come from the current
    /// layer, the selection and angle thresholds, so the same geometry appears highlighted or plain
    /// depending on the editing state.
    /// </summary>
    public void DrawScene()
    {
      if (this.currentMode == LevelEditor.EditMode.Select)
      {
        // The Gate preview is a 23.6-wide quad (11.8 on each side) from the selected node, raised
        // by its HeightOffset, to the current cursor point. Mesh 8 is drawn at the cursor end,
        // rotated to the quad's bearing.
        if (this.currentLayer == LevelEditor.EditState.Gate && this.selectedIndex > -1)
        {
          LevelEditor.Node node = this.nodes[this.selectedIndex];
          Vector3 start = this.OffsetHeight(node.Position, node.HeightOffset, (ushort) 1);
          Vector3 end = this.OffsetHeight(this.cameraPosition2, 0.0f, (ushort) 1);
          float bearing = GeometryUtil.ComputeBearing(start, end);
          Vector3 corner1 = GeometryUtil.MoveAlongHeading(start, bearing + 90f, 11.8f);
          Vector3 corner2 = GeometryUtil.MoveAlongHeading(start, bearing - 90f, 11.8f);
          Vector3 corner3 = GeometryUtil.MoveAlongHeading(end, bearing + 90f, 11.8f);
          Vector3 corner4 = GeometryUtil.MoveAlongHeading(end, bearing - 90f, 11.8f);
          VertexPositionNormalTexture[] vertexData;
          int[] indices;
          BoundingBox boundingBox;
          vertexData = this.meshBuilder2.BuildQuad(out indices, out boundingBox, corner1, corner2, corner3, corner4, bearing);
          Matrix matrix = GeometryUtil.RotationYDegrees(bearing) * Matrix.CreateTranslation(this.OffsetHeight(this.cameraPosition2, 0.0f, (ushort) 1));
          DistanceGauge.Piece k = this.meshBuilder2.GetMesh((ushort) 8);
          this.meshBuilder.DrawMesh(vertexData, indices, this.textures2[StringTable.GetString744()], Matrix.Identity, false);
          this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, this.textures2[StringTable.GetString747()], matrix, false);
        }
      }
      // True for the three cable-related layers. It switches cables to selection colouring and
      // turns node meshes to the plain texture later in this method.
      bool cableLayerActive = false;
      if (this.currentLayer == LevelEditor.EditState.Wires || this.currentLayer == LevelEditor.EditState.CablePointSelected || this.currentLayer == LevelEditor.EditState.CableSelected)
      {
        cableLayerActive = true;
        // While routing a cable on the Wires layer, a 4.5-wide ribbon is drawn from the cable's
        // last point, raised by its last additional height, to selectedPosition. This previews the
        // next span before it is added.
        if (this.selectedIndex > -1 && this.selectedIndex < this.cables.Count && this.currentLayer == LevelEditor.EditState.Wires)
        {
          LevelEditor.Cable cable = this.cables[this.selectedIndex];
          if (cable.Points.Count<Vector3>() > 0)
          {
            Vector3[] vectorArray = new Vector3[2]{ cable.Points[cable.Points.Count<Vector3>() - 1], this.selectedPosition };
            vectorArray[0].Y += cable.AdditionalHeights[cable.AdditionalHeights.Count<float>() - 1];
            int[] indices;
            VertexPositionNormalTexture[] vertexData = this.meshBuilder2.CreateRibbon(out indices, vectorArray, 4.5f);
            cable.Bounds = GeometryUtil.ComputeBounds(ref cable.Vertices);
            this.meshBuilder.DrawMesh(vertexData, indices, this.textures2[StringTable.GetString747()], Matrix.Identity, false);
          }
        }
      }
      // Every cable is drawn without frustum culling. On cable layers the selected cable gets one
      // texture and the others another; on any other layer all cables use mesh texture 0.
      for (ushort index = 0; (int) index < this.cables.Count; ++index)
      {
        LevelEditor.Cable cable = this.cables[(int) index];
        this.meshBuilder.DrawMesh(cable.Vertices, cable.Indices, cableLayerActive ? (this.selectedIndex != (int) index ? this.textures2[StringTable.GetString746()] : this.textures2[StringTable.GetString747()]) : this.meshBuilder2.GetTexture((ushort) 0), Matrix.Identity, false);
      }
      bool isFocused = false;
      // Each constraint is culled with a 120-radius sphere around its Center, which overwrites the
      // radius left by earlier picking.
      this.boundingSphere.Radius = 120f;
      for (ushort index = 0; (int) index < this.constraints.Count; ++index)
      {
        LevelEditor.ActorEntry entry = this.constraints[(int) index];
        this.boundingSphere.Center = entry.Center;
        if (this.scene.Camera.JeKolizeFrustum(this.boundingSphere, (ushort) 1))
        {
          isFocused = false;
          // The arm mesh id comes from CrossAngle thresholds checked from smallest up: 35 or less
          // gives 35, up to 40 gives 34, up to 45 gives 33, up to 55 gives 32, and anything larger
          // keeps 30. For example a CrossAngle of 42 fails the first two tests and picks mesh 33.
          ushort partId = 30;
          DistanceGauge.Piece k = this.meshBuilder2.GetMesh((ushort) 29);
          if ((double) entry.CrossAngle <= 35.0)
            partId = (ushort) 35;
          else if ((double) entry.CrossAngle <= 40.0)
            partId = (ushort) 34;
          else if ((double) entry.CrossAngle <= 45.0)
            partId = (ushort) 33;
          else if ((double) entry.CrossAngle <= 55.0)
            partId = (ushort) 32;
          // Highlighting needs both the Ramp layer and focusedIndex pointing at this constraint.
          if (this.currentLayer == LevelEditor.EditState.Ramp && this.focusedIndex == (int) index)
            isFocused = true;
          // Transforms 0–3 place four copies of mesh 29, 4–5 the arm part and 6–7 mesh 31.
          // IsShallow overrides the texture before the focus check, so a shallow entry keeps its
          // warning texture even while focused.
          this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, entry.IsShallow ? this.textures2[StringTable.GetString747()] : (isFocused ? this.textures2[StringTable.GetString745()] : this.meshBuilder2.GetTexture(k.textureId)), entry.Transforms[0], false);
          this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, entry.IsShallow ? this.textures2[StringTable.GetString747()] : (isFocused ? this.textures2[StringTable.GetString745()] : this.meshBuilder2.GetTexture(k.textureId)), entry.Transforms[1], false);
          this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, entry.IsShallow ? this.textures2[StringTable.GetString747()] : (isFocused ? this.textures2[StringTable.GetString745()] : this.meshBuilder2.GetTexture(k.textureId)), entry.Transforms[2], false);
          this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, entry.IsShallow ? this.textures2[StringTable.GetString747()] : (isFocused ? this.textures2[StringTable.GetString745()] : this.meshBuilder2.GetTexture(k.textureId)), entry.Transforms[3], false);
          DistanceGauge.Piece armPart = this.meshBuilder2.GetMesh(partId);
          this.meshBuilder.DrawMesh(armPart.vertices, armPart.primitiveCount, entry.IsShallow ? this.textures2[StringTable.GetString747()] : (isFocused ? this.textures2[StringTable.GetString745()] : this.meshBuilder2.GetTexture(armPart.textureId)), entry.Transforms[4], false);
          this.meshBuilder.DrawMesh(armPart.vertices, armPart.primitiveCount, entry.IsShallow ? this.textures2[StringTable.GetString747()] : (isFocused ? this.textures2[StringTable.GetString745()] : this.meshBuilder2.GetTexture(armPart.textureId)), entry.Transforms[5], false);
          DistanceGauge.Piece capPart = this.meshBuilder2.GetMesh((ushort) 31);
          this.meshBuilder.DrawMesh(capPart.vertices, capPart.primitiveCount, entry.IsShallow ? this.textures2[StringTable.GetString747()] : (isFocused ? this.textures2[StringTable.GetString745()] : this.meshBuilder2.GetTexture(capPart.textureId)), entry.Transforms[6], false);
          this.meshBuilder.DrawMesh(capPart.vertices, capPart.primitiveCount, entry.IsShallow ? this.textures2[StringTable.GetString747()] : (isFocused ? this.textures2[StringTable.GetString745()] : this.meshBuilder2.GetTexture(capPart.textureId)), entry.Transforms[7], false);
        }
      }
      for (int index = 0; index < this.nodes.Count; ++index)
      {
        LevelEditor.Node node = this.nodes[index];
        if (this.scene.Camera.JeKolizeFrustum(node.Bounds, (ushort) 1))
        {
          // On State24 a node's meshes use one of two textures chosen by CastsShadow. A node with
          // curb geometry also gets the cached model, scaled by 0.6 and placed 220 units above the
          // node.
          if (this.currentLayer == LevelEditor.EditState.State24)
          {
            if (node.Vertices != null)
              this.meshBuilder.DrawMesh(node.Vertices, node.Indices, node.CastsShadow ? this.textures2[StringTable.GetString745()] : this.textures2[StringTable.GetString747()], Matrix.Identity, false);
            if (node.CurbVertices != null)
            {
              this.DrawModel(this.modelCache[StringTable.GetString606()], Matrix.CreateScale(0.6f) * Matrix.CreateTranslation(node.Position.X, node.Position.Y + 220f, node.Position.Z), false, node.CastsShadow ? StringTable.GetString745() : StringTable.GetString747(), false, false, 1f);
              this.meshBuilder.DrawMesh(node.CurbVertices, node.CurbIndices, node.CastsShadow ? this.textures2[StringTable.GetString745()] : this.textures2[StringTable.GetString747()], Matrix.Identity, false);
            }
          }
          else
          {
            if (node.Vertices != null)
              this.meshBuilder.DrawMesh(node.Vertices, node.Indices, cableLayerActive ? this.meshBuilder2.GetTexture((ushort) 0) : this.textures2[StringTable.GetString746()], Matrix.Identity, false);
            // Outside State24, curbs of a node turning more than 30 degrees are drawn with the
            // highlight texture.
            if (node.CurbVertices != null)
              this.meshBuilder.DrawMesh(node.CurbVertices, node.CurbIndices, (double) node.TurnAngle > 30.0 ? this.textures2[StringTable.GetString747()] : this.textures2[StringTable.GetString746()], Matrix.Identity, false);
          }
          // Kind 7 never draws a piece. For kinds 2 and 3 the turn-angle limit for the warning
          // texture drops from 30 to 5 degrees.
          if (node.Piece > -1 && node.Kind != (ushort) 7)
          {
            float num = 30f;
            if ((int) node.Kind == 2 || (int) node.Kind == 3)
              num = 5f;
            DistanceGauge.Piece k = this.meshBuilder2.GetMesh((ushort) node.Piece);
            Matrix matrix = GeometryUtil.RotationXDegrees(node.Pitch) * GeometryUtil.RotationYDegrees(node.Rotation) * Matrix.CreateTranslation(this.OffsetHeight(node.Position, node.HeightOffset, (ushort) 1));
            if (this.currentMode == LevelEditor.EditMode.Select)
            {
              // The selection marker (mesh 8) sits on top of the piece at the piece's height. For
              // piece kinds 2 and 3 it is also moved 57 units along the node's rotation.
              if (this.selectedIndex == index || this.selectedIndices[0] == index)
              {
                DistanceGauge.Piece marker = this.meshBuilder2.GetMesh((ushort) 8);
                Vector3 offset = new Vector3(0.0f, k.height, 0.0f);
                if ((int) k.kind == 2 || (int) k.kind == 3)
                  offset = GeometryUtil.MoveAlongHeading(offset, node.Rotation, 57f);
                this.meshBuilder.DrawMesh(marker.vertices, marker.primitiveCount, this.textures2[StringTable.GetString747()], matrix * Matrix.CreateTranslation(offset), false);
              }
            }
            this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, (double) node.TurnAngle > (double) num ? this.textures2[StringTable.GetString747()] : this.meshBuilder2.GetTexture(k.textureId), matrix, false);
            // Kind 4 nodes also draw the fitting whose FromId or ToId matches the node id. Variant
            // 0 draws six parts, with the start part's mesh id being Param5 plus 25. Variant 1
            // draws only meshes 46 and 45. A node without a fitting draws just its piece.
            if ((int) node.Kind == 4)
            {
              k = this.meshBuilder2.GetMesh((ushort) 21);
              int fittingIndex = this.FindFittingIndex(node.Id);
              if (fittingIndex > -1)
              {
                LevelEditor.ActorState state = this.links[fittingIndex];
                if ((int) state.Variant == 0)
                {
                  this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, (double) node.TurnAngle > (double) num ? this.textures2[StringTable.GetString747()] : this.meshBuilder2.GetTexture(k.textureId), state.MainTransform, false);
                  k = this.meshBuilder2.GetMesh((ushort) 22);
                  this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, (double) node.TurnAngle > (double) num ? this.textures2[StringTable.GetString747()] : this.meshBuilder2.GetTexture(k.textureId), state.LeftTransform, false);
                  k = this.meshBuilder2.GetMesh((ushort) 23);
                  this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, (double) node.TurnAngle > (double) num ? this.textures2[StringTable.GetString747()] : this.meshBuilder2.GetTexture(k.textureId), state.RightTransform, false);
                  k = this.meshBuilder2.GetMesh((ushort) ((uint) state.Param5 + 25U));
                  this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, this.meshBuilder2.GetTexture(k.textureId), state.StartMatrix, false);
                  k = this.meshBuilder2.GetMesh((ushort) 28);
                  this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, this.meshBuilder2.GetTexture(state.Texture), state.StartMatrix, false);
                  k = this.meshBuilder2.GetMesh((ushort) 24);
                  this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, this.meshBuilder2.GetTexture(k.textureId), state.EndMatrix, false);
                }
                else if ((int) state.Variant == 1)
                {
                  k = this.meshBuilder2.GetMesh((ushort) 46);
                  this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, (double) node.TurnAngle > (double) num ? this.textures2[StringTable.GetString747()] : this.meshBuilder2.GetTexture(k.textureId), state.RightTransform, false);
                  k = this.meshBuilder2.GetMesh((ushort) 45);
                  this.meshBuilder.DrawMesh(k.vertices, k.primitiveCount, (double) node.TurnAngle > (double) num ? this.textures2[StringTable.GetString747()] : this.meshBuilder2.GetTexture(k.textureId), state.LeftTransform, false);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Snaps selectedPosition and elapsedTime to the nearest object under the cursor point, and
    /// leaves both unchanged when nothing is near. Nodes and landmarks within 15 units are checked
    /// first, with elapsedTime set to their height plus 216.48 and the piece or waypoint height
    /// added. Both loops always run, so a landmark match overwrites a node match. Terrain markers
    /// are tried only when neither matched, and cable points within 30 units only when nothing else
    /// matched.
    /// </summary>
    private void UpdateSnapPoint()
    {
      bool found = false;
      for (int index = 0; index < this.nodes.Count; ++index)
      {
        LevelEditor.Node node = this.nodes[index];
        if ((double) Vector3.Distance(node.Position, this.cameraPosition2) < 15.0)
        {
          found = true;
          this.selectedPosition = node.Position;
          // For example a node with HeightOffset 10 and a piece 40 high gives 10 + 216.48 + 40 =
          // 266.48.
          this.elapsedTime = node.HeightOffset + 216.48f;
          if (node.Piece > -1)
          {
            DistanceGauge.Piece k = this.meshBuilder2.GetMesh((ushort) node.Piece);
            this.elapsedTime += k.height;
            break;
          }
          break;
        }
      }
      for (int index = 0; index < this.landmarks.Count; ++index)
      {
        LevelEditor.Building building = this.landmarks[index];
        if ((double) Vector3.Distance(building.Position, this.cameraPosition2) < 15.0)
        {
          found = true;
          this.selectedPosition = building.Position;
          this.elapsedTime = building.Height + 216.48f;
          if (building.Kind > 0)
          {
            MeshData meshData = this.audioManager.GetWaypoint(building.WaypointIndex);
            this.elapsedTime += meshData.Weight;
            break;
          }
          break;
        }
      }
      if (!found)
      {
        Vector3 marker = this.terrain.FindNearbyMarker(this.cameraPosition2);
        if (marker != Vector3.Zero)
        {
          found = true;
          this.selectedPosition = marker;
          // A terrain marker has no height of its own, so a fixed 255.84 is used.
          this.elapsedTime = 255.84f;
        }
      }
      if (found)
        return;
      for (ushort cableIndex = 0; (int) cableIndex < this.cables.Count; ++cableIndex)
      {
        // The cable being edited is skipped so that the cursor cannot snap to its own points.
        if ((int) cableIndex != this.selectedIndex)
        {
          LevelEditor.Cable cable = this.cables[(int) cableIndex];
          ushort num = 0;
          while ((int) num < cable.Points.Count<Vector3>())
          {
            if ((double) Vector3.Distance(cable.Points[(int) num], this.cameraPosition2) < 30.0)
            {
              this.selectedPosition = cable.Points[(int) num];
              // For cable points elapsedTime is the stored additional height alone, with no 216.48
              // added.
              this.elapsedTime = cable.AdditionalHeights[(int) num];
              found = true;
              break;
            }
            ++num;
          }
          if (found)
            break;
        }
      }
    }

    /// <summary>
    /// Returns the index of the first cable the pick ray hits, or -1. A cable is tested only when
    /// its Bounds are hit and it has at least two points. A sphere of radius 15 is then moved along
    /// each span in 20-unit steps, following the bearing and dropping steadily in height, and
    /// tested against the ray at each step.
    /// </summary>
    private int FindIntersectingCable()
    {
      for (int index = 0; index < this.cables.Count; ++index)
      {
        LevelEditor.Cable cable = this.cables[index];
        if (this.pickRay.Intersects(cable.Bounds).HasValue && cable.Points.Count<Vector3>() > 1)
        {
          ushort pointIndex = 0;
          float bearing = 0.0f;
          float segmentLength = 0.0f;
          float distanceAlong = 0.0f;
          float dropPerStep = 0.0f;
          for (this.boundingSphere.Radius = 15f; (int) pointIndex < cable.Points.Count<Vector3>() - 1; ++pointIndex)
          {
            this.boundingSphere.Center = cable.Points[(int) pointIndex];
            this.boundingSphere.Center.Y += cable.AdditionalHeights[(int) pointIndex];
            bearing = GeometryUtil.ComputeBearing(cable.Points[(int) pointIndex], cable.Points[(int) pointIndex + 1]);
            segmentLength = Vector3.Distance(cable.Points[(int) pointIndex], cable.Points[(int) pointIndex + 1]);
            double pointHeight = (double) cable.Points[(int) pointIndex].Y + (double) cable.AdditionalHeights[(int) pointIndex];
            Vector3 nextPoint = cable.Points[(int) pointIndex + 1];
            double nextAdditionalHeight = (double) cable.AdditionalHeights[(int) pointIndex + 1];
            double nextHeight = (double) nextPoint.Y + nextAdditionalHeight;
            // dropPerStep spreads the height change over the 20-unit steps. For example a span 80
            // long going from height 100 to 60 drops 40 over 80 / 20 = 4 steps, so 10 per step.
            dropPerStep = (float) (pointHeight - nextHeight);
            dropPerStep /= segmentLength / 20f;
            for (distanceAlong = 0.0f; (double) distanceAlong < (double) segmentLength; distanceAlong += 20f)
            {
              // The sphere is tested before it moves, so each span's start point is always tried,
              // and the span's far end is tried as the next span's start.
              if (this.pickRay.Intersects(this.boundingSphere).HasValue)
                return index;
              this.boundingSphere.Center = GeometryUtil.MoveAlongHeading(this.boundingSphere.Center, bearing, 20f);
              this.boundingSphere.Center.Y -= dropPerStep;
            }
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// Rebuilds a cable's 3-wide ribbon from its points, each raised by its additional height, and
    /// recomputes its Bounds. A cable with fewer than two points gets empty vertex and index
    /// arrays, so drawing it renders nothing, and its old Bounds are kept. The edited copy is
    /// written back to the list at the end, because the changes are made on a local copy.
    /// </summary>
    private void RebuildCableMesh(int cableIndex)
    {
      LevelEditor.Cable cable = this.cables[cableIndex];
      if (cable.Points.Count<Vector3>() > 1)
      {
        Vector3[] vectorArray = new Vector3[cable.Points.Count<Vector3>()];
        for (ushort index = 0; (int) index < vectorArray.Count<Vector3>(); ++index)
        {
          vectorArray[(int) index] = cable.Points[(int) index];
          vectorArray[(int) index].Y += cable.AdditionalHeights[(int) index];
        }
        cable.Vertices = this.meshBuilder2.CreateRibbon(out cable.Indices, vectorArray, 3f);
        cable.Bounds = GeometryUtil.ComputeBounds(ref cable.Vertices);
      }
      else
      {
        cable.Vertices = new VertexPositionNormalTexture[0];
        cable.Indices = new int[0];
      }
      this.cables[cableIndex] = cable;
    }

    /// <summary>
    /// Returns the index of the first link whose FromId or ToId equals id, or -1 if none. The
    /// result is a short, so it is meant for link lists indexable by a short.
    /// </summary>
    private short FindFittingIndex(int id)
    {
      for (short index = 0; (int) index < this.links.Count; ++index)
      {
        LevelEditor.ActorState state = this.links[(int) index];
        if (state.FromId == id || state.ToId == id)
          return index;
      }
      return -1;
    }

    /// <summary>
    /// Appends a bare node with no mesh. groupId is stored in NextId, and Piece and the geometry
    /// stay at their defaults until RefreshPlacement or UpdateNodeGeometry builds them.
    /// </summary>
    private void AddPlacement(int id, Vector3 position, int parentId = -1, int groupId = -1, ushort kind = 0, float height = 0.0f)
    {
      LevelEditor.Node node = new LevelEditor.Node();
      node.Id = id;
      node.ParentId = parentId;
      node.NextId = groupId;
      node.Position = position;
      node.HeightOffset = height;
      node.Kind = kind;
      this.nodes.Add(node);
    }

    /// <summary>
    /// Rebuilds a node's quad from its position toward its parent and then updates its geometry,
    /// curbs and edge heights. Negative indices are ignored. The child's bearing against this
    /// node's bearing gives TurnAngle, which drives the warning textures in DrawScene. Recursive
    /// calls pass false for both flags, so a refresh reaches at most one neighbour on each side and
    /// cannot cascade down the chain.
    /// </summary>
    private void RefreshPlacement(int nodeIndex, bool refreshChild = false, bool refreshParent = false, bool rebuildCurbs = true)
    {
      if (nodeIndex <= -1)
        return;
      LevelEditor.Node node = this.nodes[nodeIndex];
      if (node.ParentId > -1)
      {
        // Assumes the parent id resolves to an existing node; FindIndexById's result is used
        // directly as the list index.
        LevelEditor.Node parent = this.nodes[this.FindIndexById(node.ParentId)];
        Vector3 start = this.OffsetHeight(node.Position, node.HeightOffset, (ushort) 1);
        Vector3 end = this.OffsetHeight(parent.Position, parent.HeightOffset, (ushort) 1);
        float bearing = GeometryUtil.ComputeBearing(start, end);
        int childIndex = this.FindIndexByParentId(node.Id);
        if (childIndex > -1)
        {
          LevelEditor.Node child = this.nodes[childIndex];
          float childBearing = GeometryUtil.ComputeBearing(child.Position, node.Position);
          // TurnAngle is only updated when a child exists, so an end node keeps its previous
          // value.
          node.TurnAngle = GeometryUtil.WrapAngleDifference(childBearing, bearing, true);
          if (refreshChild)
            this.RefreshPlacement(childIndex, false, false, true);
        }
        if (refreshParent)
          this.RefreshPlacement(this.FindIndexById(node.ParentId), false, false, true);
        Vector3 corner1 = GeometryUtil.MoveAlongHeading(start, bearing + 90f, 11.8f);
        Vector3 corner2 = GeometryUtil.MoveAlongHeading(start, bearing - 90f, 11.8f);
        Vector3 corner3 = GeometryUtil.MoveAlongHeading(end, bearing + 90f, 11.8f);
        Vector3 corner4 = GeometryUtil.MoveAlongHeading(end, bearing - 90f, 11.8f);
        node.Vertices = this.meshBuilder2.BuildQuad(out node.Indices, out node.Bounds, corner1, corner2, corner3, corner4, bearing);
        // The node is written back before UpdateNodeGeometry so that method works on the new quad,
        // bearing, bounds and TurnAngle.
        this.nodes[nodeIndex] = node;
        this.UpdateNodeGeometry(nodeIndex, rebuildCurbs);
        // Curbs are rebuilt after the geometry update because they depend on the node's updated
        // mesh.
        if (rebuildCurbs)
          this.CreateCurbPieces(nodeIndex);
        this.AdjustEdgeHeights(nodeIndex);
      }
      else if ((int) node.Kind == 10)
        this.UpdateNodeGeometry(nodeIndex, false);
      else
      {
        // Any other root node builds no quad of its own, so when refreshChild is set the work
        // passes to its child, whose span ends at this node. If no child exists, the -1 index
        // returns at once.
        if (!refreshChild)
          return;
        this.RefreshPlacement(this.FindIndexByParentId(node.Id), false, false, true);
      }
    }
  }
}
