/*
 * Derives editor geometry from a list of nodes in which each node's ParentId links it to a parent,
 * so each non-root node defines an edge to that parent. CreateCurbPieces records crossings between
 * edges in the constraints list. AdjustEdgeHeights reshapes a node's vertices along its edge.
 * UpdateNodeGeometry sets turn angle, rotation, pitch, piece and curb mesh for a node, plus
 * junction transforms for its entry in links, with meshBuilder2 supplying offsets, pieces and
 * curves. The remaining methods find nodes by id, by parent id or by free id; methods that change
 * a node copy it out of nodes, edit it and store it back at its index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Simulation2;

namespace Scenery
{
    partial class LevelEditor
    {
        /// <summary>
        /// For the node at index, which must have a parent, tests its edge (node to parent) against
        /// every other edge for a crossing, and creates or refreshes one constraints entry per
        /// crossing pair. Each entry holds the crossing center, the acute angle, a shallow flag and
        /// eight corner transforms. Entries that name this node but were not matched in this pass
        /// are removed at the end. A negative index or a root node does nothing.
        /// </summary>
        private void CreateCurbPieces(int index) {
            if ( index > -1 ) {
                Node node = nodes[index];

                if ( node.ParentId > -1 ) {
                    // Collects the constraint indices created or refreshed in this pass; the
                    // cleanup loop keeps only these among the entries that name this node.
                    List<int> touched = new List<int>();

                    for ( int otherIndex = 0; otherIndex < nodes.Count; otherIndex++ ) {
                        Node other = nodes[otherIndex];
                        // Skips root nodes, the node itself, and edges joined to this one by a
                        // direct parent link in either direction, since those share an endpoint
                        // with this edge.
                        if ( other.ParentId > -1 && index != otherIndex && node.ParentId != other.Id && other.ParentId != node.Id ) {
                            // Overlapping bounds act as a cheap filter before the line
                            // intersection math.
                            if ( node.Bounds.Intersects ( other.Bounds ) ) {
                                Node first = node;
                                Node firstParent = nodes[this.FindIndexById ( first.ParentId )];
                                Node otherParent = nodes[this.FindIndexById ( other.ParentId )];

                                // Intersects the lines through each edge's endpoints in the plane;
                                // whether the point lies within both edges is checked below by
                                // distances and bearings.
                                Vector3 crossing = GeometryUtil.IntersectLines2D ( first.Position, firstParent.Position, other.Position, otherParent.Position );

                                // Pins the crossing to first's height so vertical difference does
                                // not enter firstToCrossing.
                                crossing.Y = first.Position.Y;

                                float firstToCrossing = Vector3.Distance ( first.Position, crossing );
                                float otherToCrossing = Vector3.Distance ( other.Position, crossing );

                                // Usable length leaves a 20-unit margin at the parent end; with
                                // the 20-unit minimum below, an edge 100 long only accepts
                                // crossings between 20 and 80 units from its start.
                                float firstLength = Vector3.Distance ( first.Position, firstParent.Position ) - 20f;
                                float otherLength = Vector3.Distance ( other.Position, otherParent.Position ) - 20f;

                                float firstBearing = GeometryUtil.ComputeBearing ( first.Position, firstParent.Position );
                                float otherBearing = GeometryUtil.ComputeBearing ( other.Position, otherParent.Position );

                                float firstCrossingBearing = GeometryUtil.ComputeBearing ( first.Position, crossing );
                                float otherCrossingBearing = GeometryUtil.ComputeBearing ( other.Position, crossing );

                                // Compares the edge direction with the direction from its start to
                                // the crossing; a crossing behind the start lies the opposite way,
                                // so the later test of under 1 degree keeps only crossings ahead
                                // along the edge.
                                float firstDeviation = GeometryUtil.WrapAngleDifference ( firstBearing, firstCrossingBearing, true );
                                float otherDeviation = GeometryUtil.WrapAngleDifference ( otherBearing, otherCrossingBearing, true );

                                ActorEntry entry;

                                // Looks for an existing entry for this pair in either id order;
                                // entryIndex stays -1 when there is none.
                                short entryIndex = -1;
                                for ( short i = 0; i < constraints.Count; i++ ) {
                                    entry = constraints[i];
                                    if ( (entry.FirstId == first.Id && entry.SecondId == other.Id) || (entry.FirstId == other.Id && entry.SecondId == first.Id) ) {
                                        entryIndex = i;
                                        break;
                                    }
                                }

                                // All six conditions must hold; otherwise nothing is written for
                                // this pair, and an existing entry for it is left untouched and so
                                // removed by the cleanup loop.
                                if ( firstToCrossing > 20f && firstToCrossing < firstLength && otherToCrossing > 20f && otherToCrossing < otherLength && firstDeviation < 1f && otherDeviation < 1f ) {
                                    if ( entryIndex == -1 ) {
                                        // New entries record the current node as FirstId, which
                                        // decides which edge supplies transforms 0 to 3 on every
                                        // later refresh.
                                        entry = new ActorEntry ();
                                        entry.FirstId = first.Id;
                                        entry.SecondId = other.Id;
                                        entry.Size = 40;
                                    }
                                    else {
                                        // For an existing entry the geometry is rebuilt in the
                                        // entry's own id order, so the same edge stays first no
                                        // matter which of the two nodes triggered the update.
                                        entry = constraints[entryIndex];

                                        first = nodes[this.FindIndexById ( entry.FirstId )];
                                        other = nodes[this.FindIndexById ( entry.SecondId )];

                                        firstParent = nodes[this.FindIndexById ( first.ParentId )];
                                        otherParent = nodes[this.FindIndexById ( other.ParentId )];

                                        crossing = GeometryUtil.IntersectLines2D ( first.Position, firstParent.Position, other.Position, otherParent.Position );

                                        firstBearing = GeometryUtil.ComputeBearing ( first.Position, firstParent.Position );
                                        otherBearing = GeometryUtil.ComputeBearing ( other.Position, otherParent.Position );
                                    }

                                    // crossAngle is kept for choosing corner order below, while
                                    // acuteAngle folds it into 0 to 90: 120 becomes |120 − 180| =
                                    // 60, and 45 stays 45.
                                    float crossAngle = GeometryUtil.WrapAngleDifference ( firstBearing, otherBearing, true );

                                    float acuteAngle = crossAngle;
                                    if ( acuteAngle > 90f )
                                        acuteAngle = Math.Abs ( acuteAngle - 180f );

                                    entry.IsShallow = false;
                                    entry.Center = crossing;
                                    entry.CrossAngle = acuteAngle;

                                    // Eight placements: 0 to 3 aligned with the first edge and 4
                                    // to 7 with the other edge, each at one of the four corners
                                    // where the edge sides meet.
                                    entry.Transforms = new Matrix[8];

                                    // Each edge is widened by 11.808001 units to both sides,
                                    // giving two boundary lines per edge; bearing minus 90 is
                                    // named left and plus 90 right.
                                    Vector3 firstLeftStart = GeometryUtil.MoveAlongHeading ( first.Position, firstBearing - 90f, 11.808001f );
                                    Vector3 firstRightStart = GeometryUtil.MoveAlongHeading ( first.Position, firstBearing + 90f, 11.808001f );
                                    Vector3 firstLeftEnd = GeometryUtil.MoveAlongHeading ( firstParent.Position, firstBearing - 90f, 11.808001f );
                                    Vector3 firstRightEnd = GeometryUtil.MoveAlongHeading ( firstParent.Position, firstBearing + 90f, 11.808001f );

                                    Vector3 otherLeftStart = GeometryUtil.MoveAlongHeading ( other.Position, otherBearing - 90f, 11.808001f );
                                    Vector3 otherRightStart = GeometryUtil.MoveAlongHeading ( other.Position, otherBearing + 90f, 11.808001f );
                                    Vector3 otherLeftEnd = GeometryUtil.MoveAlongHeading ( otherParent.Position, otherBearing - 90f, 11.808001f );
                                    Vector3 otherRightEnd = GeometryUtil.MoveAlongHeading ( otherParent.Position, otherBearing + 90f, 11.808001f );

                                    // The four pairwise intersections of these boundary lines are
                                    // the corners of the crossing area; each name gives the side
                                    // of first, then the side of other.
                                    Vector3 leftLeft = GeometryUtil.IntersectLines2D ( firstLeftStart, firstLeftEnd, otherLeftStart, otherLeftEnd );
                                    Vector3 rightRight = GeometryUtil.IntersectLines2D ( firstRightStart, firstRightEnd, otherRightStart, otherRightEnd );
                                    Vector3 leftRight = GeometryUtil.IntersectLines2D ( firstLeftStart, firstLeftEnd, otherRightStart, otherRightEnd );
                                    Vector3 rightLeft = GeometryUtil.IntersectLines2D ( firstRightStart, firstRightEnd, otherLeftStart, otherLeftEnd );

                                    float leftLeftDistance = Vector3.Distance ( first.Position, leftLeft );
                                    float rightRightDistance = Vector3.Distance ( first.Position, rightRight );

                                    // Normalises naming so leftLeft is never nearer to first's
                                    // start than rightRight; leftLeft trades with rightRight and
                                    // leftRight with rightLeft together, so each pair stays
                                    // opposite.
                                    if ( leftLeftDistance < rightRightDistance ) {
                                        Vector3 swapA = leftLeft;
                                        Vector3 swapB = leftRight;

                                        leftLeft = rightRight;
                                        rightRight = swapA;

                                        leftRight = rightLeft;
                                        rightLeft = swapB;
                                    }

                                    float firstSpan = Vector3.Distance ( first.Position, firstParent.Position );
                                    float otherSpan = Vector3.Distance ( other.Position, otherParent.Position );

                                    // Slope of each edge from its end heights after OffsetHeight
                                    // and its full 3D length, with factor 0.003f.
                                    float firstPitch = GeometryUtil.ComputeSpeedCorrection ( OffsetHeight ( first.Position, first.HeightOffset, 1 ).Y, OffsetHeight ( firstParent.Position, firstParent.HeightOffset, 1 ).Y, firstSpan, 0.003f );
                                    float otherPitch = GeometryUtil.ComputeSpeedCorrection ( OffsetHeight ( other.Position, other.HeightOffset, 1 ).Y, OffsetHeight ( otherParent.Position, otherParent.HeightOffset, 1 ).Y, otherSpan, 0.003f );

                                    Vector3 otherStart = OffsetHeight ( other.Position, other.HeightOffset, 1 );
                                    Vector3 otherEnd = OffsetHeight ( otherParent.Position, otherParent.HeightOffset, 1 );

                                    // Each corner height is interpolated linearly along the other
                                    // edge by its ground distance from other's start: start 10,
                                    // end 0, span 100 and a corner 25 away gives 10 − 10 × 0.25 =
                                    // 7.5.
                                    leftLeft.Y = otherStart.Y - (otherStart.Y - otherEnd.Y) * (GeometryUtil.ComputeDistance2D ( other.Position, leftLeft ) / otherSpan);
                                    leftRight.Y = otherStart.Y - (otherStart.Y - otherEnd.Y) * (GeometryUtil.ComputeDistance2D ( other.Position, leftRight ) / otherSpan);
                                    rightRight.Y = otherStart.Y - (otherStart.Y - otherEnd.Y) * (GeometryUtil.ComputeDistance2D ( other.Position, rightRight ) / otherSpan);
                                    rightLeft.Y = otherStart.Y - (otherStart.Y - otherEnd.Y) * (GeometryUtil.ComputeDistance2D ( other.Position, rightLeft ) / otherSpan);

                                    // Each transform applies pitch, then heading, then translation
                                    // to the corner; all four first-edge pieces share first's
                                    // pitch and bearing.
                                    entry.Transforms[0] = GeometryUtil.RotationXDegrees ( firstPitch ) * GeometryUtil.RotationYDegrees ( firstBearing ) * Matrix.CreateTranslation ( leftLeft );
                                    entry.Transforms[1] = GeometryUtil.RotationXDegrees ( firstPitch ) * GeometryUtil.RotationYDegrees ( firstBearing ) * Matrix.CreateTranslation ( leftRight );
                                    entry.Transforms[2] = GeometryUtil.RotationXDegrees ( firstPitch ) * GeometryUtil.RotationYDegrees ( firstBearing ) * Matrix.CreateTranslation ( rightRight );
                                    entry.Transforms[3] = GeometryUtil.RotationXDegrees ( firstPitch ) * GeometryUtil.RotationYDegrees ( firstBearing ) * Matrix.CreateTranslation ( rightLeft );

                                    // The other edge's pieces alternate between facing along that
                                    // edge and facing back against it, with heading minus 180 and
                                    // pitch negated; which corners get which facing swaps once the
                                    // edges cross at 90 degrees or more.
                                    if ( crossAngle < 90f ) {
                                        entry.Transforms[4] = GeometryUtil.RotationXDegrees ( otherPitch ) * GeometryUtil.RotationYDegrees ( otherBearing - 0f ) * Matrix.CreateTranslation ( rightLeft );
                                        entry.Transforms[5] = GeometryUtil.RotationXDegrees ( -otherPitch ) * GeometryUtil.RotationYDegrees ( otherBearing - 180f ) * Matrix.CreateTranslation ( leftRight );
                                        entry.Transforms[6] = GeometryUtil.RotationXDegrees ( otherPitch ) * GeometryUtil.RotationYDegrees ( otherBearing - 0f ) * Matrix.CreateTranslation ( leftLeft );
                                        entry.Transforms[7] = GeometryUtil.RotationXDegrees ( -otherPitch ) * GeometryUtil.RotationYDegrees ( otherBearing - 180f ) * Matrix.CreateTranslation ( rightRight );
                                    }
                                    else {
                                        entry.Transforms[4] = GeometryUtil.RotationXDegrees ( -otherPitch ) * GeometryUtil.RotationYDegrees ( otherBearing - 180f ) * Matrix.CreateTranslation ( leftLeft );
                                        entry.Transforms[5] = GeometryUtil.RotationXDegrees ( otherPitch ) * GeometryUtil.RotationYDegrees ( otherBearing - 0f ) * Matrix.CreateTranslation ( rightRight );
                                        entry.Transforms[6] = GeometryUtil.RotationXDegrees ( -otherPitch ) * GeometryUtil.RotationYDegrees ( otherBearing - 180f ) * Matrix.CreateTranslation ( rightLeft );
                                        entry.Transforms[7] = GeometryUtil.RotationXDegrees ( otherPitch ) * GeometryUtil.RotationYDegrees ( otherBearing - 0f ) * Matrix.CreateTranslation ( leftRight );
                                    }

                                    // The center takes the interpolated height of corner leftLeft,
                                    // so it sits on the other edge's slope instead of at first's
                                    // node height.
                                    entry.Center.Y = entry.Transforms[0].Translation.Y;

                                    // Crossings under 30 degrees are flagged shallow; IsShallow
                                    // was reset to false above, so a refreshed entry can lose the
                                    // flag.
                                    if ( entry.CrossAngle < 30f )
                                        entry.IsShallow = true;

                                    // New entries are appended and recorded by their new last
                                    // index; refreshed entries are stored back in place.
                                    if ( entryIndex == -1 ) {
                                        constraints.Add ( entry );
                                        touched.Add ( constraints.Count - 1 );
                                    }
                                    else {
                                        constraints[entryIndex] = entry;
                                        touched.Add ( entryIndex );
                                    }
                                }
                            }
                        }
                    }

                    // Runs backwards so RemoveAt shifts only entries already visited, and the
                    // indices in touched, all taken before any removal, stay valid for the lower
                    // positions still to check.
                    for ( int i = constraints.Count - 1; i >= 0; i-- ) {
                        ActorEntry existing = constraints[i];

                        if ( (existing.FirstId == node.Id || existing.SecondId == node.Id) && !touched.Contains ( i ) ) {
                            constraints.RemoveAt ( i );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shifts the node's 20 vertices along its edge by turn offsets taken from both ends, and
        /// adjusts their heights to follow the edge slope over that shift. Root nodes are left
        /// unchanged. Vertices move from wherever they are now, so repeated calls accumulate.
        /// </summary>
        private void AdjustEdgeHeights(int index) {
            Node node = nodes[index];

            if (node.ParentId > -1) {
                int parentIndex = this.FindIndexById(node.ParentId);

                Node parent = nodes[parentIndex];

                float distance = Vector3.Distance(node.Position, parent.Position);

                // Node height minus parent height, both including their height offsets; positive
                // when the node end is higher.
                float heightDelta = (node.Position.Y + node.HeightOffset) - (parent.Position.Y + parent.HeightOffset);

                // Turn offsets from the mesh builder, each reduced by 1.3, set how far the vertex
                // groups at each end move.
                float parentOffset = meshBuilder2.GetTurnOffset(parent.TurnAngle, parent.Kind) - 1.3f;
                float nodeOffset = meshBuilder2.GetTurnOffset(node.TurnAngle, node.Kind) - 1.3f;

                float bearing = GeometryUtil.ComputeBearing(node.Position, parent.Position);
                
                // Vertices 5 to 9 and 15 to 19 move by parentOffset in the direction from parent
                // toward node (bearing minus 180); vertices 0 to 4 and 10 to 14 move by nodeOffset
                // toward the parent.
                for (ushort vertex = 0; vertex < 20; vertex++) {
                    if ((vertex >= 5 && vertex <= 9) || (vertex >= 15 && vertex <= 19)) {
                        node.Vertices[vertex].Position = GeometryUtil.MoveAlongHeading(node.Vertices[vertex].Position, bearing - 180f, parentOffset);
                        // heightDelta / (distance / offset) equals heightDelta × offset /
                        // distance, the height change along the slope over the moved distance:
                        // delta 10, distance 100, offset 5 gives 0.5. Raising here and lowering
                        // below keeps both groups on the line between the two ends.
                        node.Vertices[vertex].Position.Y += heightDelta / (distance / parentOffset);
                    }
                    if ((vertex >= 0 && vertex <= 4) || (vertex >= 10 && vertex <= 14)) {
                        node.Vertices[vertex].Position = GeometryUtil.MoveAlongHeading(node.Vertices[vertex].Position, bearing, nodeOffset);
                        node.Vertices[vertex].Position.Y -= heightDelta / (distance / nodeOffset);
                    }
                }

                nodes[index] = node;
            }
        }

        /// <summary>
        /// Rebuilds derived placement for the node at index: turn angles, rotation, pitch, piece,
        /// curb mesh and, for junction nodes, the transforms of their link. A node with both a
        /// parent and a child is handled as a bend or junction. A node missing either gets
        /// placement only when Kind is 10. updateLinks enables the link-only early path for a node
        /// whose NextId is -1.
        /// </summary>
        private void UpdateNodeGeometry(int index, bool updateLinks) {
            // Refreshes TurnAngle first, because the piece lookup for ordinary nodes below reads
            // node.TurnAngle.
            this.RecomputeNodeAngle(index);

            Node node = nodes[index];

            if (node.ParentId > -1) {
                // childIndex is the first node whose ParentId is this node's id; linkIndex from
                // FindFittingIndex is used only when above -1.
                int childIndex = this.FindIndexByParentId(node.Id);
                int linkIndex = this.FindFittingIndex(node.Id);

                if (linkIndex > -1 & updateLinks) {
                    // A linked node with NextId -1 only refreshes its link and then returns
                    // without rebuilding its own geometry, whether or not the link is a merge.
                    if (node.NextId == -1) {
                        ActorState link = links[linkIndex];

                        if (!link.IsMerge) {
                            // For a non-merge link the from node's placement is refreshed before
                            // the link mesh is rebuilt.
                            this.RefreshPlacement(this.FindIndexById(link.FromId), false, false, true);

                            if (link.Variant == 0) {
                                Node fromNode = nodes[this.FindIndexById(link.FromId)];
                                Node toNode = nodes[this.FindIndexById(link.ToId)];

                                // FindGrandparentIndex yields the index of the parent of the given
                                // id, so these are the nodes each link end leads to.
                                Node fromParent = nodes[this.FindGrandparentIndex(link.FromId)];
                                Node toParent = nodes[this.FindGrandparentIndex(link.ToId)];

                                float fromBearing = GeometryUtil.ComputeBearing(fromNode.Position, fromParent.Position);
                                float toBearing = GeometryUtil.ComputeBearing(toNode.Position, toParent.Position);

                                // A negative signed difference between the two end bearings sets
                                // TurnsLeft false; zero or positive sets it true. The link mesh is
                                // then rebuilt to match.
                                if (GeometryUtil.WrapAngleDifference(fromBearing, toBearing, false) < 0f)
                                    link.TurnsLeft = false;
                                else
                                    link.TurnsLeft = true;

                                link.Mesh = meshBuilder2.BuildLinkMesh(link.Kind, false, link.Param4, link.TurnsLeft, 0f);

                                links[linkIndex] = link;
                            }
                        }

                        return;
                    }
                }

                if (childIndex > -1) {
                    // Neighbour turn angles are refreshed too, since each depends on this node's
                    // position.
                    int parentIndex = this.FindIndexById(node.ParentId);

                    this.RecomputeNodeAngle(childIndex);
                    this.RecomputeNodeAngle(parentIndex);

                    Node child = nodes[childIndex];
                    Node parent = nodes[parentIndex];

                    // All three points include their height offsets, so bearings, slopes and curb
                    // points below use offset heights.
                    Vector3 childPoint = this.OffsetHeight(child.Position, child.HeightOffset, 1);
                    Vector3 nodePoint = this.OffsetHeight(node.Position, node.HeightOffset, 1);
                    Vector3 parentPoint = this.OffsetHeight(parent.Position, parent.HeightOffset, 1);

                    float inBearing = GeometryUtil.ComputeBearing(childPoint, nodePoint);
                    float outBearing = GeometryUtil.ComputeBearing(nodePoint, parentPoint);

                    // turnAngle is the unsigned bend at this node and signedTurn keeps its
                    // direction; the sign of signedTurn chooses side offsets below.
                    float turnAngle = GeometryUtil.WrapAngleDifference(inBearing, outBearing, true);

                    float signedTurn = GeometryUtil.WrapAngleDifference(inBearing, outBearing, false);

                    // Kind 4 nodes carry no curb mesh; when they have a link, they compute the
                    // link's junction point and three transforms.
                    if (node.Kind == 4) {
                        if (linkIndex > -1) {
                            ActorState link = links[linkIndex];

                            if (link.IsMerge) {
                                // Merge links read the children of both link ends, the nodes whose
                                // ParentId is FromId or ToId; split links below read their parents
                                // instead.
                                int fromChildIndex = this.FindIndexByParentId(link.FromId);
                                int toChildIndex = this.FindIndexByParentId(link.ToId);

                                Node fromChild = nodes[fromChildIndex];
                                Node toChild = nodes[toChildIndex];

                                float fromBearing = GeometryUtil.ComputeBearing(node.Position, fromChild.Position);
                                float toBearing = GeometryUtil.ComputeBearing(node.Position, toChild.Position);

                                // Both end lines are moved 11.808001 units sideways, to sides
                                // chosen by the sign of signedTurn, and intersected to find the
                                // junction point.
                                Vector3 fromOffset = GeometryUtil.MoveAlongHeading(node.Position, fromBearing - (signedTurn > 0f ? 90 : -90), 11.808001f);
                                Vector3 toOffset = GeometryUtil.MoveAlongHeading(node.Position, toBearing + (signedTurn > 0f ? 90 : -90), 11.808001f);

                                Vector3 junctionPoint = GeometryUtil.IntersectOffsetLines(fromOffset, toOffset, fromBearing, toBearing);

                                float span = Vector3.Distance ( node.Position, fromChild.Position );
                                float junctionDistance = Vector3.Distance ( fromChild.Position, junctionPoint );

                                // For a merge, pitch runs from child toward node, and Rotation
                                // faces back along the outgoing edge (bearing minus 180).
                                node.Pitch = GeometryUtil.ComputeSpeedCorrection ( childPoint.Y, nodePoint.Y, span, 0.003f );
                                node.Rotation = GeometryUtil.ComputeBearing ( nodePoint, parentPoint ) - 180f;

                                node.Piece = meshBuilder2.GetPiece ( node.Kind, 0f, link.Variant, true );

                                // Junction height interpolates linearly between child and node
                                // heights by its distance from fromChild over span.
                                junctionPoint.Y = childPoint.Y - (childPoint.Y - nodePoint.Y) * (junctionDistance / span);

                                if ( GeometryUtil.WrapAngleDifference ( fromBearing, toBearing, false ) < 0f )
                                    link.TurnsLeft = false;
                                else
                                    link.TurnsLeft = true;

                                // The from and to bearings are swapped when the link is not
                                // flipped, or is flipped and turns left; span serves as the
                                // temporary.
                                if ( link.TurnsLeft && link.Flipped || !link.Flipped ) {
                                    span = fromBearing;

                                    fromBearing = toBearing;
                                    toBearing = span;
                                }

                                // The main piece faces from the node toward the junction point;
                                // left and right pieces use negated pitch, and their headings
                                // trade places when signedTurn is positive and the link is
                                // flipped.
                                link.MainTransform = GeometryUtil.RotationXDegrees ( node.Pitch ) * GeometryUtil.RotationYDegrees ( GeometryUtil.ComputeBearing ( node.Position, junctionPoint ) ) * Matrix.CreateTranslation ( junctionPoint );
                                link.LeftTransform = GeometryUtil.RotationXDegrees ( -node.Pitch ) * GeometryUtil.RotationYDegrees ( signedTurn > 0f && link.Flipped ? fromBearing : toBearing ) * Matrix.CreateTranslation ( junctionPoint );
                                link.RightTransform = GeometryUtil.RotationXDegrees ( -node.Pitch ) * GeometryUtil.RotationYDegrees ( signedTurn > 0f && link.Flipped ? toBearing : fromBearing ) * Matrix.CreateTranslation ( junctionPoint );
                            }
                            else {
                                // Split links read the parents of both link ends and measure
                                // everything from this node toward its parent.
                                int fromParentIndex = this.FindGrandparentIndex(link.FromId);
                                int toParentIndex = this.FindGrandparentIndex(link.ToId);

                                Node fromParent = nodes[fromParentIndex];
                                Node toParent = nodes[toParentIndex];

                                float fromBearing = GeometryUtil.ComputeBearing(node.Position, fromParent.Position);
                                float toBearing = GeometryUtil.ComputeBearing(node.Position, toParent.Position);

                                // Side offsets here use the opposite signs from the merge branch.
                                Vector3 fromOffset = GeometryUtil.MoveAlongHeading ( node.Position, fromBearing + (signedTurn > 0f ? 90 : -90), 11.808001f);
                                Vector3 toOffset = GeometryUtil.MoveAlongHeading(node.Position, toBearing - (signedTurn > 0f ? 90 : -90), 11.808001f);

                                Vector3 junctionPoint = GeometryUtil.IntersectOffsetLines ( fromOffset, toOffset, fromBearing, toBearing );

                                float span = Vector3.Distance ( node.Position, parent.Position );
                                float junctionDistance = Vector3.Distance ( node.Position, junctionPoint );

                                // Pitch follows the edge from node to parent, and Rotation takes
                                // the incoming bearing from child to node.
                                node.Pitch = GeometryUtil.ComputeSpeedCorrection ( nodePoint.Y, parentPoint.Y, span, 0.003f );
                                node.Rotation = GeometryUtil.ComputeBearing ( childPoint, nodePoint );

                                node.Piece = meshBuilder2.GetPiece ( node.Kind, 0f, link.Variant, false );

                                junctionPoint.Y = nodePoint.Y - (nodePoint.Y - parentPoint.Y) * (junctionDistance / span);

                                if ( GeometryUtil.WrapAngleDifference ( fromBearing, toBearing, false ) < 0f )
                                    link.TurnsLeft = false;
                                else
                                    link.TurnsLeft = true;

                                // Here the bearings are swapped whenever the link is flipped.
                                if ( link.TurnsLeft && link.Flipped || link.Flipped ) {
                                    span = fromBearing;

                                    fromBearing = toBearing;
                                    toBearing = span;
                                }

                                // All three split transforms share the node's pitch; left and
                                // right face along the possibly swapped from and to bearings.
                                link.MainTransform = GeometryUtil.RotationXDegrees ( node.Pitch ) * GeometryUtil.RotationYDegrees ( GeometryUtil.ComputeBearing ( node.Position, junctionPoint ) ) * Matrix.CreateTranslation ( junctionPoint );
                                link.LeftTransform = GeometryUtil.RotationXDegrees ( node.Pitch ) * GeometryUtil.RotationYDegrees ( fromBearing ) * Matrix.CreateTranslation ( junctionPoint );
                                link.RightTransform = GeometryUtil.RotationXDegrees ( node.Pitch ) * GeometryUtil.RotationYDegrees ( toBearing ) * Matrix.CreateTranslation ( junctionPoint );
                            }

                            links[linkIndex] = link;
                        }

                        // Junction nodes end with empty curb arrays, linked or not.
                        node.CurbVertices = new VertexPositionNormalTexture[0];
                        node.CurbIndices = new int[0];
                    }
                    else {
                        // midBearing, the average of the in and out bearings, orients the child's
                        // curb points; curveOffset comes from the mesh builder for this turn and
                        // kind.
                        float midBearing = GeometryUtil.AverageAngle ( inBearing, outBearing );
                        float curveOffset = meshBuilder2.GetTurnOffset ( turnAngle, node.Kind );

                        ushort segments = 2;

                        // Kinds 5 and 8 face along the outgoing edge. Other kinds take outBearing
                        // − turnAngle/2 + 180 for a negative signed turn, otherwise outBearing +
                        // turnAngle/2.
                        if (node.Kind == 5 || node.Kind == 8)
                            node.Rotation = outBearing;
                        else {
                            if ( GeometryUtil.WrapAngleDifference ( inBearing, outBearing, false ) < 0f )
                                node.Rotation = outBearing - turnAngle / 2f + 180f;
                            else
                                node.Rotation = outBearing + turnAngle / 2f;
                        }

                        // Kinds 2, 3, 5 and 8 take a slope from node to parent with factor
                        // 0.0003f; all other kinds are flat.
                        if ( node.Kind == 2 || node.Kind == 3 || node.Kind == 5 || node.Kind == 8 )
                            node.Pitch = GeometryUtil.ComputeSpeedCorrection ( nodePoint.Y, parentPoint.Y, Vector3.Distance ( nodePoint, parentPoint ), 0.0003f );
                        else
                            node.Pitch = 0f;

                        // Kinds 2 and 3 choose their piece by the signed turn, other kinds by the
                        // unsigned TurnAngle refreshed at the start.
                        if ( node.Kind == 2 || node.Kind == 3 )
                            node.Piece = meshBuilder2.GetPiece ( node.Kind, signedTurn, 0, false );
                        else
                            node.Piece = meshBuilder2.GetPiece ( node.Kind, node.TurnAngle, 0, false );

                        // Curb resolution grows with the bend: under 3 degrees there is no curb,
                        // then 3, 7, 9 or 11 points per side; a 10-degree turn gives 7.
                        if ( turnAngle < 3f )
                            segments = 0;
                        else if ( turnAngle < 7.5f )
                            segments = 3;
                        else if ( turnAngle < 12.5f )
                            segments = 7;
                        else if ( turnAngle < 20f )
                            segments = 9;
                        else
                            segments = 11;

                        // Kinds 2 and 3 always face outBearing and get no curb, overriding both
                        // values set above.
                        if ( node.Kind == 2 || node.Kind == 3 ) {
                            node.Rotation = outBearing;
                            segments = 0;
                        }

                        // Curb guide points lie 11.8 units either side of the node, the child and
                        // the parent; the node pair uses inBearing, the child pair midBearing and
                        // the parent pair outBearing.
                        Vector3 nodeLeft = GeometryUtil.MoveAlongHeading(nodePoint, inBearing + 90f, 11.8f);
                        Vector3 nodeRight = GeometryUtil.MoveAlongHeading(nodePoint, inBearing - 90f, 11.8f);

                        Vector3 childLeft = GeometryUtil.MoveAlongHeading(childPoint, midBearing + 90f, 11.8f);
                        Vector3 childRight = GeometryUtil.MoveAlongHeading(childPoint, midBearing - 90f, 11.8f);

                        Vector3 parentLeft = GeometryUtil.MoveAlongHeading(parentPoint, outBearing + 90f, 11.8f);
                        Vector3 parentRight = GeometryUtil.MoveAlongHeading(parentPoint, outBearing - 90f, 11.8f);

                        if ( segments > 0 ) {
                            // One curve per side, left then right; the array sizes below take each
                            // curve to hold exactly segments points.
                            Vector3[][] curves = new Vector3[][] { meshBuilder2.BuildCurvePoints ( out Vector3[] leftControl, nodeLeft, childLeft, parentLeft, segments, turnAngle, inBearing, outBearing, curveOffset, true ), meshBuilder2.BuildCurvePoints ( out Vector3[] rightControl, nodeRight, childRight, parentRight, segments, turnAngle, inBearing, outBearing, curveOffset, false ) };

                            // Each curve point gets 5 profile corners, left curve first: segments
                            // 3 gives 30 vertices, with the right side starting at 15. Indices per
                            // side are segments − 1 gaps of 4 quads of 6 indices, plus 24 for four
                            // end caps, so segments 3 gives 2×24×2 + 24 = 120.
                            node.CurbVertices = new VertexPositionNormalTexture[segments * 5 * 2];
                            node.CurbIndices = new int[(segments - 1) * 24 * 2 + 24];

                            Matrix rotation = GeometryUtil.EulerRotationOrdered(new Vector3(0f, inBearing, 0f), false);
                            Vector3 direction = Vector3.Transform(Vector3.Forward, rotation);
                            Vector3 previous = Vector3.Zero;

                            // Curb cross-section, 0.84 wide, from 0.3 below to 0.9 above the curve
                            // point; the first corner is repeated at the end so consecutive
                            // corners close the loop into four faces.
                            Vector2[] profile = { new Vector2(-0.42f, -0.3f), new Vector2(-0.42f, 0.9f), new Vector2(0.42f, 0.9f), new Vector2(0.42f, -0.3f), new Vector2(-0.42f, -0.3f) };

                            int cursor = 0;

                            // Each point faces inBearing at the first point, the bearing from the
                            // previous point at middle points, and outBearing at the last; facing
                            // is reset to inBearing before the second side.
                            for (ushort side = 0; side < curves.Count(); side++) {
                                for (ushort point = 0; point < curves[side].Count(); point++) {
                                    if (point == curves[side].Count() - 1) {
                                        rotation = GeometryUtil.EulerRotationOrdered(new Vector3(0f, outBearing, 0f), false);
                                        direction = Vector3.Transform(Vector3.Forward, rotation);
                                    }
                                    else if (point > 0) {
                                        rotation = GeometryUtil.EulerRotationOrdered(new Vector3(0f, GeometryUtil.ComputeBearing(previous, curves[side][point]), 0f), false);
                                        direction = Vector3.Transform(Vector3.Forward, rotation);
                                    }

                                    previous = curves[side][point];

                                    direction.Normalize();

                                    for (ushort corner = 0; corner < profile.Count(); corner++) {
                                        // The cross of travel direction with Up is horizontal and
                                        // perpendicular to travel, so profile X sets the sideways
                                        // offset and profile Y is added to height. Normals are all
                                        // Up and texture coordinates fixed at 0.5.
                                        Vector3 vertexPosition = curves[side][point] - Vector3.Cross(direction, Vector3.Up) * profile[corner].X;
                                        vertexPosition.Y += profile[corner].Y;

                                        node.CurbVertices[cursor++] = new VertexPositionNormalTexture(vertexPosition, Vector3.Up, new Vector2(0.5f));
                                    }
                                }

                                rotation = GeometryUtil.EulerRotationOrdered(new Vector3(0f, inBearing, 0f), false);
                                direction = Vector3.Transform(Vector3.Forward, rotation);
                            }

                            // The upper corners, profile indices 1 and 2, of each side's first and
                            // last ring are pulled one unit: first rings along inBearing, last
                            // rings back against outBearing. segments*5 − 5 starts the left side's
                            // last ring, segments*5 the right side's first ring.
                            node.CurbVertices[1].Position = GeometryUtil.MoveAlongHeading(node.CurbVertices[1].Position, inBearing, 1f);
                            node.CurbVertices[2].Position = GeometryUtil.MoveAlongHeading(node.CurbVertices[2].Position, inBearing, 1f);

                            node.CurbVertices[segments * 5 - 3].Position = GeometryUtil.MoveAlongHeading(node.CurbVertices[segments * 5 - 3].Position, outBearing, -1f);
                            node.CurbVertices[segments * 5 - 4].Position = GeometryUtil.MoveAlongHeading(node.CurbVertices[segments * 5 - 4].Position, outBearing, -1f);

                            node.CurbVertices[segments * 5 + 1].Position = GeometryUtil.MoveAlongHeading(node.CurbVertices[segments * 5 + 1].Position, inBearing, 1f);
                            node.CurbVertices[segments * 5 + 2].Position = GeometryUtil.MoveAlongHeading(node.CurbVertices[segments * 5 + 2].Position, inBearing, 1f);

                            node.CurbVertices[node.CurbVertices.Count() - 3].Position = GeometryUtil.MoveAlongHeading(node.CurbVertices[node.CurbVertices.Count() - 3].Position, outBearing, -1f);
                            node.CurbVertices[node.CurbVertices.Count() - 4].Position = GeometryUtil.MoveAlongHeading(node.CurbVertices[node.CurbVertices.Count() - 4].Position, outBearing, -1f);

                            cursor = 0;

                            ushort step = 0;
                            int baseIndex = 0;

                            ushort stride = 8;
                            ushort ringSize = 4;

                            for (ushort side = 0; side < curves.Count(); side++) {
                                for (ushort point = 0; point < curves[side].Count() - 1; point++) {
                                    step = 0;
                                    // baseIndex is the first vertex of the ring at this point on
                                    // this side; stride − (stride − step) reduces to step, the
                                    // current profile corner.
                                    baseIndex = point * profile.Count() + side * profile.Count() * segments;

                                    for ( ushort corner = 0; corner < profile.Count() - 1; corner++ ) {
                                        // Each quad joins corners step and step+1 of this ring to
                                        // the same corners of the next ring, ringSize + 1 = 5
                                        // vertices further on: base 0, step 0 gives triangles
                                        // 0,1,5 and 5,1,6.
                                        node.CurbIndices[cursor++] = (int)(baseIndex + stride - (stride - step));
                                        node.CurbIndices[cursor++] = (int)(baseIndex + stride - (stride - step) + 1);
                                        node.CurbIndices[cursor++] = (int)(baseIndex + stride - (stride - step) + ringSize + 1);
                                        node.CurbIndices[cursor++] = (int)(baseIndex + stride - (stride - step) + ringSize + 1);
                                        node.CurbIndices[cursor++] = (int)(baseIndex + stride - (stride - step) + 1);
                                        node.CurbIndices[cursor++] = (int)(baseIndex + stride - (stride - step) + ringSize + 2);
                                        step++;
                                    }
                                }
                            }

                            int lastVertex = node.CurbVertices.Count() - 1;

                            // Four end caps of two triangles each close the curbs: left first
                            // ring, right last ring, right first ring, then left last ring, whose
                            // final vertex is segments*5 − 1.
                            node.CurbIndices[cursor++] = 3;
                            node.CurbIndices[cursor++] = 1;
                            node.CurbIndices[cursor++] = 0;
                            node.CurbIndices[cursor++] = 2;
                            node.CurbIndices[cursor++] = 1;
                            node.CurbIndices[cursor++] = 3;

                            // lastVertex is the repeated corner closing a ring, so lastVertex − 3
                            // through lastVertex are that ring's corners 1 to 4.
                            node.CurbIndices[cursor++] = lastVertex - 3;
                            node.CurbIndices[cursor++] = lastVertex - 1;
                            node.CurbIndices[cursor++] = lastVertex;
                            node.CurbIndices[cursor++] = lastVertex - 2;
                            node.CurbIndices[cursor++] = lastVertex - 1;
                            node.CurbIndices[cursor++] = lastVertex - 3;

                            node.CurbIndices[cursor++] = segments * 5 + 3;
                            node.CurbIndices[cursor++] = segments * 5 + 1;
                            node.CurbIndices[cursor++] = segments * 5 + 0;
                            node.CurbIndices[cursor++] = segments * 5 + 2;
                            node.CurbIndices[cursor++] = segments * 5 + 1;
                            node.CurbIndices[cursor++] = segments * 5 + 3;

                            lastVertex = segments * 5 - 1;

                            node.CurbIndices[cursor++] = lastVertex - 3;
                            node.CurbIndices[cursor++] = lastVertex - 1;
                            node.CurbIndices[cursor++] = lastVertex;
                            node.CurbIndices[cursor++] = lastVertex - 2;
                            node.CurbIndices[cursor++] = lastVertex - 1;
                            node.CurbIndices[cursor++] = lastVertex - 3;
                        }
                        else {
                            node.CurbVertices = new VertexPositionNormalTexture[0];
                            node.CurbIndices = new int[0];
                        }
                    }

                    // Stored back for every node with both a parent and a child, junction or not.
                    nodes[index] = node;
                }
                else if (node.Kind == 10) {
                    Node parent = nodes[this.FindIndexById(node.ParentId)];

                    node.Piece = meshBuilder2.GetPiece ( node.Kind, 0f, 0, false );
                    node.Rotation = GeometryUtil.ComputeBearing ( parent.Position, node.Position );
                    node.Pitch = GeometryUtil.ComputeSpeedCorrectionVector ( OffsetHeight ( parent.Position, parent.HeightOffset, 1 ), OffsetHeight ( node.Position, node.HeightOffset, 1 ), 0.003f );

                    nodes[index] = node;
                }
            }
            else if (node.Kind == 10) {
                int childIndex = this.FindIndexByParentId(node.Id);

                if (childIndex > -1) {
                    Node child = nodes[childIndex];

                    node.Piece = meshBuilder2.GetPiece(node.Kind, 0f, 0, false);
                    node.Rotation = GeometryUtil.ComputeBearing(child.Position, node.Position);
                    node.Pitch = GeometryUtil.ComputeSpeedCorrectionVector(OffsetHeight(child.Position, child.HeightOffset, 1), OffsetHeight(node.Position, node.HeightOffset, 1), 0.003f);

                    nodes[index] = node;
                }
            }
        }

        /// <summary>
        /// Stores the unsigned bend at a node between the edge from its first child and the edge to
        /// its parent, using offset heights. Root nodes get 0, and a node with a parent but no
        /// child keeps its previous TurnAngle.
        /// </summary>
        private void RecomputeNodeAngle(int index) {
            Node node = nodes[index];

            if ( node.ParentId > -1 ) {
                int childIndex = this.FindIndexByParentId ( node.Id );

                if ( childIndex > -1 ) {
                    int parentIndex = this.FindIndexById ( node.ParentId );

                    Node child = nodes[childIndex];
                    Node parent = nodes[parentIndex];

                    Vector3 childPoint = this.OffsetHeight ( child.Position, child.HeightOffset, 1 );
                    Vector3 nodePoint = this.OffsetHeight ( node.Position, node.HeightOffset, 1 );
                    Vector3 parentPoint = this.OffsetHeight ( parent.Position, parent.HeightOffset, 1 );

                    float inBearing = GeometryUtil.ComputeBearing ( childPoint, nodePoint );
                    float outBearing = GeometryUtil.ComputeBearing ( nodePoint, parentPoint );

                    node.TurnAngle = GeometryUtil.WrapAngleDifference ( inBearing, outBearing, true );
                }
            }
            else
                node.TurnAngle = 0f;

            nodes[index] = node;
        }

        /// <summary>
        /// Linear scan returning the first index whose Id matches, or -1; callers that index nodes
        /// with the result need the id to be present.
        /// </summary>
        private int FindIndexById(int id) {
            for (int i = 0; i < nodes.Count; i++) {
                Node candidate = nodes[i];

                if (candidate.Id == id)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns the first node whose ParentId matches, the first child of that id, or -1; any
        /// further children are not found.
        /// </summary>
        private int FindIndexByParentId(int parentId) {
            for (int i = 0; i < nodes.Count; i++) {
                Node candidate = nodes[i];

                if (candidate.ParentId == parentId)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns the smallest id no node uses, counting up from 0; an empty list gives 0. When an
        /// increment lands on skip, the candidate steps once more. Each candidate costs a full scan
        /// of nodes.
        /// </summary>
        private int FindFreeId(int skip = -1) {
            if (nodes.Count == 0)
                return 0;

            int candidate = 0;

            bool taken = false;

            while (true) {
                for (int i = 0; i < nodes.Count; i++) {
                    Node existing = nodes[i];

                    if (existing.Id == candidate)
                        taken = true;
                }

                // taken is cleared before the next candidate so each id is judged only by its own
                // scan.
                if (taken) {
                    taken = false;
                    candidate++;

                    if (candidate == skip)
                        candidate++;
                }
                else
                    return candidate;
            }
        }

        /// <summary>
        /// Returns the index of the parent of the node with the given id, or -1 when that node is a
        /// root; the id itself must be present, as its index is used directly.
        /// </summary>
        private int FindGrandparentIndex(int id) {
            int index = this.FindIndexById(id);

            Node node = nodes[index];

            if (node.ParentId == -1)
                return -1;

            return this.FindIndexById(node.ParentId);
        }

        /// <summary>
        /// Returns true when the node at index has a child that itself has a child, following the
        /// first children found by FindIndexByParentId; with no child, index stays -1 and the
        /// result is false.
        /// </summary>
        private bool HasGrandparent(int index) {
            Node node = nodes[index];

            index = this.FindIndexByParentId(node.Id);

            if (index > -1) {
                node = nodes[index];

                index = this.FindIndexByParentId(node.Id);
            }

            if (index == -1)
                return false;

            return true;
        }
    }
}
