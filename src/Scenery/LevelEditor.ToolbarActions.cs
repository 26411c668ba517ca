/*
 * Dispatches a toolbar command string to an editing action chosen by the active edit mode and that
 * mode's own sub-state enum. The command is compared against StringTable strings in one if/else
 * chain, so at most one command branch runs; inside a branch the mode checks are sometimes chained
 * and sometimes separate ifs. Actions change shared selection fields (selectedIndex, focusedIndex,
 * selectedIndices, pendingIndex) and the editor's item lists, then call helpers such as
 * RebuildMesh, RebuildCableMesh, RefreshPlacement, UpdateSegment, StitchSeams and
 * ClampPanelPosition so the edited item is rebuilt and the panel stays in place. Most branches
 * index a list directly with selectedIndex or focusedIndex, so they depend on an earlier selection
 * step having set those fields within range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;
using Simulation2;


namespace Scenery
{
    internal partial class LevelEditor
    {
        /// <summary>
        /// Routes one toolbar command; index carries an extra item or point index, with -1 meaning
        /// none, and text carries typed input that only the Bounds/Navigate case of one command
        /// reads.
        /// </summary>
        private void HandleCommand(string command, int index = -1, string text = "")
        {
            // While an export is running every command is ignored, before any selection state is
            // touched.
            if (isExporting) return;

            // In Reload mode each command, whatever it is, empties addedIds first.
            if (currentMode == EditMode.Reload) addedIds.Clear();
            // These two fields are reset for every command that gets past the export check,
            // whether or not a branch below matches.
            lastSlot = 20; selectionOffset = Vector2.Zero;

            // C# string == compares characters, so the command must match the table string
            // exactly; a command matching no entry does nothing beyond the resets above.
            if (command == StringTable.GetString678())
            {

                // Only Reload mode reacts to this command; it moves the phase to Stage3.
                if (currentMode == EditMode.Reload) currentPhase = ChunkState.Stage3;
            }

            else if (command == StringTable.GetString680())
            {
                // In Select mode a selected cable with a valid index steps down to selecting one
                // of its points; every other layer, including a cable with no index, falls through
                // to Adding.
                if (currentMode == EditMode.Select)
                {

                    if (currentLayer == EditState.CableSelected && selectedIndex > -1) currentLayer = EditState.CablePointSelected; else currentLayer = EditState.Adding;
                }
                else if (currentMode == EditMode.Reset && selectedIndex > -1)
                {
                    // Reset mode loads the placed object's position, rotation (into brushScale)
                    // and height into the camera cursor fields so it can be moved from where it
                    // stands.
                    currentTool = CameraMode.Mode1;
                    scene.Camera.editor_poziceKurzoru = terrain.GetPlacedPosition(out brushScale, out scene.Camera.editor_vyskaKurzorupevna, selectedIndex);
                    // The camera's target rotation Z is capped at 450; for example 600 becomes
                    // 450, while 300 is kept.
                    if (scene.Camera.editor_cilovaRotace.Z > 450f) scene.Camera.editor_cilovaRotace.Z = 450f;
                }
                else if (currentMode == EditMode.Cancel)
                {
                    // In Cancel mode this command advances the anchor or landmark state; for
                    // anchors it first loads the anchor's pose into the cursor.
                    if (currentState == BrushState.Step0)
                    {
                        Anchor anchor = anchors2[selectedIndex];
                        scene.Camera.editor_poziceKurzoru = anchor.Position;
                        brushScale = anchor.Rotation;
                        scene.Camera.editor_vyskaKurzorupevna = anchor.Height;


                        // The anchor itself goes in slot 0, and slot 1 gets the first other anchor
                        // whose position is exactly equal, since Vector3 == compares each
                        // component exactly; if none matches, slot 1 keeps its earlier value.
                        selectedIndices[0] = selectedIndex;
                        for (ushort i = 0; i < anchors2.Count; i++)
                        {
                            Anchor other = anchors2[(int)i];
                            if (other.Position == anchor.Position && !(i == selectedIndex))
                            {
                                selectedIndices[1] = i;
                                break;
                            }
                        }

                        // Other Cancel sub-states map directly: Step4 goes to Step6 and Step9 to
                        // Step12.
                        currentState = BrushState.Step1;
                    }
                    else if (currentState == BrushState.Step4)
                        currentState = BrushState.Step6;
                    else if (currentState == BrushState.Step9)
                        currentState = BrushState.Step12;
                }
                else if (currentMode == EditMode.LoadLinks && selectedIndex > -1)
                {
                    // Moving a block copies its pose into the cursor: position and height as they
                    // are, rotation Y into brushScale.Y.
                    currentSort = Option.Moving;

                    scene.Camera.editor_poziceKurzoru = blocks[selectedIndex].Position;
                    scene.Camera.editor_vyskaKurzorupevna = blocks[selectedIndex].Height;
                    brushScale.Y = blocks[selectedIndex].Rotation.Y;
                    // The cast to Int16 drops the fraction toward zero, so a rotation X of 12.7
                    // gives 12 and -3.9 gives -3.
                    shortOffset = (Int16)blocks[selectedIndex].Rotation.X;
                }

                else if (currentMode == EditMode.Reload)
                    currentPhase = ChunkState.Stage2;

                else if (currentMode == EditMode.Attachments)
                {
                    // The attachment origin is projected to screen space with the current view and
                    // projection matrices, and the mouse is moved there so the drag starts from
                    // the attachment's on-screen point.
                    Attachment attachment = attachments[selectedIndex];
                    Vector2 screenPoint = JalnoNex.Mesh3D.Konvert3Ddo2D(attachment.Origin, new Vector2(screenWidth, screenHeight), scene.Camera.MaticeView(), scene.Camera.MaticeProjection());

                    Mouse.SetPosition((int)screenPoint.X, (int)screenPoint.Y);

                    currentView = HighlightMode.Dragging;
                }
                else if (currentMode == EditMode.Bounds)
                {
                    // Bounds mode advances two sub-states: BoundsSelected goes to Placing and
                    // Drawing goes to ItemMoving; other steps are left as they are.
                    if (currentStep == BrushMode.BoundsSelected)
                        currentStep = BrushMode.Placing;
                    else if (currentStep == BrushMode.Drawing)
                        currentStep = BrushMode.ItemMoving;
                }
                else if (currentMode == EditMode.LoadZones && selectedIndex > -1)
                    pendingCount = 1;
            }
            else if (command == StringTable.GetString672())
            {
                // In Select mode a selected node opens the Gate layer and a selected cable opens
                // the Wires layer; without a valid index nothing changes.
                if (currentMode == EditMode.Select)
                {
                    if (currentLayer == EditState.NodeSelected && selectedIndex > -1) currentLayer = EditState.Gate; else if (currentLayer == EditState.CableSelected && selectedIndex > -1) currentLayer = EditState.Wires;
                }
                else if (currentMode == EditMode.Cancel)
                {
                    if (currentState == BrushState.Step16)
                    {
                        // A new beacon is created at the picked position with zero values, and the
                        // pick is cleared so the next placement starts fresh.
                        quests.Add(new Beacon2(selectedPosition, 0, 0f));


                        selectedPosition = Vector3.Zero;

                        // The new beacon is the last element, so its index is Count - 1; with
                        // three beacons after the add, selectedIndex becomes 2.
                        selectedIndex = quests.Count - 1;
                        currentState = BrushState.Step17;
                        pendingIndex = 0;
                    }
                    else if (currentState == BrushState.Step9)
                    {
                        // The state only moves on to Step13 if selectedIndex is non-negative after
                        // StartLinkAtAnchor returns.
                        StartLinkAtAnchor();
                        if (selectedIndex > -1)
                        {
                            currentState = BrushState.Step13;
                            pendingIndex = 0;
                        }
                    }
                }

                // This is a separate if rather than part of the chain above, but it tests a
                // different mode, so it never runs together with the Select or Cancel actions.
                if (currentMode == EditMode.Reload)
                {
                    // In Stage0 a call with no index switches to Stage4.
                    if (currentPhase == ChunkState.Stage0 && index == -1)
                        currentPhase = ChunkState.Stage4;
                    else if (currentPhase == ChunkState.Stage1 && index > -1)
                    {
                        // In Stage1 a point at cameraPosition2 is added to the selected group: at
                        // the front when the given index is 0, otherwise at the end, whatever
                        // positive index was given.
                        focusedIndex = index;

                        ArrowGroup group = arrowGroups[selectedIndex];
                        // Both arrays grow by one; the loop below reads Rotations at each Points
                        // index, so the two arrays are expected to have the same length.
                        Vector3[] points = new Vector3[group.Points.Count() + 1];
                        Vector3[] rotations = new Vector3[group.Rotations.Count() + 1];

                        ushort count = 0;
                        // Example: points [p0,p1,p2] with index 0 give [cam,p0,p1,p2] and
                        // focusedIndex stays 0; with index 2 they give [p0,p1,p2,cam] and
                        // focusedIndex becomes 3.
                        if (focusedIndex == 0)
                        {
                            points[0] = cameraPosition2;
                            // The new point takes its rotation from the group's first rotation, in
                            // both the front and the end case.
                            rotations[0] = group.Rotations[0];
                            count++;
                        }
                        for (ushort i = 0; i < group.Points.Count(); i++)
                        {
                            points[count] = group.Points[i];
                            rotations[count] = group.Rotations[i];
                            count++;
                        }
                        if (focusedIndex > 0)
                        {
                            points[count] = cameraPosition2;
                            rotations[count] = group.Rotations[0];
                            focusedIndex = count;
                        }

                        // The rebuilt arrays are stored on the group and the group is written back
                        // to its slot in arrowGroups.
                        group.Points = points;
                        group.Rotations = rotations;
                        arrowGroups[selectedIndex] = group;

                        currentPhase = ChunkState.Stage5;
                    }
                    else if (currentPhase == ChunkState.Stage13 && selectedIndex > -1)
                    {
                        // The name starts as StringTable.Text48 and becomes the Group value of the
                        // first door whose Id matches the group's Id; that match also sets
                        // currentLineIndex.
                        string name = StringTable.Text48();

                        ArrowGroup group = arrowGroups[selectedIndex];
                        for (ushort i = 0; i < doors.Count; i++)
                        {
                            EditorLink link = doors[(int)i];
                            if (link.Id == group.Id) { currentLineIndex = i; name = "" + link.Group; break; }
                        }



                        // The name is wrapped in the table's command prefix and suffix and passed
                        // on to ProcessCommand.
                        ProcessCommand(StringTable.CommandPrefix() + name + StringTable.CommandSuffix(), true, true);

                    }
                }
                else if (currentMode == EditMode.Bounds)
                {
                    // In Bounds navigation the typed text is kept as positionText and the step
                    // moves to entering cell text.
                    if (currentStep == BrushMode.Navigate)
                    {
                        positionText = text;

                        currentStep = BrushMode.CellText;

                        ClampPanelPosition(true);
                    }
                }
                else if (currentMode == EditMode.Volumes)
                {
                    if (currentTheme == ChunkToggle.Toggle0)
                    {
                        // A sphere of radius SimConstants.InchesPerMeter is centred on the picked
                        // position and added to dialogs; the pick is then cleared.
                        BoundingSphereItem sphere = new BoundingSphereItem();
                        sphere.Sphere = new BoundingSphere(selectedPosition, SimConstants.InchesPerMeter);

                        dialogs.Add(sphere);

                        selectedPosition = Vector3.Zero;
                    }
                    else if (currentTheme == ChunkToggle.Toggle1)
                    {
                        BoundingBoxItem box = new BoundingBoxItem();
                        // The box runs from the picked point to 40 units further on each axis,
                        // then its top is replaced by the height GetHeightAt returns for the Max
                        // corner; a pick at (100,0,200) gives Max (140,40,240) before that
                        // adjustment.
                        box.Box = new BoundingBox(selectedPosition, selectedPosition + new Vector3(40f));
                        box.Box.Max.Y = GetHeightAt(box.Box.Max, true);
                        boxRegions.Add(box);

                        selectedPosition = Vector3.Zero;
                    }
                }
            }

            else if (command == StringTable.GetString674())
            {
                // Delete command: each mode removes its selected item and clears the matching
                // selection field.
                if (currentMode == EditMode.Select)
                {
                    // Deleting a node also removes the nodes tied to it through links and chains,
                    // along with the links and constraints that refer to them.
                    if ((currentLayer == EditState.Gate || currentLayer == EditState.NodeSelected) && selectedIndex > -1)
                    {
                        // removed collects node list indices to delete, with -1 meaning nothing;
                        // refreshed collects Ids of surviving nodes whose placement must be
                        // recomputed afterwards.
                        List<int> removed = new List<int>();
                        List<int> refreshed = new List<int>();

                        Node node = nodes[selectedIndex];
                        // FindFittingIndex returns the index into links of a link involving this
                        // node, or -1 when there is none.
                        int linkIndex = FindFittingIndex(node.Id);

                        int parentIndex = -1, nodeIndex = -1, grandparentIndex = -1, targetIndex = -1, targetGrandparentIndex = -1;
                        if (linkIndex > -1)
                        {
                            // For a linked node, both ends of the link and the related parent and
                            // grandparent indices are gathered, and the link itself is removed.
                            ActorState state = links[linkIndex];

                            parentIndex = FindIndexByParentId(state.FromId);
                            nodeIndex = FindIndexById(state.FromId);
                            grandparentIndex = FindGrandparentIndex(state.FromId);

                            targetIndex = FindIndexById(state.ToId);
                            targetGrandparentIndex = FindGrandparentIndex(state.ToId);

                            links.RemoveAt(linkIndex);
                        }
                        else
                        {
                            // For an unlinked node the candidates are the node found by
                            // FindIndexByParentId on its Id, the node itself, and the node its
                            // NextId points to.
                            parentIndex = FindIndexByParentId(node.Id);
                            nodeIndex = selectedIndex;
                            grandparentIndex = FindIndexById(node.NextId);
                        }
                        // The parent candidate is only deleted when it should be; the branches
                        // below set parentIndex to -1 to keep it.
                        if (parentIndex > -1)
                        {
                            Node parent = nodes[parentIndex];
                            linkIndex = FindFittingIndex(parent.Id);
                            if (linkIndex > -1)
                            {
                                ActorState state = links[linkIndex];
                                // from and node are local copies of list entries; they are stored
                                // back by index afterwards.
                                Node from = nodes[FindIndexById(state.FromId)];

                                node = nodes[FindIndexById(state.ToId)];

                                // For a merge link both ends have NextId, LinkIndex and Kind
                                // cleared, and the parent is kept instead of deleted.
                                if (state.IsMerge)
                                {
                                    from.NextId = -1;
                                    from.LinkIndex = -1;
                                    from.Kind = 0;

                                    node.NextId = -1;
                                    node.LinkIndex = -1;
                                    node.Kind = 0;

                                    parentIndex = -1;
                                    nodes[FindIndexById(state.ToId)] = node;
                                }
                                else
                                {
                                    // For a plain link the from end takes over the node's NextId
                                    // only when the parent is that from end; the link's to end
                                    // becomes the delete candidate and the from node is queued for
                                    // a placement refresh.
                                    if (parent.Id == state.FromId) from.NextId = node.NextId;

                                    from.Kind = 0;
                                    from.LinkIndex = -1;
                                    parentIndex = FindIndexById(state.ToId);

                                    refreshed.Add(from.Id);
                                }

                                // The from node is written back in both cases, before the link is
                                // removed, so linkIndex still points at the right entry.
                                nodes[FindIndexById(state.FromId)] = from;
                                links.RemoveAt(linkIndex);
                            }
                            else
                            {
                                // An unlinked parent that another node still refers to through
                                // ParentId is kept, with its NextId cleared.
                                int gap = FindIndexByParentId(parent.Id);

                                if (gap > -1)
                                {
                                    parent.NextId = -1;

                                    nodes[parentIndex] = parent;
                                    parentIndex = -1;
                                }
                            }
                        }
                        // A grandparent that has a link loses that link and is still deleted; an
                        // unlinked one is kept if its NextId still points somewhere.
                        if (grandparentIndex > -1)
                        {
                            Node grandparent = nodes[grandparentIndex];
                            linkIndex = FindFittingIndex(grandparent.Id);
                            if (linkIndex > -1)
                                links.RemoveAt(linkIndex);
                            else if (grandparent.NextId > -1)
                                grandparentIndex = -1;
                        }
                        // The link target's grandparent follows the same rule as the grandparent
                        // above.
                        if (targetGrandparentIndex > -1)
                        {
                            Node target = nodes[targetGrandparentIndex];
                            linkIndex = FindFittingIndex(target.Id);
                            if (linkIndex > -1)
                                links.RemoveAt(linkIndex);
                            else if (target.NextId > -1)
                                targetGrandparentIndex = -1;
                        }

                        // The list may hold -1 and repeated indices; -1 never equals a loop index,
                        // and Contains checks each index once, so neither causes extra removals.
                        removed.Add(parentIndex);
                        removed.Add(nodeIndex);
                        removed.Add(grandparentIndex);
                        removed.Add(targetIndex);
                        removed.Add(targetGrandparentIndex);

                        // Walking from the end means RemoveAt(i) only shifts entries that have
                        // already been checked, so the indices collected earlier stay valid.
                        for (int i = nodes.Count - 1; i >= 0; --i)
                        {
                            if (removed.Contains(i))
                            {
                                Node item = nodes[i];

                                // Constraints naming the removed node in either slot are dropped,
                                // also walking backwards so RemoveAt does not skip entries.
                                for (int j = constraints.Count - 1; j >= 0; --j)
                                {
                                    ActorEntry entry = constraints[j];
                                    if (entry.FirstId == item.Id || entry.SecondId == item.Id) constraints.RemoveAt(j);
                                }
                                // Children of the removed node are detached by setting their
                                // ParentId to -1 rather than being deleted.
                                for (int j = 0; j < nodes.Count; ++j)
                                    if (nodes[j].ParentId == item.Id) nodes[j].ParentId = -1;

                                nodes.RemoveAt(i);
                            }
                        }

                        // Only the first queued Id is refreshed, and it is looked up by Id because
                        // removals have shifted the list indices.
                        if (refreshed.Count > 0)
                            RefreshPlacement(FindIndexById(refreshed[0]), true, true, true);

                        selectedIndex = -1;

                        // After a node delete the selection is cleared and the layer returns to
                        // Platform.
                        ClampPanelPosition(false);
                        currentLayer = EditState.Platform;
                    }
                    else if (currentLayer == EditState.CableSelected && selectedIndex > -1)
                    {
                        // A selected cable is removed as a whole.
                        cables.RemoveAt(selectedIndex);
                        selectedIndex = -1;
                    }
                    else if (currentLayer == EditState.CablePointSelected && selectedIndex > -1 && selectedIndices[1] > -1)
                    {
                        // Deleting a cable point rebuilds the point and height arrays without the
                        // point in selectedIndices[1].
                        Cable cable = cables[selectedIndex];

                        // A cable must keep at least two points: with three or more the point is
                        // cut out, for example [p0,p1,p2,p3] without index 1 gives [p0,p2,p3];
                        // with two or fewer the whole cable is removed.
                        if (cable.Points.Count() > 2)
                        {
                            Vector3[] points = new Vector3[cable.Points.Count() - 1];
                            // The height array is one shorter than AdditionalHeights but is filled
                            // by the Points index, so both arrays need the same length.
                            float[] widths = new float[cable.AdditionalHeights.Count() - 1];
                            ushort i = 0;
                            for (ushort j = 0; j < cable.Points.Count(); j++)
                            {
                                if (!(selectedIndices[1] == j))
                                {
                                    points[i] = cable.Points[j];
                                    widths[i] = cable.AdditionalHeights[j];
                                    i++;
                                }
                            }

                            cable.Points = points;
                            cable.AdditionalHeights = widths;

                            // Both point-selection slots and focusedIndex are cleared, because the
                            // removed point's index no longer exists.
                            selectedIndices[0] = -1;
                            selectedIndices[1] = -1;
                            focusedIndex = -1;

                            cables[selectedIndex] = cable;
                            RebuildCableMesh(selectedIndex);
                        }
                        else
                        {
                            cables.RemoveAt(selectedIndex);
                            selectedIndex = -1;
                        }
                    }
                }
                // In Reset mode the delete command calls ResetPendingRegion instead of removing a
                // list entry.
                if (currentMode == EditMode.Reset)
                    ResetPendingRegion();
                else if (currentMode == EditMode.Cancel)
                {
                    if (currentState == BrushState.Step4)
                    {
                        // Removing a landmark from a chain first reconnects the landmark that
                        // links to it: in A->B->C, deleting B sets A.NextId to C.
                        Building building = landmarks[focusedIndex];

                        int segmentIndex = FindSegmentIndexByLink(building.Id);
                        if (segmentIndex > -1)
                        {
                            Building previous = landmarks[segmentIndex];
                            previous.NextId = building.NextId;
                            landmarks[segmentIndex] = previous;
                            // The predecessor is updated before RemoveAt, while segmentIndex still
                            // points at the right entry.
                            UpdateSegment(segmentIndex, false, false);
                        }

                        landmarks.RemoveAt(focusedIndex);
                        focusedIndex = -1;
                    }
                    else if (currentState == BrushState.Step16)
                    {
                        quests.RemoveAt(selectedIndex);
                        selectedIndex = -1;
                    }
                    else if (currentState == BrushState.Step9)
                    {
                        links2.RemoveAt(selectedIndex);
                        selectedIndex = -1;
                    }
                }
                else if (currentMode == EditMode.Reload)
                {
                    // In Stage0 the whole selected arrow group is deleted.
                    if (currentPhase == ChunkState.Stage0 && selectedIndex > -1)
                    {
                        arrowGroups.RemoveAt(selectedIndex);
                        selectedIndex = -1;
                    }
                    else if (currentPhase == ChunkState.Stage1)
                    {
                        if (focusedIndex > -1)
                        {
                            ArrowGroup group = arrowGroups[selectedIndex];

                            // A two-point group would keep only one point after the delete, so the
                            // whole group is removed and the phase returns to Stage0.
                            if (group.Points.Count() == 2)
                            {
                                arrowGroups.RemoveAt(selectedIndex);
                                selectedIndex = -1;
                                focusedIndex = -1;
                                currentPhase = ChunkState.Stage0;
                            }
                            else
                            {
                                // Otherwise every point but the focused one is copied;
                                // [p0,p1,p2,p3] with focusedIndex 2 gives [p0,p1,p3].
                                Vector3[] points = new Vector3[group.Points.Count() - 1];
                                Vector3[] rotations = new Vector3[group.Rotations.Count() - 1];
                                ushort count = 0;

                                for (ushort i = 0; i < group.Points.Count(); i++)
                                {
                                    if (!(i == focusedIndex))
                                    {
                                        points[count] = group.Points[i];
                                        rotations[count] = group.Rotations[i];
                                        count++;
                                    }
                                }

                                group.Points = points;
                                group.Rotations = rotations;

                                arrowGroups[selectedIndex] = group;

                                focusedIndex = -1;
                                RebuildMesh(selectedIndex);
                            }
                        }
                    }
                }
                else if (currentMode == EditMode.Bounds)
                {
                    if (currentStep == BrushMode.Modified)
                    {
                        // Seams around the cell are stitched from its neighbour list, which is
                        // taken before the cell is removed and while selectedIndex still names it.
                        StitchSeams(FindNeighbourCells(selectedIndex));

                        cells.RemoveAt(selectedIndex);
                        selectedIndex = -1;

                        currentStep = BrushMode.Navigate;
                    }
                    else if (currentStep == BrushMode.BoundsSelected)
                    {
                        bounds.RemoveAt(selectedIndex);
                        selectedIndex = -1;
                    }
                    else if (currentStep == BrushMode.Drawing)
                    {
                        itemList.RemoveAt(focusedIndex);
                        focusedIndex = -1;
                    }
                }
                else if (currentMode == EditMode.Attachments)
                {
                    // The attachment index is range-checked before removal, and a notice is shown
                    // through ArrangeLabelLine.
                    if (selectedIndex > -1 && selectedIndex < attachments.Count)
                    {
                        attachments.RemoveAt(selectedIndex);

                        selectedIndex = -1;
                        currentView = HighlightMode.None;

                        ArrangeLabelLine(StringTable.AttachmentRemovedNotice());
                    }
                }
                else if (currentMode == EditMode.Volumes)
                {
                    // Spheres are removed by focusedIndex, boxes by selectedIndex.
                    if (currentTheme == ChunkToggle.Toggle0)
                        dialogs.RemoveAt(focusedIndex);
                    else if (currentTheme == ChunkToggle.Toggle1)
                    {
                        boxRegions.RemoveAt(selectedIndex);
                        selectedIndex = -1;
                    }
                }
                else if (currentMode == EditMode.LoadZones && selectedIndex > -1)
                {
                    lights.RemoveAt(selectedIndex);
                    selectedIndex = -1;
                }
                else if (currentMode == EditMode.LoadLinks)
                {
                    // Blocks can only be deleted while no move or pick is in progress
                    // (Option.Idle).
                    if (currentSort == Option.Idle && selectedIndex > -1)
                    {
                        blocks.RemoveAt(selectedIndex);
                        selectedIndex = -1;
                    }
                }
            }
            else if (command == StringTable.GetString676())
            {
                // In Reload mode this command opens Stage1 from Stage0; in Stage1 it opens Stage7
                // for a focused point, or focuses the point given by index.
                if (currentMode == EditMode.Reload)
                {
                    if (currentPhase == ChunkState.Stage0)
                        currentPhase = ChunkState.Stage1;
                    else if (currentPhase == ChunkState.Stage1)
                    {
                        if (focusedIndex > -1)
                        {
                            currentPhase = ChunkState.Stage7;

                            ClampPanelPosition(true);
                        }
                        else
                        {
                            if (index > -1)
                                focusedIndex = index;
                            ClampPanelPosition(true);
                        }

                    }
                }
                // In Bounds navigation the given index becomes the selected cell; with the default
                // of -1 the step still changes to Modified.
                if (currentMode == EditMode.Bounds)
                {
                    if (currentStep == BrushMode.Navigate)
                    {
                        selectedIndex = index;
                        currentStep = BrushMode.Modified;

                        ClampPanelPosition(true);
                    }

                }
            }
            else if (command == StringTable.GetString682())
            {
                // Back command: each sub-state returns to the state it came from and clears what
                // that state selected.
                if (currentMode == EditMode.Select)
                {
                    if (currentLayer == EditState.Adding)
                    {
                        currentLayer = EditState.Platform;
                        selectedIndex = -1;
                        focusedIndex = -1;
                        selectedIndices[0] = -1;
                        selectedIndices[1] = -1;
                    }
                }
                if (currentMode == EditMode.Reload)
                {
                    // Stage2, Stage3, Stage11 and Stage10 all return to Stage1.
                    if (currentPhase == ChunkState.Stage2 || currentPhase == ChunkState.Stage3 || currentPhase == ChunkState.Stage11)
                    {
                        currentPhase = ChunkState.Stage1;


                        ClampPanelPosition(true);
                    }
                    else if (currentPhase == ChunkState.Stage10)
                    {
                        currentPhase = ChunkState.Stage1;


                        ClampPanelPosition(true);
                    }
                }
                else if (currentMode == EditMode.Bounds)
                {
                    // Leaving item moving clears the first selection slot.
                    if (currentStep == BrushMode.ItemMoving)
                    {
                        currentStep = BrushMode.Drawing;
                        selectedIndices[0] = -1;
                    }
                }
            }
            else if (command == StringTable.GetString684())
            {
                // Resets height offsets; in Select mode it uses selectedIndex without checking it
                // first.
                if (currentMode == EditMode.Select)
                {
                    Node node = nodes[selectedIndex];
                    int linkIndex = FindFittingIndex(node.Id);
                    // For a linked node both ends get HeightOffset 0 and are refreshed; the first
                    // refresh passes true and the second false as its first flag.
                    if (linkIndex > -1)
                    {
                        ActorState state = links[linkIndex];
                        Node target;
                        int fromIndex = FindIndexById(state.FromId);
                        int toIndex = FindIndexById(state.ToId);

                        node = nodes[fromIndex];
                        target = nodes[toIndex];
                        node.HeightOffset = 0f;
                        target.HeightOffset = 0f;
                        nodes[fromIndex] = node;
                        nodes[toIndex] = target;
                        RefreshPlacement(fromIndex, true, true, true);
                        RefreshPlacement(toIndex, false, true, true);
                    }
                    else
                    {
                        node.HeightOffset = 0f;
                        nodes[selectedIndex] = node;
                        RefreshPlacement(selectedIndex, true, true, true);
                    }

                    selectedIndex = -1;
                    currentLayer = EditState.Platform;

                }
                // Reset mode re-places the selected object at its current position and rotation
                // with height 0.
                if (currentMode == EditMode.Reset && selectedIndex > -1)
                {
                    Vector3 position, rotation; float height;

                    position = terrain.GetPlacedPosition(out rotation, out height, selectedIndex);

                    terrain.UpdatePlacedObject(selectedIndex, position, rotation, 0f);
                    ClampPanelPosition(true);
                }

                if (currentMode == EditMode.Cancel)
                {
                    if (currentState == BrushState.Step0)
                    {
                        Anchor anchor = anchors2[selectedIndex];


                        // The anchor height is set to 0; holding R also zeroes X and Z rotation,
                        // which keeps only the Y rotation.
                        anchor.Height = 0f;
                        if (keyboard.IsKeyDown(Keys.R))
                        {
                            anchor.Rotation.X = 0f;
                            anchor.Rotation.Z = 0f;
                        }


                        anchors2[selectedIndex] = anchor;
                        RefreshNode(selectedIndex, true);



                        ClampPanelPosition(true);
                    }
                    else if (currentState == BrushState.Step4)
                    {
                        // The focused landmark's height is set to 0, then its segment is updated.
                        Building building = landmarks[focusedIndex];
                        building.Height = 0f;
                        landmarks[focusedIndex] = building;
                        UpdateSegment(focusedIndex, true, true);
                        ClampPanelPosition(true);
                    }
                }

                if (currentMode == EditMode.Reload)
                {
                    if (currentPhase == ChunkState.Stage1)
                    {
                        // The focused point is moved to Y 0 and its rotation keeps only Y; the
                        // arrays are changed in place before the group is written back and
                        // rebuilt.
                        if (selectedIndex > -1 && focusedIndex > -1)
                        {
                            ArrowGroup group = arrowGroups[selectedIndex];
                            group.Points[focusedIndex].Y = 0f;
                            group.Rotations[focusedIndex].X = 0f;
                            group.Rotations[focusedIndex].Z = 0f;
                            arrowGroups[selectedIndex] = group;
                            RebuildMesh(selectedIndex);
                            ClampPanelPosition(true);
                        }
                    }

                    else if (currentPhase == ChunkState.Stage10)
                    {
                        // In Stage10 both scroll values are reset to fixed amounts.
                        scrollX = 0f;
                        scrollY = 157.44f;
                        ClampPanelPosition(true);
                    }
                }
            }
            else if (command == StringTable.GetString730())
            {
                // In Stage13 the selected group is duplicated; from any other phase this command
                // only enters Stage13.
                if (currentMode == EditMode.Reload && selectedIndex > -1)
                {
                    if (currentPhase == ChunkState.Stage13)
                    {
                        ArrowGroup source = arrowGroups[selectedIndex];


                        // The copy gets fresh arrays filled element by element, so later edits to
                        // its points do not change the source arrays; it keeps the source Id and
                        // is flagged IsCopy.
                        ArrowGroup copy = new ArrowGroup();
                        copy.IsCopy = true;
                        copy.Points = new Vector3[source.Points.Count()];
                        copy.Rotations = new Vector3[source.Rotations.Count()];
                        copy.Id = source.Id;
                        for (ushort i = 0; i < source.Points.Count(); i++)
                        {
                            copy.Points[i] = source.Points[i];
                            copy.Rotations[i] = source.Rotations[i];
                        }

                        arrowGroups.Add(copy);

                        selectedPosition = cameraPosition2;

                        // The copy, appended at the end, becomes the selection and the phase moves
                        // to Stage12.
                        selectedIndex = arrowGroups.Count() - 1;

                        currentPhase = ChunkState.Stage12;
                    }
                    else
                    {
                        currentPhase = ChunkState.Stage13;

                        ClampPanelPosition(true);
                    }
                }

                if (currentMode == EditMode.Reset)
                {
                    // The object's rotation and height go into the brush fields, while the
                    // position result is not kept.
                    String key = terrain.GetSelectedName();

                    terrain.GetPlacedPosition(out brushScale, out scene.Camera.editor_vyskaKurzorupevna, selectedIndex);

                    // A portal matches when the third '-'-separated part of its Folder equals the
                    // selected name, so "a-b-key" matches "key"; folders with fewer than three
                    // parts are skipped, and if none matches currentLineIndex keeps its old value.
                    for (int i = 0; i < portals.Count; i++)
                    {
                        String[] parts = portals[i].Folder.Split(new Char[] { '-' });

                        if (parts.Length < 3) continue;

                        if (parts[2] == key)
                        {
                            currentLineIndex = i; break;

                        }
                    }

                    ProcessCommand(StringTable.LookupString889(), false, true);
                    ApplyModelSelection(false);
                }

                if (currentMode == EditMode.Attachments)
                {
                    // The attachment is read before selectedIndex is cleared; the brush setting
                    // whose Id equals its VertexCount becomes the active brush and its stroke is
                    // stored.
                    Attachment attachment = attachments[selectedIndex];


                    selectedIndex = -1;


                    for (ushort i = 0; i < brushSettings.Count(); i++)
                    {
                        BrushSetting setting = brushSettings[i];

                        if (setting.Id == attachment.VertexCount)
                        {
                            currentView = HighlightMode.Brush;
                            currentLineIndex = i;

                            firstSlot = setting.Category;

                            StoreBrushStroke(true);

                            break;
                        }
                    }
                }
                else if (currentMode == EditMode.Volumes)
                {
                    if (currentTheme == ChunkToggle.Toggle0)
                    {
                        // A copy of the focused sphere is placed 80 units from its centre along
                        // heading 0, its Y snapped to the terrain, with the same radius.
                        Vector3 center = dialogs[focusedIndex].Sphere.Center;


                        center = GeometryUtil.MoveAlongHeading(center, 0f, 80f);

                        center.Y = GetHeightAt(center, true);
                        BoundingSphereItem sphere = new BoundingSphereItem();
                        sphere.Sphere = new BoundingSphere(center, dialogs[focusedIndex].Sphere.Radius);


                        dialogs.Add(sphere);
                    }
                }

            }

            else if (command == StringTable.GetString688())
            {
                // Aligns the focused point and the next one to the bearing from the focused point
                // to the next; with three points and focusedIndex 2 there is no next point and
                // nothing happens.
                if (currentMode == EditMode.Reload)
                {
                    ArrowGroup group = arrowGroups[selectedIndex];
                    if (focusedIndex < group.Points.Count() - 1)
                    {
                        group.Rotations[focusedIndex].Y = GeometryUtil.ComputeBearing(group.Points[focusedIndex], group.Points[focusedIndex + 1]);
                        group.Rotations[focusedIndex + 1].Y = group.Rotations[focusedIndex].Y;




                        RebuildMesh(selectedIndex);

                        currentPhase = ChunkState.Stage1;

                        ClampPanelPosition(true);
                    }
                }
            }
            else if (command == StringTable.GetString726())
            {
                // Same alignment using the previous point; the first point, focusedIndex 0, has no
                // previous point and is left unchanged.
                if (currentMode == EditMode.Reload)
                {
                    ArrowGroup group = arrowGroups[selectedIndex];
                    if (focusedIndex > 0)
                    {
                        group.Rotations[focusedIndex].Y = GeometryUtil.ComputeBearing(group.Points[focusedIndex - 1], group.Points[focusedIndex]);
                        group.Rotations[focusedIndex - 1].Y = group.Rotations[focusedIndex].Y;




                        RebuildMesh(selectedIndex);

                        currentPhase = ChunkState.Stage1;
                        ClampPanelPosition(true);
                    }
                }
            }
            else if (command == StringTable.GetString686())
            {
                if (currentMode == EditMode.Reload)
                {
                    // With a selection in Stage1 the focused point and its Y rotation are passed
                    // to GenerateShape through gravityDirection and startHeight.
                    if (currentPhase == ChunkState.Stage1 && selectedIndex > -1)
                    {
                        ArrowGroup group = arrowGroups[selectedIndex];
                        gravityDirection = group.Points[focusedIndex];
                        startHeight = group.Rotations[focusedIndex].Y;
                        GenerateShape();
                    }
                    else
                    {
                        // Otherwise the panel values for the segment to the next point are
                        // computed and Stage10 is opened; the last point has no segment, so the
                        // phase returns to Stage1.
                        ArrowGroup group = arrowGroups[selectedIndex];
                        if (group.Points.Count() - 1 > focusedIndex)
                        {
                            float bearing = GeometryUtil.ComputeBearing(group.Points[focusedIndex], group.Points[focusedIndex + 1]);
                            // scrollX is the negated wrapped difference between the segment's
                            // bearing and the point's Y rotation, rounded to a whole number.
                            scrollX = GeometryUtil.WrapAngleDifference(bearing, group.Rotations[focusedIndex].Y, false) * -1;

                            scrollY = Vector3.Distance(group.Points[focusedIndex], group.Points[focusedIndex + 1]);

                            scrollX = (float)Math.Round(scrollX, 0);

                            // scrollY is the segment length rounded to whole multiples of
                            // InchesPerMeter; Math.Round defaults to banker's rounding, so 2.6
                            // units of InchesPerMeter gives 3 and 2.5 gives 2.
                            scrollY = (float)(Math.Round((scrollY / SimConstants.InchesPerMeter), 0) * SimConstants.InchesPerMeter);
                            currentPhase = ChunkState.Stage10;

                            ClampPanelPosition(true);
                        }
                        else
                        {
                            currentPhase = ChunkState.Stage1;
                            ClampPanelPosition(true);
                        }
                    }
                }
            }
            else if (command == StringTable.GetString690())
            {
                // Link command: each selectable kind stores its selection, asks for the link
                // target with a prompt, and waits in a pick state.
                if (currentMode == EditMode.Cancel)
                {
                    if (currentState == BrushState.Step0)
                    {

                        currentState = BrushState.Step18;

                        AddTextEntry(StringTable.AnchorLinkPrompt());

                        lastIndex = selectedIndex;
                    }
                    else if (currentState == BrushState.Step4)
                    {
                        selectedIndices[0] = focusedIndex;
                        AddTextEntry(StringTable.BuildingLinkPrompt());

                        currentState = BrushState.Step8;
                    }
                }
                if (currentMode == EditMode.LoadLinks)
                {
                    if (currentSort == Option.Idle)
                    {
                        spawnIndex = selectedIndex;
                        AddTextEntry(StringTable.BlockLinkPrompt());

                        currentSort = Option.Picking;
                    }
                }
                // Reload mode joins or snaps the focused endpoint to another group whose first or
                // last point lies within 5 units; the first group checked wins, and its first
                // point is tested before its last.
                if (currentMode == EditMode.Reload)
                {
                    ArrowGroup group = arrowGroups[selectedIndex];

                    int otherIndex = -1, otherPoint = -1;
                    for (int i = 0; i < arrowGroups.Count; i++)
                    {
                        if (i == selectedIndex) continue;
                        ArrowGroup candidate = arrowGroups[i];

                        if (Vector3.Distance(candidate.Points[0], group.Points[focusedIndex]) < 5f)
                        {
                            otherIndex = i; otherPoint = 0;
                            break;
                        }
                        if (Vector3.Distance(candidate.Points[candidate.Points.Count() - 1], group.Points[focusedIndex]) < 5f)
                        {
                            otherIndex = i; otherPoint = candidate.Points.Count() - 1;
                            break;
                        }
                    }

                    if (otherIndex > -1 && otherPoint > -1)
                    {
                        ArrowGroup other = arrowGroups[otherIndex];


                        // Groups are merged only if they share an Id and meet end to start: the
                        // focused first point on the other's last point, or a later focused point
                        // on the other's first point.
                        if (group.Id == other.Id && ((focusedIndex == 0 && otherPoint > 0) || (focusedIndex > 0 && otherPoint == 0)))
                        {
                            // The shared point is counted once, so 3 points plus 4 points give 6;
                            // for a focused first point the order is other[0..2] then group[0..2],
                            // and the other's last point is dropped.
                            int length = group.Points.Count() + other.Points.Count() - 1;
                            Vector3[] points = new Vector3[length], rotations = new Vector3[length];
                            ushort count = 0;

                            if (focusedIndex == 0)
                            {
                                for (ushort m = 0; m < other.Points.Count() - 1; m++)
                                {
                                    points[count] = other.Points[m];
                                    rotations[count] = other.Rotations[m];
                                    count++;
                                }
                                for (ushort m = 0; m < group.Points.Count(); m++)
                                {
                                    points[count] = group.Points[m];
                                    rotations[count] = group.Rotations[m];
                                    count++;
                                }
                            }
                            else
                            {
                                // For a focused later point the whole group comes first, then the
                                // other group starting at its second point.
                                for (ushort m = 0; m < group.Points.Count(); m++)
                                {
                                    points[count] = group.Points[m];
                                    rotations[count] = group.Rotations[m];
                                    count++;
                                }

                                for (ushort m = 1; m < other.Points.Count(); m++)
                                {
                                    points[count] = other.Points[m];
                                    rotations[count] = other.Rotations[m];
                                    count++;
                                }
                            }


                            group.Points = points;
                            group.Rotations = rotations;
                            arrowGroups[selectedIndex] = group;

                            // The merged mesh is rebuilt while selectedIndex still names the
                            // merged group; the selection is then cleared and the absorbed group
                            // is removed.
                            RebuildMesh(selectedIndex);

                            selectedIndex = -1;
                            focusedIndex = -1;



                            currentPhase = ChunkState.Stage0;


                            arrowGroups.RemoveAt(otherIndex);

                        }
                        else
                        {
                            // Without a merge the other group's endpoint is moved onto the focused
                            // point and takes its rotation, then that group alone is rebuilt.
                            other.Points[otherPoint] = group.Points[focusedIndex];
                            other.Rotations[otherPoint] = group.Rotations[focusedIndex];

                            arrowGroups[otherIndex] = other;

                            RebuildMesh(otherIndex);
                        }
                    }
                }
            }
            else if (command == StringTable.GetString692())
            {
                // Split command: in Select mode it only switches to the Connect layer.
                if (currentMode == EditMode.Select) currentLayer = EditState.Connect;
                if (currentMode == EditMode.Cancel)
                {
                    if (currentState == BrushState.Step0)
                    {
                        // An anchor's link is cleared and its node refreshed.
                        anchors2[selectedIndex].LinkedId = -1;
                        RefreshNode(selectedIndex, false);
                    }
                    else if (currentState == BrushState.Step4)
                    {
                        // A new landmark is added 40 units from the focused one toward the
                        // landmark MatchesSelected finds, copying its height and kind.
                        int nextIndex = landmarks.FindIndex(MatchesSelected);
                        float bearing = GeometryUtil.ComputeBearing(landmarks[focusedIndex].Position, landmarks[nextIndex].Position);

                        Building building = new Building();
                        building.Position = GeometryUtil.MoveAlongHeading(landmarks[focusedIndex].Position, bearing, 40f);
                        building.Height = landmarks[focusedIndex].Height;
                        building.Kind = landmarks[focusedIndex].Kind;

                        building.Id = NextFreeId(-1);

                        // The new landmark takes over the focused landmark's NextId, the focused
                        // landmark's NextId is set to -1, and both segments are updated.
                        building.NextId = landmarks[focusedIndex].NextId;



                        landmarks.Add(building);
                        landmarks[focusedIndex].NextId = -1;

                        UpdateSegment(landmarks.Count - 1, false, false);
                        UpdateSegment(focusedIndex, false, false);

                    }
                }

                if (currentMode == EditMode.Reload)
                {
                    if (selectedIndex > -1 && focusedIndex > -1)
                    {
                        // The selected group is split at the focused point, which ends the head
                        // and starts the tail, so it is in both; five points split at 2 give
                        // [p0,p1,p2] and [p2,p3,p4].
                        ArrowGroup head = arrowGroups[selectedIndex];

                        ArrowGroup tail = head;

                        Vector3[] points = new Vector3[focusedIndex + 1];
                        Vector3[] rotations = new Vector3[focusedIndex + 1];
                        ushort count = 0;
                        for (ushort i = 0; i <= focusedIndex; i++)
                        {
                            points[count] = head.Points[i];
                            rotations[count] = head.Rotations[i];
                            count++;
                        }

                        head.Points = points;
                        head.Rotations = rotations;

                        arrowGroups[selectedIndex] = head;

                        RebuildMesh(selectedIndex);



                        points = new Vector3[tail.Points.Count() - focusedIndex];
                        rotations = new Vector3[tail.Points.Count() - focusedIndex];
                        count = 0;
                        for (ushort i = (ushort)focusedIndex; i < tail.Points.Count(); i++)
                        {
                            points[count] = tail.Points[i];
                            rotations[count] = tail.Rotations[i];
                            count++;
                        }

                        tail.Points = points;
                        tail.Rotations = rotations;

                        arrowGroups.Add(tail);

                        // The tail is appended as a new group, rebuilt at the last index, and the
                        // selection returns to Stage0.
                        RebuildMesh(arrowGroups.Count() - 1);

                        focusedIndex = -1;
                        selectedIndex = -1;

                        currentPhase = ChunkState.Stage0;
                    }
                }
            }
            else if (command == StringTable.GetString728())
            {
                // Edit-value command: each mode loads the current id or kind into pendingIndex and
                // opens its editing state.
                if (currentMode == EditMode.Select)
                {
                    Node node = nodes[selectedIndex];
                    pendingIndex = node.Kind;
                    currentLayer = EditState.EditingId;
                }

                // Like the earlier portal lookup, but it also moves the cursor onto the object,
                // resets the pending region and sets isVisible.
                if (currentMode == EditMode.Reset && selectedIndex > -1)
                {
                    String key = terrain.GetSelectedName();

                    scene.Camera.editor_poziceKurzoru = terrain.GetPlacedPosition(out brushScale, out scene.Camera.editor_vyskaKurzorupevna, selectedIndex);

                    ResetPendingRegion();

                    for (int i = 0; i < portals.Count; i++)
                    {
                        String[] parts = portals[i].Folder.Split(new Char[] { '-' });

                        if (parts.Length < 3) continue;

                        if (parts[2] == key)
                        {
                            currentLineIndex = i; break;

                        }
                    }

                    isVisible = true;

                    ProcessCommand(StringTable.LookupString889(), false, true);
                    ApplyModelSelection(false);
                }


                if (currentMode == EditMode.Cancel)
                {
                    if (currentState == BrushState.Step0)
                    {
                        Anchor anchor = anchors2[selectedIndex];

                        // The coincident anchor is found as in the move case, and the anchor's Id
                        // is loaded for editing.
                        selectedIndices[0] = selectedIndex;
                        for (ushort i = 0; i < anchors2.Count; i++)
                        {
                            Anchor other = anchors2[(int)i];
                            if (other.Position == anchor.Position && !(i == selectedIndex))
                            {
                                selectedIndices[1] = i;
                                break;
                            }
                        }

                        pendingIndex = anchor.Id;
                        currentState = BrushState.Step3;
                    }
                    else if (currentState == BrushState.Step4)
                    {
                        Building building = landmarks[focusedIndex];
                        pendingIndex = building.Kind;
                        currentState = BrushState.Step7;
                    }
                }
                if (currentMode == EditMode.LoadLinks)
                {
                    pendingIndex = blocks[selectedIndex].Kind;
                    currentSort = Option.Selection;
                }

                if (currentMode == EditMode.Reload)
                {
                    // For a selected group Stage11 opens with firstSlot taken from FindTile's
                    // Group; the matching door, if any, sets currentLineIndex.
                    if (selectedIndex > -1)
                    {
                        currentPhase = ChunkState.Stage11;

                        ArrowGroup group = arrowGroups[selectedIndex];
                        EditorLink link = FindTile(group.Id);


                        firstSlot = link.Group;

                        for (ushort i = 0; i < doors.Count; i++)
                        {
                            if (doors[(int)i].Id == group.Id)
                            {
                                currentLineIndex = i; break;
                            }
                        }
                    }
                }

            }
            else if (command == StringTable.GetString706())
            {
                // Deselect command: in Select mode the layer returns to Platform unless a cable is
                // selected, and the selection is cleared either way.
                if (currentMode == EditMode.Select)
                {
                    if (currentLayer != EditState.CableSelected)
                        currentLayer = EditState.Platform;

                    selectedIndex = -1;
                    focusedIndex = -1;
                }
                else if (currentMode == EditMode.Reload)
                {
                    if (currentPhase == ChunkState.Stage13)
                    {
                        selectedIndex = -1;
                        focusedIndex = -1;

                        currentPhase = ChunkState.Stage0;
                        ClampPanelPosition(false);
                    }
                }

                // In Bounds mode each step goes back one level; leaving cell text also resets
                // positionText to StringTable.Text48.
                if (currentMode == EditMode.Bounds)
                {
                    if (currentStep == BrushMode.CellText)
                    {
                        currentStep = BrushMode.Navigate;
                        positionText = StringTable.Text48();
                    }
                    else if (currentStep == BrushMode.CellCreate)
                    {
                        currentStep = BrushMode.Modified;
                        ClampPanelPosition(true);
                    }
                    else if (currentStep == BrushMode.Adjusting)
                        currentStep = BrushMode.Navigate;
                    else if (currentStep == BrushMode.Modified)
                    {
                        currentStep = BrushMode.Navigate;
                        selectedIndex = -1;
                    }
                    else if (currentStep == BrushMode.BoundsSelected)
                        selectedIndex = -1;
                    else if (currentStep == BrushMode.Drawing)
                        focusedIndex = -1;
                }
            }
            else if (command == StringTable.GetString696())
            {
                // Cell-size commands: in cell text they call AddCell and in cell creation
                // CreateCell, each with the command's own size value.
                if (currentMode == EditMode.Bounds)
                {
                    if (currentStep == BrushMode.CellText)
                        AddCell(2.5f);
                    else if (currentStep == BrushMode.CellCreate)
                        CreateCell(2.5f);
                }
            }
            else if (command == StringTable.GetString698())
            {
                if (currentMode == EditMode.Bounds)
                {
                    if (currentStep == BrushMode.CellText)
                        AddCell(5f);
                    else if (currentStep == BrushMode.CellCreate)
                        CreateCell(5f);
                }
            }

            else if (command == StringTable.GetString700())
            {
                if (currentMode == EditMode.Bounds)
                {
                    if (currentStep == BrushMode.CellText)
                        AddCell(10f);
                    else if (currentStep == BrushMode.CellCreate)
                        CreateCell(10f);
                }
            }

            else if (command == StringTable.GetString702())
            {
                if (currentMode == EditMode.Bounds)
                {
                    if (currentStep == BrushMode.CellText)
                        AddCell(50f);
                    else if (currentStep == BrushMode.CellCreate)
                        CreateCell(50f);
                }
            }

            else if (command == StringTable.GetString704())
            {
                if (currentMode == EditMode.Bounds)
                {
                    if (currentStep == BrushMode.CellText)
                        AddCell(100f);
                    else if (currentStep == BrushMode.CellCreate)
                        CreateCell(100f);
                }
            }

            else if (command == StringTable.GetString708())
            {
                // In cell text this command calls AddCell(0); on a selected cell it marks the cell
                // inactive and stitches its seams again.
                if (currentMode == EditMode.Bounds)
                {
                    if (currentStep == BrushMode.CellText)
                        AddCell(0f);
                    else if (currentStep == BrushMode.Modified)
                    {
                        if (selectedIndex > -1)
                        {
                            EditorLine cell = cells[selectedIndex];
                            cell.IsActive = false;
                            cells[selectedIndex] = cell;
                            StitchSeams(new int[1] { selectedIndex });

                            ClampPanelPosition(true);
                        }
                    }
                }
            }

            else if (command == StringTable.GetString710())
            {
                // Same as the previous command but it marks the cell active.
                if (currentMode == EditMode.Bounds)
                {

                    if (currentStep == BrushMode.CellText)
                        AddCell(0f);
                    else if (currentStep == BrushMode.Modified)
                    {
                        if (selectedIndex > -1)
                        {
                            EditorLine cell = cells[selectedIndex];
                            cell.IsActive = true;
                            cells[selectedIndex] = cell;
                            StitchSeams(new int[1] { selectedIndex });

                            ClampPanelPosition(true);
                        }
                    }
                }
            }
            else if (command == StringTable.GetString712())
            {
                // Point dragging starts with maxDistance set to 20.
                if (currentMode == EditMode.Bounds)
                {
                    maxDistance = 20f;
                    currentStep = BrushMode.DragPoint;
                }

            }
            else if (command == StringTable.GetString714())
            {
                if (currentMode == EditMode.Bounds)
                    currentStep = BrushMode.RaiseLower;
            }

            else if (command == StringTable.GetString732())
            {
                if (currentMode == EditMode.Bounds)
                {
                    currentStep = BrushMode.Smooth;
                    // Integer division gives a brush strength of 250.
                    brushStrength = 1000 / 4;
                }
            }

            else if (command == StringTable.GetString716())
            {
                if (currentMode == EditMode.Bounds)
                    currentStep = BrushMode.Flatten;
            }

            else if (command == StringTable.GetString720())
            {
                if (currentMode == EditMode.Bounds)
                    currentStep = BrushMode.Slope;
            }

            else if (command == StringTable.GetString694())
            {
                // In Select mode focusedIndex receives the node's link index; without a link a
                // notice is shown instead of opening the Circle layer.
                if (currentMode == EditMode.Select && selectedIndex > -1)
                {
                    Node node = nodes[selectedIndex];
                    focusedIndex = FindFittingIndex(node.Id);
                    if (focusedIndex > -1)
                    {
                        currentLayer = EditState.Circle;
                        pendingIndex = 0;
                    }
                    else
                    {
                        AddTextEntry(StringTable.NoLinkNotice());
                        ClampPanelPosition(true);
                    }
                }
                else if (currentMode == EditMode.Cancel)
                {
                    // Step0 flips the anchor's Enabled flag; the separate if below tests other
                    // states, so it never also runs.
                    if (currentState == BrushState.Step0)
                        anchors2[selectedIndex].Enabled = !anchors2[selectedIndex].Enabled;

                    if (currentState == BrushState.Step16)
                    {
                        currentState = BrushState.Step17;
                        pendingIndex = quests[selectedIndex].Kind;
                    }
                    else if (currentState == BrushState.Step9)
                    {
                        currentState = BrushState.Step10;
                        pendingIndex = 0;
                    }
                }
                if (currentMode == EditMode.LoadLinks && selectedIndex > -1)
                {
                    pendingIndex = blocks[selectedIndex].Style;
                    currentSort = Option.EditingValue;
                }
                // Bounds parameter editing needs a focused item and starts with pendingIndex 0.
                if (currentMode == EditMode.Bounds && focusedIndex > -1)
                {
                    currentStep = BrushMode.EditingParams;
                    pendingIndex = 0;
                }
            }
            else if (command == StringTable.GetString718())
            {
                if (currentMode == EditMode.Bounds)
                    currentStep = BrushMode.Painting;
            }

            else if (command == StringTable.GetString722())
            {
                if (currentMode == EditMode.Bounds)
                {
                    // Entering cell creation also moves the panel back into place.
                    currentStep = BrushMode.CellCreate;




                    ClampPanelPosition(true);
                }
            }

            else if (command == StringTable.GetString734())
            {
                if (currentMode == EditMode.Reset)
                {
                    String key = terrain.GetSelectedName();

                    // Only names listed in keyNames continue: the four button labels are reset to
                    // StringTable.Text48 and the first slot is selected.
                    if (keyNames.Contains(key))
                    {
                        for (ushort i = 0; i < 4; i++)
                            buttonLabels[i] = StringTable.Text48();

                        selectedIndices[0] = 0;
                        currentTool = CameraMode.Mode2;
                    }
                    else AddTextEntry(StringTable.UnknownKeyNotice());
                }
            }

            else if (command == StringTable.GetString738())
            {
                if (currentMode == EditMode.Volumes)
                {
                    // Each volume type has its own command, which is passed to ProcessCommand only
                    // while that type is the active theme.
                    if (currentTheme == ChunkToggle.Toggle0)
                        ProcessCommand(StringTable.LookupString942(), true, true);
                }
            }
            else if (command == StringTable.GetString736())
            {
                if (currentMode == EditMode.Volumes)
                {
                    if (currentTheme == ChunkToggle.Toggle1)
                        ProcessCommand(StringTable.LookupString940(), true, true);
                }

            }
        }
    }
}
