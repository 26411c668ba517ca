/*
 * Provides the editor's level operations: remapping block states, computing cluster costs and
 * slope factors, building and removing UI panels with their buttons, drawing models with highlight
 * lighting, and turning editor collections into text for saving. Panels and buttons are linked by
 * id: buttons grouped under GroupIndex -2 - p belong to panel p, and SetToggleState, RemoveWidget
 * and SetLabelHighlight all use that mapping. SerializeNodes prunes dangling node, link, cable and
 * constraint references before formatting, and the save methods raise IsSaving only around their
 * writes. LoadModel picks currentLineIndex, and SaveLevelText later rewrites only that line.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Scenery
{
	internal partial class LevelEditor
	{
		/// <summary>
		/// Sets State on every block in cluster groupId, remapping the requested state by Style.
		/// Style 8 gets 0 for state 0 and 2 for any higher state. For other styles, state 1 becomes
		/// 1 below Style 5 and 2 otherwise, state 3 becomes 3 below Style 5 and 0 otherwise, and
		/// any other state is copied as given. Example: state 3 on a Style 6 block stores 0.
		/// </summary>
		public void ApplyVariant(ushort groupId, ushort state, short variant = -1)
		{
			for (int index = 0; index < blocks.Count; index++)
			{
				Block block = blocks[index];
				// The default variant of -1, or any negative value, leaves Variant untouched;
				// other values are cast to ushort.
				if (variant > -1)
				{
					block.Variant = (ushort)variant;
				}
				if (block.ClusterId == groupId)
				{
					if (block.Style == 8)
					{
						if (state == 0)
						{
							block.State = 0;
						}
						else if (state >= 1)
						{
							block.State = 2;
						}
					}
					else if (state == 1)
					{
						if (block.Style < 5)
						{
							block.State = 1;
						}
						else
						{
							block.State = 2;
						}
					}
					else if (state == 3)
					{
						if (block.Style < 5)
						{
							block.State = 3;
						}
						else
						{
							block.State = 0;
						}
					}
					else
					{
						block.State = state;
					}
					blocks[index] = block;
				}
			}
		}

		/// <summary>
		/// Returns the largest summed cost among clusters anchored at clusterId and also leaves it
		/// in loadedCount. Each matching cluster whose Pattern isn't Text48 is first cleaned and
		/// stored back, then scored from the cleaned pattern. The result is 0 when no cluster
		/// matches or none scores.
		/// </summary>
		public ushort MeasureRouteCost(short clusterId)
		{
			// loadedCount is reset so that only clusters seen in this call count toward the
			// maximum.
			loadedCount = 0;
			for (int index = 0; index < clusters.Count; index++)
			{
				Cluster cluster = clusters[index];
				if (cluster.AnchorId == clusterId)
				{
					if (cluster.Pattern != Resources.StringTable.Text48())
					{
						ushort cost = 0;
						string[] parts = cluster.Pattern.Split(':');
						// The pattern is rebuilt from scratch from its ':'-split parts, dropping
						// parts equal to Text48 or Text249. The first kept part gets no Text405
						// prefix because the rebuilt pattern still equals Text48 at that point.
						cluster.Pattern = Resources.StringTable.Text48();
						string[] originalParts = parts;
						foreach (string part in originalParts)
						{
							if (part != Resources.StringTable.Text48() && part != Resources.StringTable.Text249())
							{
								if (cluster.Pattern != Resources.StringTable.Text48())
								{
									cluster.Pattern += Resources.StringTable.Text405();
								}
								cluster.Pattern += part;
							}
						}
						clusters[index] = cluster;
						// The cost pass reads only this re-split, cleaned version of the pattern.
						parts = cluster.Pattern.Split(':');
						string[] cleanedParts = parts;
						foreach (string entry in cleanedParts)
						{
							// Empty entries and entries starting with a, b, c or d are skipped.
							// Every other entry must parse as a 16-bit integer, or Convert.ToInt16
							// throws.
							if (entry.Length > 0 && entry[0] != 'a' && entry[0] != 'b' && entry[0] != 'c' && entry[0] != 'd')
							{
								if (entry.Contains(","))
								{
									string[] values = entry.Split(',');
									// Only the number before the first comma counts. Math.Abs
									// throws OverflowException for -32768, and a sum past 65535
									// wraps in the ushort. Example: entries "12,4" and "-7" add 12
									// + 7 = 19.
									cost += (ushort)Math.Abs(Convert.ToInt16(values[0]));
								}
								else if (parts[0] != Resources.StringTable.Text48())
								{
									cost += (ushort)Math.Abs(Convert.ToInt16(entry));
								}
							}
						}
						if (cost > loadedCount)
						{
							loadedCount = cost;
						}
					}
				}
			}
			return loadedCount;
		}

		/// <summary>
		/// Returns a signed factor from the height difference over the 3D distance: negative when
		/// from is higher than to, positive when from is lower, and 0 when the heights are equal.
		/// Equal heights skip the division, so identical points never divide by zero. The magnitude
		/// is 1127.6641 × |Δy| / (distance × 19.68). Example: a distance of 100 with a drop of 10
		/// gives 11.2766 × 10 / 19.68 ≈ -5.73.
		/// </summary>
		public float GetSlopeFactor(Vector3 from, Vector3 to)
		{
			float distance = Vector3.Distance(from, to);
			float factor = 0f;
			if (from.Y > to.Y)
			{
				factor = 1127.6641f / distance * -1f * Math.Abs(from.Y - to.Y) / 19.68f;
			}
			else if (from.Y < to.Y)
			{
				factor = 1127.6641f / distance * Math.Abs(from.Y - to.Y) / 19.68f;
			}
			return factor;
		}

		/// <summary>
		/// Shows or hides the first panel whose Id matches, and sets IsVisible on the buttons tied
		/// to it. Showing a panel also uncollapses it, while hiding it leaves IsCollapsed as it
		/// was. Hiding panel 10 additionally zeroes the five anchors, resets firstCell and sets
		/// currentTool to Mode4.
		/// </summary>
		public void SetToggleState(int panelId, bool enabled)
		{
			if (panelId == 10 && !enabled)
			{
				// This assumes anchors holds at least five entries.
				for (ushort anchorIndex = 0; anchorIndex < 5; anchorIndex++)
				{
					anchors[anchorIndex] = Vector3.Zero;
				}
				firstCell = 0;
				currentTool = CameraMode.Mode4;
			}
			for (int index = 0; index < panels.Count(); index++)
			{
				Panel panel = panels[index];
				if (panel.Id == panelId)
				{
					if (enabled)
					{
						panel.IsCollapsed = false;
					}
					panel.IsVisible = enabled;
					panels[index] = panel;
					break;
				}
			}
			// Buttons owned by panel p carry GroupIndex -2 - p; for example, panel 4 maps to -6.
			// Passing true as setEnabled makes the call toggle IsVisible rather than HoverTimer.
			SetLabelHighlight(-2 - panelId, enabled, true);
		}

		/// <summary>
		/// Sets HoverTimer to 15 on the button with buttonId, then follows that button's GroupIndex
		/// to its parent and repeats. The walk marks the whole chain up to a button whose
		/// GroupIndex is negative, where the search stops.
		/// </summary>
		public void ClearHighlights(int buttonId)
		{
			bool searching = true;
			while (searching)
			{
				for (int index = 0; index < buttons.Count; index++)
				{
					if (buttons[index].Id == buttonId)
					{
						Button button = buttons[index];
						button.HoverTimer = 15f;
						buttons[index] = button;
						// Because buttonId changes inside the for loop, the new id can already
						// match buttons later in the same pass.
						if (buttons[index].GroupIndex > -1)
						{
							buttonId = buttons[index].GroupIndex;
						}
						else
						{
							searching = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a panel plus the buttons described by layout, and appends the panel last. The
		/// width is padded by 25 before use. An id of -1 takes panels.Count() as the id, and left
		/// or top of -1 centres the panel on screen. The layout is split on '_' into entries and
		/// each entry on '|' into fields. Text404 entries become buttons through AddLabel, while
		/// Text94 and GetString529 entries are appended to panel.Layout, joined by Mr.
		/// </summary>
		public void AddWidget(int width, int height, string title, bool enabled, string layout, int left = -1, int top = -1, int id = -1)
		{
			width += 25;
			Panel panel = default(Panel);
			panel.IsVisible = enabled;
			if (id == -1)
			{
				panel.Id = panels.Count();
			}
			else
			{
				panel.Id = id;
			}
			panel.IsCollapsed = false;
			panel.Width = width;
			panel.Height = height;
			panel.Title = title;
			panel.Kind = 0;
			if (left == -1)
			{
				// Centring uses the padded width. Example: screenWidth 1280 and width 200 (225
				// after padding) give X = 640 - 112 = 528, because 225 / 2 is integer division.
				panel.Position.X = screenWidth / 2 - width / 2;
			}
			else
			{
				panel.Position.X = left;
			}
			if (top == -1)
			{
				panel.Position.Y = screenHeight / 2 - height / 2;
			}
			else
			{
				panel.Position.Y = top;
			}
			panel.Layout = layout;
			string[] entries = layout.Split('_');
			string[] array = entries;
			foreach (string entry in array)
			{
				string[] fields = entry.Split('|');
				if (fields[0] == Resources.StringTable.Text404())
				{
					// A Text404 entry needs 11 fields: id, parent id, text, tooltip, action, kind,
					// x and y offsets from the panel, width and height. The y offset gets an extra
					// 25. A non-numeric value in any numeric field makes Convert.ToInt16 throw.
					AddLabel(Convert.ToInt16(fields[1]), Convert.ToInt16(fields[2]), fields[3], (int)panel.Position.X + Convert.ToInt16(fields[7]), (int)panel.Position.Y + Convert.ToInt16(fields[8]) + 25, Convert.ToInt16(fields[9]), Convert.ToInt16(fields[10]), fields[5], fields[4], Convert.ToInt16(fields[6]), enabled);
				}
				else if (fields[0] == Resources.StringTable.Text94())
				{
					if (panel.Layout != Resources.StringTable.Text48())
					{
						panel.Layout += Resources.StringTable.Mr();
					}
					panel.Layout += entry;
				}
				else if (fields[0] == Resources.StringTable.GetString529())
				{
					if (panel.Layout != Resources.StringTable.Text48())
					{
						panel.Layout += Resources.StringTable.Mr();
					}
					panel.Layout += entry;
				}
			}
			panels.Add(panel);
		}

		/// <summary>
		/// Removes the last panel whose Id matches and every button whose GroupIndex is -2 -
		/// panelId. It returns the removed panel's position, or (0,0) when no panel matched;
		/// buttons are removed either way. Both loops run backwards so that RemoveAt doesn't shift
		/// entries not yet visited.
		/// </summary>
		public Vector2 RemoveWidget(int panelId)
		{
			Vector2 position = default(Vector2);
			for (int index = panels.Count() - 1; index >= 0; index--)
			{
				Panel panel = panels[index];
				if (panel.Id == panelId)
				{
					position = panel.Position;
					panels.RemoveAt(index);
					break;
				}
			}
			panelId = -2 - panelId;
			for (int buttonIndex = buttons.Count - 1; buttonIndex >= 0; buttonIndex--)
			{
				if (buttons[buttonIndex].GroupIndex == panelId)
				{
					buttons.RemoveAt(buttonIndex);
				}
			}
			return position;
		}

		/// <summary>
		/// Updates every button whose GroupIndex or Id equals id, so one call reaches a group's
		/// members and a button with that id. With setEnabled, value sets IsVisible; otherwise
		/// value sets HoverTimer to 15 or 0.
		/// </summary>
		public void SetLabelHighlight(int id, bool value = true, bool setEnabled = true)
		{
			for (int index = 0; index < buttons.Count(); index++)
			{
				if (buttons[index].GroupIndex == id || buttons[index].Id == id)
				{
					Button button = buttons[index];
					if (setEnabled)
					{
						button.IsVisible = value;
					}
					else
					{
						button.HoverTimer = value ? 15f : 0f;
					}
					buttons[index] = button;
				}
			}
		}

		/// <summary>
		/// Appends a button with the given id, group, position, size and kind. The parameters land
		/// in differently named fields: text goes to Command, action to Text and tooltip to Icon.
		/// TextOffset is fixed at (10, 5), and Expansion, HoverTimer and IsHovered start cleared.
		/// </summary>
		public void AddLabel(int id, int parentId, string text, int x, int y, int width, int height, string action, string tooltip, int kind, bool enabled)
		{
			Button button = default(Button);
			button.IsVisible = enabled;
			button.Id = id;
			button.GroupIndex = parentId;
			button.Command = text;
			button.Position = new Microsoft.Xna.Framework.Vector2(x, y);
			button.TextOffset = new Microsoft.Xna.Framework.Vector2(10f, 5f);
			button.Width = width;
			button.Height = height;
			button.Text = action;
			button.Icon = tooltip;
			button.Expansion = 0f;
			button.HoverTimer = 0f;
			button.Kind = kind;
			button.IsHovered = false;
			buttons.Add(button);
		}

		/// <summary>
		/// Places the group-28 button keyed by key, if its Y is negative, just below the others.
		/// The first pass counts 26 per group-28 button at Y ≥ 0 with a different key. The second
		/// pass moves the first matching button with negative Y to that offset. Example: three
		/// other placed rows put it at Y = 78. Every button's Command is split before the group
		/// check, so each Command needs an '=' or pair[1] throws.
		/// </summary>
		public void ArrangeLabelLine(string key)
		{
			int offset = 0;
			for (int index = 0; index < buttons.Count; index++)
			{
				string[] pair = buttons[index].Command.Split('=');
				if (buttons[index].GroupIndex == 28 && buttons[index].Position.Y >= 0f && pair[1] != key)
				{
					offset += 26;
				}
			}
			for (int index = 0; index < buttons.Count; index++)
			{
				string[] pair = buttons[index].Command.Split('=');
				if (buttons[index].GroupIndex == 28 && pair[1] == key && buttons[index].Position.Y < 0f)
				{
					Button button = buttons[index];
					button.Position.Y = offset;
					buttons[index] = button;
					break;
				}
			}
		}

		/// <summary>
		/// Works as the counterpart of ArrangeLabelLine. It parks the first group-28 button keyed
		/// by key at Y = -30, which ArrangeLabelLine treats as unplaced, and moves every group-28
		/// button below its old Y up by 26 to close the gap. It then clears the selection. If no
		/// button matches, removedY stays 0 and all group-28 buttons with Y &gt; 0 move up.
		/// </summary>
		public void ShiftLabelsBelow(string key)
		{
			int removedY = 0;
			for (int index = 0; index < buttons.Count; index++)
			{
				// The && short-circuits, so only group-28 buttons need an '=' in Command here.
				if (buttons[index].GroupIndex == 28 && buttons[index].Command.Split('=')[1] == key)
				{
					removedY = (int)buttons[index].Position.Y;
					Button button = buttons[index];
					button.Position.Y = -30f;
					buttons[index] = button;
					break;
				}
			}
			for (int index = 0; index < buttons.Count; index++)
			{
				if (buttons[index].GroupIndex == 28 && buttons[index].Position.Y > (float)removedY)
				{
					Button button = buttons[index];
					button.Position.Y -= 26f;
					buttons[index] = button;
				}
			}
			ResetSelection();
		}


		/// <summary>
		/// Draws each mesh of drawnModel, with world applied after the mesh's absolute bone
		/// transform. Unless keepLighting is set, the lighting is overwritten: highlighted gives
		/// magenta ambient light and a zero-direction light, warning gives red ambient light, and
		/// otherwise the scene light's direction, diffuse and ambient colours are used. highlighted
		/// wins over warning. The foreach casts each effect to BasicEffect, so any other effect
		/// type throws.
		/// </summary>
		public void DrawModel(Model drawnModel, Matrix world, bool highlighted = false, string textureName = "", bool warning = false, bool keepLighting = false, float alpha = 1f)
		{
			// Absolute transforms place each mesh relative to the model root, not just to its
			// parent bone.
			Matrix[] transforms = new Matrix[drawnModel.Bones.Count];
			drawnModel.CopyAbsoluteBoneTransformsTo(transforms);
			foreach (ModelMesh mesh in drawnModel.Meshes)
			{
				foreach (BasicEffect effect in mesh.Effects)
				{
					if (!keepLighting)
					{
						if (highlighted)
						{
							effect.LightingEnabled = true;
							effect.DirectionalLight0.Enabled = true;
							effect.DirectionalLight0.Direction = new Vector3(0f, 0f, 0f);
							effect.DirectionalLight0.DiffuseColor = new Vector3(1f, 1f, 1f);
							effect.AmbientLightColor = new Vector3(1f, 0f, 1f);
						}
						else if (warning)
						{
							effect.LightingEnabled = true;
							effect.DirectionalLight0.Enabled = true;
							effect.DirectionalLight0.Direction = new Vector3(0f, 0f, 0f);
							effect.DirectionalLight0.DiffuseColor = new Vector3(1f, 1f, 1f);
							effect.AmbientLightColor = new Vector3(1f, 0f, 0f);
						}
						else
						{
							effect.LightingEnabled = true;
							effect.DirectionalLight0.Enabled = true;
							effect.DirectionalLight0.Direction = scene.Light.smer;
							effect.DirectionalLight0.DiffuseColor = scene.Light.difuseV1;
							effect.AmbientLightColor = scene.Light.barvaV1;
						}
					}
					// A textureName other than Text48 must be a key in textures2, or the lookup
					// throws.
					if (textureName != Resources.StringTable.Text48())
					{
						effect.Texture = textures2[textureName];
					}
					// Alpha, view, projection and world are set for every effect even when
					// keepLighting is set, because these settings stay on the model's effects
					// between draws.
					effect.Alpha = alpha;
					effect.View = scene.Camera.MaticeView();
					effect.Projection = scene.Camera.MaticeProjection();
					effect.World = transforms[mesh.ParentBone.Index] * world;
				}
				mesh.Draw();
			}
		}

		/// <summary>
		/// Maps steps 0–11 to 3, 5, 7.5 and then 2.5 more per step, up to 30. Steps 12–23 repeat
		/// the same heights; for example, 14 gives 7.5. Any other step returns 0.
		/// </summary>
		public float GetStepHeight(int step)
		{
			float height = 0f;
			switch (step)
			{
			case 0:
				height = 3f;
				break;
			case 1:
				height = 5f;
				break;
			case 2:
				height = 7.5f;
				break;
			case 3:
				height = 10f;
				break;
			case 4:
				height = 12.5f;
				break;
			case 5:
				height = 15f;
				break;
			case 6:
				height = 17.5f;
				break;
			case 7:
				height = 20f;
				break;
			case 8:
				height = 22.5f;
				break;
			case 9:
				height = 25f;
				break;
			case 10:
				height = 27.5f;
				break;
			case 11:
				height = 30f;
				break;
			case 12:
				height = 3f;
				break;
			case 13:
				height = 5f;
				break;
			case 14:
				height = 7.5f;
				break;
			case 15:
				height = 10f;
				break;
			case 16:
				height = 12.5f;
				break;
			case 17:
				height = 15f;
				break;
			case 18:
				height = 17.5f;
				break;
			case 19:
				height = 20f;
				break;
			case 20:
				height = 22.5f;
				break;
			case 21:
				height = 25f;
				break;
			case 22:
				height = 27.5f;
				break;
			case 23:
				height = 30f;
				break;
			}
			return height;
		}
		/// <summary>
		/// Casting to int truncates toward zero, so -2.7 becomes -2, not -3.
		/// </summary>
		public Vector3 TruncateVector(Vector3 position)
		{
			return new Vector3((int)position.X, (int)position.Y, (int)position.Z);
		}

		/// <summary>
		/// Loads the route data named by GetString602, removes every Text342 occurrence, and keeps
		/// the result in playerName. It then tries lines from currentLineIndex onward, each split
		/// on ':', until one works. A line loads model from field 1 wrapped by Qj and nr, and
		/// stores field 2 as modelValue. Any exception, including a missing field or an unparsable
		/// number, moves on to the next line. If no line succeeds, currentLineIndex ends equal to
		/// the line count.
		/// </summary>
		public void LoadModel()
		{
			playerName = this.LoadRouteData(Resources.StringTable.GetString602());
			playerName = playerName.Replace(Resources.StringTable.Text342(), Resources.StringTable.Text48());
			// currentLineIndex isn't reset here, so a later call resumes from the line where the
			// previous search stopped.
			string[] lines = playerName.Split('\n');
			bool searching = true;
			while (searching)
			{
				if (currentLineIndex < lines.Count())
				{
					string[] fields = lines[currentLineIndex].Split(':');
					try
					{
						model = content.Load<Model>(Resources.StringTable.Qj() + fields[1] + Resources.StringTable.nr());
						modelValue = Convert.ToInt16(fields[2]);
						searching = false;
					}
					catch
					{
						currentLineIndex++;
					}
				}
				else
				{
					searching = false;
				}
			}
		}

		/// <summary>
		/// Rebuilds the text loaded by LoadModel, with lines joined by Text343. Only the line at
		/// currentLineIndex is replaced, with its first two fields, modelValue and the joints text;
		/// other lines are copied unchanged. The result is encoded through contentLocation and
		/// passed to RunInSta.
		/// </summary>
		public void SaveLevelText()
		{
			string output = Resources.StringTable.Text48();
			string[] lines = playerName.Split('\n');
			for (int lineIndex = 0; lineIndex < lines.Count(); lineIndex++)
			{
				if (output != Resources.StringTable.Text48())
				{
					output += Resources.StringTable.Text343();
				}
				string probeText = Resources.StringTable.Text48();
				string[] fields = lines[lineIndex].Split(':');
				if (lineIndex == currentLineIndex)
				{
					foreach (Probe probe in joints)
					{
						if (probeText != Resources.StringTable.Text48())
						{
							probeText += Resources.StringTable.Mr();
						}
						// Each joint is formatted with QK, with distance and length rounded to one
						// decimal and heading and angle truncated to int. Joints are joined by Mr,
						// and Text404 stands in when joints is empty.
						probeText += string.Format(Resources.StringTable.QK(), Math.Round(probe.Distance, 1), (int)probe.Heading, Math.Round(probe.Length, 1), (int)probe.Angle);
					}
					if (probeText == Resources.StringTable.Text48())
					{
						probeText = Resources.StringTable.Text404();
					}
					output += string.Format(Resources.StringTable.Qk(), fields[0], fields[1], modelValue, probeText);
				}
				else
				{
					output += lines[lineIndex];
				}
			}
			output = contentLocation.Encode(output);
			this.RunInSta(output);
		}

		/// <summary>
		/// Runs copier.Copy on a new thread. The thread is set to STA before Start, because
		/// SetApartmentState must be called before a thread starts. Join makes the call
		/// synchronous, so the caller resumes only after Copy returns.
		/// </summary>
		public void RunInSta(string text)
		{
			ClipboardCopier copier = new ClipboardCopier();
			copier.Text = text;
			Thread thread = new Thread(copier.Copy);
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
		}

		/// <summary>
		/// Queues a text billboard 100 units above position, with Origin at half its measured size
		/// so the text is centred. The transform is a constrained billboard built at the world
		/// origin toward the point MoveAlongHeading gives for heading 0 and distance 10, with Down
		/// as the rotate axis, so it doesn't depend on position or the camera. duration is stored
		/// in Id.
		/// </summary>
		public void AddFloatingText(string text, Vector3 position, ushort kind, int duration)
		{
			Vector2 size = font.MeasureString(text);
			Billboard item = default(Billboard);
			item.Group = 0;
			item.Text = text;
			item.Position = position;
			item.Position.Y = item.Position.Y + 100f;
			item.Origin = size / 2f;
			item.Kind = kind;
			item.Transform = Matrix.CreateConstrainedBillboard(new Vector3(0f), Simulation2.GeometryUtil.MoveAlongHeading(new Vector3(0f), 0f, 10f), Vector3.Down, null, null);
			item.Id = duration;
			billboards.Add(item);
		}

		/// <summary>
		/// Appends an inactive AreaEntry from start to end, with the given name, kind and width, to
		/// labelsList.
		/// </summary>
		public void AddRay(Vector3 start, Vector3 end, string name, ushort kind, float width)
		{
			AreaEntry item = new AreaEntry
			{
				Name = name,
				IsActive = false,
				Start = start,
				End = end,
				Kind = kind,
				Width = width
			};
			labelsList.Add(item);
		}

		/// <summary>
		/// Writes attachments as text to RouteFolder() under LookupString1225. Consecutive
		/// attachments with equal VertexCount are joined by Text343, and a change of VertexCount
		/// inserts Text342. Each entry formats VertexCount, rounded Origin X and Z, and Size.Y,
		/// followed by the optional count, height, size X and size Z fields.
		/// </summary>
		public void SaveSpans()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// 60000 is only a starting value; the first attachment overwrites it before any
			// comparison.
			ushort currentGroup = 60000;
			string heightText = Resources.StringTable.Text48();
			string countText = Resources.StringTable.Text48();
			string sizeXText = Resources.StringTable.Text48();
			string sizeZText = Resources.StringTable.Text48();

			for (int i = 0; i < attachments.Count; i++)
			{
				Attachment attachment = attachments[i];
				// An IndexCount of 0 or 1 is treated as 10, the default that is then left out of
				// the output.
				if (attachment.IndexCount == 0 || attachment.IndexCount == 1)
				{
					attachment.IndexCount = 10;
				}
				if (i > 0)
				{
					if (attachment.VertexCount != currentGroup)
					{
						stringBuilder.Append(Resources.StringTable.Text342());
						currentGroup = attachment.VertexCount;
					}
					else if (stringBuilder.Length != 0)
					{
						stringBuilder.Append(Resources.StringTable.Text343());
					}
				}
				else
				{
					currentGroup = attachment.VertexCount;
				}
				// Each optional field is Text138 plus its value, or Text48 when it is at its
				// default: a count of 10, or 0 for the other fields.
				countText = ((attachment.IndexCount != 10) ? (Resources.StringTable.Text138() + attachment.IndexCount) : Resources.StringTable.Text48());
				heightText = ((attachment.Origin.Y != 0f) ? (Resources.StringTable.Text138() + Math.Round(attachment.Origin.Y, 1)) : Resources.StringTable.Text48());
				sizeXText = ((attachment.Size.X != 0f) ? (Resources.StringTable.Text138() + Math.Round(attachment.Size.X, 0)) : Resources.StringTable.Text48());
				sizeZText = ((attachment.Size.Z != 0f) ? (Resources.StringTable.Text138() + Math.Round(attachment.Size.Z, 0)) : Resources.StringTable.Text48());
				// The fill cascades from the last field back, so a later field never follows an
				// empty earlier one. Qw fills size X and height, and Mx fills count. Example: with
				// only Size.Z set, size X and height get Qw and count gets Mx.
				if (sizeXText == Resources.StringTable.Text48() && sizeZText != Resources.StringTable.Text48())
				{
					sizeXText = Resources.StringTable.Qw();
				}
				if (heightText == Resources.StringTable.Text48() && sizeXText != Resources.StringTable.Text48())
				{
					heightText = Resources.StringTable.Qw();
				}
				if (countText == Resources.StringTable.Text48() && heightText != Resources.StringTable.Text48())
				{
					countText = Resources.StringTable.Mx();
				}
				stringBuilder.Append(string.Format(Resources.StringTable.QM(), attachment.VertexCount, Math.Round(attachment.Origin.X, 0), Math.Round(attachment.Origin.Z, 0), Math.Round(attachment.Size.Y, 0), countText, heightText, sizeXText, sizeZText));
			}
			IsSaving = true;
			contentLocation.WriteFile(stringBuilder.ToString(), RouteFolder(), Resources.StringTable.LookupString1225());
			IsSaving = false;
		}

		/// <summary>
		/// Clears the selected, focused and last indices and both selectedIndices slots to -1, then
		/// runs the LookupString889 command.
		/// </summary>
		private void ResetSelection()
		{
			selectedIndex = -1;
			focusedIndex = -1;
			lastIndex = -1;
			selectedIndices[0] = -1;
			selectedIndices[1] = -1;
			ProcessCommand(Resources.StringTable.LookupString889(), true, true);
		}

		/// <summary>
		/// Saves cameras through SaveRouteData under QO, with entries joined by Text343. Kind 0
		/// uses the QN layout with integer start and end X and Z. Kind 2 uses Qn, with Start.X
		/// unrounded and Start.Y as an int. Enabled is written as Text94 or Text404, and other
		/// kinds add no record text.
		/// </summary>
		public void ExportPanels()
		{

			string output = Resources.StringTable.Text48();
			for (int i = 0; i < cameras.Count(); i++)
			{
				if (output != Resources.StringTable.Text48())
				{
					output += Resources.StringTable.Text343();
				}
				Crossing crossing = cameras[i];
				if (crossing.Kind == 0)
				{
					output += string.Format(Resources.StringTable.QN(), crossing.Name, (int)crossing.Start.X, (int)crossing.Start.Z, (int)crossing.End.X, (int)crossing.End.Z, crossing.Width, crossing.Model, (int)crossing.Corner.X, (int)crossing.Corner.Z, (int)crossing.Handle.X, (int)crossing.Handle.Z, crossing.Number, crossing.Enabled ? Resources.StringTable.Text94() : Resources.StringTable.Text404(), crossing.Length, crossing.Variant, crossing.Note);
				}
				else if (crossing.Kind == 2)
				{
					output += string.Format(Resources.StringTable.Qn(), crossing.Number, crossing.Start.X, crossing.Enabled ? Resources.StringTable.Text94() : Resources.StringTable.Text404(), crossing.Width, crossing.Length, crossing.Name, crossing.Model, (int)crossing.Corner.X, (int)crossing.Corner.Z, (int)crossing.Handle.X, (int)crossing.Handle.Z, (int)crossing.Start.Y, crossing.Variant, crossing.Note);
				}
			}
			IsSaving = true;
			this.SaveRouteData(Resources.StringTable.QO(), output);
			IsSaving = false;
		}

		/// <summary>
		/// Builds one record per rail node, each ended by Text342. A record holds the id, next id,
		/// integer position, heading to one decimal and speed limit, joined by Text138. Tagged
		/// parts follow only when set: link id and count, interval (Mx for -1, QP plus the value
		/// when positive, nothing for 0), stop id with an optional stop index, signal, crossing, a
		/// marker for level 1–3, tag, and a terminal marker.
		/// </summary>
		private string SerializeWires()
		{

			string output = Resources.StringTable.Text48();
			foreach (Obstacle item in railNodes)
			{
				output = output + item.Id + Resources.StringTable.Text138() + item.NextId + Resources.StringTable.Text138() + (int)item.Position.X + Resources.StringTable.Text138() + (int)item.Position.Y + Resources.StringTable.Text138() + (int)item.Position.Z + Resources.StringTable.Text138() + Math.Round(item.Heading, 1) + Resources.StringTable.Text138() + item.SpeedLimit;
				if (item.LinkedId != -1)
				{
					output = output + Resources.StringTable.Qo() + item.LinkedId + Resources.StringTable.Text405() + item.LinkedCount;
				}
				if (item.Interval == -1)
				{
					output += Resources.StringTable.Mx();
				}
				else if (item.Interval > 0)
				{
					output = output + Resources.StringTable.QP() + item.Interval;
				}
				if (item.StopId > -1)
				{
					output = output + Resources.StringTable.Qp() + item.StopId;
					if (item.StopIndex > -1)
					{
						output = output + Resources.StringTable.Text405() + item.StopIndex;
					}
				}
				if (item.SignalId > -1)
				{
					output = output + Resources.StringTable.QQ() + item.SignalId;
				}
				if (item.CrossingId > -1)
				{
					output = output + Resources.StringTable.Qq() + item.CrossingId;
				}
				if (item.Level == 1)
				{
					output += Resources.StringTable.QR();
				}
				else if (item.Level == 2)
				{
					output += Resources.StringTable.Qr();
				}
				else if (item.Level == 3)
				{
					output += Resources.StringTable.QS();
				}
				if (item.Tag != Resources.StringTable.Text48())
				{
					output = output + Resources.StringTable.Qs() + item.Tag;
				}
				if (item.IsTerminal)
				{
					output += Resources.StringTable.QT();
				}
				output += Resources.StringTable.Text342();
			}
			return output;
		}

		/// <summary>
		/// Prunes inconsistent references, then writes links, one constraint line, cables and nodes
		/// into one string, in that order. Links are dropped when either end is missing, when the
		/// start's NextId isn't the end's Id, or when a merge link ends at a node that has a
		/// parent. Cables need at least two points. Constraints need both nodes to exist and to
		/// have parents.
		/// </summary>
		private string SerializeNodes(bool resetSelection = true)
		{

			// Selection is cleared before nodes can be removed, since an index held in
			// selectedIndex would no longer match the shrunk list.
			if (resetSelection)
			{
				currentLayer = EditState.Platform;
				selectedIndex = -1;
				focusedIndex = -1;
			}
			int foundIndex;
			// Backward iteration keeps RemoveAt from shifting nodes that are not yet visited.
			for (int nodeIndex = nodes.Count - 1; nodeIndex >= 0; nodeIndex--)
			{
				Node value = nodes[nodeIndex];
				if (value.ParentId > -1)
				{
					int parentIndex = FindIndexById(value.ParentId);
					if (parentIndex == -1)
					{
						value.ParentId = -1;
					}
				}
				if (value.NextId > -1)
				{
					foundIndex = FindIndexById(value.NextId);
					if (foundIndex == -1)
					{
						value.NextId = -1;
					}
					else if (value.ParentId == -1)
					{
						// Example: a node with ParentId -1 and NextId 7, where node 7 exists, ends
						// with ParentId 7 and NextId -1.
						value.ParentId = value.NextId;
						value.NextId = -1;
					}
				}
				// A node left without a parent survives only if some node names it as its parent.
				foundIndex = FindIndexByParentId(value.Id);
				if (foundIndex == -1 && value.ParentId < 0)
				{
					nodes.RemoveAt(nodeIndex);
				}
				else
				{
					nodes[nodeIndex] = value;
				}
			}
			for (int linkIndex = links.Count - 1; linkIndex >= 0; linkIndex--)
			{
				ActorState link = links[linkIndex];
				int startIndex = FindIndexById(link.FromId);
				int endIndex = FindIndexById(link.ToId);
				if (startIndex == -1 || endIndex == -1)
				{
					links.RemoveAt(linkIndex);
					continue;
				}
				Node startNode = nodes[startIndex];
				Node endNode = nodes[endIndex];
				if (startNode.NextId != endNode.Id || (endNode.ParentId > -1 && link.IsMerge))
				{
					links.RemoveAt(linkIndex);
				}
			}
			for (int cableIndex = cables.Count - 1; cableIndex >= 0; cableIndex--)
			{
				if (cables[cableIndex].Points.Count() <= 1)
				{
					cables.RemoveAt(cableIndex);
				}
			}
			for (int constraintIndex = constraints.Count - 1; constraintIndex >= 0; constraintIndex--)
			{
				ActorEntry constraint = constraints[constraintIndex];
				int firstIndex = FindIndexById(constraint.FirstId);
				int secondIndex = FindIndexById(constraint.SecondId);
				if (firstIndex > -1 && secondIndex > -1)
				{
					Node firstNode = nodes[firstIndex];
					Node secondNode = nodes[secondIndex];
					if (firstNode.ParentId == -1 || secondNode.ParentId == -1)
					{
						constraints.RemoveAt(constraintIndex);
					}
				}
				else
				{
					constraints.RemoveAt(constraintIndex);
				}
			}
			StringBuilder stringBuilder = new StringBuilder();

			for (int i = 0; i < links.Count; i++)
			{
				ActorState link = links[i];
				string startText = Resources.StringTable.Text48();
				string endText = Resources.StringTable.Text48();
				// Only non-merge links of variant 0 carry start and end placement text; the rest
				// write Text48 in those two slots.
				if (link.Variant == 0 && !link.IsMerge)
				{
					Vector3 translation = link.StartMatrix.Translation;
					Vector3 translation2 = link.EndMatrix.Translation;
					startText = string.Format(Resources.StringTable.Qt(), Math.Round(translation.X, 0), Math.Round(link.StartOffset, 0), Math.Round(translation.Z, 0), Math.Round(link.Heading, 0));
					endText = string.Format(Resources.StringTable.QU(), Math.Round(translation2.X, 0), Math.Round(link.EndOffset, 0), Math.Round(translation2.Z, 0), Math.Round(link.IdleRotation.Y, 0), link.IdleRotation.X);
				}
				stringBuilder.Append(string.Format(Resources.StringTable.Text333(), link.IsMerge ? 1 : 0, link.FromId, link.ToId, link.Variant, link.Param1, link.Param2, link.Param3, link.Param4, link.Param5, link.CalmAnimate ? 1 : 0, link.Loops ? 1 : 0, startText, endText));
			}
			string lineText = Resources.StringTable.Text48();
			for (int j = 0; j < constraints.Count; j++)
			{
				ActorEntry constraint = constraints[j];
				if (lineText != Resources.StringTable.Text48())
				{
					lineText += Resources.StringTable.Text138();
				}
				lineText += string.Format(Resources.StringTable.Qu(), constraint.FirstId, constraint.SecondId, constraint.Size);
			}
			// All constraints share one Text392 line, formatted with Qu and joined by Text138, and
			// the line is written even when there are no constraints.
			stringBuilder.Append(Resources.StringTable.Text392() + Resources.StringTable.Text138() + lineText + Resources.StringTable.Text343());
			for (int k = 0; k < cables.Count; k++)
			{
				Cable cable = cables[k];
				lineText = Resources.StringTable.Text182();
				// Point i pairs Points[i] X and Z with AdditionalHeights[i], so AdditionalHeights
				// must be at least as long as Points.
				for (ushort pointIndex = 0; pointIndex < cable.Points.Count(); pointIndex = (ushort)(pointIndex + 1))
				{
					lineText += string.Format(Resources.StringTable.Qv(), Math.Round(cable.Points[pointIndex].X, 0), Math.Round(cable.AdditionalHeights[pointIndex], 0), Math.Round(cable.Points[pointIndex].Z, 0));
				}
				stringBuilder.Append(lineText + Resources.StringTable.Text343());
			}
			for (int l = 0; l < nodes.Count; l++)
			{
				Node node = nodes[l];
				stringBuilder.Append(string.Format(Resources.StringTable.QW(), node.Id, node.ParentId, node.Kind, Math.Round(node.Position.X, 0), Math.Round(node.HeightOffset, 0), Math.Round(node.Position.Z, 0), node.CastsShadow ? Resources.StringTable.Text94() : Resources.StringTable.Text404()));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Optionally hides panels 4–8, then writes anchors3, blocks, clusters and annotations in
		/// that order. Fields are joined by Text138 and each record ends with Text343. Anchor links
		/// are written in the order A, C, B, D, and the name is followed by Qw when the anchor is
		/// inactive and by Mx when it is active.
		/// </summary>
		private string SerializeSegments(bool closePanels = true)
		{

			if (closePanels)
			{
				// Each call also hides the panel's buttons through SetLabelHighlight.
				SetToggleState(4, false);
				SetToggleState(5, false);
				SetToggleState(6, false);
				SetToggleState(7, false);
				SetToggleState(8, false);
			}
			string output = Resources.StringTable.Text48();

			for (int j = 0; j < anchors3.Count; j++)
			{
				Anchor2 anchor = anchors3[j];
				output = output + Resources.StringTable.Text392() + Resources.StringTable.Text138() + anchor.Id + Resources.StringTable.Text138() + anchor.Level + Resources.StringTable.Text138() + anchor.StartHour + Resources.StringTable.Text138() + anchor.EndHour + Resources.StringTable.Text138() + anchor.RouteCost + Resources.StringTable.Text138() + anchor.Name + ((!anchor.IsActive) ? Resources.StringTable.Qw() : Resources.StringTable.Mx()) + Resources.StringTable.Text138() + anchor.LinkA + Resources.StringTable.Text138() + anchor.LinkC + Resources.StringTable.Text138() + anchor.LinkB + Resources.StringTable.Text138() + anchor.LinkD + Resources.StringTable.Text343();
			}
			for (int k = 0; k < blocks.Count; k++)
			{
				Block block = blocks[k];
				// Position, height and rotation are rounded to one decimal on the local copy just
				// before formatting.
				block.Position.X = (float)Math.Round(block.Position.X, 1);
				block.Height = (float)Math.Round(block.Height, 1);
				block.Position.Z = (float)Math.Round(block.Position.Z, 1);
				block.Rotation.X = (float)Math.Round(block.Rotation.X, 1);
				block.Rotation.Y = (float)Math.Round(block.Rotation.Y, 1);
				output = output + Resources.StringTable.QX() + block.AnchorId + Resources.StringTable.Text138() + block.ClusterId + Resources.StringTable.Text138() + block.Kind + Resources.StringTable.Text138() + block.Position.X + Resources.StringTable.Text138() + block.Height + Resources.StringTable.Text138() + block.Position.Z + Resources.StringTable.Text138() + block.Rotation.X + Resources.StringTable.Text138() + block.Rotation.Y + Resources.StringTable.Text138() + block.Style + Resources.StringTable.Text343();
			}
			for (int l = 0; l < clusters.Count; l++)
			{
				Cluster cluster = clusters[l];
				output = output + Resources.StringTable.Qx() + cluster.Id + Resources.StringTable.Text138() + cluster.AnchorId + Resources.StringTable.Text138() + cluster.Pattern + Resources.StringTable.Text138() + cluster.Title + Resources.StringTable.Text343();
			}
			for (int m = 0; m < annotations.Count; m++)
			{
				Annotation annotation = annotations[m];
				string extraText = Resources.StringTable.Text48();
				// Only kind-4 annotations append rounded X and Z position and radius.
				if (annotation.Kind == 4)
				{
					extraText = Resources.StringTable.Text138() + Math.Round(annotation.Position.X, 0) + Resources.StringTable.Text138() + Math.Round(annotation.Position.Z, 0) + Resources.StringTable.Text138() + annotation.Radius;
				}
				output = output + Resources.StringTable.QY() + annotation.AnchorId + Resources.StringTable.Text138() + annotation.Kind + Resources.StringTable.Text138() + annotation.TargetId + Resources.StringTable.Text138() + annotation.TargetSubId + Resources.StringTable.Text138() + annotation.Number + Resources.StringTable.Text138() + annotation.FirstText + Resources.StringTable.Text138() + annotation.SecondText + Resources.StringTable.Text138() + annotation.ThirdText + Resources.StringTable.Text138() + annotation.FourthText + extraText + Resources.StringTable.Text343();
			}
			return output;
		}

		/// <summary>
		/// Writes each arrow group whose first two points differ as its Id followed by one QZ entry
		/// per point, with groups joined by Text343. Each point writes X and Z to one decimal and
		/// rotation Y after NormalizeAngle360, plus optional height and rotation X and Z fields
		/// prefixed by Text102. nm fills an empty earlier field when a later one is present. Each
		/// group needs at least two points and one Rotations entry per point.
		/// </summary>
		private string SerializeGroups(bool sort = true)
		{

			StringBuilder stringBuilder = new StringBuilder();
			string heightText = Resources.StringTable.Text48();
			string offsetXText = Resources.StringTable.Text48();
			string offsetZText = Resources.StringTable.Text48();
			if (sort)
			{
				// List.Sort with a comparison isn't stable, so groups with equal Order can change
				// their relative order.
				arrowGroups.Sort((first, second) => first.Order.CompareTo(second.Order));
			}
			for (int i = 0; i < arrowGroups.Count; i++)
			{
				ArrowGroup group = arrowGroups[i];
				if (!(group.Points[0] == group.Points[1]))
				{
					if (stringBuilder.ToString() != Resources.StringTable.Text48())
					{
						stringBuilder.Append(Resources.StringTable.Text343());
					}
					stringBuilder.Append(group.Id);
					for (ushort pointIndex = 0; pointIndex < group.Points.Count(); pointIndex = (ushort)(pointIndex + 1))
					{
						heightText = ((group.Points[pointIndex].Y != 0f) ? (Resources.StringTable.Text102() + Math.Round(group.Points[pointIndex].Y, 1)) : Resources.StringTable.Text48());
						offsetXText = ((group.Rotations[pointIndex].X != 0f) ? (Resources.StringTable.Text102() + Math.Round(group.Rotations[pointIndex].X, 1)) : Resources.StringTable.Text48());
						offsetZText = ((group.Rotations[pointIndex].Z != 0f) ? (Resources.StringTable.Text102() + Math.Round(group.Rotations[pointIndex].Z, 1)) : Resources.StringTable.Text48());
						if (offsetXText == Resources.StringTable.Text48() && offsetZText != Resources.StringTable.Text48())
						{
							offsetXText = Resources.StringTable.nm();
						}
						if (heightText == Resources.StringTable.Text48() && offsetXText != Resources.StringTable.Text48())
						{
							heightText = Resources.StringTable.nm();
						}
						// The normalized angle is written back into group.Rotations before it is
						// formatted.
						group.Rotations[pointIndex].Y = Simulation2.GeometryUtil.NormalizeAngle360(group.Rotations[pointIndex].Y);
						stringBuilder.Append(string.Format(Resources.StringTable.QZ(), Math.Round(group.Points[pointIndex].X, 1), Math.Round(group.Points[pointIndex].Z, 1), Math.Round(group.Rotations[pointIndex].Y, 1), heightText, offsetXText, offsetZText));
					}
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Writes the SerializeWires output through SaveRouteData under Qz, then clears
		/// hasQueuedChanges and empties railNodes. Serialization must happen before Clear, or the
		/// saved text would be empty of nodes.
		/// </summary>
		public void SaveWires()
		{
			IsSaving = true;
			this.SaveRouteData(Resources.StringTable.Qz(), SerializeWires());
			hasQueuedChanges = false;
			railNodes.Clear();
			IsSaving = false;
		}
	}
}
