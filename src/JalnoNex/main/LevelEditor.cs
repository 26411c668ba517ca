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
		public void ApplyVariant(ushort groupId, ushort state, short variant = -1)
		{
			for (int index = 0; index < blocks.Count; index++)
			{
				Block block = blocks[index];
				if (variant > -1)
				{
					block.b = (ushort)variant;
				}
				if (block.cbq == groupId)
				{
					if (block.B == 8)
					{
						if (state == 0)
						{
							block.C = 0;
						}
						else if (state >= 1)
						{
							block.C = 2;
						}
					}
					else if (state == 1)
					{
						if (block.B < 5)
						{
							block.C = 1;
						}
						else
						{
							block.C = 2;
						}
					}
					else if (state == 3)
					{
						if (block.B < 5)
						{
							block.C = 3;
						}
						else
						{
							block.C = 0;
						}
					}
					else
					{
						block.C = state;
					}
					blocks[index] = block;
				}
			}
		}

		public ushort MeasureRouteCost(short clusterId)
		{
			loadedCount = 0;
			for (int index = 0; index < clusters.Count; index++)
			{
				Cluster cluster = clusters[index];
				if (cluster.a == clusterId)
				{
					if (cluster.ccb != Resources.StringTable.Text48())
					{
						ushort cost = 0;
						string[] parts = cluster.ccb.Split(':');
						cluster.ccb = Resources.StringTable.Text48();
						string[] originalParts = parts;
						foreach (string part in originalParts)
						{
							if (part != Resources.StringTable.Text48() && part != Resources.StringTable.Text249())
							{
								if (cluster.ccb != Resources.StringTable.Text48())
								{
									cluster.ccb += Resources.StringTable.Text405();
								}
								cluster.ccb += part;
							}
						}
						clusters[index] = cluster;
						parts = cluster.ccb.Split(':');
						string[] cleanedParts = parts;
						foreach (string entry in cleanedParts)
						{
							if (entry[0] != 'a' && entry[0] != 'b' && entry[0] != 'c' && entry[0] != 'd')
							{
								if (entry.Contains(","))
								{
									string[] values = entry.Split(',');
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

		public void SetToggleState(int panelId, bool enabled)
		{
			if (panelId == 10 && !enabled)
			{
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
				if (panel.A == panelId)
				{
					if (enabled)
					{
						panel.a = false;
					}
					panel.bzi = enabled;
					panels[index] = panel;
					break;
				}
			}
			SetLabelHighlight(-2 - panelId, enabled, true);
		}

		public void ClearHighlights(int buttonId)
		{
			bool searching = true;
			while (searching)
			{
				for (int index = 0; index < buttons.Count; index++)
				{
					if (buttons[index].A == buttonId)
					{
						Button button = buttons[index];
						button.bzd = 15f;
						buttons[index] = button;
						if (buttons[index].a > -1)
						{
							buttonId = buttons[index].a;
						}
						else
						{
							searching = false;
						}
					}
				}
			}
		}

		public void AddWidget(int width, int height, string title, bool enabled, string layout, int left = -1, int top = -1, int id = -1)
		{
			width += 25;
			Panel panel = default(Panel);
			panel.bzi = enabled;
			if (id == -1)
			{
				panel.A = panels.Count();
			}
			else
			{
				panel.A = id;
			}
			panel.a = false;
			panel.bzj = width;
			panel.B = height;
			panel.bzk = title;
			panel.bzm = 0;
			if (left == -1)
			{
				panel.bzl.X = screenWidth / 2 - width / 2;
			}
			else
			{
				panel.bzl.X = left;
			}
			if (top == -1)
			{
				panel.bzl.Y = screenHeight / 2 - height / 2;
			}
			else
			{
				panel.bzl.Y = top;
			}
			panel.bzn = layout;
			string[] entries = layout.Split('_');
			string[] array = entries;
			foreach (string entry in array)
			{
				string[] fields = entry.Split('|');
				if (fields[0] == Resources.StringTable.Text404())
				{
					AddLabel(Convert.ToInt16(fields[1]), Convert.ToInt16(fields[2]), fields[3], (int)panel.bzl.X + Convert.ToInt16(fields[7]), (int)panel.bzl.Y + Convert.ToInt16(fields[8]) + 25, Convert.ToInt16(fields[9]), Convert.ToInt16(fields[10]), fields[5], fields[4], Convert.ToInt16(fields[6]), enabled);
				}
				else if (fields[0] == Resources.StringTable.Text94())
				{
					if (panel.bzn != Resources.StringTable.Text48())
					{
						panel.bzn += Resources.StringTable.Mr();
					}
					panel.bzn += entry;
				}
				else if (fields[0] == Resources.StringTable.GetString529())
				{
					if (panel.bzn != Resources.StringTable.Text48())
					{
						panel.bzn += Resources.StringTable.Mr();
					}
					panel.bzn += entry;
				}
			}
			panels.Add(panel);
		}

		public Vector2 RemoveWidget(int panelId)
		{
			Vector2 position = default(Vector2);
			for (int index = panels.Count() - 1; index >= 0; index--)
			{
				Panel panel = panels[index];
				if (panel.A == panelId)
				{
					position = panel.bzl;
					panels.RemoveAt(index);
					break;
				}
			}
			panelId = -2 - panelId;
			for (int buttonIndex = buttons.Count - 1; buttonIndex >= 0; buttonIndex--)
			{
				if (buttons[buttonIndex].a == panelId)
				{
					buttons.RemoveAt(buttonIndex);
				}
			}
			return position;
		}

		public void SetLabelHighlight(int id, bool value, bool setEnabled)
		{
			for (int index = 0; index < buttons.Count(); index++)
			{
				if (buttons[index].a == id || buttons[index].A == id)
				{
					Button button = buttons[index];
					if (setEnabled)
					{
						button.bzg = value;
					}
					else
					{
						button.bzd = 15f;
					}
					buttons[index] = button;
				}
			}
		}

		public void AddLabel(int id, int parentId, string text, int x, int y, int width, int height, string action, string tooltip, int kind, bool enabled)
		{
			Button button = default(Button);
			button.bzg = enabled;
			button.A = id;
			button.a = parentId;
			button.byz = text;
			button.bza = new Microsoft.Xna.Framework.Vector2(x, y);
			button.bzh = new Microsoft.Xna.Framework.Vector2(10f, 5f);
			button.B = width;
			button.b = height;
			button.bzc = action;
			button.bze = tooltip;
			button.bzb = 0f;
			button.bzd = 0f;
			button.C = kind;
			button.bzf = false;
			buttons.Add(button);
		}

		public void ArrangeLabelLine(string key)
		{
			int offset = 0;
			for (int index = 0; index < buttons.Count; index++)
			{
				string[] pair = buttons[index].byz.Split('=');
				if (buttons[index].a == 28 && buttons[index].bza.Y >= 0f && pair[1] != key)
				{
					offset += 26;
				}
			}
			for (int index = 0; index < buttons.Count; index++)
			{
				string[] pair = buttons[index].byz.Split('=');
				if (buttons[index].a == 28 && pair[1] == key && buttons[index].bza.Y < 0f)
				{
					Button button = buttons[index];
					button.bza.Y = offset;
					buttons[index] = button;
					break;
				}
			}
		}

		public void ShiftLabelsBelow(string key)
		{
			int removedY = 0;
			for (int index = 0; index < buttons.Count; index++)
			{
				if (buttons[index].a == 28 && buttons[index].byz.Split('=')[1] == key)
				{
					removedY = (int)buttons[index].bza.Y;
					Button button = buttons[index];
					button.bza.Y = -30f;
					buttons[index] = button;
					break;
				}
			}
			for (int index = 0; index < buttons.Count; index++)
			{
				if (buttons[index].a == 28 && buttons[index].bza.Y > (float)removedY)
				{
					Button button = buttons[index];
					button.bza.Y -= 26f;
					buttons[index] = button;
				}
			}
			ResetSelection();
		}


		public void DrawModel(Model drawnModel, Matrix world, bool highlighted = false, string textureName = "", bool warning = false, bool keepLighting = false, float alpha = 1f)
		{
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
					if (textureName != Resources.StringTable.Text48())
					{
						effect.Texture = textures2[textureName];
					}
					effect.Alpha = alpha;
					effect.View = scene.Camera.MaticeView();
					effect.Projection = scene.Camera.MaticeProjection();
					effect.World = transforms[mesh.ParentBone.Index] * world;
				}
				mesh.Draw();
			}
		}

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
		public Vector3 TruncateVector(Vector3 position)
		{
			return new Vector3((int)position.X, (int)position.Y, (int)position.Z);
		}

		public void LoadModel()
		{
			playerName = contentLocation.Query(Resources.StringTable.GetString602() + contentLocation.GetRouteName(), false);
			playerName = playerName.Replace(Resources.StringTable.Text342(), Resources.StringTable.Text48());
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
						probeText += string.Format(Resources.StringTable.QK(), Math.Round(probe.A, 1), (int)probe.a, Math.Round(probe.B, 1), (int)probe.b);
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
		}

		public void RunInSta(string text)
		{
			ClipboardCopier copier = new ClipboardCopier();
			copier.Text = text;
			Thread thread = new Thread(copier.Copy);
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
		}

		public void AddFloatingText(string text, Vector3 position, ushort kind, int duration)
		{
			Vector2 size = font.MeasureString(text);
			Billboard item = default(Billboard);
			item.ccm = 0;
			item.A = text;
			item.ccl = position;
			item.ccl.Y = item.ccl.Y + 100f;
			item.ccn = size / 2f;
			item.a = kind;
			item.cco = Matrix.CreateConstrainedBillboard(new Vector3(0f), Simulation2.GeometryUtil.MoveAlongHeading(new Vector3(0f), 0f, 10f), Vector3.Down, null, null);
			item.ccp = duration;
			billboards.Add(item);
		}

		public void AddRay(Vector3 start, Vector3 end, string name, ushort kind, float width)
		{
			AreaEntry item = new AreaEntry
			{
				cch = name,
				ccj = false,
				cci = start,
				a = end,
				A = kind,
				cck = width
			};
			labelsList.Add(item);
		}

		public void SaveSpans()
		{
			StringBuilder stringBuilder = new StringBuilder();
			ushort currentGroup = 60000;
			string heightText = Resources.StringTable.Text48();
			string countText = Resources.StringTable.Text48();
			string sizeXText = Resources.StringTable.Text48();
			string sizeZText = Resources.StringTable.Text48();

			for (int i = 0; i < attachments.Count; i++)
			{
				Attachment attachment = attachments[i];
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
				countText = ((attachment.IndexCount != 10) ? (Resources.StringTable.Text138() + attachment.IndexCount) : Resources.StringTable.Text48());
				heightText = ((attachment.Origin.Y != 0f) ? (Resources.StringTable.Text138() + Math.Round(attachment.Origin.Y, 1)) : Resources.StringTable.Text48());
				sizeXText = ((attachment.Size.X != 0f) ? (Resources.StringTable.Text138() + Math.Round(attachment.Size.X, 0)) : Resources.StringTable.Text48());
				sizeZText = ((attachment.Size.Z != 0f) ? (Resources.StringTable.Text138() + Math.Round(attachment.Size.Z, 0)) : Resources.StringTable.Text48());
				if (countText == Resources.StringTable.Text48() && heightText != Resources.StringTable.Text48())
				{
					heightText = Resources.StringTable.Mx() + heightText;
				}
				if (heightText == Resources.StringTable.Text48() && countText == Resources.StringTable.Text48() && sizeXText != Resources.StringTable.Text48())
				{
					sizeXText = Resources.StringTable.QL() + sizeXText;
				}
				if (heightText == Resources.StringTable.Text48() && countText == Resources.StringTable.Text48() && sizeXText == Resources.StringTable.Text48() && sizeZText != Resources.StringTable.Text48())
				{
					sizeZText = Resources.StringTable.Ql() + sizeZText;
				}
				stringBuilder.Append(string.Format(Resources.StringTable.QM(), attachment.VertexCount, Math.Round(attachment.Origin.X, 0), Math.Round(attachment.Origin.Z, 0), Math.Round(attachment.Size.Y, 0), countText, heightText, sizeXText, sizeZText));
			}
			IsSaving = true;
			contentLocation.SendStatus(Resources.StringTable.Qm() + contentLocation.Encode(stringBuilder.ToString()) + Resources.StringTable.Mr() + contentLocation.GetRouteName().Replace(Resources.StringTable.GetString603(), Resources.StringTable.Text48()));
			IsSaving = false;
		}

		private void ResetSelection()
		{
			selectedIndex = -1;
			focusedIndex = -1;
			lastIndex = -1;
			selectedIndices[0] = -1;
			selectedIndices[1] = -1;
			ProcessCommand(Resources.StringTable.LookupString889(), true, true);
		}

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
				if (crossing.byk == 0)
				{
					output += string.Format(Resources.StringTable.QN(), crossing.A, (int)crossing.byo.X, (int)crossing.byo.Z, (int)crossing.byp.X, (int)crossing.byp.Z, crossing.bym, crossing.B, (int)crossing.byr.X, (int)crossing.byr.Z, (int)crossing.byq.X, (int)crossing.byq.Z, crossing.byl, crossing.bys ? Resources.StringTable.Text94() : Resources.StringTable.Text404(), crossing.byn, crossing.C, crossing.b);
				}
				else if (crossing.byk == 2)
				{
					output += string.Format(Resources.StringTable.Qn(), crossing.byl, crossing.byo.X, crossing.bys ? Resources.StringTable.Text94() : Resources.StringTable.Text404(), crossing.bym, crossing.byn, crossing.A, crossing.B, (int)crossing.byr.X, (int)crossing.byr.Z, (int)crossing.byq.X, (int)crossing.byq.Z, (int)crossing.byo.Y, crossing.C, crossing.b);
				}
			}
			output = contentLocation.Encode(output);
			IsSaving = true;
			contentLocation.SendStatus(Resources.StringTable.QO() + output + Resources.StringTable.Mr() + contentLocation.GetRouteName());
			cameras.Clear();
			IsSaving = false;
		}

		private string SerializeWires()
		{

			string output = Resources.StringTable.Text48();
			foreach (Obstacle item in railNodes)
			{
				output = output + item.A + Resources.StringTable.Text138() + item.B + Resources.StringTable.Text138() + (int)item.cay.X + Resources.StringTable.Text138() + (int)item.cay.Y + Resources.StringTable.Text138() + (int)item.cay.Z + Resources.StringTable.Text138() + Math.Round(item.caz, 1) + Resources.StringTable.Text138() + item.a;
				if (item.C != -1)
				{
					output = output + Resources.StringTable.Qo() + item.C + Resources.StringTable.Text405() + item.c;
				}
				if (item.F == -1)
				{
					output += Resources.StringTable.Mx();
				}
				else if (item.F > 0)
				{
					output = output + Resources.StringTable.QP() + item.F;
				}
				if (item.D > -1)
				{
					output = output + Resources.StringTable.Qp() + item.D;
					if (item.d > -1)
					{
						output = output + Resources.StringTable.Text405() + item.d;
					}
				}
				if (item.E > -1)
				{
					output = output + Resources.StringTable.QQ() + item.E;
				}
				if (item.e > -1)
				{
					output = output + Resources.StringTable.Qq() + item.e;
				}
				if (item.cbb == 1)
				{
					output += Resources.StringTable.QR();
				}
				else if (item.cbb == 2)
				{
					output += Resources.StringTable.Qr();
				}
				else if (item.cbb == 3)
				{
					output += Resources.StringTable.QS();
				}
				if (item.cba != Resources.StringTable.Text48())
				{
					output = output + Resources.StringTable.Qs() + item.cba;
				}
				if (item.cbc)
				{
					output += Resources.StringTable.QT();
				}
				output += Resources.StringTable.Text342();
			}
			return output;
		}

		private string SerializeNodes(bool resetSelection = true)
		{

			if (resetSelection)
			{
				currentLayer = EditState.Platform;
				selectedIndex = -1;
				focusedIndex = -1;
			}
			int foundIndex;
			for (int nodeIndex = nodes.Count - 1; nodeIndex >= 0; nodeIndex--)
			{
				Node value = nodes[nodeIndex];
				if (value.a > -1)
				{
					int parentIndex = FindIndexById(value.a);
					if (parentIndex == -1)
					{
						value.a = -1;
					}
				}
				if (value.B > -1)
				{
					foundIndex = FindIndexById(value.B);
					if (foundIndex == -1)
					{
						value.B = -1;
					}
					else if (value.a == -1)
					{
						value.a = value.B;
						value.B = -1;
					}
				}
				foundIndex = FindIndexByParentId(value.A);
				if (foundIndex == -1 && value.a < 0)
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
				int startIndex = FindIndexById(link.bxl);
				int endIndex = FindIndexById(link.a);
				if (startIndex == -1 || endIndex == -1)
				{
					links.RemoveAt(linkIndex);
					continue;
				}
				Node startNode = nodes[startIndex];
				Node endNode = nodes[endIndex];
				if (startNode.B != endNode.A || (endNode.a > -1 && link.bxp))
				{
					links.RemoveAt(linkIndex);
				}
			}
			for (int cableIndex = cables.Count - 1; cableIndex >= 0; cableIndex--)
			{
				if (cables[cableIndex].A.Count() <= 1)
				{
					cables.RemoveAt(cableIndex);
				}
			}
			for (int constraintIndex = constraints.Count - 1; constraintIndex >= 0; constraintIndex--)
			{
				ActorEntry constraint = constraints[constraintIndex];
				int firstIndex = FindIndexById(constraint.A);
				int secondIndex = FindIndexById(constraint.a);
				if (firstIndex > -1 && secondIndex > -1)
				{
					Node firstNode = nodes[firstIndex];
					Node secondNode = nodes[secondIndex];
					if (firstNode.a == -1 || secondNode.a == -1)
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
				if (link.bxo == 0 && !link.bxp)
				{
					Vector3 translation = link.bxs.Translation;
					Vector3 translation2 = link.bxv.Translation;
					startText = string.Format(Resources.StringTable.Qt(), Math.Round(translation.X, 0), Math.Round(link.bxt, 0), Math.Round(translation.Z, 0), Math.Round(link.bxu, 0));
					endText = string.Format(Resources.StringTable.QU(), Math.Round(translation2.X, 0), Math.Round(link.bxx, 0), Math.Round(translation2.Z, 0), Math.Round(link.bxw.Y, 0), link.bxw.X);
				}
				stringBuilder.Append(string.Format(Resources.StringTable.Text333(), link.bxp ? 1 : 0, link.bxl, link.a, link.bxo, link.B, link.b, link.c, link.C, link.D, link.bxq ? 1 : 0, link.bxr ? 1 : 0, startText, endText));
			}
			string lineText = Resources.StringTable.Text48();
			for (int j = 0; j < constraints.Count; j++)
			{
				ActorEntry constraint = constraints[j];
				if (lineText != Resources.StringTable.Text48())
				{
					lineText += Resources.StringTable.Text138();
				}
				lineText += string.Format(Resources.StringTable.Qu(), constraint.A, constraint.a, constraint.byd);
			}
			stringBuilder.Append(Resources.StringTable.QV() + lineText + Resources.StringTable.Text343());
			for (int k = 0; k < cables.Count; k++)
			{
				Cable cable = cables[k];
				lineText = Resources.StringTable.Text182();
				for (ushort pointIndex = 0; pointIndex < cable.A.Count(); pointIndex = (ushort)(pointIndex + 1))
				{
					lineText += string.Format(Resources.StringTable.Qv(), Math.Round(cable.A[pointIndex].X, 0), Math.Round(cable.byg[pointIndex], 0), Math.Round(cable.A[pointIndex].Z, 0));
				}
				stringBuilder.Append(lineText + Resources.StringTable.Text343());
			}
			for (int l = 0; l < nodes.Count; l++)
			{
				Node node = nodes[l];
				stringBuilder.Append(string.Format(Resources.StringTable.QW(), node.A, node.a, node.bxc, Math.Round(node.bwy.X, 0), Math.Round(node.bwz, 0), Math.Round(node.bwy.Z, 0), node.bxj ? Resources.StringTable.Text94() : Resources.StringTable.Text404()));
			}
			return stringBuilder.ToString();
		}

		private string SerializeSegments(bool closePanels = true)
		{

			if (closePanels)
			{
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
				output = output + Resources.StringTable.QV() + anchor.A + Resources.StringTable.Text138() + anchor.b + Resources.StringTable.Text138() + anchor.a + Resources.StringTable.Text138() + anchor.B + Resources.StringTable.Text138() + anchor.C + Resources.StringTable.Text138() + anchor.cbk + ((!anchor.cbl) ? Resources.StringTable.Qw() : Resources.StringTable.Mx()) + Resources.StringTable.Text138() + anchor.cbm + Resources.StringTable.Text138() + anchor.cbo + Resources.StringTable.Text138() + anchor.cbn + Resources.StringTable.Text138() + anchor.cbp + Resources.StringTable.Text343();
			}
			for (int k = 0; k < blocks.Count; k++)
			{
				Block block = blocks[k];
				block.cbs.X = (float)Math.Round(block.cbs.X, 1);
				block.cbr = (float)Math.Round(block.cbr, 1);
				block.cbs.Z = (float)Math.Round(block.cbs.Z, 1);
				block.cbt.X = (float)Math.Round(block.cbt.X, 1);
				block.cbt.Y = (float)Math.Round(block.cbt.Y, 1);
				output = output + Resources.StringTable.QX() + block.A + Resources.StringTable.Text138() + block.cbq + Resources.StringTable.Text138() + block.a + Resources.StringTable.Text138() + block.cbs.X + Resources.StringTable.Text138() + block.cbr + Resources.StringTable.Text138() + block.cbs.Z + Resources.StringTable.Text138() + block.cbt.X + Resources.StringTable.Text138() + block.cbt.Y + Resources.StringTable.Text138() + block.B + Resources.StringTable.Text343();
			}
			for (int l = 0; l < clusters.Count; l++)
			{
				Cluster cluster = clusters[l];
				output = output + Resources.StringTable.Qx() + cluster.A + Resources.StringTable.Text138() + cluster.a + Resources.StringTable.Text138() + cluster.ccb + Resources.StringTable.Text138() + cluster.ccc + Resources.StringTable.Text343();
			}
			for (int m = 0; m < annotations.Count; m++)
			{
				Annotation annotation = annotations[m];
				string extraText = Resources.StringTable.Text48();
				if (annotation.B == 4)
				{
					extraText = Resources.StringTable.Text138() + Math.Round(annotation.cbz.X, 0) + Resources.StringTable.Text138() + Math.Round(annotation.cbz.Z, 0) + Resources.StringTable.Text138() + annotation.cca;
				}
				output = output + Resources.StringTable.QY() + annotation.A + Resources.StringTable.Text138() + annotation.B + Resources.StringTable.Text138() + annotation.cbu + Resources.StringTable.Text138() + annotation.cbv + Resources.StringTable.Text138() + annotation.a + Resources.StringTable.Text138() + annotation.cbw + Resources.StringTable.Text138() + annotation.cbx + Resources.StringTable.Text138() + annotation.cby + Resources.StringTable.Text138() + annotation.b + extraText + Resources.StringTable.Text343();
			}
			return output;
		}

		private string SerializeGroups(bool sort = true)
		{

			StringBuilder stringBuilder = new StringBuilder();
			string heightText = Resources.StringTable.Text48();
			string offsetXText = Resources.StringTable.Text48();
			string offsetZText = Resources.StringTable.Text48();
			if (sort)
			{
				arrowGroups.Sort((first, second) => first.cdy.CompareTo(second.cdy));
			}
			for (int i = 0; i < arrowGroups.Count; i++)
			{
				ArrowGroup group = arrowGroups[i];
				if (!(group.ccx[0] == group.ccx[1]))
				{
					if (stringBuilder.ToString() != Resources.StringTable.Text48())
					{
						stringBuilder.Append(Resources.StringTable.Text343());
					}
					stringBuilder.Append(group.ccw);
					for (ushort pointIndex = 0; pointIndex < group.ccx.Count(); pointIndex = (ushort)(pointIndex + 1))
					{
						heightText = ((group.ccx[pointIndex].Y != 0f) ? (Resources.StringTable.Text102() + Math.Round(group.ccx[pointIndex].Y, 1)) : Resources.StringTable.Text48());
						offsetXText = ((group.a[pointIndex].X != 0f) ? (Resources.StringTable.Text102() + Math.Round(group.a[pointIndex].X, 1)) : Resources.StringTable.Text48());
						offsetZText = ((group.a[pointIndex].Z != 0f) ? (Resources.StringTable.Text102() + Math.Round(group.a[pointIndex].Z, 1)) : Resources.StringTable.Text48());
						if (heightText == Resources.StringTable.Text48() && offsetXText != Resources.StringTable.Text48())
						{
							offsetXText = Resources.StringTable.nm() + offsetXText;
						}
						if (heightText == Resources.StringTable.Text48() && offsetXText == Resources.StringTable.Text48() && offsetZText != Resources.StringTable.Text48())
						{
							offsetZText = Resources.StringTable.Qy() + offsetZText;
						}
						group.a[pointIndex].Y = Simulation2.GeometryUtil.NormalizeAngle360(group.a[pointIndex].Y);
						stringBuilder.Append(string.Format(Resources.StringTable.QZ(), Math.Round(group.ccx[pointIndex].X, 1), Math.Round(group.ccx[pointIndex].Z, 1), Math.Round(group.a[pointIndex].Y, 1), heightText, offsetXText, offsetZText));
					}
				}
			}
			return stringBuilder.ToString();
		}

		public void SaveWires()
		{
			IsSaving = true;
			string output = contentLocation.Encode(SerializeWires());
			contentLocation.SendStatus(Resources.StringTable.Qz() + output + Resources.StringTable.Mr() + contentLocation.GetRouteName());
			hasQueuedChanges = false;
			railNodes.Clear();
			IsSaving = false;
		}
	}
}
