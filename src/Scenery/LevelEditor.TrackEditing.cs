/*
 * Track-editing and editor-overlay helpers for a level editor. They work on shared lists held by
 * the class: rail nodes chained through NextId, track anchors chained through LinkedId, and
 * on-screen panels and buttons. New nodes and anchors are placed at the 3D cursor with
 * brushScale.Y as their heading, and the selection slots in channelVolumes and selectedIndices
 * decide what links to what. Length and grade helpers sample cubic Bezier curves through
 * GeometryUtil. The drawing methods run per frame and test the mouse position in anchor through
 * IsHit, comparing mouseState with previousMouseState so a click counts on the frame the button is
 * released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Simulation2;

namespace Scenery
{
	partial class LevelEditor
	{
        /// <summary>
        /// Returns the percentage grade between two points. Both the straight-line distance and the
        /// height change are divided by SimConstants.InchesPerMeter, then slope = rise / distance ×
        /// 100; a scaled distance of 20 with a rise of 1 gives 5. Direction doesn't matter because
        /// the rise is absolute, and coincident points return 0 before the division can happen.
        /// </summary>
        public float GetSegmentCost(Vector3 from, Vector3 to)
		{
			float distance = Vector3.Distance(from, to)/SimConstants.InchesPerMeter;
			if(distance == 0) return 0;
			float rise = Math.Abs(from.Y - to.Y)/SimConstants.InchesPerMeter;
		
			float slope = 100f/distance * rise;
            
			return slope;
		}
		
		/// <summary>
		/// Finds the first anchor whose Id matches and samples the curve from it, through its two
		/// control points, to the position of its LinkedId node at t steps of 0.05. It adds up the
		/// grade of each chord between samples and divides the sum by 20, so the result is an
		/// average grade rather than a length. An unknown id returns 0.
		/// </summary>
		public float GetCurveLength(int id)
		{
			Vector3 previous = new Vector3(0.0f);
			float total = 0;
			for(int i = 0; i < anchors2.Count(); i++)
			{
				Anchor point = anchors2[i];
				if(point.Id == id)
				{
					previous = point.Position;
					// Starting previous at the anchor position makes the first chord run from the
					// anchor to the t = 0 sample.
					for(float t = 0; t < 1.0f; t += 0.05f)
					{
						Vector3 sample = GeometryUtil.EvaluateBezier(t, point.Position, point.ControlA, point.ControlB, GetNodePosition(point.LinkedId));
						
						total += GetSegmentCost(previous, sample);
						previous = sample;
					}
					break;
				}
			}

			// Dividing by the nominal sample count turns the summed grades into a mean; for
			// example, 20 chords each at 3 give 60 / 20 = 3.
			return total/20;
		}
		
		/// <summary>
		/// Any axis character other than 'x' or 'y' gives a Z rotation; degrees are converted to
		/// radians before the matrix is built.
		/// </summary>
		public Matrix CreateAxisRotation(float degrees, char axis = 'y')
		{
		    if(axis == 'x') return Matrix.CreateRotationX(MathHelper.ToRadians(degrees));
			else if(axis == 'y') return Matrix.CreateRotationY(MathHelper.ToRadians(degrees));
			else return Matrix.CreateRotationZ(MathHelper.ToRadians(degrees));
		}

		/// <summary>
		/// Returns first − second wrapped into a half-turn range, for headings in degrees between 0
		/// and 360. With absolute set the result is the unsigned gap from 0 to 180; otherwise the
		/// sign is kept. Example: 10 and 350 give −340, wrapped to 20; 350 and 10 give 340, wrapped
		/// to −20, which absolute mode flips to 20.
		/// </summary>
		public float GetAngleDifference(float first, float second, bool absolute = true)
		{
			float difference = first - second;
			
			// A difference below −180 is wrapped by a full turn, and the result is already
			// positive, so it is not negated.
			if(difference < -180) difference += 360;  
			else if(difference < 0 && difference >= -180 && absolute) difference *= -1;  
			else if(difference > 180)
			{
				difference -= 360;
				if(absolute) difference *= -1;
			}
			
			return difference; 
		}

		/// <summary>
		/// Every effect of the mesh is cast to BasicEffect, so a mesh with another effect type
		/// throws InvalidCastException. Lighting values are taken from scene.Light only when
		/// lighting is true; when it is false, the effect keeps whatever lighting state it already
		/// had.
		/// </summary>
		public void DrawModel(ModelMesh mesh, Matrix view, Matrix projection, Matrix world, bool lighting)
		{
			foreach(BasicEffect effect in mesh.Effects)
			{
				if(lighting) 
				{
					effect.LightingEnabled = true; 
					effect.DirectionalLight0.Enabled = true; 
					effect.DirectionalLight0.Direction = scene.Light.smer;
					effect.DirectionalLight0.DiffuseColor = scene.Light.difuseV1; 
					effect.AmbientLightColor = scene.Light.barvaV1; 
				}
				effect.View = view;
				effect.Projection = projection;
				effect.World = world;
			}
			mesh.Draw(); 
		}

		/// <summary>
		/// channelVolumes acts as three selection slots: [0] the first pick, [1] the second pick
		/// and [2] the current candidate, with −1 meaning empty. With apply false, the candidate is
		/// refreshed to the nearest anchor within 60 units of the camera, skipping the anchor
		/// already in slot 0. With apply true, the candidate fills slot 0 if that slot is empty,
		/// otherwise slot 1.
		/// </summary>
		public void UpdateTrackSelection(bool apply)
		{
			if(apply)
			{
				if(channelVolumes[2] > -1)
				{
					if(channelVolumes[0] == -1) channelVolumes[0] = channelVolumes[2];
					else channelVolumes[1] = channelVolumes[2];
				}
			}
			else
			{
				// Y is zeroed on both sides, so the camera height doesn't change which anchor
				// counts as nearest.
				Vector3 cameraGround = new Vector3(cameraPosition2.X, 0, cameraPosition2.Z);
				float nearest = 60;
				channelVolumes[2] = -1;
				for(int i = 0; i < anchors2.Count(); i++)
				{
					Anchor point = anchors2[i];
					if(point.Id != channelVolumes[0])
					{
						float distance = Vector3.Distance(new Vector3(point.Position.X, 0, point.Position.Z), cameraGround);
						if(distance < nearest)
						{
							nearest = distance;
							channelVolumes[2] = point.Id;
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills the same first and second slots with the rail node nearest the 3D cursor, measured
		/// in full 3D and limited to 60 units. Nothing changes when no node is that close, and once
		/// slot 0 is set, later calls keep overwriting slot 1.
		/// </summary>
		public void SelectNearestNode()
		{
			float nearest = 60;
			int nearestId = -1;
			for(int i = 0; i < railNodes.Count(); i++)
			{
				Obstacle node = railNodes[i];
				float distance = Vector3.Distance(node.Position, scene.Camera.editor_poziceKurzoru);
				if(distance < nearest)
				{
					nearest = distance;
					nearestId = node.Id;
				}
			}
			
			if(nearestId == -1) return;
			if(channelVolumes[0] == -1) channelVolumes[0] = nearestId;
			else channelVolumes[1] = nearestId;
		}
		
		/// <summary>
		/// In mode 0, Length is recomputed for node nodeId and for its parent (the node whose
		/// NextId is nodeId), each measured from its own position and heading to target and
		/// targetAngle. Mode 1 recomputes every chained node (Interval &gt; −1) within 1000 units
		/// of target toward its NextId node, and mode 2 does the same for all chained nodes.
		/// Lengths are truncated to int, and any other mode does nothing.
		/// </summary>
		public void UpdateNodeDistances(int mode, Vector3 target, int nodeId = 0, float targetAngle = 0)
		{
			if(mode == 0) 
			{ 
				int parentId = GetParentId(nodeId);
				for(int i = 0; i < railNodes.Count; i++) if((railNodes[i].Id == parentId && railNodes[i].NextId == nodeId) || railNodes[i].Id == nodeId) railNodes[i].Length = (int)MeasureCurveLength(railNodes[i].Position, railNodes[i].Heading, target, targetAngle, 2); 
			}
			else if(mode == 1) 
			{
				for(int i = 0; i < railNodes.Count(); i++)
				{
					Obstacle node = railNodes[i];
					// A node whose NextId matches no node keeps its old Length; the inner scan
					// makes each pass O(n²) in the node count.
					if(node.Interval > -1 && Vector3.Distance(node.Position, target) < 1000)
					{
						for(int j = 0; j < railNodes.Count(); j++)
						{
							Obstacle next = railNodes[j];
							if(next.Id == node.NextId)
							{
								node.Length = (int)MeasureCurveLength(node.Position, node.Heading, next.Position, next.Heading, 2);
								break;
							}
						}
					}
					railNodes[i] = node;
				}
			}
			else if(mode == 2) 
			{
				for(int i = 0; i < railNodes.Count(); i++)
				{
					Obstacle node = railNodes[i];
					if(node.Interval > -1)
					{
						for(int j = 0; j < railNodes.Count(); j++)
						{
							Obstacle next = railNodes[j];
							if(next.Id == node.NextId)
							{
								node.Length = (int)MeasureCurveLength(node.Position, node.Heading, next.Position, next.Heading, 2);
								break;
							}
						}
					}
					railNodes[i] = node;
				}
			}
		}

		/// <summary>
		/// Snaps the cursor beside the nearest anchor that lies between 10 and 300 units away;
		/// anchors within 10 units are ignored, so an anchor under the cursor is not chosen. With
		/// none in range, brushScale is returned unchanged. Otherwise the cursor moves
		/// gravityStrength units to one side of the anchor's heading, and the method returns the
		/// anchor's rotation.
		/// </summary>
		public Vector3 MoveCursorToNearestPoint()
		{
			float nearest = 300;
			int nearestIndex = -1;
			for(int i = 0; i < anchors2.Count(); i++)
			{
				Anchor point = anchors2[i];
				float distance = Vector3.Distance(scene.Camera.editor_poziceKurzoru, point.Position);
				
				if(distance < nearest && distance > 10)
				{
					nearest = distance;
					nearestIndex = i;
				}
			}
			if(nearestIndex == -1) return brushScale;
			
			Anchor target = anchors2[nearestIndex];
			
			Vector3 cursor = GeometryUtil.MoveAlongHeading(target.Position, target.Rotation.Y - 90, gravityStrength);
			// The distance test uses the cursor before it is moved: if the first side lies more
			// than 280 units from it, the opposite side (heading + 90) is used instead.
			if(Vector3.Distance(cursor, scene.Camera.editor_poziceKurzoru) > 280)cursor = GeometryUtil.MoveAlongHeading(target.Position, target.Rotation.Y + 90, gravityStrength);
			scene.Camera.editor_poziceKurzoru = cursor;
			
			Vector3 rotation = target.Rotation;
			
			// Turns the anchor heading by 180° when it is more than 120° from brushScale.Y, so the
			// returned heading stays near the current one. Example: anchor 10 with brush 200 gives
			// a gap of 170, so the heading becomes 10 − 180 = −170, wrapped to 190.
			if(GetAngleDifference(rotation.Y, brushScale.Y) > 120) 
			{
				rotation.Y -= 180;
				if(rotation.Y < 0) rotation.Y += 360;
			}
			
			return rotation;
		}

		/// <summary>
		/// Returns the id of the first node whose NextId equals id, or 0 when none does, so 0 means
		/// either no parent or a parent whose id is 0.
		/// </summary>
		public int GetParentId(int id)
		{
			for(int i = 0; i < railNodes.Count(); i++) 
			{
				Obstacle node = railNodes[i];
				if(node.NextId == id)  return node.Id;
			}
			return 0;
		}

		/// <summary>
		/// Does the same lookup over anchors: it returns the first anchor whose LinkedId equals
		/// nextId, that is the point linking forward to it, or 0 when none does.
		/// </summary>
		public int GetPointIdByGroup(int nextId)
		{
			for(int i = 0; i < anchors2.Count(); i++) 
			{
				Anchor point = anchors2[i];
				if(point.LinkedId == nextId)  return point.Id;
			}
			return 0;
		}

		/// <summary>
		/// Returns the lowest non-negative id that no rail node uses, stepping past skipId.
		/// Example: with ids {0, 1, 3} and skipId 2, 0 and 1 are taken, 2 is skipped and 3 is
		/// taken, so 4 is returned. skipId is only checked after an increment, so a skipId of 0 is
		/// not skipped, and an empty list returns 0.
		/// </summary>
		private int FindFreeId2(int skipId = -1)
		{
			if(railNodes.Count == 0) return 0;
			int candidate = 0;
			bool taken = false;
			while(true)
			{
				for(int i = 0; i < railNodes.Count; i++)
				{
					Obstacle node = railNodes[i];
					if(node.Id == candidate) taken = true;
				}
				if(taken)
				{
					taken = false;
					candidate++;
					if(candidate == skipId) candidate++;
				}
				else return candidate;
			}
		}

		/// <summary>
		/// Returns the highest anchor Id, or 0 for an empty list; AddTrackPoint builds each new id
		/// by adding 1 to it.
		/// </summary>
		public ushort GetMaxPointId()
		{
			ushort maxId = 0;
			for(int i = 0; i < anchors2.Count(); i++) 
			{
				Anchor point = anchors2[i];
				if(point.Id > maxId)  maxId = point.Id;
			}
			return maxId;
		}

		/// <summary>
		/// Appends a rail node at the raised cursor, with its link fields set to −1 and its heading
		/// taken from brushScale.Y. If a node index is selected in selectedIndices[1], that node's
		/// NextId is pointed at the new node and the new node copies its speed limit. Otherwise the
		/// node starts a new chain with Interval 5 and speed limit 40.
		/// </summary>
		public void AddRailNode()
		{
			Obstacle node = new Obstacle();
			int id = FindFreeId2();
			node.Id = id;
			node.NextId = -1;
			node.LinkedId = -1;
			node.LinkedCount = 0;
			node.Interval = 0;
			node.StopId = -1;
			node.StopIndex = -1;
			node.SignalId = -1;
			node.CrossingId = -1;
			node.Level = 0;
			node.Tag = Resources.StringTable.Text48();
			node.IsTerminal = false;
			
			node.Position = scene.Camera.editor_poziceKurzoru;
			node.Position.Y += scene.Camera.editor_vyskaKurzorupevna;
			node.Heading = brushScale.Y;
			if(selectedIndices[1] > -1)
			{
				// selectedIndices[1] holds a list index, not an Id, so it must still refer to the
				// intended node when this runs.
				Obstacle previous = railNodes[selectedIndices[1]];
				previous.NextId = id;
				node.Interval = 0;
				node.SpeedLimit = previous.SpeedLimit;
				railNodes[selectedIndices[1]] = previous;
			}
            else
			{
				node.Interval = 5;
				node.SpeedLimit = 40; 
			}
			railNodes.Add(node);
				
			// Selecting the new node's index makes repeated calls extend a single chain.
			selectedIndices[1] = railNodes.Count() - 1; 
		}

		/// <summary>
		/// Anchors form chains in which each point's LinkedId is its own Id + 1, naming the point
		/// expected to follow. A non-continuing call places a point at the raised cursor and then
		/// recurses once with continuing and offset set, so a new track starts as a pair. Example:
		/// with max Id 7 the first point gets Id 8 linked to 9, and the recursive call creates Id
		/// 9, finds 8 as its predecessor and places 9 forty units ahead.
		/// </summary>
		public void AddTrackPoint(bool continuing, bool offset = false)
		{
			Anchor point = new Anchor();
			ushort id = GetMaxPointId();
			id++;
			point.Id = id;
			int nextId = id+1;
			point.LinkedId = nextId;
			point.Kind = 1;
			point.IsSelected = false;
			
			if(continuing) 
			{
				// Finds the point that links forward to this id; if none exists, no match is found
				// and the new point keeps its default position and rotation.
				int previousId = GetPointIdByGroup((int)id);
				for(int i = 0; i < anchors2.Count(); i++) 
				{
					Anchor previous = anchors2[i];
					if(previous.Id == previousId)
					{
						if(offset)
						{
							// Offset placement starts from the unraised cursor and then moves the
							// cursor onto the new point, so further offset calls advance 40 units
							// at a time along brushScale.Y.
							point.Position = GeometryUtil.MoveAlongHeading(scene.Camera.editor_poziceKurzoru, brushScale.Y, 40);
							point.Rotation.Y = brushScale.Y;
							scene.Camera.editor_poziceKurzoru = point.Position;
						}
						else
						{
							point.Position = scene.Camera.editor_poziceKurzoru;
							point.Position.Y += scene.Camera.editor_vyskaKurzorupevna;
							// This branch copies the whole brushScale vector as the rotation,
							// while the other branches set only Y.
							point.Rotation = brushScale;
						}
						break;
					}
				}
			}
			else
			{
				point.Position = scene.Camera.editor_poziceKurzoru;
				point.Position.Y += scene.Camera.editor_vyskaKurzorupevna;
				point.Rotation.Y = brushScale.Y;
			}
			anchors2.Add(point);

			if(!continuing)
			{
				AddTrackPoint(true, true);
			} 
		}
		
		/// <summary>
		/// Measures a cubic Bezier from start to end. Its handles are placed with
		/// GeometryUtil.MoveAlongHeading, distance/divisor from start at startAngle and
		/// distance/divisor from end at endAngle − 180. The length is the sum of chords over 2000
		/// samples of t. Example: points 100 apart with divisor 2 get handles 50 units long.
		/// </summary>
		public float MeasureCurveLength(Vector3 start, float startAngle, Vector3 end, float endAngle, float divisor = 2)
		{
			float handleLength = 0;
			
			handleLength = Vector3.Distance(start, end) / divisor;
			Vector3 startHandle = GeometryUtil.MoveAlongHeading(start, startAngle, handleLength);
			Vector3 endHandle = GeometryUtil.MoveAlongHeading(end, endAngle - 180, handleLength);
			
			Vector3 current = start;
			Vector3 previous = current;
			float length = 0;
			
			for(float t = 0; t < 1; t += 0.0005f)
			{
				current = GeometryUtil.EvaluateBezier(t, start, startHandle, endHandle, end);
				length += Vector3.Distance(previous, current);
				previous = current;
			}
			
			return length;
		}
		
		/// <summary>
		/// Works on the ground plane only and returns 0 for heading changes under 1° or of 110° and
		/// more. Otherwise both points step sideways together (heading ∓ 90°, with the side set by
		/// the sign of the change) until their separation starts growing again. The distance walked
		/// from the original start is converted with SimConstants.InchesPerMeter, rounded to 0.1
		/// and returned.
		/// </summary>
		public float MeasureTurnDistance(Vector3 start, float startAngle, Vector3 end, float endAngle)
		{
			start.Y = 0;
			end.Y = 0;
			float difference = GetAngleDifference(startAngle, endAngle, false);
			// The large starting value means the first step cannot end the search.
			float previousDistance = 50000;
			if(difference < 1 && difference > -1) return 0;
			else if(difference > -110 && difference < 110)
			{
                Vector3 origin = start;
				bool searching = true; 
				int step = 3;
				while(searching)
				{
					if(difference > 0)
					{
						start = GeometryUtil.MoveAlongHeading(start, startAngle-90, step);
						end = GeometryUtil.MoveAlongHeading(end, endAngle-90, step);
					}
					else if(difference < 0)
					{
						start = GeometryUtil.MoveAlongHeading(start, startAngle+90, step);
						end = GeometryUtil.MoveAlongHeading(end, endAngle+90, step);
					}
					
					float distance = Vector3.Distance(start, end);
					if(distance > previousDistance)
					{
						searching = false;
					}
					previousDistance = distance;

					// Step size follows the gap: 80 while the points are over 800 apart, 20 over
					// 200, and 3 when close, so the search moves fast when far away and finely
					// near the closest approach.
					if(distance > 800) step = 80;
					else if(distance > 200) step = 20;
					else  step = 3;
				}
				
				return (float)Math.Round(Vector3.Distance(origin, start) / SimConstants.InchesPerMeter, 1);
				
			}
			else return 0; 
		}
		
		/// <summary>
		/// Draws the text of each billboard within 2000 units of the cursor. The world matrix
		/// applies the billboard's transform, turns it about Y to the bearing from the billboard to
		/// the camera, then translates it to the billboard's position. Each label gets its own
		/// Begin/End because the shared basicEffect's World changes per label. DepthRead lets scene
		/// geometry hide labels without the labels writing depth, and CullNone keeps text visible
		/// from either side.
		/// </summary>
		public void DrawLabels()
		{
			basicEffect.View = scene.Camera.MaticeView();
			basicEffect.Projection = scene.Camera.MaticeProjection();
			
			for(ushort i = 0; i < billboards.Count; i++)
			{
				Billboard billboard = billboards[i];
				
				if(Vector3.Distance(billboard.Position, scene.Camera.editor_poziceKurzoru) < 2000)
				{
					basicEffect.World = billboard.Transform * Matrix.CreateRotationY(MathHelper.ToRadians(GeometryUtil.ComputeBearing(billboard.Position, scene.Camera.PoziceKamery()))) * Matrix.CreateTranslation(billboard.Position);
					spriteBatch.Begin(SpriteSortMode.Deferred, null, null, DepthStencilState.DepthRead, RasterizerState.CullNone, basicEffect);
					spriteBatch.DrawString(font, billboard.Text, Vector2.Zero,  Color.White, 0, billboard.Origin, 1, SpriteEffects.None, 0);
					spriteBatch.End();
				}
			}
		}

		/// <summary>
		/// Each visible panel has a 25-pixel title bar with two 15×15 buttons: one at Width − 40
		/// that toggles IsCollapsed, and one at Width − 20 that calls SetToggleState(panel.Id,
		/// false). Holding the mouse on the title bar away from those buttons drags the panel, and
		/// MoveButtons realigns its buttons. The body is drawn from panel.Layout, whose items are
		/// split by '_' and fields by '|'. The first field names the item kind, and coordinates are
		/// offset by (10, 30) to clear the bar.
		/// </summary>
		public void DrawPanels()
		{
			for(int i = 0; i < panels.Count(); i++)
			{
				Panel panel = panels[i];
				
				if(panel.IsVisible)
				{
					if(IsHit(panel.Position, panel.Width, 25, 2)) 
					{
						if(!IsHit(panel.Position + new Vector2(panel.Width - 40, 5), 15, 15, 0) && !IsHit(panel.Position + new Vector2(panel.Width - 20, 5), 15, 15, 0))
						{
							Vector2 previousMouse = new Vector2(previousMouseState.X, previousMouseState.Y);
							
							// anchor minus the previous mouse position is the movement since the
							// last frame; for example, a change from (100, 50) to (104, 48) shifts
							// the panel by (4, −2).
							panel.Position += anchor - previousMouse;
							
							MoveButtons(panel.Position, panel.Layout);
						}
					}
					if(IsHit(panel.Position + new Vector2(panel.Width - 40, 5), 15, 15, 1)) 
					{
						if(panel.IsCollapsed)
						{
							panel.IsCollapsed = false;
							
							// Panel highlights use the key −2 − Id, so panel 0 maps to −2 and
							// panel 3 maps to −5.
							SetLabelHighlight(-2-panel.Id);
						}
						else
						{
							panel.IsCollapsed = true;
							
							SetLabelHighlight(-2-panel.Id, false);
						}
					}
					// On the frame this button fires, the panel is not drawn, and the store back
					// into panels at the end of the else branch is skipped, so drag or collapse
					// changes from that frame are not kept.
					if(IsHit(panel.Position + new Vector2(panel.Width - 20, 5), 15, 15, 1))
					{
						SetToggleState(panel.Id, false);
					}
					else
					{ 
						spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], panel.Position, new Rectangle(0, 0, panel.Width, 25), colors[0]);
						spriteBatch.DrawString(hudFont, panel.Title, panel.Position+new Vector2(10, 4), Color.White);
						spriteBatch.Draw(textures2[Resources.StringTable.LookupString871()], panel.Position + new Vector2(panel.Width - 40, 5), null, colors[2]);
						spriteBatch.Draw(textures2[Resources.StringTable.LookupString867()], panel.Position + new Vector2(panel.Width - 20, 5), null, colors[2]);
						
						if(!panel.IsCollapsed)
						{
							spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], panel.Position + new Vector2(0, 25), new Rectangle(0, 0, panel.Width, panel.Height), colors[1]);
							
							string[] items = panel.Layout.Split('_');
							foreach(string item in items)
							{
								string[] parts = item.Split('|');
								if(parts[0] == Resources.StringTable.Text94())
								{
									if(parts[1] == Resources.StringTable.Text404())
									{
										// Joins fieldValues[0] to fieldValues[3], adding the
										// separator entry only once joined differs from its
										// starting string.
										string joined = Resources.StringTable.Text48();
										for(int k = 0; k < 4; k++)
										{
											if(joined != Resources.StringTable.Text48()) joined += Resources.StringTable.Text343();
										 	joined += fieldValues[k];
										}
										spriteBatch.DrawString(font, joined, panel.Position + new Vector2(Convert.ToInt16(parts[2]) + 10, Convert.ToInt16(parts[3]) + 30), Color.White);
									}																																																	
									else  spriteBatch.DrawString(font, fieldValues[Convert.ToInt16(parts[1])], panel.Position+new Vector2(Convert.ToInt16(parts[2])+10, Convert.ToInt16(parts[3])+30), Color.White);
								}
								else if(parts[0] == Resources.StringTable.GetString529()) spriteBatch.DrawString(font, parts[1], panel.Position+new Vector2(Convert.ToInt16(parts[2])+10, Convert.ToInt16(parts[3])+30), Color.White);
								else if(parts[0] == Resources.StringTable.GetString530())
								{
									// The caption at index parts[2] is parsed as a number for
									// every item of this kind, before the sub-kind is checked, so
									// that caption must hold numeric text or Convert.ToInt16
									// throws.
									short fieldId = Convert.ToInt16(captions[Convert.ToInt16(parts[2])]);
									if(parts[1] == Resources.StringTable.Text404()) spriteBatch.DrawString(font, captions[Convert.ToInt16(parts[2])], panel.Position + new Vector2(Convert.ToInt16(parts[3])+10, Convert.ToInt16(parts[4])+30), Color.White);                                   
									else if(parts[1] == Resources.StringTable.Text94()) spriteBatch.DrawString(font, hints[Convert.ToInt16(parts[2])], panel.Position+new Vector2(Convert.ToInt16(parts[3])+10, Convert.ToInt16(parts[4])+30), Color.White);
									else if(parts[1] == Resources.StringTable.GetString529())
									{
										// The caret is drawn only for the field whose number
										// equals activeField, while caretVisible is set and
										// caretTimer > 0. Removing everything from caretPosition
										// onward leaves the text before the caret, whose measured
										// width gives the caret's x. caretPosition must lie within
										// 0..Length.
										if(fieldId == activeField && caretVisible && caretTimer > 0)
										{
											string caretText = editTexts[Convert.ToInt16(parts[2])];
											caretText = caretText.Remove(caretPosition, caretText.Length - caretPosition);
											float caretX = font.MeasureString(caretText).X;
											spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], panel.Position + new Vector2(Convert.ToInt16(parts[3]) + 10+caretX, Convert.ToInt16(parts[4])+30), new Rectangle(0, 0, 1, 15), Color.White);
										}
										spriteBatch.DrawString(font, editTexts[Convert.ToInt16(parts[2])], panel.Position + new Vector2(Convert.ToInt16(parts[3])+10, Convert.ToInt16(parts[4])+30), Color.White);
									}
									else if(parts[1] == Resources.StringTable.GetString530()) spriteBatch.DrawString(font, extraTexts[Convert.ToInt16(parts[2])], panel.Position + new Vector2(Convert.ToInt16(parts[3])+10, Convert.ToInt16(parts[4])+30), Color.White);
									else if(parts[1] == Resources.StringTable.GetString531()) spriteBatch.DrawString(font, errors[Convert.ToInt16(parts[2])], panel.Position + new Vector2(Convert.ToInt16(parts[3])+10, Convert.ToInt16(parts[4])+30), Color.White);
								}
								else if(parts[0] == Resources.StringTable.GetString531()) spriteBatch.DrawString(hudFont, parts[1], panel.Position+new Vector2(Convert.ToInt16(parts[2])+10, Convert.ToInt16(parts[3])+30), Color.White);
								else if(parts[0] == Resources.StringTable.GetString532()) spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], panel.Position + new Vector2(Convert.ToInt16(parts[1]) + 10, Convert.ToInt16(parts[2])+30), new Rectangle(0, 0, Convert.ToInt16(parts[3]), Convert.ToInt16(parts[4])), colors[Convert.ToInt16(parts[5])]);
								else if(parts[0] == Resources.StringTable.GetString533())
								{
									// Annotation items draw a 1×15 caret in the text line of
									// annotations[activeItem] chosen by editMode 1 to 4, placed
									// the same way, and then always draw their own text from
									// parts[2].
									if(caretTimer > 0)
									{
										if(parts[1] == Resources.StringTable.Text404())
										{
											
										}
										else if(parts[1] == Resources.StringTable.Text94() && editMode == 1)
										{
											string firstLine = annotations[activeItem].FirstText;
											firstLine = firstLine.Remove(caretPosition, firstLine.Length - caretPosition);
											float firstX = font.MeasureString(firstLine).X;
											spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], panel.Position + new Vector2(Convert.ToInt16(parts[3]) + 10+firstX, Convert.ToInt16(parts[4])+30), new Rectangle(0, 0, 1, 15), Color.White);
										}
										else if(parts[1] == Resources.StringTable.GetString529() && editMode == 2)
										{
											string secondLine = annotations[activeItem].SecondText;
											secondLine = secondLine.Remove(caretPosition, secondLine.Length - caretPosition);
											float secondX = font.MeasureString(secondLine).X;
											spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], panel.Position + new Vector2(Convert.ToInt16(parts[3]) + 10+secondX, Convert.ToInt16(parts[4])+30), new Rectangle(0, 0, 1, 15), Color.White);
										}
										else if(parts[1] == Resources.StringTable.GetString530() && editMode == 3)
										{
											string thirdLine = annotations[activeItem].ThirdText;
											thirdLine = thirdLine.Remove(caretPosition, thirdLine.Length - caretPosition);
											float thirdX = font.MeasureString(thirdLine).X;
											spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], panel.Position + new Vector2(Convert.ToInt16(parts[3]) + 10+thirdX, Convert.ToInt16(parts[4])+30), new Rectangle(0, 0, 1, 15), Color.White);
										}
										else if(parts[1] == Resources.StringTable.GetString531() && editMode == 4)
										{
											string fourthLine = annotations[activeItem].FourthText;
											fourthLine = fourthLine.Remove(caretPosition, fourthLine.Length - caretPosition);
											float fourthX = font.MeasureString(fourthLine).X;
											spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], panel.Position + new Vector2(Convert.ToInt16(parts[3]) + 10+fourthX, Convert.ToInt16(parts[4])+30), new Rectangle(0, 0, 1, 15), Color.White);
										}
									}
									spriteBatch.DrawString(font, parts[2], panel.Position + new Vector2(Convert.ToInt16(parts[3])+10, Convert.ToInt16(parts[4])+30), Color.White);
								}
							}
                            
						}
						panels[i] = panel;
					}
				}
			}
		}

		/// <summary>
		/// Buttons are handled from last to first each frame. A button counts as hovered when the
		/// mouse is within its height plus Expansion; hovering sets colour 1, restarts HoverTimer
		/// at 15 frames and calls SetLabelHighlight. Ungrouped buttons (GroupIndex −1) supply the
		/// tooltip, grouped ones clear their group's highlights, and a release passes the whole
		/// command string to ProcessCommand.
		/// </summary>
		public void DrawButtons()
		{
			fieldValues[2] = Resources.StringTable.Text404();
			
			string tooltip = Resources.StringTable.Text48();
			maxOffset = -1;
			ushort colorIndex = 0;
			for(int i = buttons.Count - 1; i >= 0; i--)
			{
				Button button = buttons[i];
				colorIndex = 0;
				// Command fields are separated by '='; a leading '0' marks a button whose second
				// field is compared with currentMode.ToString().
				if(button.Command[0] == '0')
				{
					string[] modeParts = button.Command.Split('=');
					if(modeParts[1] == currentMode.ToString()) colorIndex = 3;
				}
				
				if(button.IsVisible && IsHit(button.Position, button.Width, (int)(button.Height + button.Expansion)))
				{
					if(button.Command[0] == '8')
					{
						string[] offsetParts = button.Command.Split('=');
						// maxOffset is reset to −1 at the start of each call and set again only
						// while a matching command that starts with '8' is hovered.
						if(offsetParts[1] == Resources.StringTable.LookupString1515()) maxOffset = Convert.ToInt16(offsetParts[2]);
					}
					colorIndex = 1;
					
					button.HoverTimer = 15f;
					
					SetLabelHighlight(button.Id);
					
					if(button.GroupIndex == -1)
					{
						tooltip = button.Text;
					}
					else if(button.GroupIndex > -1)
					{
						ClearHighlights(button.GroupIndex);
					}
					
					if(mouseState.LeftButton == ButtonState.Released && previousMouseState.LeftButton == ButtonState.Pressed)
					{
						string[] commandParts = button.Command.Split('=');
						ProcessCommand(button.Command);
						
						// For the listed commands the method returns straight after
						// ProcessCommand, so the remaining buttons are not processed or drawn this
						// frame and this button's changes are not stored back.
						if(commandParts[0] == Resources.StringTable.GetString535() && (commandParts[1] == Resources.StringTable.LookupString1516() || commandParts[1] == Resources.StringTable.LookupString1517() || commandParts[1] == Resources.StringTable.LookupString1518() || commandParts[1] == Resources.StringTable.LookupString1519() || commandParts[1] == Resources.StringTable.LookupString1520() || commandParts[1] == Resources.StringTable.LookupString1666() || commandParts[1] == Resources.StringTable.LookupString1676())) return; 
					}
				}

				// While the timer runs, an ungrouped button's Expansion grows by 3 per frame up to
				// 15, which takes five frames. Once the timer reaches 0, the highlight is cleared
				// and Expansion shrinks by 3 per frame.
				if(button.HoverTimer > 0)
				{
					button.HoverTimer --;
					if(button.Expansion < 15f && button.GroupIndex == -1) button.Expansion += 3f;
				}
				else
				{
					SetLabelHighlight(button.Id, false);
					if(button.Expansion > 0) button.Expansion -= 3f;
					else button.Expansion = 0;
				}
				
				if(button.IsVisible)
				{
					if(button.Command[0] == '0')
					{
						string[] modeParts = button.Command.Split('=');
						if(modeParts[1] == currentMode.ToString()) colorIndex = 7;
					}
					spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], button.Position, new Rectangle(0, 0, button.Width, button.Height + (int)button.Expansion), colors[colorIndex]);
					if(button.Icon != Resources.StringTable.Text48())
					{
						// Centres the icon using integer halves: a 40-wide button with a 16-wide
						// icon gives 20 − 8 = 12.
						int iconX = button.Width/2 - textures2[button.Icon].Width/2;
						int iconY = button.Height/2 - textures2[button.Icon].Height/2;
						spriteBatch.Draw(textures2[button.Icon], new Vector2(button.Position.X + iconX, button.Position.Y + iconY), Color.White);
					}
					else spriteBatch.DrawString(font, button.Text, button.Position + button.TextOffset, Color.White);
					if(tooltip != Resources.StringTable.Text48()) spriteBatch.DrawString(font, tooltip, anchor+new Vector2(20), Color.White);
				}
				buttons[i] = button;
			}
		}

		/// <summary>
		/// Zeroing HoverTimer makes the next DrawButtons pass start shrinking every expansion and
		/// clearing each highlight.
		/// </summary>
		public void ResetButtonTimers()
		{
			for(int i = 0; i < buttons.Count; i++)
			{
				Button button = buttons[i];
				button.HoverTimer = 0;
				buttons[i] = button;
			}
		}
		
		/// <summary>
		/// Tests whether anchor lies inside the rectangle, with strict bounds so the edges don't
		/// count. Any point inside sets hovered, whatever the trigger. Trigger 0 accepts any hover,
		/// 1 only the frame the left button is released after being pressed, and 2 only while it is
		/// held; other values never return true.
		/// </summary>
		public bool IsHit(Vector2 position, int width, int height, ushort trigger = 0)
		{
			if(position.X < anchor.X && position.X + width > anchor.X && position.Y < anchor.Y && position.Y + height > anchor.Y)
			{
				hovered = true;
				
				if(trigger == 0) return true;
				if(trigger == 1 && mouseState.LeftButton == ButtonState.Released && previousMouseState.LeftButton == ButtonState.Pressed) return true;
				if(trigger == 2 && mouseState.LeftButton == ButtonState.Pressed) return true;
			}
			return false;
		}

		/// <summary>
		/// Repositions the buttons listed in a panel layout. For items of the matching kind,
		/// parts[1] is the button id and parts[7] and parts[8] its offset, so such items need at
		/// least nine fields. 25 is added to Y to clear the title bar, and every button with that
		/// id is moved.
		/// </summary>
		public void MoveButtons(Vector2 origin, string layout)
		{
			string[] items = layout.Split('_');
			foreach(string item in items)
			{
				string[] parts = item.Split('|');
				if(parts[0] == Resources.StringTable.Text404())
				{
					for(int i = 0; i < buttons.Count; i++)
					{
						if(buttons[i].Id == Convert.ToInt16(parts[1]))
						{
							Button button = buttons[i];
							button.Position.X = origin.X + Convert.ToInt16(parts[7]);
							button.Position.Y = origin.Y + Convert.ToInt16(parts[8])+25;
							buttons[i] = button;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets Icon on the first button with the given id, and an unknown id changes nothing.
		/// Passing the string that DrawButtons compares Icon with, Resources.StringTable.Text48(),
		/// makes DrawButtons draw Text instead.
		/// </summary>
		public void SetButtonText(int id, string icon)
		{
			for(int i = 0; i < buttons.Count; i++)
			{
				if(buttons[i].Id == id)
				{
					Button button = buttons[i];
					button.Icon = icon;
					buttons[i] = button;
					return;
				}
			}
		}

		/// <summary>
		/// Picks segment index + 1 of a ':'-separated path, wrapping the last index round to
		/// segment 0. Example: for "p:q:r", index 0 gives "q", 1 gives "r" and 2 gives "p". A
		/// segment starting with a, b, c or d is replaced by one fixed string-table entry. An empty
		/// chosen segment makes segment[0] throw, and so does an index beyond the last.
		/// </summary>
		public string GetPathSegment(string path, ushort index)
		{
			string[] segments = path.Split(':');
			string segment = Resources.StringTable.Text48();
			if(segments.Count()-1 == index) segment = segments[0];
			else segment = segments[index + 1];
			if(segment[0] == 'a' || segment[0] == 'b' || segment[0] == 'c' || segment[0] == 'd') return Resources.StringTable.LookupString1521();
			else return segment;
		}
	}
}
