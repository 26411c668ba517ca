/*
 * Handles the editor's per-frame mouse and keyboard input and draws its on-screen menus and
 * panels. Update refreshes the input states, builds a pick ray and a terrain-snapped cursor point,
 * then branches on currentMode and that mode's sub-state to select, place, move or edit items.
 * BuildActionButtons draws a radial ring of command icons around selectionOffset, which
 * ClampPanelPosition sets, and passes clicks to HandleCommand. Menu hover sets hovered and
 * lastSlot; Update reads hovered to ignore world clicks over an icon and clears it at the end of
 * each mode branch. pendingIndex carries the scroll-wheel value between HandleScrollInput,
 * DrawTooltipBox and the field editors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Scenery
{
    internal partial class LevelEditor
    {
        /// <summary>
        /// Chooses the command list for the current mode and sub-state, then draws one icon per
        /// command in a ring and fires the command clicked under the cursor. The Select block, the
        /// Reset/Cancel/LoadLinks chain and the Reload/Bounds/... chain are separate if statements.
        /// If none of them assigns a list, the one-entry default stays and nothing is drawn.
        /// </summary>
        private void BuildActionButtons()
        {
            // The one-element array holding Text48 is the "no menu" marker tested before drawing.
            string[] actions = new string[] { Resources.StringTable.Text48() };
            if (currentMode == EditMode.Select)
            {
                // A selected gate gets a fixed four-command menu.
                if (currentLayer == EditState.Gate && selectedIndex > -1) actions = new string[] { Resources.StringTable.GetString728(), Resources.StringTable.GetString680(), Resources.StringTable.GetString674(), Resources.StringTable.GetString706() };
                else if (currentLayer == EditState.NodeSelected && selectedIndex > -1)
                {
                    // focusedIndex is overwritten here with the FindFittingIndex result for the
                    // node's Id, so building the menu also changes that shared field. -1 selects
                    // the longer editing menu below.
                    Node node = nodes[selectedIndex];
                    focusedIndex = this.FindFittingIndex(node.Id);
                    if (focusedIndex == -1)
                    {
                        // A node that has a parent (ParentId > -1) gets a seven-entry menu with
                        // the extra GetString692 command. A root node gets the six-entry list
                        // without it.
                        if (node.ParentId > -1) actions = new string[] { Resources.StringTable.GetString728(), Resources.StringTable.GetString672(), Resources.StringTable.GetString680(), Resources.StringTable.GetString674(), Resources.StringTable.GetString684(), Resources.StringTable.GetString692(), Resources.StringTable.GetString706() };
                        else actions = new string[] { Resources.StringTable.GetString728(), Resources.StringTable.GetString672(), Resources.StringTable.GetString680(), Resources.StringTable.GetString674(), Resources.StringTable.GetString684(), Resources.StringTable.GetString706() };
                    }
                    else actions = new string[] { Resources.StringTable.GetString694(), Resources.StringTable.GetString680(), Resources.StringTable.GetString674(), Resources.StringTable.GetString684(), Resources.StringTable.GetString706() };
                }
                else if (currentLayer == EditState.Adding) actions = new string[] { Resources.StringTable.GetString682() };
                else if (currentLayer == EditState.CableSelected && selectedIndex > -1) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString674(), Resources.StringTable.GetString672() };
                else if (currentLayer == EditState.CablePointSelected && selectedIndex > -1 && selectedIndices[1] > -1) actions = new string[] { Resources.StringTable.GetString674() };
            }
            if (currentMode == EditMode.Reset)
            {
                // In Reset mode the six-command object menu appears only with tool Mode0 and a
                // picked object.
                if (currentTool == CameraMode.Mode0 && selectedIndex > -1) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString730(), Resources.StringTable.GetString734(), Resources.StringTable.GetString684(), Resources.StringTable.GetString728(), Resources.StringTable.GetString674() };
            }
            else if (currentMode == EditMode.Cancel)
            {
                // The Count check keeps selectedIndex inside anchors2 before it is read. The two
                // lists differ only in the last entry: 692 when the anchor has a LinkedId, 690
                // when it has none.
                if (currentState == BrushState.Step0 && selectedIndex > -1 && anchors2.Count > selectedIndex)
                {
                    if (anchors2[selectedIndex].LinkedId > -1) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString728(), Resources.StringTable.GetString684(), Resources.StringTable.GetString674(), Resources.StringTable.GetString694(), Resources.StringTable.GetString692() };
                    else actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString728(), Resources.StringTable.GetString684(), Resources.StringTable.GetString674(), Resources.StringTable.GetString694(), Resources.StringTable.GetString690() };
                }
                else if (currentState == BrushState.Step4 && focusedIndex > -1)
                {
                    // This branch indexes landmarks by focusedIndex, not selectedIndex. NextId
                    // decides between 692 and 690 in the fourth slot.
                    Building building = landmarks[focusedIndex];
                    if (building.NextId > -1) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString728(), Resources.StringTable.GetString684(), Resources.StringTable.GetString692(), Resources.StringTable.GetString674() };
                    else actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString728(), Resources.StringTable.GetString684(), Resources.StringTable.GetString690(), Resources.StringTable.GetString674() };
                }
                else if (currentState == BrushState.Step9 && selectedIndex > -1) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString694(), Resources.StringTable.GetString674() };
                else if (currentState == BrushState.Step9) actions = new string[] { Resources.StringTable.GetString672() };
                else if (currentState == BrushState.Step16)
                {
                    // In Step16 with nothing selected only GetString672 is offered. With a quest
                    // selected the menu is 694 and 674.
                    if (selectedIndex == -1) actions = new string[] { Resources.StringTable.GetString672() };
                    else actions = new string[] { Resources.StringTable.GetString694(), Resources.StringTable.GetString674() };
                }
            }
            else if (currentMode == EditMode.LoadLinks)
            {
                if (currentSort == Option.Idle && selectedIndex > -1) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString728(), Resources.StringTable.GetString690(), Resources.StringTable.GetString694(), Resources.StringTable.GetString674() };
            }
            if (currentMode == EditMode.Reload)
            {
                // Stage0 shows its seven-command list whether or not a group is selected.
                if (currentPhase == ChunkState.Stage0) actions = new string[] { Resources.StringTable.GetString676(), Resources.StringTable.GetString672(), Resources.StringTable.GetString680(), Resources.StringTable.GetString678(), Resources.StringTable.GetString730(), Resources.StringTable.GetString728(), Resources.StringTable.GetString674() };
                else if (currentPhase == ChunkState.Stage13) actions = new string[] { Resources.StringTable.GetString672(), Resources.StringTable.GetString730(), Resources.StringTable.GetString706() };
                else if (currentPhase == ChunkState.Stage1 && selectedIndex > -1)
                {
                    // The first point (0) and the last point (Count - 1) of the selected arrow
                    // group get 690. Interior points get 692 in that position. For a group of 5
                    // points, focusedIndex 0 or 4 is an end point and 1 to 3 are interior.
                    if (focusedIndex == arrowGroups[selectedIndex].Points.Count() - 1 || focusedIndex == 0) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString678(), Resources.StringTable.GetString684(), Resources.StringTable.GetString676(), Resources.StringTable.GetString674(), Resources.StringTable.GetString690(), Resources.StringTable.GetString686() };
                    else actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString678(), Resources.StringTable.GetString684(), Resources.StringTable.GetString676(), Resources.StringTable.GetString674(), Resources.StringTable.GetString692(), Resources.StringTable.GetString686() };
                }
                else if (currentPhase == ChunkState.Stage2) actions = new string[] { Resources.StringTable.GetString682(), Resources.StringTable.GetString678() };
                else if (currentPhase == ChunkState.Stage3) actions = new string[] { Resources.StringTable.GetString682(), Resources.StringTable.GetString680() };
                else if (currentPhase == ChunkState.Stage7)
                {
                    // Stage7 reads arrowGroups[selectedIndex], so it needs a valid selection. The
                    // first point and interior points share one three-entry list; the last point
                    // gets only 726.
                    if (focusedIndex == 0) actions = new string[] { Resources.StringTable.GetString688(), Resources.StringTable.GetString726(), Resources.StringTable.GetString686() };
                    else if (focusedIndex == arrowGroups[selectedIndex].Points.Count() - 1) actions = new string[] { Resources.StringTable.GetString726()};
                    else actions = new string[] { Resources.StringTable.GetString688(), Resources.StringTable.GetString726(), Resources.StringTable.GetString686() };
                }
                else if (currentPhase == ChunkState.Stage10) actions = new string[] { Resources.StringTable.GetString682(), Resources.StringTable.GetString684() };
            }
            else if (currentMode == EditMode.Bounds)
            {
                if (currentStep == BrushMode.BoundsSelected && selectedIndex > -1) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString706(), Resources.StringTable.GetString674() };
                else if (currentStep == BrushMode.CellText) actions = new string[] { Resources.StringTable.GetString696(), Resources.StringTable.GetString698(), Resources.StringTable.GetString700(), Resources.StringTable.GetString702(), Resources.StringTable.GetString704(), Resources.StringTable.GetString708(), Resources.StringTable.GetString706() };
                else if (currentStep == BrushMode.Modified)
                {
                    // Active cells offer 708 and an extra 712 (five entries). Inactive cells offer
                    // 710 instead and no 712 (four entries).
                    if (cells[selectedIndex].IsActive) actions = new string[] { Resources.StringTable.GetString722(), Resources.StringTable.GetString708(), Resources.StringTable.GetString674(), Resources.StringTable.GetString706(), Resources.StringTable.GetString712() };
                    else actions = new string[] { Resources.StringTable.GetString722(), Resources.StringTable.GetString710(), Resources.StringTable.GetString674(), Resources.StringTable.GetString706() };
                }
                else if (currentStep == BrushMode.CellCreate)
                {
                    // Each list leaves out the option matching the cell's current Spacing: 2.5
                    // drops 696, 5 drops 698, 10 drops 700, 50 drops 702 and 100 drops 704. The
                    // comparison is exact float equality, so any other spacing keeps the empty
                    // marker and no menu is shown.
                    if (cells[selectedIndex].Spacing == 2.5f) actions = new string[] { Resources.StringTable.GetString698(), Resources.StringTable.GetString700(), Resources.StringTable.GetString702(), Resources.StringTable.GetString704(), Resources.StringTable.GetString706() };
                    else if (cells[selectedIndex].Spacing == 5) actions = new string[] { Resources.StringTable.GetString696(), Resources.StringTable.GetString700(), Resources.StringTable.GetString702(), Resources.StringTable.GetString704(), Resources.StringTable.GetString706() };
                    else if (cells[selectedIndex].Spacing == 10) actions = new string[] { Resources.StringTable.GetString696(), Resources.StringTable.GetString698(), Resources.StringTable.GetString702(), Resources.StringTable.GetString704(), Resources.StringTable.GetString706() };
                    else if (cells[selectedIndex].Spacing == 50) actions = new string[] { Resources.StringTable.GetString696(), Resources.StringTable.GetString698(), Resources.StringTable.GetString700(), Resources.StringTable.GetString704(), Resources.StringTable.GetString706() };
                    else if (cells[selectedIndex].Spacing == 100) actions = new string[] { Resources.StringTable.GetString696(), Resources.StringTable.GetString698(), Resources.StringTable.GetString700(), Resources.StringTable.GetString702(), Resources.StringTable.GetString706() };
                }
                else if (currentStep == BrushMode.Adjusting) actions = new string[] { Resources.StringTable.GetString712(), Resources.StringTable.GetString714(), Resources.StringTable.GetString716(), Resources.StringTable.GetString718(), Resources.StringTable.GetString720(), Resources.StringTable.GetString732(), Resources.StringTable.GetString706() };
                else if (currentStep == BrushMode.Drawing) actions = new string[] { Resources.StringTable.GetString712(), Resources.StringTable.GetString680(), Resources.StringTable.GetString694(), Resources.StringTable.GetString674(), Resources.StringTable.GetString706() };
                else if (currentStep == BrushMode.ItemMoving) actions = new string[] { Resources.StringTable.GetString682() };
            }
            else if (currentMode == EditMode.Attachments)
            {
                if (selectedIndex > -1) actions = new string[] { Resources.StringTable.GetString730(), Resources.StringTable.GetString674() };
            }
            else if (currentMode == EditMode.Save)
            {
                if (currentView == HighlightMode.Hover) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString730(), Resources.StringTable.GetString674() };
            }
            else if (currentMode == EditMode.Volumes)
            {
                // Toggle0 keys its larger menu on focusedIndex (a dialog hit) and Toggle1 on
                // selectedIndex (a box region hit). Update's Volumes click fills both
                // independently.
                if (currentTheme == ChunkToggle.Toggle0)
                {
                    if (focusedIndex > -1) actions = new string[] { Resources.StringTable.GetString672(), Resources.StringTable.GetString730(), Resources.StringTable.GetString674(), Resources.StringTable.GetString738() };
                    else actions = new string[] { Resources.StringTable.GetString672(), Resources.StringTable.GetString738() };
                }
                else if (currentTheme == ChunkToggle.Toggle1)
                {
                    if (selectedIndex > -1) actions = new string[] { Resources.StringTable.GetString672(), Resources.StringTable.GetString674(), Resources.StringTable.GetString736() };
                    else actions = new string[] { Resources.StringTable.GetString672(), Resources.StringTable.GetString736() };
                }
            }
            else if (currentMode == EditMode.LoadZones && selectedIndex > -1) actions = new string[] { Resources.StringTable.GetString680(), Resources.StringTable.GetString674() };
            // Layout and drawing run only when a real command list was chosen.
            if (actions[0] != Resources.StringTable.Text48())
            {
                // count and index are both ushort and declared together. The count is fixed once
                // per call.
                for (ushort count = (ushort)actions.Count(), index = 0; index < count; index++)
                {
                    // Grow-in scale: alpha is set to 5 when a menu opens and falls to 0, so scale
                    // rises from 0 to 1. With alpha 2.5 the scale is 0.2 × 2.5 = 0.5.
                    float scale = 0.2f * (5 - alpha);
                    Vector2 position = selectionOffset;
                    // Up to four icons form a cross at 50 × scale from the centre: index 0 on the
                    // left and index 2 on the right. Index 1 goes right when there are exactly two
                    // icons, otherwise up, and index 3 goes down. For three icons at scale 1 the
                    // offsets are (−50,0), (0,−50) and (50,0).
                    if (count < 5)
                    {
                        if (index == 0) position.X -= 50 * scale;
                        else if (count == 2 && index == 1 || index == 2) position.X += 50 * scale;
                        else if (count > 2 && index == 1) position.Y -= 50 * scale;
                        else if (index == 3) position.Y += 50 * scale;
                    }
                    else if (count == 5)
                    {
                        // Five icons sit 72 apart (360 / 5) in heading, starting at 36, at radius
                        // 60 × scale.
                        if (index == 0) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 36, 60 * scale);
                        else if (index == 1) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 108, 60 * scale);
                        else if (index == 2) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 180, 60 * scale);
                        else if (index == 3) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 252, 60 * scale);
                        else if (index == 4) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 324, 60 * scale);
                    }
                    else if (count == 6)
                    {
                        // Six icons sit 60 apart, starting at 30, at radius 70 × scale.
                        if (index == 0) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 30, 70 * scale);
                        else if (index == 1) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 90, 70 * scale);
                        else if (index == 2) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 150, 70 * scale);
                        else if (index == 3) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 210, 70 * scale);
                        else if (index == 4) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 270, 70 * scale);
                        else if (index == 5) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 330, 70 * scale);
                    }
                    else if (count == 7)
                    {
                        // Seven icons step by about 51.42 (360 / 7), with the seventh at heading
                        // 0, at radius 70 × scale. A list longer than seven would leave every icon
                        // at selectionOffset, but the longest list built above has seven entries.
                        if (index == 0) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 51.42f, 70 * scale);
                        else if (index == 1) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 102.84f, 70 * scale);
                        else if (index == 2) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 154.26f, 70 * scale);
                        else if (index == 3) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 205.68f, 70 * scale);
                        else if (index == 4) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 257.1f, 70 * scale);
                        else if (index == 5) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 308.52f, 70 * scale);
                        else if (index == 6) position = Simulation2.GeometryUtil.MoveAlongHeading2D(selectionOffset, 0, 70 * scale);
                    }
                    // Hit test: the icon counts as hovered when its centre lies inside a 60 × 60
                    // box centred on the cursor (anchor), the same test HandleHoverAction makes
                    // with radius 30.
                    if (anchor.X - 30 < position.X && anchor.X + 30 > position.X && anchor.Y - 30 < position.Y && anchor.Y + 30 > position.Y)
                    {
                        // lastSlot = 20 makes IsMouseButtonPressed return false until Update has
                        // counted it back to 0. Hovering an icon therefore keeps world clicks from
                        // firing, and hovered tells Update the same thing.
                        lastSlot = 20;
                        scale += 0.1f;
                        hovered = true;
                        // The command fires only on a fresh left press and only once scale,
                        // including the 0.1 hover bump, exceeds 0.7. That means alpha below 2,
                        // about 0.15 s after opening at the 20-per-second decay, so a half-grown
                        // ring cannot be clicked.
                        if (mouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Released && scale > 0.7f) HandleCommand(actions[index], -1, Resources.StringTable.Text48());
                    }
                    // The icon texture is looked up in textures2 by the command string itself.
                    // Drawing at scale − 0.2 makes a fully grown icon 0.8, or 0.9 while hovered.
                    spriteBatch.Draw(textures2[actions[index]], position, null, colors[6], 0, panelSize, scale - 0.2f, SpriteEffects.None, 0);
                }
            }
        }
        /// <summary>
        /// Opens the ring at the cursor when clamp is true and the cursor is more than 50 px below
        /// the top edge. The centre is kept at least 120 px inside every screen edge: with a
        /// 1280-wide screen, cursor X 1250 becomes 1160. Resetting alpha to 5 restarts the grow-in.
        /// Otherwise selectionOffset is set to zero.
        /// </summary>
        private void ClampPanelPosition(bool clamp)
        {
            if (clamp && anchor.Y > 50)
            {
                Vector2 position = anchor;
                ushort margin = 120;
                if (position.X < margin) position.X = margin;
                if (position.X > screenWidth - margin) position.X = screenWidth - margin;
                if (position.Y < margin) position.Y = margin;
                if (position.Y > screenHeight - margin) position.Y = screenHeight - margin;
                selectionOffset = position;
                alpha = 5;
            }
            else selectionOffset = Vector2.Zero;
        }
        /// <summary>
        /// Same hover test and click gating as the inline loop in BuildActionButtons, with a
        /// caller-chosen radius and command. It returns the scale plus 0.1 when hovered so the
        /// caller can draw that item enlarged, and marks the hover in lastSlot and hovered.
        /// </summary>
        private float HandleHoverAction(Vector2 position, ushort radius, float scale, string command, int value, string argument = "")
        {
            if (anchor.X - radius < position.X && anchor.X + radius > position.X && anchor.Y - radius < position.Y && anchor.Y + radius > position.Y)
            {
                lastSlot = 20;
                scale += 0.1f;
                hovered = true;
                if (mouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Released && scale > 0.7f)
                {
                    HandleCommand(command, value, argument);
                }
            }
            return scale;
        }
        /// <summary>
        /// Linear search of railNodes by Id. Returns the first matching index, or -1 if none
        /// matches.
        /// </summary>
        private int FindIndexByKey(int key)
        {
            for (int index = 0; index < railNodes.Count; index++) if (railNodes[index].Id == key) return index;
            return -1;
        }
        /// <summary>
        /// upravi souradnici Y vektoru o zadanou hodnotu
        /// </summary>
        public Vector3 OffsetHeight(Vector3 vector, float offset, ushort mode = 0)
        {
            if (mode == 0) vector.Y += offset;
            else if (mode == 1) vector.Y += offset + 216.48f;
            return vector;
        }
        /// <summary>
        /// Draws one stored item mesh with the named texture and the given world matrix.
        /// </summary>
        private void DrawModelPart(ushort itemIndex, string textureName, Matrix world)
        {
            meshBuilder.DrawMesh(items[itemIndex].Vertices, items[itemIndex].Indices, textures2[textureName], world);
        }
        /// <summary>
        /// Reuses the shared four-entry vertices buffer: every call overwrites slots 0 to 3, so the
        /// buffer only holds the last quad. Each corner is raised by 6 on Y before drawing with the
        /// shared indices and an identity world matrix.
        /// </summary>
        private void DrawQuad(Vector3 corner1, Vector3 corner2, Vector3 corner3, Vector3 corner4, string textureName)
        {
            vertices[0].Position = corner1;
            vertices[1].Position = corner2;
            vertices[2].Position = corner3;
            vertices[3].Position = corner4;
            vertices[0].Position.Y += 6;
            vertices[1].Position.Y += 6;
            vertices[2].Position.Y += 6;
            vertices[3].Position.Y += 6;
            meshBuilder.DrawMesh(vertices, indices, textures2[textureName], Matrix.Identity);
        }
        /// <summary>
        /// zarizuje vzdalenost kamery
        /// </summary>
        private ushort HandleScrollInput(KeyboardState previousKeyboard, ushort upperLimit, ushort lowerLimit = 0)
        {
            if (pendingIndex > upperLimit) pendingIndex = 0;
            if (pendingIndex < lowerLimit) pendingIndex = lowerLimit;
            // Camera wheel zoom is switched off while a value is being scrolled and switched back
            // on only by a confirm (result 3) or Escape in Update.
            scene.Camera.rolovatVzdalenostKamery = false;
            // XNA's ScrollWheelValue grows when the wheel turns forward, so a negative difference
            // means forward and decrements the index, never below 0.
            if (previousMouseState.ScrollWheelValue - mouseState.ScrollWheelValue < 0 && pendingIndex > 0)
            {
                pendingIndex--;
                return 1;
            }
            else if (previousMouseState.ScrollWheelValue - mouseState.ScrollWheelValue > 0 && pendingIndex < upperLimit)
            {
                pendingIndex++;
                return 2;
            }
            else if (IsMouseButtonPressed(1) || (previousKeyboard.IsKeyUp(Keys.Enter) && keyboard.IsKeyDown(Keys.Enter)))
            {
                scene.Camera.rolovatVzdalenostKamery = true;
                return 3;
            }
            return 0;
        }
        /// <summary>
        /// Draws a two-column tooltip 100 px right of the cursor. Left-aligned text lines come from
        /// text and right-aligned hint lines from hints, each split on '/'. hints must have at
        /// least as many parts as text, because each text line reads the hint at the same index.
        /// </summary>
        private void DrawTooltipBox(string text, string hints)
        {
            string[] hintLines = hints.Split('/');
            // When text is the Text48 marker, one entry is built per hint line. Lines are joined
            // with Text138, and the line whose index equals pendingIndex gets nq() instead of
            // Text48, so the mark follows the scroll wheel.
            if (text == Resources.StringTable.Text48())
            {
                for (ushort line = 0; line < hintLines.Count(); line++)
                {
                    if (line > 0) text += Resources.StringTable.Text138();
                    text += pendingIndex == line ? Resources.StringTable.nq() : Resources.StringTable.Text48();
                }
            }
            string[] textLines = text.Split('/');
            // Each line is 20 px tall with 10 px of padding: three lines give a 70 px box.
            float height = 10 + textLines.Count() * 20;
            float width = 0;
            float hintWidth = 0;
            for (ushort line = 0; line < textLines.Count(); line++)
            {
                float textLineWidth = hudFont.MeasureString(textLines[line]).X;
                float hintLineWidth = hudFont.MeasureString(hintLines[line]).X;
                if (textLineWidth > width) width = textLineWidth;
                if (hintLineWidth > hintWidth) hintWidth = hintLineWidth;
            }
            // Box width is the widest text line plus the widest hint line plus a 30 px gap. For
            // widths 120 and 60 the box is 210 px.
            width = width + hintWidth + 30;
            spriteBatch.Draw(textures2[Resources.StringTable.GetString746()], new Vector2(anchor.X + 100, anchor.Y), new Microsoft.Xna.Framework.Rectangle(0, 0, (int)width * 1, (int)height), colors[10]);
            for (ushort line = 0; line < textLines.Count(); line++)
            {
                DrawText(textLines[line], anchor.X + 105, anchor.Y + 5 + line * 20, hudFont, 11);
                // Hints are right-aligned so they end at anchor.X + 95 + width, 5 px inside the
                // box's right edge. Text starts 5 px inside the left edge in colour 11.
                DrawText(hintLines[line], anchor.X + 95 + width - hudFont.MeasureString(hintLines[line]).X, anchor.Y + 5 + line * 20, hudFont);
            }
        }
        /// <summary>  
        /// vykresli text  
        /// </summary>  
        private void DrawText(string text, float x, float y, SpriteFont font, ushort colorIndex = 2)
        {
            spriteBatch.DrawString(font, text, new Vector2(x, y), colors[colorIndex]);
        }
        /// <summary>Vrati pocet prvku s danym ID. aa = ID, ab = hledany typ</summary>
        public ushort CountItemsOfKind(ushort id, ushort kind)
        {
            ushort count = 0;
            if (kind == 0)
            {
                for (int index = 0; index < portals.Count(); index++)
                {
                    if (portals[index].Id == id) count++;
                }
            }
            else if (kind == 1)
            {
                for (int index = 0; index < waypoints.Count(); index++)
                {
                    if (waypoints[index].Id == id) count++;
                }
            }
            else if (kind == 2)
            {
                for (int index = 0; index < doors.Count(); index++)
                {
                    if (doors[index].Group == id) count++;
                }
            }
            else if (kind == 3)
            {
                for (int index = 0; index < brushSettings.Count(); index++)
                {
                    if (brushSettings[index].Category == id) count++;
                }
            }
            return count;
        }
        /// <summary>Vrati nazev v ramci editoru. aa = hodnota, ab = typ prvku</summary>
        public string GetLabel(ushort value, ushort kind)
        {
            if (kind == 0) return indexToText[value];
            else if (kind == 1) return labels[value];
            else if (kind == 2) return names[value];
            return Resources.StringTable.Text48();
        }
        /// <summary>
        /// nacte model prvku
        /// </summary>
        public void ApplyModelSelection(bool keepCurrent = false)
        {
            if (!keepCurrent)
            {
                if (currentLineIndex < 0) currentLineIndex = 0;
                ContentRef entry = portals[currentLineIndex];
                // If terrain accepts registering the model under entry.Name, the model comes from
                // terrain. Otherwise it is loaded straight from the content pipeline with the same
                // path.
                if (terrain.TryRegisterModel(entry.Name, true, Resources.StringTable.nR() + entry.Folder + Resources.StringTable.nr())) model = terrain.GetModel(entry.Name);
                else model = content.Load<Model>(Resources.StringTable.nR() + entry.Folder + Resources.StringTable.nr());
                logLimit = entry.Id;
                fieldValues[2] = Resources.StringTable.nS() + GetLabel(logLimit, 0);
                fieldValues[3] = Resources.StringTable.ns() + entry.Description + Resources.StringTable.mx() + entry.Name;
            }
            else
            {
                bool found = false;
                for (int index = 0; index < portals.Count(); index++)
                {
                    ContentRef entry = portals[index];
                    if (entry.Id == logLimit)
                    {
                        logLimit = entry.Id;
                        currentLineIndex = index;
                        if (terrain.TryRegisterModel(entry.Name, true, Resources.StringTable.nR() + entry.Folder + Resources.StringTable.nr())) model = terrain.GetModel(entry.Name);
                        else model = content.Load<Model>(Resources.StringTable.nR() + entry.Folder + Resources.StringTable.nr());
                        fieldValues[2] = Resources.StringTable.nS() + GetLabel(logLimit, 0);
                        fieldValues[3] = Resources.StringTable.ns() + entry.Description + Resources.StringTable.mx() + entry.Name;
                        found = true;
                        break;
                    }
                }
                // If no portal carries the remembered Id, activeIndex is set to -600 and the call
                // recurses with keepCurrent false to load the first portal.
                if (!found)
                {
                    activeIndex = -600;
                    currentLineIndex = 0;
                    ApplyModelSelection(false);
                }
            }
        }
        /// <summary>
        /// dle textu v poli nacte model prvku
        /// </summary>
        public void ApplyPropSelection(bool keepCurrent = false)
        {
            if (!keepCurrent)
            {
                SoundRef entry = waypoints[channelIndex];
                string[] parts = entry.Path.Split('_');
                if (terrain.TryRegisterModel(Resources.StringTable.GetString446() + parts[2], true, Resources.StringTable.MS() + entry.Path)) model = terrain.GetModel(Resources.StringTable.GetString446() + parts[2]);
                else model = content.Load<Model>(Resources.StringTable.MS() + entry.Path);
                channelStep = entry.Id;
                fieldValues[2] = Resources.StringTable.nS() + GetLabel(channelStep, 1);
                fieldValues[3] = Resources.StringTable.nT() + entry.Path;
            }
            else
            {
                // This loop has no break, so when several waypoints share the Id the last match is
                // the one left loaded and in channelIndex.
                bool found = false;
                for (int index = 0; index < waypoints.Count(); index++)
                {
                    SoundRef entry = waypoints[index];
                    if (entry.Id == channelStep)
                    {
                        channelStep = entry.Id;
                        channelIndex = index;
                        string[] parts = entry.Path.Split('_');
                        if (terrain.TryRegisterModel(Resources.StringTable.GetString446() + parts[2], true, Resources.StringTable.MS() + entry.Path)) model = terrain.GetModel(Resources.StringTable.GetString446() + parts[2]);
                        else model = content.Load<Model>(Resources.StringTable.MS() + entry.Path);
                        fieldValues[2] = Resources.StringTable.nS() + GetLabel(channelStep, 1);
                        fieldValues[3] = Resources.StringTable.nT() + entry.Path;
                        found = true;
                    }
                }
                // No waypoint with the remembered Id: reset to the first entry and reload it
                // through the keepCurrent false path.
                if (!found)
                {
                    activeIndex = -600;
                    channelIndex = 0;
                    ApplyPropSelection(false);
                }
            }
        }
        /// <summary>
        /// Rebuilds info widget 11 in place. RemoveWidget returns its position and AddWidget
        /// recreates it there at 570 × 600 with freshly built markup text. isHighlighted chooses a
        /// detail view of cameras[channelTarget] or a filtered list of all entries.
        /// </summary>
        public void BuildInfoText()
        {
            Vector2 panelPosition = RemoveWidget(11);
            string text = Resources.StringTable.Text48();
            int rowOffset = 57;
            if (isHighlighted)
            {
                Crossing crossing = cameras[channelTarget];
                text += Resources.StringTable.nt();
                text += Resources.StringTable.nU() + crossing.Number + Resources.StringTable.nu();
                text += Resources.StringTable.nV();
                text += Resources.StringTable.nU() + (crossing.Kind == 0 ? Resources.StringTable.nW() : Resources.StringTable.nv()) + Resources.StringTable.nw();
                text += Resources.StringTable.nX();
                text += Resources.StringTable.nx();
                text += Resources.StringTable.nY() + crossing.Name + Resources.StringTable.ny();
                text += Resources.StringTable.nZ();
                text += Resources.StringTable.nz() + crossing.Model + Resources.StringTable.OA();
                text += Resources.StringTable.Oa();
                text += Resources.StringTable.OB() + crossing.Note + Resources.StringTable.Ob();
                text += Resources.StringTable.OC();
                text += Resources.StringTable.nU() + crossing.Width + Resources.StringTable.Oc();
                text += Resources.StringTable.OD();
                text += Resources.StringTable.Od();
                text += Resources.StringTable.OE();
                text += Resources.StringTable.nU() + crossing.Length + Resources.StringTable.Oe();
                text += Resources.StringTable.OF();
                text += Resources.StringTable.Of();
                text += Resources.StringTable.OG();
                text += Resources.StringTable.nU() + (crossing.Enabled ? Resources.StringTable.OH() : Resources.StringTable.Og()) + Resources.StringTable.Oh();
                text += Resources.StringTable.OI();
                text += Resources.StringTable.Oi();
                text += Resources.StringTable.OJ();
                text += Resources.StringTable.nU() + crossing.Start.Y + Resources.StringTable.Oj();
                text += Resources.StringTable.OK();
                text += Resources.StringTable.Ok();
                text += Resources.StringTable.OL();
                text += Resources.StringTable.Ol();
                // Only Kind 2 entries show the extra Start.X row.
                if (crossing.Kind == 2)
                {
                    text += Resources.StringTable.OM();
                    text += Resources.StringTable.Om();
                    text += Resources.StringTable.ON() + crossing.Start.X + Resources.StringTable.On();
                }
                // If the model named by the entry has no file under contentLocation.DataRoot, an
                // extra Oo() line is appended to the panel.
                if (!System.IO.File.Exists(contentLocation.DataRoot + Resources.StringTable.OO() + crossing.Model + Resources.StringTable.Text87())) text += Resources.StringTable.Oo();
            }
            else
            {
                text += Resources.StringTable.OP();
                text += Resources.StringTable.Op();
                text += Resources.StringTable.OQ();
                text += Resources.StringTable.Oq();
                text += Resources.StringTable.OR();
                text += Resources.StringTable.Or();
                text += Resources.StringTable.OS();
                text += Resources.StringTable.Os();
                text += Resources.StringTable.OT();
                text += Resources.StringTable.Ot();
                text += Resources.StringTable.OU();
                text += Resources.StringTable.Ou() + footerText + Resources.StringTable.OV();
                // shown counts listed rows, capped at 20. buttonId starts at buttons.Count + 1500
                // and each row takes three consecutive ids.
                int shown = 0;
                int buttonId = buttons.Count + 1500;
                for (int index = 0; index < cameras.Count(); index++)
                {
                    if (shown < 20)
                    {
                        Crossing entry = cameras[index];
                        // The filter passes an entry when footerText is the Text48 marker or when
                        // the name contains footerText.
                        if (entry.Name.Contains(footerText) && footerText != Resources.StringTable.Text48() || footerText == Resources.StringTable.Text48())
                        {
                            text += Resources.StringTable.nU() + entry.Number + Resources.StringTable.Ov() + rowOffset;
                            text += Resources.StringTable.nU() + entry.Name + Resources.StringTable.OW() + rowOffset;
                            text += Resources.StringTable.nU() + entry.Note + Resources.StringTable.Ow() + rowOffset;
                            text += Resources.StringTable.nU() + entry.Length + Resources.StringTable.OX() + rowOffset;
                            text += Resources.StringTable.nU() + entry.Width + Resources.StringTable.Ox() + rowOffset;
                            text += Resources.StringTable.nU() + (entry.Enabled ? Resources.StringTable.OH() : Resources.StringTable.Og()) + Resources.StringTable.OY() + rowOffset;
                            text += Resources.StringTable.Oy() + buttonId + Resources.StringTable.OZ() + index + Resources.StringTable.Oz() + rowOffset + Resources.StringTable.oA();
                            text += Resources.StringTable.Oy() + (buttonId + 1) + Resources.StringTable.oa() + index + Resources.StringTable.oB() + rowOffset + Resources.StringTable.oA();
                            text += Resources.StringTable.Oy() + (buttonId + 2) + Resources.StringTable.ob() + index + Resources.StringTable.oC() + rowOffset + Resources.StringTable.oA();
                            // Rows are 27 px apart from 57: the third shown row sits at 57 + 2 ×
                            // 27 = 111 and uses buttonId base + 6 to base + 8, each button
                            // carrying the entry's index.
                            rowOffset += 27;
                            buttonId += 3;
                            shown++;
                        }
                    }
                }
                // A filter that matches nothing adds the oc() line instead of rows.
                if (shown == 0) text += Resources.StringTable.oc();
            }
            AddWidget(570, 600, Resources.StringTable.LookupString1214(), true, text, (int)panelPosition.X, (int)panelPosition.Y, 11);
        }
        /// <summary>
        /// Replaces eleven lowercase accented letters with their plain forms by position in the two
        /// parallel arrays, so "říká" becomes "rika". Uppercase accented letters are left as they
        /// are.
        /// </summary>
        public string StripDiacritics(string text)
        {
            char[] accented = { 'ě', 'š', 'č', 'ř', 'ž', 'ý', 'á', 'í', 'é', 'ú', 'ů' };
            char[] plain = { 'e', 's', 'c', 'r', 'z', 'y', 'a', 'i', 'e', 'u', 'u' };
            for (ushort index = 0; index < plain.Count(); index++) text = text.Replace(accented[index], plain[index]);
            return text;
        }
        /// <summary>
        /// Queues a timed message: a Label with Time 20 added to pickups.
        /// </summary>
        private void AddTextEntry(string text)
        {
            Label entry = new Label
            {
                Time = 20,
                Text = text
            };
            pickups.Add(entry);
        }
        /// <summary>
        /// Fits the anchors after anchors2[minIndex] to the track piece enemies[entryIndex]. The
        /// sign of the cursor's bearing relative to the base anchor's heading picks the turn side.
        /// firstHeading is one Scale step from the base heading and secondHeading two. With base
        /// heading 90, Scale 15 and a positive difference, they are 75 and 60.
        /// </summary>
        private void PlaceConnectedNode(int entryIndex)
        {
            ItemEntry entry = enemies[entryIndex];
            AddTextEntry(Resources.StringTable.oD() + entry.Path + Resources.StringTable.NZ());
            Anchor baseAnchor = anchors2[minIndex];
            float bearing = Simulation2.GeometryUtil.ComputeBearing(baseAnchor.Position, cameraPosition2);
            bearing = GetAngleDifference(baseAnchor.Rotation.Y, bearing, false);
            float firstHeading = bearing > 0 ? baseAnchor.Rotation.Y - entry.Scale : baseAnchor.Rotation.Y + entry.Scale;
            float secondHeading = bearing > 0 ? baseAnchor.Rotation.Y - entry.Scale * 2 : baseAnchor.Rotation.Y + entry.Scale * 2;
            // Transparent pieces use a single moved anchor. An existing middle anchor (maxIndex >
            // -1) is removed first: stepLimit and stepIndex shift one place back, the removed slot
            // is the old stepLimit, and the anchor now at stepLimit loses its LinkedId.
            if (entry.IsTransparent)
            {
                if (maxIndex > -1)
                {
                    int removedIndex = stepLimit;
                    stepLimit = stepIndex;
                    stepIndex = maxIndex;
                    anchors2.RemoveAt(removedIndex);
                    maxIndex = -1;
                    Anchor last = anchors2[stepLimit];
                    last.LinkedId = -1;
                    anchors2[stepLimit] = last;
                }
                // Each anchor is read out, changed and written back into anchors2. The end anchor
                // is placed InnerRadius along firstHeading and faces secondHeading.
                Anchor current = anchors2[stepIndex];
                current.Position = Simulation2.GeometryUtil.MoveAlongHeading(baseAnchor.Position, firstHeading, entry.InnerRadius);
                current.Rotation.Y = secondHeading;
                anchors2[stepIndex] = current;
                RefreshNode(stepIndex, true);
            }
            else
            {
                // Other pieces need a middle anchor. If none exists, AddNode appends one at the
                // cursor and the indices rotate: maxIndex takes the old stepIndex, stepIndex the
                // old stepLimit, and stepLimit the new last anchor. The anchor at stepIndex is
                // linked to the new Id.
                if (maxIndex == -1)
                {
                    int newId = AddNode(cameraPosition2, brushScale, 1);
                    maxIndex = stepIndex;
                    stepIndex = stepLimit;
                    stepLimit = anchors2.Count() - 1;
                    Anchor linked = anchors2[stepIndex];
                    linked.LinkedId = newId;
                    anchors2[stepIndex] = linked;
                }
                // The middle anchor goes InnerRadius along firstHeading facing secondHeading. The
                // end anchor continues Offset further along that same heading and copies it.
                Anchor middle = anchors2[maxIndex];
                Anchor current = anchors2[stepIndex];
                middle.Position = Simulation2.GeometryUtil.MoveAlongHeading(baseAnchor.Position, firstHeading, entry.InnerRadius);
                middle.Rotation.Y = secondHeading;
                anchors2[maxIndex] = middle;
                current.Position = Simulation2.GeometryUtil.MoveAlongHeading(middle.Position, middle.Rotation.Y, entry.Offset);
                current.Rotation.Y = middle.Rotation.Y;
                anchors2[stepIndex] = current;
                RefreshNode(maxIndex, true);
            }
        }
        /// <summary>
        /// Moves anchor toIndex, optionally to the cursor, and gives it the end heading of a curve
        /// from anchor fromIndex. The end heading is current heading − 2 × difference: a difference
        /// of 10 from heading 0 gives −20. The curve length is stored on the start anchor.
        /// spinAngle is updated only when the raw bearing is outside [−2, 2].
        /// </summary>
        private void MoveNodeTo(int fromIndex, int toIndex, bool followCamera)
        {
            Anchor next = anchors2[toIndex];
            Anchor current = anchors2[fromIndex];
            if (followCamera) next.Position = cameraPosition2;
            float bearing = Simulation2.GeometryUtil.ComputeBearing(current.Position, next.Position);
            brushScale.Y = GetAngleDifference(current.Rotation.Y, bearing, false) * -2 + current.Rotation.Y;
            next.Rotation = brushScale;
            current.Length = MeasureCurveLength(current.Position, current.Rotation.Y, next.Position, brushScale.Y, borderWidth);
            if (bearing > 2 || bearing < -2) spinAngle = MeasureTurnDistance(current.Position, current.Rotation.Y, next.Position, next.Rotation.Y);
            // next is written before current, so when fromIndex equals toIndex (as Update calls
            // it) the second write is the one kept in anchors2.
            anchors2[toIndex] = next;
            anchors2[fromIndex] = current;
            RefreshNode(fromIndex, false);
            // While a chain has a start anchor and is not finished, the turn distance from that
            // start to the moved anchor picks a piece from enemies. The current roundNumber is
            // kept while its half-open [LowerBound, UpperBound) range still contains the distance
            // and its IsTransparent equals isReady.
            if (minIndex > -1 && !isFinished)
            {
                Anchor first = anchors2[minIndex];
                float distance = MeasureTurnDistance(first.Position, first.Rotation.Y, next.Position, next.Rotation.Y);
                ItemEntry currentEntry = enemies[roundNumber];
                if (distance >= currentEntry.LowerBound && distance < currentEntry.UpperBound && currentEntry.IsTransparent == isReady) { }
                else
                {
                    // Otherwise the first matching entry wins and is applied at once. With ranges
                    // 100–200 and 200–300, a distance of exactly 200 picks the second entry.
                    for (int index = 0; index < enemies.Count(); index++)
                    {
                        ItemEntry entry = enemies[index];
                        if (distance >= entry.LowerBound && distance < entry.UpperBound && entry.IsTransparent == isReady)
                        {
                            roundNumber = index;
                            PlaceConnectedNode(index);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Linear search of anchors2 by Id. Returns 0 when no anchor matches, the same value as a
        /// match on the first anchor.
        /// </summary>
        private int FindNodeIndex2(int id)
        {
            for (int index = 0; index < anchors2.Count(); index++)
            {
                Anchor entry = anchors2[index];
                if (entry.Id == id) return index;
            }
            return 0;
        }
        /// <summary>
        /// Empties both channelVolumes slots (−1). Escape and a right-click in LoadTrack call this.
        /// </summary>
        private void ResetSelectionSlots()
        {
            channelVolumes[0] = -1;
            channelVolumes[1] = -1;
        }
        /// <summary>
        /// kontroluje stisk zadaneho tlacitka
        /// </summary>
        /// <param name="button">Tlačítko: 0 = L, 1 = M, 2 = R</param>
        /// <param name="held">true = drzeni, false = nove stisknuti</param>
        public bool IsMouseButtonPressed(ushort button, bool held = false)
        {
            if (lastSlot == 0)
            {
                if (button == 0)
                {
                    if (held && mouseState.LeftButton == ButtonState.Pressed) lastSlot = 1;
                    else if (lastMouseState.LeftButton == ButtonState.Released && mouseState.LeftButton == ButtonState.Pressed) lastSlot = 20;
                }
                else if (button == 1)
                {
                    if (held && mouseState.MiddleButton == ButtonState.Pressed) lastSlot = 1;
                    else if (lastMouseState.MiddleButton == ButtonState.Released && mouseState.MiddleButton == ButtonState.Pressed) lastSlot = 20;
                }
                else if (button == 2)
                {
                    if (held && mouseState.RightButton == ButtonState.Pressed) lastSlot = 1;
                    else if (lastMouseState.RightButton == ButtonState.Released && mouseState.RightButton == ButtonState.Pressed) lastSlot = 20;
                }
                if (lastSlot > 0) return true;
            }
            return false;
        }
        /// <summary>
        /// Text entry is active while an info-panel field is edited (lastCell &gt; 0), while a
        /// caret field is open, or while a link's text is edited in Cancel mode Step15.
        /// </summary>
        private bool IsTyping => lastCell > 0 || caretVisible || (currentMode == EditMode.Cancel && currentState == BrushState.Step15);
        /// <summary>
        /// Starts editing with the caret after the last character.
        /// </summary>
        private void BeginTyping(string text)
        {
            headerText = text;
            caretPosition = (ushort)text.Length;
        }
        /// <summary>
        /// Inserts the character at the caret and advances the caret. Input is ignored when nothing
        /// is being typed or IsValidCharset rejects the character.
        /// </summary>
        public void ReceiveCharacter(char character)
        {
            if (IsTyping && global::Simulation2.GeometryUtil.IsValidCharset(character.ToString())) headerText = headerText.Insert(caretPosition++, character.ToString());
        }
        /// <summary>
        /// Stores headerText in the field being edited. With a caret open it becomes the Pattern of
        /// the cluster whose Id is activeField, followed by the LookupString1333 command. With
        /// lastCell 0 it goes into the selected link's Name (pendingIndex 2) or Extra and editing
        /// returns to Step9. With lastCell 4 it becomes the list filter.
        /// </summary>
        private void CommitTypedText()
        {
            if (caretVisible)
            {
                clusters.Find(cluster => cluster.Id == activeField).Pattern = headerText;
                ProcessCommand(Resources.StringTable.LookupString1333());
            }
            else if (lastCell == 0)
            {
                if (pendingIndex == 2) links2[selectedIndex].Name = headerText;
                else links2[selectedIndex].Extra = headerText;
                currentState = BrushState.Step9;
            }
            else if (lastCell == 4) footerText = headerText;
            else
            {
                // lastCell 1 to 3 set the crossing's Name, Model or Note. Any higher value parses
                // a short into Start.X, and text that does not parse leaves Start.X as it was. The
                // entry is read, changed and written back to cameras.
                Crossing crossing = cameras[channelTarget];
                if (lastCell == 1) crossing.Name = headerText;
                else if (lastCell == 2) crossing.Model = headerText;
                else if (lastCell == 3) crossing.Note = headerText;
                else if (short.TryParse(headerText, out short offset)) crossing.Start.X = offset;
                cameras[channelTarget] = crossing;
            }
            // Only info-panel edits redraw the panel. Then the edit state is cleared for the next
            // entry.
            if (lastCell > 0) BuildInfoText();
            lastCell = 0;
            headerText = Resources.StringTable.Text48();
        }
        /// <summary>
        /// Runs once per frame in a fixed order: input states, timers, pick ray, cursor point and
        /// the measuring tool first, then Escape (which ends the frame early), then text entry,
        /// then the branch for currentMode. Each mode branch clears hovered at its end.
        /// </summary>
        public void Update(GameTime gameTime, KeyboardState keyboardState, MouseState mouse, float seconds)
        {
            // The old keyboard state is kept before it is replaced, so key tests below compare
            // this frame with the last one and fire on the press edge only.
            KeyboardState previousKeyboard = keyboard;
            lastMouseState = mouseState;
            mouseState = mouse;
            anchor = new Vector2(mouse.X, mouse.Y);
            keyboard = keyboardState;
            // The click debounce counts down one step per Update call.
            if (lastSlot > 0) lastSlot--;

            caretTimer -= seconds;
            // The caret timer falls from 0.5 to −0.5 and wraps, a one-second cycle.
            if (caretTimer <= -0.5f) caretTimer = 0.5f;
            // alpha drops 20 per second and stops at 0, so a ring opened at 5 reaches full size
            // after 0.25 s.
            alpha = MathHelper.Max(alpha - 20 * seconds, 0);

            Viewport viewport = graphicsDevice.Viewport;
            // Unprojecting the cursor at depth 0 and 1 gives points on the near and far planes.
            // The ray from near toward far is what the 3D picks below test.
            Vector3 near = viewport.Unproject(new Vector3(mouse.X, mouse.Y, 0f), scene.Camera.MaticeProjection(), scene.Camera.MaticeView(), Matrix.Identity);
            Vector3 far = viewport.Unproject(new Vector3(mouse.X, mouse.Y, 1f), scene.Camera.MaticeProjection(), scene.Camera.MaticeView(), Matrix.Identity);
            pickRay = new Ray(near, Vector3.Normalize(far - near));

            cameraPosition2 = scene.Camera.editor_poziceKurzoru;
            // The camera's cursor point is dropped onto the terrain height used by every placement
            // below.
            cameraPosition2.Y = GetHeightAt(cameraPosition2, true);
            // Measuring tool: the slot after the last fixed point follows the cursor and the label
            // shows the distance from velocity, the last fixed point.
            if (currentTool == CameraMode.Mode3 && firstCell > 0)
            {
                anchors[firstCell] = cameraPosition2;
                UpdateMeasureLabel(velocity, cameraPosition2, false);
            }
            // Each world click fixes the current slot, records it in velocity and advances
            // firstCell, up to four clicks. After the first click slot 0 is fixed and slot 1
            // follows the cursor. The follow step also writes slot 4 once firstCell reaches 4, so
            // anchors needs at least five entries.
            if (currentTool == CameraMode.Mode3 && !hovered && IsMouseButtonPressed(0) && firstCell < 4) velocity = anchors[firstCell++] = cameraPosition2;

            // Escape clears every selection and returns text and field sub-states to their parent
            // list state (Step9 or Step16). It cancels caret editing through ProcessCommand,
            // re-enables wheel zoom and skips the rest of the frame.
            if (previousKeyboard.IsKeyUp(Keys.Escape) && keyboard.IsKeyDown(Keys.Escape))
            {
                selectedIndex = -1;
                focusedIndex = -1;
                selectedIndices[0] = -1;
                selectedIndices[1] = -1;
                currentStep = BrushMode.Navigate;
                if (currentState == BrushState.Step10 || currentState == BrushState.Step13 || currentState == BrushState.Step14 || currentState == BrushState.Step15) currentState = BrushState.Step9;
                else if (currentState == BrushState.Step17) currentState = BrushState.Step16;
                lastCell = 0;
                headerText = Resources.StringTable.Text48();
                if (caretVisible) ProcessCommand(Resources.StringTable.LookupString1333(), true, false);
                caretVisible = false;
                scene.Camera.rolovatVzdalenostKamery = true;
                ResetSelectionSlots();
                return;
            }
            if (IsTyping)
            {
                // Backspace removes the character before the caret and moves the caret back one.
                // At position 0 it does nothing.
                if (previousKeyboard.IsKeyUp(Keys.Back) && keyboard.IsKeyDown(Keys.Back) && caretPosition > 0) headerText = headerText.Remove(--caretPosition, 1);
                // An open caret field is mirrored into editTexts at the position where
                // activeField's text appears in captions.
                if (caretVisible) editTexts[Array.IndexOf(captions, activeField.ToString())] = headerText;
                if (previousKeyboard.IsKeyUp(Keys.Enter) && keyboard.IsKeyDown(Keys.Enter)) CommitTypedText();
            }

            if (currentMode == EditMode.Cancel)
            {
                if (currentState == BrushState.Step16)
                {
                    if (!hovered && IsMouseButtonPressed(0))
                    {
                        // Quest pick: the first quest whose sphere centre is within 60 units of
                        // the cursor. selectedPosition keeps the cursor point only when nothing
                        // was hit.
                        selectedIndex = quests.FindIndex(item => Vector3.Distance(item.Sphere.Center, cameraPosition2) < 60f);
                        selectedPosition = selectedIndex == -1 ? cameraPosition2 : Vector3.Zero;
                        ClampPanelPosition(true);
                    }
                }
                else if (currentState == BrushState.Step17 && selectedIndex > -1)
                {
                    // The wheel sets the selected quest's Kind from 0 to 4 live. A confirm returns
                    // to the quest list.
                    ushort result = HandleScrollInput(previousKeyboard, 4);
                    quests[selectedIndex].Kind = pendingIndex;
                    if (result == 3) currentState = BrushState.Step16;
                }
                else if (currentState == BrushState.Step9)
                {
                    // Links within 60 units are highlighted every frame. A click selects the
                    // highlighted one, or clears the selection when none is near.
                    focusedIndex = links2.FindIndex(link => Vector3.Distance(link.Position, cameraPosition2) < 60f);
                    if (!hovered && IsMouseButtonPressed(0))
                    {
                        selectedIndex = focusedIndex;
                        ClampPanelPosition(true);
                    }
                }
                else if (currentState == BrushState.Step10 && selectedIndex > -1)
                {
                    // The wheel chooses which link field to edit (0 Id, 1 TargetId, 2 Name, 3
                    // Extra). On confirm pendingIndex is loaded with that field's current value so
                    // the next wheel edit starts there.
                    if (HandleScrollInput(previousKeyboard, 3) == 3)
                    {
                        if (pendingIndex == 0) { currentState = BrushState.Step13; pendingIndex = links2[selectedIndex].Id; }
                        else if (pendingIndex == 1) { currentState = BrushState.Step14; pendingIndex = links2[selectedIndex].TargetId; }
                        else
                        {
                            currentState = BrushState.Step15;
                            BeginTyping(pendingIndex == 2 ? links2[selectedIndex].Name : links2[selectedIndex].Extra);
                        }
                    }
                }
                else if (currentState == BrushState.Step13 && selectedIndex > -1)
                {
                    // Id is scrolled from 0 to 14 and written live. Confirming moves straight on
                    // to TargetId.
                    ushort result = HandleScrollInput(previousKeyboard, 14);
                    links2[selectedIndex].Id = pendingIndex;
                    if (result == 3)
                    {
                        currentState = BrushState.Step14;
                        pendingIndex = links2[selectedIndex].TargetId;
                    }
                }
                else if (currentState == BrushState.Step14 && selectedIndex > -1)
                {
                    // TargetId is scrolled from 0 to 999 and written live. Confirming returns to
                    // the link list.
                    ushort result = HandleScrollInput(previousKeyboard, 999);
                    links2[selectedIndex].TargetId = pendingIndex;
                    if (result == 3) currentState = BrushState.Step9;
                }
                else if (selectedIndex == -1)
                {
                    // With nothing selected, a click on a hovered anchor selects it. In Step2 a
                    // click on empty ground appends a track point and refreshes the new last
                    // anchor. The flag passed tells AddTrackPoint whether some anchor already
                    // links to the next point Id.
                    FindHoveredAnchor();
                    if (focusedIndex > -1 && IsMouseButtonPressed(0))
                    {
                        selectedIndex = focusedIndex;
                        ClampPanelPosition(true);
                    }
                    else if (currentState == BrushState.Step2 && !hovered && IsMouseButtonPressed(0))
                    {
                        AddTrackPoint(anchors2.Exists(point => point.LinkedId == GetMaxPointId() + 1));
                        RefreshNode(anchors2.Count - 1, true);
                    }
                }
                else if (selectedIndex < anchors2.Count && currentState == BrushState.Step1 && IsMouseButtonPressed(0, true))
                {
                    MoveNodeTo(selectedIndex, selectedIndex, true);
                }
                hovered = false;
            }
            else if (currentMode == EditMode.Select)
            {
                UpdateSnapPoint();
                // With no cable selected, a click either selects the cable under the cursor and
                // opens its menu or starts a new one-point cable at selectedPosition with
                // elapsedTime as its height.
                if (currentLayer == EditState.Wires && selectedIndex == -1 && !hovered && IsMouseButtonPressed(0))
                {
                    selectedIndex = FindIntersectingCable();
                    if (selectedIndex > -1)
                    {
                        currentLayer = EditState.CableSelected;
                        ClampPanelPosition(true);
                    }
                    else
                    {
                        cables.Add(new Cable { Points = new[] { selectedPosition }, AdditionalHeights = new[] { elapsedTime } });
                        selectedIndex = cables.Count - 1;
                        RebuildCableMesh(selectedIndex);
                    }
                }
                else if (currentLayer == EditState.Wires && selectedIndex > -1 && !hovered && IsMouseButtonPressed(0))
                {
                    // Each further click appends one point and one height. The arrays are rebuilt
                    // by Append and ToArray, and the cable mesh is rebuilt.
                    Cable cable = cables[selectedIndex];
                    cable.Points = cable.Points.Append(selectedPosition).ToArray();
                    cable.AdditionalHeights = cable.AdditionalHeights.Append(elapsedTime).ToArray();
                    cables[selectedIndex] = cable;
                    RebuildCableMesh(selectedIndex);
                }
                else if ((currentLayer == EditState.Platform || currentLayer == EditState.Gate) && !hovered && IsMouseButtonPressed(0))
                {
                    // Nodes are picked with the ray against a 30-unit sphere at each node's raised
                    // position (OffsetHeight mode 1). The first hit wins.
                    focusedIndex = nodes.FindIndex(node => pickRay.Intersects(new BoundingSphere(OffsetHeight(node.Position, node.HeightOffset, 1), 30f)) != null);
                    // On the gate layer a click on empty ground creates a placement with a free Id
                    // at the cursor and treats it as the clicked node.
                    if (currentLayer == EditState.Gate && focusedIndex == -1)
                    {
                        AddPlacement(FindFreeId(), cameraPosition2);
                        focusedIndex = nodes.Count - 1;
                    }
                    // On the gate layer, a selected root node that differs from the clicked node
                    // becomes its child. The clicked node then becomes the selection for the next
                    // link.
                    if (currentLayer == EditState.Gate && selectedIndex > -1 && selectedIndex != focusedIndex && nodes[selectedIndex].ParentId == -1)
                    {
                        nodes[selectedIndex].ParentId = nodes[focusedIndex].Id;
                        RefreshPlacement(selectedIndex, true, true);
                    }
                    if (currentLayer == EditState.Platform && focusedIndex > -1) currentLayer = EditState.NodeSelected;
                    selectedIndex = focusedIndex;
                    focusedIndex = -1;
                    ClampPanelPosition(true);
                }
                else if (currentLayer == EditState.Adding && selectedIndex > -1)
                {
                    // The node being added follows the cursor every frame. A world click sends the
                    // same command as the Adding menu's button.
                    nodes[selectedIndex].Position = cameraPosition2;
                    RefreshPlacement(selectedIndex, true, true);
                    if (!hovered && IsMouseButtonPressed(0)) HandleCommand(Resources.StringTable.GetString682());
                }
                hovered = false;
            }
            else if (currentMode == EditMode.LoadTrack)
            {
                // The track selection is refreshed every frame. A world click selects the rail
                // node within 60 units and shows its Id in fieldValues[4], or the empty marker on
                // a miss. Any click, hovered or not, also runs UpdateTrackSelection(true).
                UpdateTrackSelection(false);
                bool clicked = IsMouseButtonPressed(0);
                if (!hovered && clicked) fieldValues[4] = (selectedIndex = railNodes.FindIndex(node => Vector3.Distance(node.Position, cameraPosition2) < 60f)) > -1 ? railNodes[selectedIndex].Id.ToString() : Resources.StringTable.Text48();
                if (clicked) UpdateTrackSelection(true);
                else if (IsMouseButtonPressed(2)) ResetSelectionSlots();
                hovered = false;
            }
            else if (currentMode == EditMode.LoadWaypoints)
            {
                // With a valid link selected in Step9, a click attaches it to an anchor. Otherwise
                // a click starts a new link. These clicks do not check hovered.
                if (currentState == BrushState.Step9 && selectedIndex > -1 && selectedIndex < links2.Count)
                {
                    if (IsMouseButtonPressed(0)) AttachLinkToAnchor();
                }
                else if (IsMouseButtonPressed(0)) StartLinkAtAnchor();
                hovered = false;
            }
            else if (currentMode == EditMode.LoadLinks || currentMode == EditMode.LoadObjects) hovered = false;
            else if (currentMode == EditMode.Volumes)
            {
                if (!hovered && IsMouseButtonPressed(0))
                {
                    selectedPosition = cameraPosition2;
                    // One click tests the ray against dialog spheres (into focusedIndex) and box
                    // regions (into selectedIndex) independently, so both can be hit at once.
                    focusedIndex = dialogs.FindIndex(item => pickRay.Intersects(item.Sphere) != null);
                    selectedIndex = boxRegions.FindIndex(item => pickRay.Intersects(item.Box) != null);
                    ClampPanelPosition(true);
                }
                hovered = false;
            }
            else if (currentMode == EditMode.LoadZones)
            {
                // Each world click advances a cycle. A selected marker is deselected, and moved 20
                // above the cursor if pendingCount is 1. Otherwise a marker within 60 units is
                // selected. Otherwise, with no start point, one is stored 20 above the cursor.
                // Otherwise a marker is created from the stored start.
                if (!hovered && IsMouseButtonPressed(0))
                {
                    PointMarker marker;
                    if (selectedIndex > -1)
                    {
                        marker = lights[selectedIndex];
                        if (pendingCount == 1) marker.Position = cameraPosition2 + new Vector3(0, 20f, 0);
                        marker.IsSelected = false;
                        lights[selectedIndex] = marker;
                        selectedIndex = -1;
                    }
                    else if ((selectedIndex = lights.FindIndex(item => Vector3.Distance(item.Position, cameraPosition2) < 60f)) > -1)
                    {
                        marker = lights[selectedIndex];
                        marker.IsSelected = true;
                        lights[selectedIndex] = marker;
                        ClampPanelPosition(true);
                    }
                    else if (lightDirection == Vector3.Zero) lightDirection = cameraPosition2 + new Vector3(0, 20f, 0);
                    else
                    {
                        // The new Id is the highest existing Id plus one (0 for the first; Ids 0
                        // and 3 give 4). Angle is the bearing from start to cursor rounded to one
                        // decimal. Kind is the start-to-cursor distance divided by InchesPerMeter
                        // and truncated.
                        lights.Add(new PointMarker { Id = lights.Count > 0 ? lights.Max(item => item.Id) + 1 : 0, Position = lightDirection, Angle = (float)Math.Round(Simulation2.GeometryUtil.ComputeBearing(lightDirection, cameraPosition2), 1), Kind = (int)(Vector3.Distance(cameraPosition2, lightDirection) / Simulation2.SimConstants.InchesPerMeter) });
                        // Vector3.Zero marks "no start point stored", so the next click starts a
                        // new marker.
                        lightDirection = Vector3.Zero;
                    }
                    pendingCount = 0;
                    ArrangeLabelLine(Resources.StringTable.GetString531());
                }
                hovered = false;
            }
            else if (currentMode == EditMode.Attachments)
            {
                if (currentView == HighlightMode.Brush)
                {
                    // pendingIndex is reloaded from the brush rotation every frame so the wheel
                    // steps from the current value. Rotation 90 turned back once becomes 91. A
                    // value above 359 wraps to 0.
                    StoreBrushStroke(false);
                    pendingIndex = (int)brushScale.Y;
                    if (HandleScrollInput(previousKeyboard, 359) > 0) brushScale.Y = pendingIndex;
                }
                if (!hovered && IsMouseButtonPressed(0))
                {
                    // A click selects the attachment whose bounds the ray hits. Otherwise, in
                    // brush view, it creates one on the ground (Y 0) at the cursor.
                    selectedIndex = attachments.FindIndex(item => pickRay.Intersects(item.Bounds) != null);
                    if (selectedIndex > -1) ClampPanelPosition(true);
                    else if (currentView == HighlightMode.Brush)
                    {
                        Attachment attachment = new Attachment();
                        attachment.VertexCount = brushSettings[currentLineIndex].Id;
                        attachment.Origin = new Vector3(cameraPosition2.X, 0f, cameraPosition2.Z);
                        attachment.Size = brushScale;
                        attachment.IndexCount = 10;
                        // BuildVertices also fills the attachment's Indices and Bounds through out
                        // parameters, from the chosen brush setting and the fixed IndexCount of
                        // 10.
                        attachment.Vertices = BuildVertices(attachment.Origin, attachment.Size, brushSettings[currentLineIndex], attachment.IndexCount, out attachment.Indices, out attachment.Bounds);
                        attachments.Add(attachment);
                        ArrangeLabelLine(Resources.StringTable.LookupString1346());
                    }
                }
                hovered = false;
            }
            else if (currentMode == EditMode.Reload)
            {
                if (currentPhase == ChunkState.Stage8 && selectedIndex > -1)
                {
                    // In Stage8 the focused point of the selected arrow group follows the cursor
                    // on the ground plane. A click rebuilds the group's mesh, returns to Stage0
                    // and reopens the menu.
                    arrowGroups[selectedIndex].Points[focusedIndex] = new Vector3(cameraPosition2.X, 0f, cameraPosition2.Z);
                    if (!hovered && IsMouseButtonPressed(0))
                    {
                        RebuildMesh(selectedIndex);
                        currentPhase = ChunkState.Stage0;
                        ClampPanelPosition(true);
                    }
                }
                else if (currentPhase == ChunkState.Stage0 && !hovered && IsMouseButtonPressed(0))
                {
                    // In Stage0 a click selects the arrow group whose bounds the ray hits.
                    selectedIndex = arrowGroups.FindIndex(item => pickRay.Intersects(item.Bounds) != null);
                    if (selectedIndex > -1) ClampPanelPosition(true);
                }
                hovered = false;
            }
            else if (currentMode == EditMode.Save || currentMode == EditMode.Close || currentMode == EditMode.Reset)
            {
                // In Reset with tool Mode1, the selected placed object follows the cursor with the
                // brush scale and the camera's fixed cursor-height setting.
                if (currentMode == EditMode.Reset && currentTool == CameraMode.Mode1 && selectedIndex > -1) terrain.UpdatePlacedObject(selectedIndex, cameraPosition2, brushScale, scene.Camera.editor_vyskaKurzorupevna);
                if (!hovered && IsMouseButtonPressed(0))
                {
                    if (currentTool == CameraMode.Mode1) ArrangeLabelLine(Resources.StringTable.Text94());
                    currentTool = CameraMode.Mode0;
                    // Every world click returns the tool to Mode0 and picks a placed object under
                    // the cursor, skipping the Ids in selectedIds. A hit switches to Reset mode
                    // and opens its menu.
                    selectedIndex = terrain.PickObject(anchor, cameraPosition2, false, selectedIds.ToArray());
                    if (selectedIndex > -1)
                    {
                        currentMode = EditMode.Reset;
                        ClampPanelPosition(true);
                    }
                    else if (currentMode != EditMode.Reset)
                    {
                        // A miss outside Reset places a sign. Save mode uses the current portal's
                        // model name. Otherwise the key is GetString446 plus the third '_' part of
                        // the waypoint path, the same key ApplyPropSelection registers.
                        terrain.AddSign(cameraPosition2, brushScale, currentMode == EditMode.Save ? portals[currentLineIndex].Name : Resources.StringTable.GetString446() + waypoints[channelIndex].Path.Split('_')[2], scene.Camera.editor_vyskaKurzorupevna);
                        ArrangeLabelLine(Resources.StringTable.Text94());
                    }
                }
                hovered = false;
            }
        }

        /// <summary>
        /// Samples height data at the camera cursor. Values 2 to 4 become target, values 0 and 1
        /// (plus 0.005) give a node position, and speed is set to the bearing from target to that
        /// position.
        /// </summary>
        public void UpdateCameraTarget()
        {
            float[] samples = CreateHeightSamples(scene.Camera.editor_poziceKurzoru, 0);
            target = new Vector3(samples[2], samples[3], samples[4]);
            Vector3 position = ComputeNodePosition((ushort)samples[0], samples[1] + 0.005f);
            speed = Simulation2.GeometryUtil.ComputeBearing(target, position);
        }
    }
}
