/*
 * Turns the editor's in-memory collections into text and writes each result to a route data file,
 * and also keeps the editable terrain cells in step. Every public Save method builds its text,
 * raises IsSaving around the write and lowers it afterwards. SaveRouteData either replaces a whole
 * file or, when the tag carries a section number, swaps one section of the existing file. Terrain
 * cells (EditorLine) are parsed from and written back to a row-major height/texture string.
 * GetHeightAt samples cells bilinearly, SampleCellData resamples them, and StitchSeams copies
 * border heights onto neighbours before rebuilding them. RebuildMesh extrudes a tile profile along
 * an ArrowGroup's points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using JalnoNex;

namespace Scenery
{
	internal partial class LevelEditor
	{
		/// <summary>
		/// Members take the integer values 0 upward in declaration order, so Cancel is 0 and
		/// Attachments is 19; inserting or reordering members shifts every later value.
		/// </summary>
		public enum EditMode
		{
			Cancel,
			Reload,
			Save,
			Apply,
			Select,
			Delete,
			LoadTrack,
			LoadDecor,
			LoadZones,
			LoadLinks,
			LoadTerrain,
			Bounds,
			Close,
			LoadObjects,
			Reset,
			Undo,
			LoadWaypoints,
			Redo,
			Volumes,
			Attachments,
		}

		/// <summary>
		/// Numbered names equal their own value (Mode1 is 1, Mode23 is 23), and the named members
		/// fill the gaps (Modified is 2, Placing 14, Drawing 16); adding a member in the middle
		/// breaks that match.
		/// </summary>
		private enum BrushMode
		{
			Navigate,
			Mode1,
			Modified,
			Mode3,
			Mode4,
			Mode5,
			Mode6,
			Mode7,
			Mode8,
			Mode9,
			Mode10,
			Mode11,
			Mode12,
			Mode13,
			Placing,
			Mode15,
			Drawing,
			Mode17,
			Mode18,
			Mode19,
			Mode20,
			Mode21,
			Mode22,
			Mode23,
			CellText,
			CellCreate,
			BoundsSelected,
			DragPoint,
			Flatten,
			ItemMoving,
			Paint,
			RaiseLower,
			Slope,
			Smooth,
			Adjusting,
			Creating,
			EditingParams,
			Erasing,
			Painting,
		}

		private enum HighlightMode
		{
			None,
			Hover,
			Selected,
			Brush,
			Dragging,
		}

		/// <summary>
		/// As with BrushMode, each StateN member has the value N, Platform and Gate are 0 and 1,
		/// and the named members from CableSelected onward start at 26.
		/// </summary>
		private enum EditState
		{
			Platform,
			Gate,
			State2,
			State3,
			State4,
			State5,
			State6,
			State7,
			State8,
			State9,
			State10,
			State11,
			State12,
			State13,
			State14,
			State15,
			State16,
			State17,
			State18,
			State19,
			State20,
			State21,
			State22,
			State23,
			State24,
			State25,
			CableSelected,
			Circle,
			Adding,
			CablePointSelected,
			Connect,
			NodeSelected,
			Stops,
			Bridge,
			Distance,
			EditingId,
			Interval,
			Lamps,
			Poles,
			Ramp,
			Sign,
			Signals,
			Spacing,
			Switches,
			Wires,
			Zones,
		}

		/// <summary>
		/// StepN members have the value N; Idle, Picking, Moving and Finished are 0, 2, 4 and 8.
		/// </summary>
		private enum Option
		{
			Idle,
			Step1,
			Picking,
			Step3,
			Moving,
			Step5,
			Step6,
			Step7,
			Finished,
			Focused,
			Linking,
			EditingValue,
			Hint,
			Selection,
		}

		/// <summary>
		/// Shared by all instances; every EditorLine constructor overwrites it with that cell's
		/// index array, so after loading it holds the indices of the last cell built.
		/// </summary>
		private static int[] emptyIndices = new int[0];

		/// <summary>
		/// Serializes the nodes before IsSaving is raised, so only the file write runs with the
		/// flag set.
		/// </summary>
		public void SaveScene()
		{
			var data = SerializeNodes(true);

			IsSaving = true;
			this.SaveRouteData(Resources.StringTable.qA(), data);
			IsSaving = false;
		}


		/// <summary>
		/// Here IsSaving is raised before serialization and stays set until the four collections
		/// have been cleared, so anything checking the flag sees the save and the reset as one
		/// step. Pass false to keep the collections after writing.
		/// </summary>
		public void SaveAndReset(bool reset = true)
		{
			IsSaving = true;
			var data = SerializeSegments(true);
			this.SaveRouteData(Resources.StringTable.qa(), data);

			if (reset)
			{
				blocks.Clear();
				anchors3.Clear();
				annotations.Clear();
				clusters.Clear();
			}

			IsSaving = false;
		}

		public void SaveHeightmap()
		{
			IsSaving = true;
			this.SaveRouteData(Resources.StringTable.qB(), SerializeGroups(true));
			IsSaving = false;
		}

		/// <summary>
		/// Builds one text made of the bounds entries, then each item's own description, then one
		/// record per terrain cell. It hands that text to cameraController.LoadMap so the live map
		/// is reloaded from exactly what is about to be written, and only then writes the file.
		/// </summary>
		public void SaveMapData()
		{
			StringBuilder data = new StringBuilder();

			for (var boundIndex = 0; boundIndex < bounds.Count; boundIndex++)
			{
				var bound = bounds[boundIndex];

				// The stored box is narrowed by 10 vertically and rounded to whole units; for
				// example, Min.Y -5.4 is written as 5 and Max.Y 20.2 as 10.
				data.Append(string.Format(Resources.StringTable.qb(),
					Math.Round(bound.Box.Min.X, 0),
					Math.Round(bound.Box.Min.Y + 10, 0),
					Math.Round(bound.Box.Min.Z, 0),
					Math.Round(bound.Box.Max.X, 0),
					Math.Round(bound.Box.Max.Y - 10, 0),
					Math.Round(bound.Box.Max.Z, 0)));
			}

			for (ushort itemIndex = 0; itemIndex < itemList.Count; itemIndex++) data.Append(itemList[itemIndex].Describe());

			for (ushort cellIndex = 0; cellIndex < cells.Count; cellIndex++)
			{
				var cell = cells[cellIndex];

				// Starts at 0 for each cell, matching the EditorLine parser, which also starts its
				// carried texture at 0. A leading run of texture 0 therefore needs no texture
				// marker.
				ushort lastTexture = 0;
				var heights = Resources.StringTable.Text48();
				string groups = Resources.StringTable.Text48();

				// Null when no region sits at this cell's location; the groups column then stays
				// at its initial value.
				var groupIds = FindSpawnGroups(cell.Location);

				// Samples per side: spacing 5 gives 100/5+1 = 21, so 441 heights. A spacing that
				// does not divide 100 is truncated, e.g. 3 gives 34.33 and becomes 34.
				var size = (ushort)(100f / cell.Spacing + 1f);
				if (groupIds != null) groups = Resources.StringTable.Text138() + string.Join(Resources.StringTable.Mr(), groupIds);

				for (var row = 0; row < size; row++)
				for (var column = 0; column < size; column++)
				{
					// A separator goes before every value except the first; the first is detected
					// by the accumulator still equal to its starting text.
					if (heights != Resources.StringTable.Text48()) heights += Resources.StringTable.Mr();
					// Heights are written row by row with column varying fastest, one decimal
					// place, the same order EditorLine reads them and ToPositionGrid lays them
					// out.
					heights += Math.Round(cell.Positions[column, row].Y, 1);
					// The texture id is appended only where it changes from the previous sample.
					// For example, textures 0,0,3,3,1 produce markers on the third and fifth
					// samples only.
					if (lastTexture != cell.TextureIds[column, row]) heights += Resources.StringTable.Text102() + cell.TextureIds[column, row];
					lastTexture = cell.TextureIds[column, row];
				}

				data.Append(string.Format(Resources.StringTable.qC(), cell.Location.X, cell.Location.Y, cell.Spacing, cell.IsActive ? Resources.StringTable.Text94() : Resources.StringTable.Text404(), heights, groups));
			}

			cameraController.LoadMap(data.ToString());

			IsSaving = true;
			this.SaveRouteData(Resources.StringTable.qc(), data.ToString());
			IsSaving = false;
		}

		/// <summary>
		/// Writes one record per light: id, X and Z truncated toward zero by the int cast, angle
		/// and kind, plus a suffix for flagged markers. The light list is emptied once the file has
		/// been written.
		/// </summary>
		public void SavePointMarkers()
		{
			var text = Resources.StringTable.Text48();
			for (var markerIndex = 0; markerIndex < lights.Count(); markerIndex++)
			{
				var marker = lights[markerIndex];

				if (text != Resources.StringTable.Text48()) text += Resources.StringTable.Text138();
				text += marker.Id + Resources.StringTable.Text405() + (int)marker.Position.X + Resources.StringTable.Text405() + (int)marker.Position.Z + Resources.StringTable.Text405() + marker.Angle + Resources.StringTable.Text405() + marker.Kind;
				if (marker.IsFlagged) text += Resources.StringTable.Mz();
			}

			IsSaving = true;
			this.SaveRouteData(Resources.StringTable.qD(), text);
			lights.Clear();
			IsSaving = false;
		}

		/// <summary>
		/// Appends the header and then, in order, anchors, links, quest spheres and landmarks, each
		/// through its own format string. After writing, every billboard in group 0 is removed.
		/// </summary>
		public void SaveObjectLayers()
		{
			var data = new StringBuilder();
			data.Append(header);

			// The tenth column is the fixed marker when IsFixed is set, else another marker when
			// either link is set, else nothing. The next two columns hold the links, and a
			// placeholder fills LinkA's slot when only LinkB is set so LinkB keeps its position.
			// For example, LinkA -1 and LinkB 4 give the placeholder followed by the separator and
			// 4.
			for (ushort anchorIndex = 0; anchorIndex < anchors2.Count; anchorIndex++)
				data.Append(string.Format(Resources.StringTable.qd(),
					anchors2[anchorIndex].Id,
					anchors2[anchorIndex].LinkedId,
					Math.Round(anchors2[anchorIndex].Position.X, 1),
					Math.Round(anchors2[anchorIndex].Height, 1),
					Math.Round(anchors2[anchorIndex].Position.Z, 1),
					anchors2[anchorIndex].Rotation.X,
					anchors2[anchorIndex].Rotation.Y,
					anchors2[anchorIndex].Rotation.Z,
					anchors2[anchorIndex].Kind,
					anchors2[anchorIndex].IsFixed ? Resources.StringTable.Mx() : anchors2[anchorIndex].LinkA > -1 || anchors2[anchorIndex].LinkB > -1 ? Resources.StringTable.Qw() : Resources.StringTable.Text48(),
					anchors2[anchorIndex].LinkA > -1 ? Resources.StringTable.Text138() + anchors2[anchorIndex].LinkA : anchors2[anchorIndex].LinkB > -1 ? Resources.StringTable.qE() : Resources.StringTable.Text48(),
					anchors2[anchorIndex].LinkB > -1 ? Resources.StringTable.Text138() + anchors2[anchorIndex].LinkB : Resources.StringTable.Text48()));

			// Offset keeps three decimals. Extra is appended with a leading separator only when it
			// differs from the baseline text, so the column is dropped otherwise.
			for (ushort linkIndex = 0; linkIndex < links2.Count; linkIndex++)
				data.Append(string.Format(Resources.StringTable.qe(),
					links2[linkIndex].Id,
					links2[linkIndex].TargetId,
					links2[linkIndex].NodeIndex,
					Math.Round(links2[linkIndex].Offset, 3),
					links2[linkIndex].Name,
					links2[linkIndex].Extra != Resources.StringTable.Text48() ? Resources.StringTable.Text138() + links2[linkIndex].Extra : Resources.StringTable.Text48()));

			// Only the sphere centre's X and Z are stored; Y is not written. A Value of 0 omits
			// the last column.
			for (ushort questIndex = 0; questIndex < quests.Count; questIndex++)
				data.Append(string.Format(Resources.StringTable.qF(),
					Math.Round(quests[questIndex].Sphere.Center.X, 0),
					Math.Round(quests[questIndex].Sphere.Center.Z, 0),
					quests[questIndex].Kind,
					quests[questIndex].Value != 0 ? Resources.StringTable.Text138() + Math.Round(quests[questIndex].Value, 0) : Resources.StringTable.Text48()));

			for (ushort landmarkIndex = 0; landmarkIndex < landmarks.Count; landmarkIndex++)
				data.Append(string.Format(Resources.StringTable.qf(),
					landmarks[landmarkIndex].Id,
					landmarks[landmarkIndex].NextId,
					landmarks[landmarkIndex].Kind,
					Math.Round(landmarks[landmarkIndex].Position.X, 0),
					Math.Round(landmarks[landmarkIndex].Height, 0),
					Math.Round(landmarks[landmarkIndex].Position.Z, 0)));

			IsSaving = true;
			this.SaveRouteData(Resources.StringTable.qG(), data.ToString());

			// Walks backwards so RemoveAt does not shift an unvisited element into the current
			// index.
			for (var billboardIndex = billboards.Count() - 1; billboardIndex >= 0; billboardIndex--)
			{
				if (billboards[billboardIndex].Group == 0) billboards.RemoveAt(billboardIndex);
			}

			IsSaving = false;
		}


		/// <summary>
		/// Region numbers 0 to 14 each map to their own table string; any other number, including
		/// negatives, returns the same Text48 value the serializers use as their starting
		/// accumulator.
		/// </summary>
		public string GetRegionName(int region)
		{
			switch (region)
			{
				case 0:
					return Resources.StringTable.qg();
				case 1:
					return Resources.StringTable.qH();
				case 2:
					return Resources.StringTable.qh();
				case 3:
					return Resources.StringTable.qI();
				case 4:
					return Resources.StringTable.qi();
				case 5:
					return Resources.StringTable.qJ();
				case 6:
					return Resources.StringTable.qj();
				case 7:
					return Resources.StringTable.qK();
				case 8:
					return Resources.StringTable.qk();
				case 9:
					return Resources.StringTable.qL();
				case 10:
					return Resources.StringTable.ql();
				case 11:
					return Resources.StringTable.qM();
				case 12:
					return Resources.StringTable.qm();
				case 13:
					return Resources.StringTable.qN();
				case 14:
					return Resources.StringTable.qn();
			}

			return Resources.StringTable.Text48();
		}

		/// <summary>
		/// Kinds 0, 1, 2 and 5 build the name around the number itself. Kinds 3 and 4 look up a
		/// fixed set of values and fall through to the default for others (kind 3 with value 6, for
		/// example). Kinds 9 and 12 choose between two strings on zero versus non-zero, and every
		/// other kind gets the default.
		/// </summary>
		public string GetObjectName(int kind, int value)
		{
			if (kind == 0) return value + Resources.StringTable.qO();
			if (kind == 1) return Resources.StringTable.qo() + value;
			if (kind == 2) return value.ToString();

			if (kind == 3)
			{
				switch (value)
				{
					case 0:
						return Resources.StringTable.qP();
					case 1:
						return Resources.StringTable.qp();
					case 2:
						return Resources.StringTable.qQ();
					case 3:
						return Resources.StringTable.qq();
					case 4:
						return Resources.StringTable.qR();
					case 5:
						return Resources.StringTable.qr();
				}
			}
			else if (kind == 4)
			{
				if (value == 0) return Resources.StringTable.Mp();
				if (value == 1) return Resources.StringTable.Mo();
				if (value == 2) return Resources.StringTable.MP();
			}
			else if (kind == 5) return Resources.StringTable.qS() + value + Resources.StringTable.QR();
			else if (kind == 9) return value == 0 ? Resources.StringTable.qT() : Resources.StringTable.qs();
			else if (kind == 12) return value == 0 ? Resources.StringTable.qU() : Resources.StringTable.qt();

			return Resources.StringTable.Text48();
		}

		/// <summary>
		/// Updates only the first billboard whose group and id both match, then stops. A null text
		/// keeps the current text and Vector3.Zero keeps the current position, so either part can
		/// be changed alone.
		/// </summary>
		public void UpdateLabel(string text, ushort group, int id, Vector3 position)
		{
			for (ushort index = 0; index < billboards.Count(); index++)
			{
				if (billboards[index].Group == group && billboards[index].Id == id)
				{
					if (text != null)
					{
						// Billboard is a struct, so the list element is copied, changed and stored
						// back; changing a local copy alone would not touch the list.
						var billboard = billboards[index];
						billboard.Text = text;
						// Re-centres the label on the new text by setting the origin to half its
						// measured size.
						billboard.Origin = font.MeasureString(billboard.Text) / 2;
						billboards[index] = billboard;
					}

					if (position != Vector3.Zero)
					{
						var billboard = billboards[index];
						billboard.Position = position;
						// The label is placed 100 units above the given point.
						billboard.Position.Y += 100;
						billboards[index] = billboard;
					}

					return;
				}
			}
		}


		/// <summary>
		/// Joins three kinds of entries into one text with a separator between consecutive entries:
		/// each animation's stored Data as it is, then each dialog sphere as prefix, centre X,
		/// centre Z and radius rounded to a whole number, then each box region as prefix and its
		/// minimum and maximum X and Z.
		/// </summary>
		public string SerializeColliders()
		{
			var text = Resources.StringTable.Text48();

			for (int animationIndex = 0; animationIndex < animations.Count; animationIndex++)
			{
				if (text != Resources.StringTable.Text48()) text += Resources.StringTable.Text343();
				text += animations[animationIndex].Data;
			}

			for (ushort sphereIndex = 0; sphereIndex < dialogs.Count; sphereIndex++)
			{
				if (text != Resources.StringTable.Text48()) text += Resources.StringTable.Text343();
				text += Resources.StringTable.qu() + dialogs[sphereIndex].Sphere.Center.X + Resources.StringTable.Text138() + +dialogs[sphereIndex].Sphere.Center.Z + Resources.StringTable.Text138() + Math.Round(dialogs[sphereIndex].Sphere.Radius, 0);
			}

			for (ushort boxIndex = 0; boxIndex < boxRegions.Count; boxIndex++)
			{
				if (text != Resources.StringTable.Text48()) text += Resources.StringTable.Text343();
				text += Resources.StringTable.qV() + boxRegions[boxIndex].Box.Min.X + Resources.StringTable.Text138() + +boxRegions[boxIndex].Box.Min.Z + Resources.StringTable.Text138() + boxRegions[boxIndex].Box.Max.X + Resources.StringTable.Text138() + +boxRegions[boxIndex].Box.Max.Z;
			}

			return text;
		}

		/// <summary>
		/// Does nothing unless a selection is active. The selection points are read before
		/// DeleteSelected so the position of the removed selection is still known. The selection
		/// lists are then reset to hold just -1.
		/// </summary>
		private void ResetPendingRegion()
		{
			if (selectedIndex > -1)
			{
				var coo = terrain.GetSelectionPoints();
				selectedIds.Clear();
				selectedIndex = -1;
				selectedIds.Add(selectedIndex);
				redoIndices.Clear();
				redoIndices.Add(selectedIndex);

				terrain.DeleteSelected();
				ArrangeLabelLine(Resources.StringTable.Text94());

				// Removes kind 12 animations lying within 25 units, in the XZ plane, of the first
				// selection point. The loop runs backwards so removals do not skip entries, and it
				// indexes coo[0] only when there are animations to check.
				for (var iii = animations.Count() - 1; iii >= 0; iii--)
				{
					var cr = animations[iii];
					var cr1 = new Vector2(coo[0].X, coo[0].Z);
					var cr2 = new Vector2(cr.Position.X, cr.Position.Z);

					if (cr.Kind == 12 && Vector2.Distance(cr1, cr2) < 25f) animations.RemoveAt(iii);
				}
			}
		}

		/// <summary>
		/// The folder is a fixed prefix followed by the route name with one table substring removed
		/// from it.
		/// </summary>
		private string RouteFolder()
		{
			return Resources.StringTable.LookupString1224() + contentLocation.GetRouteName().Replace(Resources.StringTable.GetString603(), Resources.StringTable.Text48());
		}

		/// <summary>
		/// Only the part of the key before the first separator character is used as the file stem,
		/// so any extra fields in the key do not change which file is read.
		/// </summary>
		private string LoadRouteData(string key)
		{
			string stem = key.Split(Resources.StringTable.Text405()[0])[0];
			return contentLocation.ReadFile(Path.Combine(RouteFolder(), stem + Resources.StringTable.RouteDataFileExtension()));
		}

		/// <summary>
		/// The tag is split on the same character LoadRouteData uses, and parts[1] names the file.
		/// With more than three parts, parts[2] is a section number: the existing file is read,
		/// split into sections, that section is replaced and the sections are joined again. With
		/// three or fewer parts the whole file is replaced by data.
		/// </summary>
		private void SaveRouteData(string tag, string data)
		{
			string[] parts = tag.Split(Resources.StringTable.Text405()[0]);
			if (parts.Length > 3)
			{
				string[] sections = LoadRouteData(parts[1]).Split(Resources.StringTable.Text342()[0]);
				int section = Convert.ToInt32(parts[2]);
				// Grows the array so the section index exists. New slots are null, which
				// string.Join writes as empty; for example, writing section 3 into a two-section
				// file yields an empty section 2.
				if (sections.Length <= section) Array.Resize(ref sections, section + 1);
				sections[section] = data;
				data = string.Join(Resources.StringTable.Text342(), sections);
			}

			contentLocation.WriteFile(data, RouteFolder(), parts[1] + Resources.StringTable.RouteDataFileExtension());
		}

		/// <summary>
		/// The step count comes from the straight start-to-end distance divided by 200, clamped to
		/// 2..100, and the curve gets steps+1 points including both ends. A distance of 1000 gives
		/// 5 steps and 6 points, 100 gives 2 steps, and 30000 is capped at 100.
		/// </summary>
		private Vector3[] BuildCurve(Vector3 start, Vector3 controlA, Vector3 controlB, Vector3 end)
		{
			int steps = (int)MathHelper.Clamp(Vector3.Distance(start, end) / 200f, 2f, 100f);
			var points = new Vector3[steps + 1];
			for (int step = 0; step <= steps; step++)
				points[step] = Simulation2.GeometryUtil.EvaluateBezier(step / (float)steps, start, controlA, controlB, end);

			return points;
		}

		/// <summary>
		/// Vector3 is passed by value, so the caller's vector is left unchanged and a copy with Y
		/// set to 0 is returned.
		/// </summary>
		private Vector3 FlattenToGround(Vector3 position)
		{
			position.Y = 0f;
			return position;
		}

		/// <summary>
		/// Places the point 15 units above the sampled ground, including obstacle checks in the
		/// fallback height query.
		/// </summary>
		private Vector3 RaiseAboveGround(Vector3 position)
		{
			position.Y = GetHeightAt(position, true) + 15f;
			return position;
		}

		/// <summary>
		/// Removes every region at that location, walking backwards so removals do not skip
		/// entries.
		/// </summary>
		private void RemoveSpawnAt(Vector2 location)
		{
			for (var index = regions.Count() - 1; index >= 0; index--)
				if (regions[index].Location == location)
					regions.RemoveAt(index);
		}

		/// <summary>
		/// Scans backwards, so if several regions share the location the last one in the list wins.
		/// Returns null when there is no match, and callers treat null as no groups.
		/// </summary>
		private int[] FindSpawnGroups(Vector2 location)
		{
			for (var index = regions.Count() - 1; index >= 0; index--)
				if (regions[index].Location == location)
					return regions[index].Groups;

			return null;
		}

		private Color GetShadowColor(int value)
		{
			return colors[9];
		}

		private Color GetHighlightColor(int value)
		{
			return colors[8];
		}

		private Color GetGridColor(int value)
		{
			return colors[2];
		}

		private Color GetSelectionColor(int value)
		{
			return colors[5];
		}

		/// <summary>
		/// Uses focusedIndex as an index into landmarks, so it must point at a valid landmark
		/// whenever this is called.
		/// </summary>
		private bool MatchesSelected(Building building)
		{
			return building.Id == landmarks[focusedIndex].NextId;
		}

		/// <summary>
		/// The first active cell whose XZ box contains the point answers. Its grid column and row
		/// are the offset from the box minimum divided by the grid step, and the height is a
		/// bilinear blend of the four surrounding samples. For example, column 2.4 gives left 2 and
		/// weight 0.4 between samples 2 and 3. The cell index is clamped to last-1 so left+1 stays
		/// in range, and a point on the far edge (column 20 with last 20) uses left 19 with weight
		/// 1. checkObstacles only reaches the cameraController fallback.
		/// </summary>
		private float GetHeightAt(Vector3 position, bool checkObstacles)
		{
			for (int cellIndex = 0; cellIndex < cells.Count; cellIndex++)
			{
				EditorLine cell = cells[cellIndex];
				if (!cell.IsActive || cell.Positions == null) continue;
				if (position.X < cell.Box.Min.X || position.X > cell.Box.Max.X || position.Z < cell.Box.Min.Z || position.Z > cell.Box.Max.Z) continue;

				int last = cell.Positions.GetLength(0) - 1;
				float step = cell.Spacing * Simulation2.SimConstants.InchesPerMeter;
				float column = (position.X - cell.Box.Min.X) / step;
				float row = (position.Z - cell.Box.Min.Z) / step;
				int left = (int)MathHelper.Clamp((float)Math.Floor(column), 0, last - 1);
				int top = (int)MathHelper.Clamp((float)Math.Floor(row), 0, last - 1);
				float alongX = MathHelper.Clamp(column - left, 0f, 1f);

				float near = MathHelper.Lerp(cell.Positions[left, top].Y, cell.Positions[left + 1, top].Y, alongX);
				float far = MathHelper.Lerp(cell.Positions[left, top + 1].Y, cell.Positions[left + 1, top + 1].Y, alongX);
				return MathHelper.Lerp(near, far, MathHelper.Clamp(row - top, 0f, 1f));
			}

			return cameraController.GetHeightAt(position, checkObstacles);
		}

		/// <summary>
		/// Indices inside the grid return the cell's own sample. One step outside, the lookup moves
		/// to the adjacent cell location and wraps the index by last, because adjacent cells share
		/// their border row. With last 20, column -1 reads column 19 of the cell to the left. A
		/// neighbour only counts if its spacing matches; otherwise the index is clamped to this
		/// cell's own edge.
		/// </summary>
		private float SampleCellHeight(int cellIndex, int column, int row)
		{
			EditorLine cell = cells[cellIndex];
			int last = cell.Positions.GetLength(0) - 1;
			if (column >= 0 && column <= last && row >= 0 && row <= last) return cell.Positions[column, row].Y;

			Vector2 location = cell.Location;
			int neighbourColumn = column;
			int neighbourRow = row;
			if (column < 0) { location.X -= 1; neighbourColumn += last; }
			else if (column > last) { location.X += 1; neighbourColumn -= last; }
			if (row < 0) { location.Y -= 1; neighbourRow += last; }
			else if (row > last) { location.Y += 1; neighbourRow -= last; }

			for (int index = 0; index < cells.Count; index++)
			{
				if (index != cellIndex && cells[index].Location == location && cells[index].Spacing == cell.Spacing)
					return cells[index].Positions[neighbourColumn, neighbourRow].Y;
			}

			return cell.Positions[(int)MathHelper.Clamp(column, 0, last), (int)MathHelper.Clamp(row, 0, last)].Y;
		}

		/// <summary>
		/// Returns only the four edge-sharing cells (offset sum exactly 1, so no diagonals) that
		/// have the same spacing, because only those have matching border sample counts. An
		/// out-of-range index gives an empty array.
		/// </summary>
		private int[] FindNeighbourCells(int cellIndex)
		{
			var neighbours = new List<int>();
			if (cellIndex < 0 || cellIndex >= cells.Count) return neighbours.ToArray();

			for (int index = 0; index < cells.Count; index++)
			{
				if (index == cellIndex || cells[index].Spacing != cells[cellIndex].Spacing) continue;
				Vector2 offset = cells[index].Location - cells[cellIndex].Location;
				if (Math.Abs(offset.X) + Math.Abs(offset.Y) == 1f) neighbours.Add(index);
			}

			return neighbours.ToArray();
		}

		/// <summary>
		/// Each listed cell's border heights overwrite the matching border of each neighbour: a
		/// neighbour at +X gets its column 0 from this cell's last column, and one at +Y gets its
		/// row 0 from this cell's last row. EditorLine is a class, so these writes change the
		/// stored cell directly, and Rebuild then regenerates that neighbour's mesh from its
		/// updated Positions.
		/// </summary>
		private void StitchSeams(int[] cellIndices)
		{
			foreach (int cellIndex in cellIndices)
			{
				if (cellIndex < 0 || cellIndex >= cells.Count) continue;
				EditorLine cell = cells[cellIndex];
				int last = cell.Positions.GetLength(0) - 1;

				foreach (int neighbourIndex in FindNeighbourCells(cellIndex))
				{
					EditorLine neighbour = cells[neighbourIndex];
					Vector2 offset = neighbour.Location - cell.Location;

					for (int i = 0; i <= last; i++)
					{
						if (offset.X == 1f) neighbour.Positions[0, i].Y = cell.Positions[last, i].Y;
						else if (offset.X == -1f) neighbour.Positions[last, i].Y = cell.Positions[0, i].Y;
						else if (offset.Y == 1f) neighbour.Positions[i, 0].Y = cell.Positions[i, last].Y;
						else if (offset.Y == -1f) neighbour.Positions[i, last].Y = cell.Positions[i, 0].Y;
					}

					neighbour.Rebuild(cameraController, FindSpawnGroups(neighbour.Location));
				}
			}
		}

		/// <summary>
		/// Converts the cursor to a cell location by dividing by 3936, the width of a cell box
		/// (twice 1968), and rounding to nearest. X 2000 gives 1 and X 1900 gives 0. Math.Round
		/// rounds halves to even, so exactly 1968 gives 0 and 5904 gives 2.
		/// </summary>
		private Vector2 GetCursorCell()
		{
			Vector3 cursor = scene.Camera.editor_poziceKurzoru;
			return new Vector2((float)Math.Round(cursor.X / 3936f, 0), (float)Math.Round(cursor.Z / 3936f, 0));
		}

		/// <summary>
		/// Produces the row-major height/texture text that the EditorLine constructor reads. Each
		/// height comes from GetHeightAt at the grid point, measured from the cell's minimum
		/// corner. When a source cell is given, it is still in the list while this runs, so the new
		/// samples are interpolated from the old grid.
		/// </summary>
		private string SampleCellData(Vector2 location, float spacing, EditorLine source)
		{
			var data = new StringBuilder();
			int size = (int)(100f / spacing) + 1;
			float step = spacing * Simulation2.SimConstants.InchesPerMeter;
			var corner = new Vector3(location.X * 3936f - 1968f, 0f, location.Y * 3936f - 1968f);
			ushort lastTexture = 0;

			for (int row = 0; row < size; row++)
			for (int column = 0; column < size; column++)
			{
				var point = new Vector3(corner.X + column * step, 0f, corner.Z + row * step);
				if (data.Length > 0) data.Append(Resources.StringTable.Mr());
				data.Append(Math.Round(GetHeightAt(point, false), 1));

				ushort texture = 0;
				if (source != null)
				{
					int sourceLast = source.TextureIds.GetLength(0) - 1;
					// Nearest source sample for the texture, scaled by the spacing ratio. With new
					// spacing 2.5 and source spacing 5, column 3 maps to round(1.5), which rounds
					// to even and gives 2.
					int sourceColumn = (int)MathHelper.Clamp((float)Math.Round(column * spacing / source.Spacing), 0, sourceLast);
					int sourceRow = (int)MathHelper.Clamp((float)Math.Round(row * spacing / source.Spacing), 0, sourceLast);
					texture = source.TextureIds[sourceColumn, sourceRow];
				}

				// The first sample always carries a texture marker, and later samples carry one
				// only when the texture changes. Without a source, every sample uses texture 0.
				if (row + column == 0 || texture != lastTexture) data.Append(Resources.StringTable.Text102() + texture);
				lastTexture = texture;
			}

			return data.ToString();
		}

		/// <summary>
		/// Adds a cell under the cursor unless one already exists at that location. A spacing of
		/// zero or less creates an inactive cell with spacing 100, which is a 2 by 2 grid. Points
		/// on a border shared with an existing cell fall inside that cell's inclusive box, so they
		/// are sampled from it. The new cell's borders are then copied onto its neighbours.
		/// </summary>
		private void AddCell(float spacing)
		{
			Vector2 location = GetCursorCell();
			for (int index = 0; index < cells.Count; index++)
				if (cells[index].Location == location) return;

			bool isActive = spacing > 0f;
			if (!isActive) spacing = 100f;

			cells.Add(new EditorLine(cameraController, spacing, isActive, location, SampleCellData(location, spacing, null), FindSpawnGroups(location)));
			StitchSeams(FindNeighbourCells(cells.Count - 1));

			currentStep = BrushMode.Navigate;
			positionText = Resources.StringTable.Text48();
		}

		/// <summary>
		/// Resamples the selected cell at a new spacing, keeping its location and active flag. The
		/// new data is built before the old cell is replaced, so heights carry over through
		/// interpolation. Neighbours are then restitched from the new cell's borders.
		/// </summary>
		private void CreateCell(float spacing)
		{
			if (selectedIndex < 0 || selectedIndex >= cells.Count) return;

			EditorLine source = cells[selectedIndex];
			string data = SampleCellData(source.Location, spacing, source);
			cells[selectedIndex] = new EditorLine(cameraController, spacing, source.IsActive, source.Location, data, FindSpawnGroups(source.Location));
			StitchSeams(new int[] { selectedIndex });

			currentStep = BrushMode.Modified;
		}

		/// <summary>
		/// Vertices are stored row by row with index row*size+column, and the grid is addressed
		/// [column, row]. With size 3, vertex 5 becomes [2, 1].
		/// </summary>
		private static Vector3[,] ToPositionGrid(VertexMultitextured[] vertices, int size)
		{
			var positions = new Vector3[size, size];
			for (int row = 0; row < size; row++)
			for (int column = 0; column < size; column++)
				positions[column, row] = vertices[row * size + column].Position;

			return positions;
		}

		/// <summary>
		/// Copies only the Y values and keeps the same [column, row] layout, which is the form
		/// Rebuild passes back to BuildGroundVertices.
		/// </summary>
		private static float[,] ExtractHeights(Vector3[,] positions)
		{
			var heights = new float[positions.GetLength(0), positions.GetLength(1)];
			for (int row = 0; row < positions.GetLength(1); row++)
			for (int column = 0; column < positions.GetLength(0); column++)
				heights[column, row] = positions[column, row].Y;

			return heights;
		}

		/// <summary>
		/// Returns the first door with a matching id, or a default struct with null Vertices when
		/// none exists; callers use null Vertices to detect a missing tile.
		/// </summary>
		private EditorLink FindTile(int id)
		{
			for (int index = 0; index < doors.Count; index++)
				if (doors[index].Id == id)
					return doors[index];

			return default(EditorLink);
		}

		/// <summary>
		/// Returns 0 for a missing tile, when there are no textures, or when the tile's skin is
		/// past the end of the textures array. Otherwise kind 0 selects the skin and any other kind
		/// selects the group.
		/// </summary>
		private int GetTileValue(ushort tileId, ushort kind)
		{
			EditorLink tile = FindTile(tileId);
			if (tile.Vertices == null || textures == null || tile.Skin >= textures.Length) return 0;
			return kind == 0 ? tile.Skin : tile.Group;
		}

		private BrushSetting FindBrushSetting(ushort id)
		{
			for (int index = 0; index < brushSettings.Count; index++)
				if (brushSettings[index].Id == id)
					return brushSettings[index];

			return default(BrushSetting);
		}

		/// <summary>
		/// Rebuilds the brush preview at the cursor's XZ with Y 0 from the current brush setting;
		/// the computed bounds are not kept. resetRotation zeroes brushScale before building.
		/// </summary>
		private void StoreBrushStroke(bool resetRotation)
		{
			if (currentLineIndex < 0 || currentLineIndex >= brushSettings.Count) return;
			if (resetRotation) brushScale = Vector3.Zero;

			Vector3 cursor = scene.Camera.editor_poziceKurzoru;
			BoundingBox brushBounds;
			brushVertices = BuildVertices(new Vector3(cursor.X, 0f, cursor.Z), brushScale, brushSettings[currentLineIndex], 10, out brushIndices, out brushBounds);
		}

		/// <summary>
		/// Records the cursor position flattened to Y 0 and the current brushScale.Y, because
		/// StartGroup reads both fields; it then starts a terrain-following group for the current
		/// door's tile.
		/// </summary>
		private void AddModel()
		{
			if (currentLineIndex < 0 || currentLineIndex >= doors.Count) return;

			gravityDirection = scene.Camera.editor_poziceKurzoru;
			gravityDirection.Y = 0f;
			startHeight = brushScale.Y;
			StartGroup(doors[currentLineIndex].Id, true);
		}

		/// <summary>
		/// Starts a new group copying the selected group's tile and terrain flag. Afterwards
		/// selectedIndex points at the new group, not the source.
		/// </summary>
		private void GenerateShape()
		{
			if (selectedIndex < 0 || selectedIndex >= arrowGroups.Count) return;

			StartGroup(arrowGroups[selectedIndex].Id, arrowGroups[selectedIndex].FollowsTerrain);
			currentPhase = ChunkState.Stage8;
		}

		/// <summary>
		/// A new group starts with two identical points at gravityDirection, each with rotation Y
		/// set to startHeight, so the second point can be dragged away. Order is the count before
		/// adding. gravityDirection is cleared after use, so a later StartGroup without setting it
		/// starts at the origin. The new group is selected, its second point is focused, and its
		/// mesh is built.
		/// </summary>
		private void StartGroup(ushort tileId, bool followsTerrain)
		{
			ArrowGroup group = new ArrowGroup();
			group.Id = tileId;
			group.FollowsTerrain = followsTerrain;
			group.Order = arrowGroups.Count;
			group.Points = new Vector3[] { gravityDirection, gravityDirection };
			group.Rotations = new Vector3[] { new Vector3(0f, startHeight, 0f), new Vector3(0f, startHeight, 0f) };
			arrowGroups.Add(group);
			gravityDirection = Vector3.Zero;

			selectedIndex = arrowGroups.Count - 1;
			focusedIndex = 1;
			RebuildMesh(selectedIndex);
		}

		/// <summary>
		/// Builds the group's mesh from its tile. Each point is lifted by the ground height beneath
		/// it, so stored Y acts as an offset above ground, and cumulative distances along the
		/// points drive the U coordinate. The result, with bounds and recalculated normals, is
		/// written back because ArrowGroup is a struct. With fewer than two points or a missing
		/// tile, the arrays come out empty and the bounds default.
		/// </summary>
		private void RebuildMesh(int groupIndex)
		{
			if (groupIndex < 0 || groupIndex >= arrowGroups.Count) return;

			ArrowGroup group = arrowGroups[groupIndex];
			EditorLink tile = FindTile(group.Id);
			var meshVertices = new List<VertexPositionNormalTexture>();
			var meshIndices = new List<int>();

			if (group.Points != null && group.Points.Length > 1 && tile.Vertices != null)
			{
				var points = new Vector3[group.Points.Length];
				var distances = new float[group.Points.Length];
				for (int p = 0; p < points.Length; p++)
				{
					points[p] = group.Points[p];
					points[p].Y += GetHeightAt(points[p], true);
					if (p > 0) distances[p] = distances[p - 1] + Vector3.Distance(points[p - 1], points[p]);
				}

				// The texture repeat length is UVs.X when positive, else Size, else 100. Points
				// 150 units apart give U values 0, 1.5, 3 when the repeat is 100.
				float repeat = tile.UVs.X > 0f ? tile.UVs.X : (tile.Size > 0 ? tile.Size : 100f);

				// In format 0 the tile is a cross-section polyline. Each consecutive vertex pair
				// is swept along the points as a strip, using X and Y as the offset and Z as the V
				// coordinate. A vertex equal to -Vector3.One breaks the polyline.
				if (tile.Format == 0)
				{
					for (int v = 0; v < tile.Vertices.Length - 1; v++)
					{
						Vector3 first = tile.Vertices[v];
						Vector3 second = tile.Vertices[v + 1];
						if (first == -Vector3.One || second == -Vector3.One) continue;

						int start = meshVertices.Count;
						for (int p = 0; p < points.Length; p++)
						{
							Matrix frame = Simulation2.GeometryUtil.EulerRotationOrdered(group.Rotations[p], false) * Matrix.CreateTranslation(points[p]);
							float u = distances[p] / repeat;
							meshVertices.Add(new VertexPositionNormalTexture(Vector3.Transform(new Vector3(first.X, first.Y, 0f), frame), Vector3.Up, new Vector2(u, first.Z)));
							meshVertices.Add(new VertexPositionNormalTexture(Vector3.Transform(new Vector3(second.X, second.Y, 0f), frame), Vector3.Up, new Vector2(u, second.Z)));
							if (p == 0) continue;

							// Each point adds two vertices, so the quad back to the previous point
							// uses four consecutive indices. With start s and p 1, the triangles
							// are (s, s+1, s+2) and (s+2, s+1, s+3).
							int current = start + p * 2;
							meshIndices.Add(current - 2);
							meshIndices.Add(current - 1);
							meshIndices.Add(current);
							meshIndices.Add(current);
							meshIndices.Add(current - 1);
							meshIndices.Add(current + 1);
						}
					}
				}
				else if (tile.Indices != null)
				{
					// Otherwise the whole tile mesh is copied at each point, transformed by that
					// point's rotation and position, with its indices offset by the vertices
					// already added. Missing texture coordinates fall back to X and Y divided by
					// the repeat length.
					for (int p = 0; p < points.Length; p++)
					{
						Matrix frame = Simulation2.GeometryUtil.EulerRotationOrdered(group.Rotations[p], false) * Matrix.CreateTranslation(points[p]);
						int start = meshVertices.Count;
						for (int v = 0; v < tile.Vertices.Length; v++)
						{
							Vector2 uv = tile.TexCoords != null ? tile.TexCoords[v] : new Vector2(tile.Vertices[v].X / repeat, tile.Vertices[v].Y / repeat);
							meshVertices.Add(new VertexPositionNormalTexture(Vector3.Transform(tile.Vertices[v], frame), Vector3.Up, uv));
						}

						foreach (int index in tile.Indices) meshIndices.Add(start + index);
					}
				}
			}

			group.Vertices = meshVertices.ToArray();
			group.Indices = meshIndices.ToArray();
			group.Bounds = group.Vertices.Length > 0 ? BoundingBox.CreateFromPoints(group.Vertices.Select(vertex => vertex.Position)) : new BoundingBox();
			if (group.Vertices.Length > 0) group.Vertices = Simulation2.GeometryUtil.RecalculateNormals(group.Vertices, group.Indices);
			arrowGroups[groupIndex] = group;
		}

		private class Node
		{
			public int Id;
			public int ParentId;
			public int NextId;
			public int LinkIndex;
			public Vector3 Position;
			public float HeightOffset;
			public float Rotation;
			public float Pitch;
			public float TurnAngle;
			public ushort Kind;
			public int Piece;
			public VertexPositionNormalTexture[] Vertices;
			public int[] Indices;
			public VertexPositionNormalTexture[] CurbVertices;
			public int[] CurbIndices;
			public bool CastsShadow;
			public BoundingBox Bounds;
		}

		private struct MeshChunk
		{
			public VertexPositionNormalTexture[] Vertices;
			public int[] Indices;
		}

		private struct ActorState
		{
			public int FromId;
			public ushort Texture;
			public int ToId;
			public ushort Variant;
			public bool IsMerge;
			public ushort Param1;
			public ushort Param2;
			public ushort Param3;
			public ushort Param4;
			public ushort Param5;
			public bool CalmAnimate;
			public bool Loops;
			public Matrix StartMatrix;
			public float StartOffset;
			public float Heading;
			public Matrix EndMatrix;
			public Vector2 IdleRotation;
			public float EndOffset;
			public Matrix MainTransform;
			public Matrix LeftTransform;
			public Matrix RightTransform;
			public ushort Kind;
			public bool TurnsLeft;
			public bool Flipped;
			public ushort Mesh;
		}

		private class Anchor
		{
			public ushort Id;
			public int LinkedId;
			public Vector3 Position;
			public float Height;
			public Vector3 Rotation;
			public ushort Kind;
			public bool IsFixed;
			/// <summary>
			/// Both links start at -1; the link tests in this file treat only values above -1 as
			/// present.
			/// </summary>
			public int LinkA = -1;
			public int LinkB = -1;
			public float Length;
			public Vector3 ControlA;
			public Vector3 ControlB;
			public Vector3[] Curve;
			public BoundingBox Bounds;
			public VertexBuffer VertexData;
			public IndexBuffer IndexData;
			public int IndexCount;
			public int TextureId;
			public bool Enabled;
			public bool IsSelected;
			public int Level;
			public Vector3 Target;
		}

		private struct ActorEntry
		{
			public int FirstId;
			public int SecondId;
			public ushort Size;
			public Vector3 Center;
			public Matrix[] Transforms;
			public bool IsShallow;
			public float CrossAngle;
		}

		private class Building
		{
			public int Id;
			public int NextId;
			public ushort Kind;
			public Vector3 Position;
			public float Height;
			public float Angle;
			public VertexPositionNormalTexture[] Vertices;
			public int[] Indices;
			public BoundingSphere Bounds;
			public Matrix Transform;
			public ushort WaypointIndex;

			/// <summary>
			/// Counts triangles as three indices each, and gives 0 when no indices have been built.
			/// </summary>
			public int PrimitiveCount
			{
				get { return Indices == null ? 0 : Indices.Length / 3; }
			}
		}

		private struct Cable
		{
			public Vector3[] Points;
			public float[] AdditionalHeights;
			public BoundingBox Bounds;
			public VertexPositionNormalTexture[] Vertices;
			public int[] Indices;
		}

		private struct Crossing
		{
			public int Kind;
			public int Number;
			public int Width;
			public int Length;
			public Vector3 Start;
			public Vector3 End;
			public Vector3 Handle;
			public Vector3 Corner;
			public bool Enabled;
			public string Name;
			public string Model;
			public int Variant;
			public string Note;
			public string SearchName;
		}

		private class BoundsEntry
		{
			public Matrix Transform;
			public string Name;
			public BoundingBox Bounds;
		}

		private struct Beacon
		{
			public Matrix Transform;
			public Vector3 Position;
			public float Angle;
			public int ModelIndex;
			public bool IsFlagged;
			public bool IsSelected;
		}

		private struct BoundsItem
		{
			public int Id;
			public int Group;
			public int StartX;
			public int StartZ;
			public int EndX;
			public int EndZ;
			public Vector3 Position;
		}

		private class Link
		{
			public int Id;
			public int TargetId;
			public int NodeIndex;
			public float Offset;
			public string Name;
			public Vector3 Position;
			public float Bearing;
			public string Extra;
		}

		private struct Probe
		{
			public float Distance;
			public float Heading;
			public float Length;
			public float Angle;
		}

		private struct Button
		{
			public int Id;
			public int GroupIndex;
			public string Command;
			public string Text;
			public string Icon;
			public Vector2 Position;
			public Vector2 TextOffset;
			public int Width;
			public int Height;
			public float Expansion;
			public float HoverTimer;
			public int Kind;
			public bool IsHovered;
			public bool IsVisible;
		}

		private class Obstacle
		{
			public int Id;
			public int NextId;
			public Vector3 Position;
			public float Heading;
			public int SpeedLimit;
			public int LinkedId;
			public int LinkedCount;
			public int Interval;
			public int StopId;
			public int StopIndex;
			public int SignalId;
			public int CrossingId;
			public int Level;
			public string Tag;
			public bool IsTerminal;
			public int Length;
		}

		private struct Panel
		{
			public int Id;
			public bool IsCollapsed;
			public bool IsVisible;
			public int Width;
			public int Height;
			public string Title;
			public int Kind;
			public Vector2 Position;
			public string Layout;
		}

		private struct PointMarker
		{
			public int Id;
			public Vector3 Position;
			public float Angle;
			public int Kind;
			public bool IsFlagged;
			public bool IsSelected;
		}

		private struct ContentRef
		{
			public ushort Id;
			public string Name;
			public string Description;
			public string Folder;
			public bool IsExtra;
		}

		private struct SoundRef
		{
			public ushort Id;
			public string Path;
		}

		private struct Label
		{
			public float Time;
			public string Text;
		}

		private struct ItemEntry
		{
			public string Path;
			public string Label;
			public bool IsTransparent;
			public float LowerBound;
			public float UpperBound;
			public float Scale;
			public float InnerRadius;
			public float OuterRadius;
			public float Offset;
		}

		private class Anchor2
		{
			public ushort Id;
			public Vector3 Position;
			public string Name;
			public ushort Level;
			public ushort StartHour;
			public ushort EndHour;
			public int RouteCost;
			public bool IsActive;
			/// <summary>
			/// All four links default to -1, meaning no link.
			/// </summary>
			public int LinkA = -1;
			public int LinkB = -1;
			public int LinkC = -1;
			public int LinkD = -1;
		}

		private class Block
		{
			public ushort AnchorId;
			public short ClusterId;
			public ushort Kind;
			public Vector3 Position;
			public float Height;
			public Vector3 Rotation;
			public ushort Style;
			public ushort State;
			public ushort Variant;
		}

		private class Annotation
		{
			public ushort AnchorId;
			public ushort Kind;
			public int TargetId;
			public int TargetSubId;
			public ushort Number;
			public string FirstText;
			public string SecondText;
			public string ThirdText;
			public string FourthText;
			public Vector3 Position;
			public float Radius;
		}

		private class Cluster
		{
			public ushort Id;
			public ushort AnchorId;
			public string Pattern;
			public string Title;
			public Vector3 Position;
			public float Heading;
			public ushort Phase;
			public ushort Progress;
			public ushort Steps;
			public int Value;
		}

		private struct AreaEntry
		{
			public ushort Id;
			public string Name;
			public Vector3 Start;
			public Vector3 End;
			public bool IsActive;
			public float Width;
			public ushort Kind;
		}

		private struct EditorLink
		{
			public ushort Id;
			public ushort Format;
			public ushort Skin;
			public ushort Group;
			public ushort Layer;
			public ushort Size;
			public Vector3[] Vertices;
			public int[] Indices;
			public Vector2[] TexCoords;
			public Vector2 UVs;
			public string AtlasName;
			public float BaseScaling;
		}

		/// <summary>
		/// A square terrain cell addressed [column, row], with one height, one blend weight and one
		/// texture id per sample. Positions is the editable height grid; Vertices and Indices are
		/// the mesh built from it, and Box covers the cell in XZ and grows in Y to the heights
		/// seen.
		/// </summary>
		private class EditorLine
		{
			public VertexMultitextured[] Vertices;
			public int[] Indices;
			public Vector2 Location;
			public float Spacing;
			public Vector3[,] Positions;
			public Vector4[,] Weights;
			public ushort[,] TextureIds;
			public ushort[] Textures;
			public BoundingBox Box;
			public bool IsActive;

			/// <summary>
			/// Parses data as '_'-separated entries in row-major order, each a height optionally
			/// followed by ';' and a texture id. An entry without an id keeps the previous one.
			/// data must hold at least size*size entries, and the numbers are parsed with the
			/// current culture.
			/// </summary>
			public EditorLine(TerrainMap map, float spacing, bool isActive, Vector2 location, string data, int[] groups)
			{
				Spacing = spacing;
				IsActive = isActive;
				Location = location;
				int size = (int)(100f / Spacing) + 1;
				var scale = Spacing * Simulation2.SimConstants.InchesPerMeter;

				var entries = data.Split('_');
				ushort entryIndex = 0;

				Vector3 center = new Vector3(location.X * 100f * Simulation2.SimConstants.InchesPerMeter, 0f, location.Y * 100f * Simulation2.SimConstants.InchesPerMeter);
				// The box reaches 1968 units either side of the centre, so neighbouring cells with
				// location steps of 1 share their border line. Its Y range starts at 0 and is
				// widened by UpdateBounds.
				var min = new Vector3(center.X - 100f * 19.68f, 0f, center.Z - 100f * 19.68f);
				var max = new Vector3(center.X + 100f * 19.68f, 0f, center.Z + 100f * 19.68f);

				Box = new BoundingBox(min, max);

				var heights = new float[size, size];
				Weights = new Vector4[size, size];

				TextureIds = new ushort[size, size];

				ushort texture = 0;
				ushort lastTexture = 0;
				var textures = new List<ushort>();

				for (var row = 0; row < size; row++)
				for (var column = 0; column < size; column++)
				{
					var parts = entries[entryIndex].Split(';');
					entryIndex++;

					heights[column, row] = Convert.ToSingle(parts[0]);

					if (parts.Count() > 1)
					{
						texture = Convert.ToUInt16(parts[1]);
						lastTexture = texture;
					}
					else texture = lastTexture;

					// A texture id not yet in the palette is added while the list holds at most
					// four. Once it holds five, any further new id is replaced by the first
					// palette entry.
					if (!textures.Contains(texture))
					{
						if (textures.Count() > 4) texture = textures[0];
						else textures.Add(texture);
					}

					// The weight is the channel vector for the texture's position in this cell's
					// palette, so palette order decides which channel each texture uses.
					for (ushort channel = 0; channel < textures.Count; channel++)
						if (textures[channel] == texture)
							Weights[column, row] = map.GetTextureChannel(channel);

					TextureIds[column, row] = texture;
				}

				var count = size * size;
				Vertices = map.BuildGroundVertices(count, size, scale, heights, Weights, center);
				Positions = global::Scenery.LevelEditor.ToPositionGrid(Vertices, size);

				Indices = map.BuildGroundIndices(count * 6, size, groups);

				Vertices = global::Simulation2.GeometryUtil.RecalculateNormalsMultitextured(Vertices, Indices);

				Textures = textures.ToArray();
				emptyIndices = Indices;

				UpdateBounds();
			}

			/// <summary>
			/// Regenerates the mesh from the current heights in Positions and the stored weights,
			/// then re-reads Positions from the new vertices. Indices are rebuilt only when groups
			/// are given or none exist, so a call without groups keeps the earlier index pattern.
			/// Normals are recalculated every time.
			/// </summary>
			public void Rebuild(TerrainMap map, int[] groups = null)
			{
				var size = (int)(100f / Spacing + 1f);
				var count = size * size;
				var scale = Spacing * Simulation2.SimConstants.InchesPerMeter;
				var center = new Vector3(Location.X * 100f * Simulation2.SimConstants.InchesPerMeter, 0f, Location.Y * 100f * Simulation2.SimConstants.InchesPerMeter);

				Vertices = map.BuildGroundVertices(count, size, scale, global::Scenery.LevelEditor.ExtractHeights(Positions), Weights, center);
				Positions = global::Scenery.LevelEditor.ToPositionGrid(Vertices, size);

				if (groups != null || Indices == null) Indices = map.BuildGroundIndices(count * 6, size, groups);

				Vertices = global::Simulation2.GeometryUtil.RecalculateNormalsMultitextured(Vertices, Indices);

				UpdateBounds();
			}

			/// <summary>
			/// Copies edited heights into the existing vertices without touching indices or
			/// normals, so the shading keeps the previous normals until Rebuild runs.
			/// </summary>
			public void UpdateHeights(TerrainMap map)
			{
				var size = (int)(100f / Spacing + 1f);

				for (var row = 0; row < size; row++)
				for (var column = 0; column < size; column++)
					Vertices[row * size + column].Position.Y = Positions[column, row].Y;

				UpdateBounds();
			}

			/// <summary>
			/// Only widens the box's Y range toward each sample; it never narrows it, so Box.Min.Y
			/// stays at or below 0 from construction and lowered heights leave the earlier extremes
			/// in place.
			/// </summary>
			public void UpdateBounds()
			{
				for (var row = 0; row < Positions.GetLength(0); row++)
				for (var column = 0; column < Positions.GetLength(1); column++)
				{
					if (Box.Min.Y > Positions[column, row].Y) Box.Min.Y = Positions[column, row].Y;
					if (Box.Max.Y < Positions[column, row].Y) Box.Max.Y = Positions[column, row].Y;
				}
			}

			/// <summary>
			/// Rebuilds the palette from the current TextureIds, scanning in the same order as the
			/// constructor, and recomputes the weights. Here the limit is four distinct ids: any
			/// further new id is rewritten in TextureIds to the first palette entry.
			/// </summary>
			public void RefreshTextures(TerrainMap map)
			{
				var textures = new List<ushort>();

				for (var row = 0; row < Positions.GetLength(0); row++)
				{
					for (var column = 0; column < Positions.GetLength(1); column++)
					{
						if (!textures.Contains(TextureIds[column, row]))
						{
							if (textures.Count == 4) TextureIds[column, row] = textures[0];
							else textures.Add(TextureIds[column, row]);
						}

						for (ushort channel = 0; channel < textures.Count; channel++)
							if (textures[channel] == TextureIds[column, row])
								Weights[column, row] = map.GetTextureChannel(channel);
					}
				}

				Textures = textures.ToArray();
			}
		}

		private struct Billboard
		{
			public string Text;
			public Vector3 Position;
			public ushort Kind;
			public Vector2 Origin;
			public Matrix Transform;
			public ushort Group;
			public int Id;
		}

		private struct ArrowGroup
		{
			public ushort Id;
			public int Order;
			public Vector3[] Points;
			public Vector3[] Rotations;
			public bool FollowsTerrain;
			public bool IsCopy;
			public bool IsLocked;
			public VertexPositionNormalTexture[] Vertices;
			public int[] Indices;
			public BoundingBox Bounds;
		}

		private class Region
		{
			public Vector2 Location;
			public int[] Groups;
		}

		private struct Bounds
		{
			public Vector3[] Corners;
			public BoundingBox Box;
		}

		private struct BrushSetting
		{
			public ushort Id;
			public ushort Category;
			public Texture2D Texture;
			public bool FollowTerrain;
			public ushort Width;
			public ushort Depth;
			public VertexPositionNormalTexture[] Vertices;
			public int[] Indices;
		}

		private class Beacon2
		{
			public BoundingSphere Sphere;
			public int Kind;
			public float Value;

			/// <summary>
			/// The sphere radius is fixed at 10 whatever the value; the value is stored separately.
			/// </summary>
			public Beacon2(Vector3 position, int kind, float value)
			{
				Sphere = new BoundingSphere(position, 10);
				Value = value;
				Kind = kind;
			}
		}

		private class BoundingSphereItem
		{
			public BoundingSphere Sphere;
		}

		private class BoundingBoxItem
		{
			public BoundingBox Box;
		}

		private struct Entity
		{
			public Vector3 Position;
			public string Data;
			public ushort Kind;
		}
	}
}
