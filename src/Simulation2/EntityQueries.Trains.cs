/*
 * Queries and updates trains on a track graph held in `heights`, where each node's Id names the
 * node that follows. `platforms` entries act as switches that join a base node (StartIndex) to a
 * branch node (Id), and their IsVisible flag chooses the route. Navigation helpers walk this graph
 * forward (GetNextNode, GetNodeInfo) or backward (FindNodeIndex), and the setters TrySetSwitch and
 * TryToggleSwitch change IsVisible and claim switches for a control id. ResolveRoute rebuilds
 * block occupancy from scratch: it clears every segment, then lets each train reserve blocks
 * through TryRouteTrain and ReserveBlock, which can also move junction signals. ScanObjectsAhead
 * looks for lane sensors on up to three nodes and answers with a two-element code, while
 * ActivateTrackObject records the object last acted on so the scan can skip it; UpdateTrains draws
 * the moving parts and fading lights of visible trains, and DescribeTrains dumps every train
 * record as text.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
namespace Simulation2
{
    internal partial class EntityQueries
    {
        /// <summary>
        /// Builds one text block per train by concatenating its record fields with separators from
        /// the string table, closing each block with Text343; with no trains the result is just the
        /// initial Text48 value. For each train, the lights2 entry whose Title and Description
        /// equal the record's Owner and Name supplies the current stop, the final stop and the
        /// distance to the current stop. The record's Level is the index into that entry's Starts
        /// and into History.
        /// </summary>
        public string DescribeTrains()
        {
            string text = Resources.StringTable.Text48();
            for (int i = 0; i < this.trains.Count; i++)
            {
                EntityQueries.EntityRecord record = this.trains[i];
                // Defaults kept when no lights2 entry matches the train: a distance of 0 and both
                // stop texts left at the Text48 value.
                float distance = 0f;
                string currentStop = Resources.StringTable.Text48();
                string lastStop = Resources.StringTable.Text48();
                // The loop does not stop at the first match, so when several lights2 entries share
                // the same Title and Description, the last one decides the values.
                for (int j = 0; j < this.lights2.Count; j++)
                {
                    if (this.lights2[j].Title == record.Owner && this.lights2[j].Description == record.Name)
                    {
                        // The distance runs from the centre of the train's trigger bounds to the
                        // station position of Starts[Level], so Level must be a valid index into
                        // that entry's Starts or the indexing throws.
                        distance = Vector3.Distance(record.TriggerBounds.Center, this.carModel.GetStationPosition(this.lights2[j].Starts[record.Level], 2, false));
                        // Scales the distance down by 40 and rounds it to a whole number.
                        // Math.Round without a mode rounds halves to even: 1000 becomes 25, 1020
                        // (25.5) becomes 26 and 1060 (26.5) also becomes 26.
                        distance = (float)Math.Round((double)(distance / 40f), 0);
                        // The final stop is the last element of Starts, so an entry with an empty
                        // Starts array throws here. Its label gets the LookupString2083 prefix,
                        // while the current stop label on the next line has none.
                        lastStop = Resources.StringTable.LookupString2083() + this.carModel.GetRecordLabel(this.lights2[j].Starts[this.lights2[j].Starts.Length - 1], 2);
                        currentStop = this.carModel.GetRecordLabel(this.lights2[j].Starts[record.Level], 2);
                    }
                }
                // string.Concat over objects calls ToString on each part, so numbers and enums
                // appear in their default form for the current culture. LastSeen and the History
                // entries use the LookupString2086 format, and a null History shows the Text48
                // value in both places. Weight / 11f keeps the fraction: 27 gives 2.45, rounded to
                // 2, and 60.5 gives 5.5, rounded to even 6. Flags / 11u is unsigned integer
                // division done before Math.Round, so 27 already gives 2.
                text = string.Concat(new object[]
                {
                    text,
                    record.Kind,
                    Resources.StringTable.LookupString1301(),
                    record.Owner,
                    Resources.StringTable.Text249(),
                    record.Name,
                    Resources.StringTable.LookupString1275(),
                    record.LastSeen.ToString(Resources.StringTable.LookupString2086()),
                    Resources.StringTable.LookupString1275(),
                    record.IsVerified.ToString(),
                    Resources.StringTable.LookupString1275(),
                    record.Order,
                    Resources.StringTable.LookupString3316(),
                    currentStop,
                    Resources.StringTable.LookupString1236(),
                    (record.History != null) ? record.History[record.Level].ToString(Resources.StringTable.LookupString2086()) : Resources.StringTable.Text48(),
                    Resources.StringTable.LookupString3317(),
                    lastStop,
                    Resources.StringTable.LookupString1236(),
                    (record.History != null) ? record.History[record.History.Length - 1].ToString(Resources.StringTable.LookupString2086()) : Resources.StringTable.Text48(),
                    Resources.StringTable.LookupString3318(),
                    Math.Round((double)(record.Weight / 11f), 0),
                    Resources.StringTable.LookupString3319(),
                    Math.Round((double)(record.Flags / 11u), 0),
                    Resources.StringTable.LookupString3319(),
                    record.IsDeleted.ToString(),
                    Resources.StringTable.LookupString1301(),
                    record.Health,
                    Resources.StringTable.LookupString3320(),
                    Math.Round((double)(distance / 40f), 0),
                    Resources.StringTable.LookupString3321(),
                    record.Label,
                    Resources.StringTable.LookupString1953(),
                    Math.Round((double)(record.Damage / 40f), 0),
                    Resources.StringTable.LookupString3322(),
                    record.Slot,
                    Resources.StringTable.LookupString3323(),
                    record.Speed,
                    Resources.StringTable.Text343()
                });
            }
            return text;
        }
        /// <summary>
        /// Frees every segment whose Count holds this train's Kind, then claims a block again
        /// starting from firstNode. Only when that first ReserveBlock call returns false is
        /// secondNode tried, with lastSegment set. ReserveBlock returns true only when the node's
        /// segment links through Level to a segment that is already claimed, so a true result
        /// leaves the second node unreserved.
        /// </summary>
        private bool TryRouteTrain(int trainIndex, int firstNode, int secondNode)
        {
            for (int l = 0; l < this.segments.Length; l++)
            {
                if (this.segments[l].Count == this.trains[trainIndex].Kind)
                {
                    // -2 is the unclaimed value that ResolveRoute also writes and that
                    // ReserveBlock tests with Count > -2; clearing Visible undoes the mark
                    // ReserveBlock sets for the last node of a segment.
                    this.segments[l].Count = -2;
                    this.segments[l].Visible = false;
                }
            }
            bool flag = this.ReserveBlock(firstNode, this.trains[trainIndex].Kind, false);
            if (!flag)
            {
                flag = this.ReserveBlock(secondNode, this.trains[trainIndex].Kind, true);
            }
            return flag;
        }
        /// <summary>
        /// Answers from the first segment whose Indices contain the node, returning that segment's
        /// Hidden flag; a node outside every segment counts as free. Hidden is set true for all
        /// segments by ResolveRoute and cleared by ReserveBlock for segments sharing a Priority
        /// with a blocked one, so the answer reflects the last ResolveRoute pass.
        /// </summary>
        public bool IsNodeFree(int node)
        {
            for (int j = 0; j < this.segments.Length; j++)
            {
                if (this.segments[j].Indices.Contains(node))
                {
                    return this.segments[j].Hidden;
                }
            }
            return true;
        }
        /// <summary>
        /// Recomputes block occupancy from nothing and then reports the junction for a node. Each
        /// train with Kind &gt; -1 reserves blocks, using its Slot as first node and Team as
        /// second. Reservation reads claims made earlier in the same pass, so trains listed earlier
        /// get their blocks first. Finally, segments containing node are checked in order, and the
        /// KindA of the first junction whose Group equals such a segment's index is returned; 0
        /// comes back when no segment or junction matches.
        /// </summary>
        public int ResolveRoute(int node)
        {
            for (int j = 0; j < this.segments.Length; j++)
            {
                // Resetting first makes this pass independent of earlier ones: every block starts
                // hidden and unclaimed before any train claims again.
                this.segments[j].Hidden = true;
                this.segments[j].Count = -2;
            }
            for (int k = 0; k < this.trains.Count; k++)
            {
                // IsLoaded is set on every train, including those with a negative Kind that are
                // not routed.
                this.trains[k].IsLoaded = true;
                if (this.trains[k].Kind > -1)
                {
                    // The bool from TryRouteTrain is discarded; only its effects on segments and
                    // junction signals matter here.
                    this.TryRouteTrain(k, this.trains[k].Slot, this.trains[k].Team);
                }
            }
            for (int l = 0; l < this.segments.Length; l++)
            {
                for (int m = 0; m < this.segments[l].Indices.Length; m++)
                {
                    if (this.segments[l].Indices[m] == node)
                    {
                        for (int n = 0; n < this.junctionNodes.Length; n++)
                        {
                            if (this.junctionNodes[n].Group == l)
                            {
                                return this.junctionNodes[n].KindA;
                            }
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Counts trains whose Slot or Team lies in the segment's Indices. A train with both nodes
        /// in the segment is counted once, so two such trains give 2, not 4.
        /// </summary>
        private int CountTrainsInBlock(int segment)
        {
            int count = 0;
            for (int j = 0; j < this.trains.Count; j++)
            {
                if (this.segments[segment].Indices.Contains(this.trains[j].Slot) || this.segments[segment].Indices.Contains(this.trains[j].Team))
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// Works on the first segment, in array order, whose Indices contain node; a node in no
        /// segment returns false and changes nothing. When that segment links through Level to an
        /// already claimed segment (Count &gt; -2), a train (trainKind &gt; -1) gets true with no
        /// changes. A negative trainKind instead clears Hidden on every segment with the same
        /// Priority and gets false. Otherwise the segment is claimed for trainKind, after its
        /// locked junctions have had the chance to return to AlignCenter, and false is returned.
        /// </summary>
        private bool ReserveBlock(int node, int trainKind, bool lastSegment)
        {
            for (int l = 0; l < this.segments.Length; l++)
            {
                for (int m = 0; m < this.segments[l].Indices.Length; m++)
                {
                    if (this.segments[l].Indices[m] == node)
                    {
                        // Level is used as a segment index here, so any value above -1 must lie
                        // within segments; -1 and below mean there is no linked segment to test.
                        if (this.segments[l].Level > -1 && this.segments[this.segments[l].Level].Count > -2)
                        {
                            if (trainKind > -1)
                            {
                                return true;
                            }
                            for (int n = 0; n < this.segments.Length; n++)
                            {
                                if (this.segments[l].Priority == this.segments[n].Priority)
                                {
                                    this.segments[n].Hidden = false;
                                }
                            }
                            return false;
                        }
                        else
                        {
                            // While the segment is Locked, only junctions whose Group is this
                            // segment and whose State is 0 are considered, and the lock is
                            // released by the check further down.
                            if (this.segments[l].Locked)
                            {
                                for (int o = 0; o < this.junctionNodes.Length; o++)
                                {
                                    if (this.junctionNodes[o].Group == l && this.junctionNodes[o].State == 0)
                                    {
                                        // A junction at AlignLeft is recentred without further
                                        // conditions.
                                        if (this.junctionNodes[o].GetState() == Alignment.AlignLeft)
                                        {
                                            this.SetJunctionSignal(o, Alignment.AlignCenter);
                                        }
                                        else
                                        {
                                            // A junction at AlignRight is recentred when two or
                                            // more trains have Slot or Team in this segment,
                                            // counted the same way as CountTrainsInBlock. With
                                            // fewer trains, it is recentred only when no train's
                                            // Slot equals the junction's KindA or KindB. Example:
                                            // a single train in the block whose Slot equals KindB
                                            // keeps the junction at AlignRight.
                                            if (this.junctionNodes[o].GetState() == Alignment.AlignRight)
                                            {
                                                int count = 0;
                                                for (int p = 0; p < this.trains.Count; p++)
                                                {
                                                    if (this.segments[l].Indices.Contains(this.trains[p].Slot) || this.segments[l].Indices.Contains(this.trains[p].Team))
                                                    {
                                                        count++;
                                                    }
                                                }
                                                if (count >= 2)
                                                {
                                                    this.SetJunctionSignal(o, Alignment.AlignCenter);
                                                }
                                                else
                                                {
                                                    count = 0;
                                                    for (int q = 0; q < this.trains.Count; q++)
                                                    {
                                                        // The break stops at the first train found, so count
                                                        // here is only 0 or 1 and acts as a found flag.
                                                        if (this.junctionNodes[o].KindA == this.trains[q].Slot || this.junctionNodes[o].KindB == this.trains[q].Slot)
                                                        {
                                                            count++;
                                                            break;
                                                        }
                                                    }
                                                    if (count == 0)
                                                    {
                                                        this.SetJunctionSignal(o, Alignment.AlignCenter);
                                                    }
                                                }
                                            }
                                        }
                                        // Tested after the adjustments above, so the lock is
                                        // released whenever the junction's state reads AlignCenter
                                        // at this point; a junction still at AlignRight keeps the
                                        // segment Locked.
                                        if (this.junctionNodes[o].GetState() == Alignment.AlignCenter)
                                        {
                                            this.segments[l].Locked = false;
                                        }
                                    }
                                }
                            }
                            // Visible is set only when reserving for the second node (lastSegment)
                            // and that node is the last entry of the segment's Indices; m is the
                            // position where node was found.
                            if (lastSegment && m == this.segments[l].Indices.Length - 1)
                            {
                                this.segments[l].Visible = true;
                            }
                            // The claim is written even if the segment is still Locked, and every
                            // path that claims returns false.
                            this.segments[l].Count = trainKind;
                            return false;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Splits mode into a switch mode for a first TrySetSwitch call and decides whether a
        /// second call with limitniTest follows. Modes 0 and 1 pass through unchanged, 2 and 3 lose
        /// 2, and 4 or more lose 4. For a mode above 1, the second call uses switch mode 1 for
        /// modes 4 and 5 and 0 otherwise. Example: mode 5 runs TrySetSwitch with 1, then with 1
        /// again under limitniTest; mode 3 runs it with 1, then 0. The last call's result is
        /// returned.
        /// </summary>
        private int TraceSignalAhead(int mode, int node, int controlId, Vector3 position)
        {
            int switchMode = mode;
            if (mode >= 4)
            {
                switchMode -= 4;
            }
            else
            {
                if (mode >= 2)
                {
                    switchMode -= 2;
                }
            }
            int result = this.TrySetSwitch(node, controlId, position, switchMode, true, false);
            // A first result of 4, which TrySetSwitch gives when the switch's PrimitiveCount is
            // neither -2 nor controlId, skips the second call.
            if (mode > 1 && result != 4)
            {
                switchMode = 0;
                if (mode == 4 || mode == 5)
                {
                    switchMode = 1;
                }
                result = this.TrySetSwitch(node, controlId, position, switchMode, true, true);
            }
            return result;
        }
        /// <summary>
        /// Places the sensor zone of a group at the point on a node's curve nearest the group's
        /// anchor zone. Among zones whose Parent equals group, the last Closed one becomes the
        /// anchor and the last open one with Radius 0 becomes the sensor. When none match, zones[0]
        /// serves as both and is the entry overwritten. The sensor then receives the node, the
        /// progress found and values derived from the node's Length.
        /// </summary>
        public void AlignSensorToTrain(int node, int group)
        {
            Vector3 startPos = this.GetNodePosition(node, 0f);
            EntityQueries.Zone anchor = this.zones[0];
            EntityQueries.Zone sensorZone = this.zones[0];
            int zoneIndex = 0;
            for (int k = 0; k < this.zones.Count; k++)
            {
                EntityQueries.Zone zone = this.zones[k];
                if (zone.Parent == group)
                {
                    if (zone.Closed)
                    {
                        anchor = zone;
                    }
                    else
                    {
                        if (zone.Radius == 0f)
                        {
                            sensorZone = zone;
                            zoneIndex = k;
                        }
                    }
                }
            }
            // Steps through the node's curve in increments of 0.005 until the distance to the
            // anchor's Normal grows, so progress ends on the first sample past the closest one.
            // Example: distances 50, 30 and 40 at 0, 0.005 and 0.010 stop the loop with progress
            // 0.010. Progress has no upper bound of 1; the loop ends only when the distance starts
            // to increase.
            float progress = 0f;
            float previousDistance = 10000f;
            float distance;
            while (true)
            {
                distance = Vector3.Distance(startPos, anchor.Normal);
                if (distance > previousDistance)
                {
                    break;
                }
                progress += 0.005f;
                startPos = this.GetNodePosition(node, progress);
                previousDistance = distance;
            }
            // With the third argument true, GetNodeInfo returns the node's own Length and Speed
            // without walking the graph; only Length (info[1]) is used.
            float[] info = this.GetNodeInfo(node, true, true);
            // Left is the reciprocal of Length divided by 1.2: a Length of 50 gives 1 / 50 / 1.2,
            // about 0.0167. A Length of 0 yields infinity rather than an exception, since the
            // arithmetic is floating point.
            sensorZone.Left = 1f / info[1] / 1.2f;
            sensorZone.Top = info[1];
            sensorZone.Steps = node;
            sensorZone.Pitch = progress;
            this.zones[zoneIndex] = sensorZone;
        }
        /// <summary>
        /// Returns true as soon as any zone satisfies the filter's MatchesIndexedValue predicate
        /// for some position in array; an empty array gives false. The filter carries the table
        /// (Values = array, Count = currentNodeId) and the current Index. The for statement
        /// advances Index itself, so the predicate sees each position in turn.
        /// </summary>
        public bool IsRouteOccupied(int[] array, int currentNodeId)
        {
            EntityQueries.IndexTable table = new EntityQueries.IndexTable();
            table.Count = currentNodeId;
            table.Values = array;
            EntityQueries.IndexFilter filter = new EntityQueries.IndexFilter();
            filter.Table = table;
            for (filter.Index = 0; filter.Index < filter.Table.Values.Length; filter.Index++)
            {
                if (this.zones.FindIndex(new Predicate<EntityQueries.Zone>(filter.MatchesIndexedValue)) > -1)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Acts on the track object at lane i according to its Type and returns that Type. Type 6
        /// flips the Armed flag of crossing Layer unless that crossing has Triggered, type 8 calls
        /// SetPhase(1), and type 10 reports a checkpoint to the clock and returns early. All types
        /// other than 10 then store i in activeStateCode, which ScanObjectsAhead compares against
        /// to skip crossings and type 8 objects it has already reported.
        /// </summary>
        public int ActivateTrackObject(ushort i)
        {
            if (this.lanes[(int)i].Type == 6)
            {
                if (!this.crossings[this.lanes[(int)i].Layer].Triggered)
                {
                    this.crossings[this.lanes[(int)i].Layer].Armed = !this.crossings[this.lanes[(int)i].Layer].Armed;
                }
            }
            else
            {
                if (this.lanes[(int)i].Type == 8)
                {
                    this.SetPhase(1);
                }
                else
                {
                    if (this.lanes[(int)i].Type == 10)
                    {
                        this.clock.ReportCheckpoint();
                        return this.lanes[(int)i].Type;
                    }
                }
            }
            this.activeStateCode = i;
            return this.lanes[(int)i].Type;
        }
        /// <summary>
        /// Returns the Layer of lane i, which ScanObjectsAhead and ActivateTrackObject use as the
        /// crossing index for type 6 objects.
        /// </summary>
        public int GetTrackObjectLink(ushort i)
        {
            return this.lanes[(int)i].Layer;
        }
        /// <summary>
        /// Looks for a reportable lane object on nodeId and up to two further nodes, returning a
        /// code and an index. rozluscovac chooses the direction: true walks to predecessors via
        /// FindNodeIndex and accepts Thresholds at or below progress; false walks via GetNextNode
        /// and accepts those at or above it. Distances are measured from the start point only.
        /// Codes are 2 for type 7 on the start node, 1 for an unarmed crossing, 999 for a triggered
        /// one, and 3, 6, 5 and 4 for types 8, 10, 12 and 9.
        /// </summary>
        public ushort[] ScanObjectsAhead(int nodeId, float progress, bool rozluscovac, float zrcatkoVzdalenost)
        {
            int startNode = nodeId;
            // Three passes: the start node plus at most two more, fewer if the walk reaches a
            // negative node id.
            ushort steps = 3;
            Vector3 point = this.GetNodePosition(nodeId, progress);
            while (steps > 0)
            {
                if (nodeId < 0)
                {
                    break;
                }
                for (ushort index = 0; index < this.lanes.Count; index += 1)
                {
                    if (nodeId == this.lanes[(int)index].Category)
                    {
                        EntityQueries.Sensor sensor = this.lanes[(int)index];
                        // Type 7 counts only on the starting node and only when zrcatkoVzdalenost
                        // is exactly 0; otherwise it is ignored and the scan goes on.
                        if (sensor.Type == 7)
                        {
                            if (zrcatkoVzdalenost == 0f && startNode == this.lanes[(int)index].Category)
                            {
                                return new ushort[]
                                {
                                    2,
                                    index
                                };
                            }
                        }
                        else
                        {
                            // Objects on the wrong side of progress, the one in activeStateCode,
                            // and types 9 and above fall to the else branch. There, only types 9,
                            // 10 and 12 are tested, by distance alone. Example: scanning forward
                            // at progress 0.4, a type 8 object at Threshold 0.3 is skipped while a
                            // type 9 object at 0.3 can still be returned. On later nodes progress
                            // is 1 or 0, so any Threshold between 0 and 1 passes.
                            if ((rozluscovac ? (sensor.Threshold <= progress) : (sensor.Threshold >= progress)) && this.activeStateCode != index && sensor.Type < 9)
                            {
                                // A crossing is considered only when zrcatkoVzdalenost is under
                                // 160 and its anchor lies within 1000 of the start point. An armed
                                // crossing that has not triggered returns nothing, and the scan
                                // continues. With zrcatkoVzdalenost at 160 or more a crossing is
                                // passed over entirely, because the type 8 test below does not
                                // match it.
                                if (sensor.Type == 6 && zrcatkoVzdalenost < 160f)
                                {
                                    EntityQueries.Trigger trigger = this.crossings[sensor.Layer];
                                    if (Vector3.Distance(trigger.Anchor, point) < 1000f)
                                    {
                                        if (!trigger.Armed)
                                        {
                                            return new ushort[]
                                            {
                                                1,
                                                index
                                            };
                                        }
                                        // The {999, 0} answer carries no lane index, only the
                                        // code.
                                        if (trigger.Triggered)
                                        {
                                            return new ushort[]
                                            {
                                                999,
                                                0
                                            };
                                        }
                                    }
                                }
                                else
                                {
                                    // Type 8 is checked only when walking forward, within 220 of
                                    // the object's own point on its node, with zrcatkoVzdalenost
                                    // under 4 and a Layer of 0.
                                    if (sensor.Type == 8 && !rozluscovac)
                                    {
                                        if (Vector3.Distance(point, this.GetNodePosition(sensor.Category, sensor.Threshold)) < 220f && zrcatkoVzdalenost < 4f && sensor.Layer == 0)
                                        {
                                            return new ushort[]
                                            {
                                                3,
                                                index
                                            };
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (sensor.Category == nodeId)
                                {
                                    if (sensor.Type == 9)
                                    {
                                        // Types 9 and 12 return the object's Layer cast to ushort
                                        // rather than its lane index; their radii are 500 and 200
                                        // around the object's point on its node.
                                        if (Vector3.Distance(point, this.GetNodePosition(sensor.Category, sensor.Threshold)) < 500f)
                                        {
                                            return new ushort[]
                                            {
                                                4,
                                                (ushort)sensor.Layer
                                            };
                                        }
                                    }
                                    else
                                    {
                                        if (sensor.Type == 10)
                                        {
                                            // Type 10 needs both a distance under 250 and
                                            // zrcatkoVzdalenost under 4, and it returns the lane
                                            // index.
                                            if (Vector3.Distance(point, this.GetNodePosition(sensor.Category, sensor.Threshold)) < 250f && zrcatkoVzdalenost < 4f)
                                            {
                                                return new ushort[]
                                                {
                                                    6,
                                                    index
                                                };
                                            }
                                        }
                                        else
                                        {
                                            if (sensor.Type == 12)
                                            {
                                                if (Vector3.Distance(point, this.GetNodePosition(sensor.Category, sensor.Threshold)) < 200f)
                                                {
                                                    return new ushort[]
                                                    {
                                                        5,
                                                        (ushort)sensor.Layer
                                                    };
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Moving to another node resets progress to the end the walk enters from, 1 going
                // backwards and 0 going forwards, so objects anywhere on the new node pass the
                // Threshold test.
                steps -= 1;
                if (rozluscovac)
                {
                    progress = 1f;
                    nodeId = this.FindNodeIndex(nodeId);
                }
                else
                {
                    progress = 0f;
                    nodeId = this.GetNextNode(nodeId);
                }
            }
            // Finding nothing within three nodes, or reaching a negative node, gives {0, 0}.
            return new ushort[2];
        }
        /// <summary>
        /// Combines rotations about X (plus hRot), Z (plus vRot) and Y with a translation. XNA uses
        /// row vectors, so in this left-to-right product the X rotation applies first and the
        /// translation last. Reordering the factors changes the resulting orientation.
        /// </summary>
        public Matrix BuildTransform(Vector3 rotation, Vector3 position, float hRot = 0f, float vRot = 0f)
        {
            return GeometryUtil.RotationXDegrees(rotation.X + hRot) * GeometryUtil.RotationZDegrees(rotation.Z + vRot) * GeometryUtil.RotationYDegrees(rotation.Y) * Matrix.CreateTranslation(position);
        }
        /// <summary>
        /// Evaluates the node's curve at progress from its four stored points. Ids outside heights,
        /// including -1 and -2, give Vector3.Zero instead of throwing.
        /// </summary>
        public Vector3 GetNodePosition(int nodeId, float progress)
        {
            if (nodeId >= 0 && nodeId < this.heights.Length)
            {
                return GeometryUtil.EvaluateBezier(progress, this.heights[nodeId].Position, this.heights[nodeId].Direction, this.heights[nodeId].Start, this.heights[nodeId].End);
            }
            return Vector3.Zero;
        }
        /// <summary>
        /// Interpolates linearly between this node's Control.Z and that of the node named by its
        /// Id: percent 0 gives this node's height, 1 the next node's. Example: heights 10 and 4 at
        /// percent 0.5 give 10 - 6 * 0.5 = 7. Negative Ids return 0 rather than following a switch.
        /// </summary>
        public float GetNodeHeight(int nodeId, float percent)
        {
            if (this.heights[nodeId].Id > -1)
            {
                float difference = this.heights[nodeId].Control.Z - this.heights[this.heights[nodeId].Id].Control.Z;
                return this.heights[nodeId].Control.Z - difference * percent;
            }
            return 0f;
        }
        /// <summary>
        /// Returns four floats: a node id, that node's Length and Speed, and a fourth value. With
        /// dalsi the node itself is described; with invertovate, the predecessor found by
        /// FindNodeIndex is described; both leave the fourth value at 0. Otherwise the next node is
        /// described, passing through switches, and the fourth value is the id that follows it.
        /// That last path is not read-only: GetSwitchBase and ResolveSwitch can change switch
        /// visibility and lastEventIndex.
        /// </summary>
        public float[] GetNodeInfo(int nodeId, bool invertovate, bool dalsi = false)
        {
            if (dalsi)
            {
                return new float[]
                {
                    (float)nodeId,
                    this.heights[nodeId].Length,
                    this.heights[nodeId].Speed,
                    0f
                };
            }
            if (invertovate)
            {
                nodeId = this.FindNodeIndex(nodeId);
                return new float[]
                {
                    (float)nodeId,
                    this.heights[nodeId].Length,
                    this.heights[nodeId].Speed,
                    0f
                };
            }
            // When the following node itself has Id -1 or -2, GetSwitchBase maps it back to its
            // switch's base node and sets that switch's IsVisible. Otherwise ResolveSwitch decides
            // whether the walk diverts onto a branch.
            int next = nodeId;
            EntityQueries.LaneNode nextNode = this.heights[this.heights[nodeId].Id];
            if (nextNode.Id == -2 || nextNode.Id == -1)
            {
                next = this.GetSwitchBase(this.heights[nodeId].Id);
            }
            else
            {
                next = this.ResolveSwitch(this.heights[nodeId].Id, false);
            }
            // A different node means a switch redirected the walk, so the answer describes that
            // node and its successor; otherwise the plain successor is described from the nextNode
            // value read above.
            if (next != this.heights[nodeId].Id)
            {
                return new float[]
                {
                    (float)next,
                    this.heights[next].Length,
                    this.heights[next].Speed,
                    (float)this.heights[this.heights[next].Id].Id
                };
            }
            return new float[]
            {
                (float)this.heights[nodeId].Id,
                nextNode.Length,
                nextNode.Speed,
                (float)this.heights[this.heights[nodeId].Id].Id
            };
        }
        /// <summary>
        /// Maps a node through the switch list, and the first matching switch decides. With voboji,
        /// the node may be either end of a switch and nothing changes. An Off switch yields its
        /// branch Id when IsVisible and its base otherwise; an On switch maps its branch back to
        /// its base and leaves the base as is. Without voboji only the base end matches: Off
        /// switches get IsVisible cleared and keep the node, and On switches follow a pending
        /// lastEventIndex if set, otherwise IsVisible.
        /// </summary>
        public int ResolveSwitch(int iaktualni, bool voboji)
        {
            for (int i = 0; i < this.platforms.Count; i++)
            {
                if (voboji)
                {
                    if (this.platforms[i].StartIndex == iaktualni || this.platforms[i].Id == iaktualni)
                    {
                        if (this.platforms[i].Parent == ToggleState.Off)
                        {
                            if (this.platforms[i].IsVisible)
                            {
                                return (int)this.platforms[i].Id;
                            }
                            return (int)this.platforms[i].StartIndex;
                        }
                        else
                        {
                            if (this.platforms[i].Id == iaktualni)
                            {
                                return (int)this.platforms[i].StartIndex;
                            }
                            return iaktualni;
                        }
                    }
                }
                else
                {
                    if (this.platforms[i].StartIndex == iaktualni)
                    {
                        if (this.platforms[i].Parent == ToggleState.Off)
                        {
                            this.platforms[i].IsVisible = false;
                        }
                        // lastEventIndex queues up to two choices. Its low bit picks this switch:
                        // odd diverts to the branch Id, even stays on the base. The value is then
                        // lowered to what the next On switch should do. Example: 4 sends this
                        // switch straight and leaves 1, so the next switch diverts and leaves -1.
                        // Values above 5 match no case and fall through to the plain IsVisible
                        // choice.
                        if (this.platforms[i].Parent == ToggleState.On && this.lastEventIndex > -1)
                        {
                            switch (this.lastEventIndex)
                            {
                                case 0:
                                    this.lastEventIndex = -1;
                                    this.platforms[i].IsVisible = false;
                                    return iaktualni;
                                case 1:
                                    this.lastEventIndex = -1;
                                    this.platforms[i].IsVisible = true;
                                    return (int)this.platforms[i].Id;
                                case 2:
                                    this.lastEventIndex = 0;
                                    this.platforms[i].IsVisible = false;
                                    return iaktualni;
                                case 3:
                                    this.lastEventIndex = 0;
                                    this.platforms[i].IsVisible = true;
                                    return (int)this.platforms[i].Id;
                                case 4:
                                    this.lastEventIndex = 1;
                                    this.platforms[i].IsVisible = false;
                                    return iaktualni;
                                case 5:
                                    this.lastEventIndex = 1;
                                    this.platforms[i].IsVisible = true;
                                    return (int)this.platforms[i].Id;
                            }
                        }
                        if (this.platforms[i].IsVisible)
                        {
                            return (int)this.platforms[i].Id;
                        }
                        return iaktualni;
                    }
                }
            }
            return iaktualni;
        }
        /// <summary>
        /// Finds the switch whose branch Id is irodicovska, sets it to IsVisible and returns its
        /// base StartIndex; with no such switch the input comes back unchanged.
        /// </summary>
        public int GetSwitchBase(int irodicovska)
        {
            for (int i = 0; i < this.platforms.Count; i++)
            {
                if (this.platforms[i].Id == irodicovska)
                {
                    this.platforms[i].IsVisible = true;
                    return (int)this.platforms[i].StartIndex;
                }
            }
            return irodicovska;
        }
        /// <summary>
        /// Tries to flip the Off switch based at iaktualni or, failing that, at nodes found by
        /// stepping backwards, for at most three attempts. An IsEnabled switch gives 5 without
        /// change; a flipped one gives 6. Between attempts the walk moves to the node whose Id is
        /// iaktualni, giving 7 once that node lies 3500 or more from the start. It then moves from
        /// a branch node to its switch's base. Running out of attempts also gives 7.
        /// </summary>
        public ushort TryToggleSwitch(int iaktualni)
        {
            Vector3 vector = this.GetNodePosition(iaktualni, 0f);
            ushort result = 3;
            while (result > 0)
            {
                for (ushort index = 0; index < this.platforms.Count; index += 1)
                {
                    if (this.platforms[(int)index].StartIndex == iaktualni && this.platforms[(int)index].Parent == ToggleState.Off)
                    {
                        if (this.platforms[(int)index].IsEnabled)
                        {
                            return 5;
                        }
                        if (this.platforms[(int)index].IsVisible)
                        {
                            this.platforms[(int)index].IsVisible = false;
                        }
                        else
                        {
                            this.platforms[(int)index].IsVisible = true;
                        }
                        this.platforms[(int)index] = this.platforms[(int)index];
                        return 6;
                    }
                }
                // If no node has an Id equal to iaktualni, the value stays the same, and the next
                // attempt repeats the same search.
                for (int i = 0; i < this.heights.Length; i++)
                {
                    if (this.heights[i].Id == iaktualni)
                    {
                        if (Vector3.Distance(vector, this.heights[i].Position) >= 3500f)
                        {
                            return 7;
                        }
                        iaktualni = i;
                        break;
                    }
                }
                for (int j = 0; j < this.platforms.Count; j++)
                {
                    if (this.platforms[j].Id == iaktualni)
                    {
                        iaktualni = (int)this.platforms[j].StartIndex;
                        break;
                    }
                }
                result -= 1;
            }
            return 7;
        }
        /// <summary>
        /// Walks forward from iaktualni to the first On switch based at a reached node and tries to
        /// set it for controlId. Codes: 1 when a node lies 3500 or more from position, 2 when the
        /// walk ends at a negative or self-linking next node, and 4 when the switch's
        /// PrimitiveCount is neither -2 nor controlId. Otherwise it returns 5 for an IsEnabled
        /// switch and 3 for a normal one. With dir false the same checks run and codes return, but
        /// the switch is left as it was.
        /// </summary>
        public ushort TrySetSwitch(int iaktualni, int controlId, Vector3 position, int intMode, bool dir = true, bool limitniTest = false)
        {
            bool flag = true;
            while (flag)
            {
                int next;
                if (Vector3.Distance(position, this.heights[iaktualni].Position) < 3500f)
                {
                    next = this.heights[iaktualni].Id;
                }
                else
                {
                    return 1;
                }
                // -2 continues the walk at the base of the switch whose branch Id is the current
                // node. A -1 is not remapped here and ends the walk with 2.
                if (next == -2)
                {
                    for (int i = 0; i < this.platforms.Count; i++)
                    {
                        if (this.platforms[i].Id == iaktualni)
                        {
                            next = (int)this.platforms[i].StartIndex;
                            break;
                        }
                    }
                }
                if (iaktualni == next || next < 0)
                {
                    return 2;
                }
                iaktualni = next;
                // The loop keeps going after limitniTest moves iaktualni, so a later list entry
                // based at the new node can still be set in this same pass; otherwise the next
                // outer step continues from the moved node.
                for (ushort index = 0; index < this.platforms.Count; index += 1)
                {
                    if (this.platforms[(int)index].StartIndex == iaktualni && this.platforms[(int)index].Parent == ToggleState.On)
                    {
                        ModelInstance2 platform = this.platforms[(int)index];
                        // limitniTest makes the first On switch reached only choose the path
                        // (branch Id when IsVisible, base otherwise) and is then consumed, so the
                        // switch after it is the one that gets set.
                        if (limitniTest)
                        {
                            limitniTest = false;
                            if (this.platforms[(int)index].IsVisible)
                            {
                                iaktualni = (int)this.platforms[(int)index].Id;
                            }
                            else
                            {
                                iaktualni = (int)this.platforms[(int)index].StartIndex;
                            }
                        }
                        else
                        {
                            if (platform.IsEnabled)
                            {
                                // A PrimitiveCount of -2 is unclaimed, and a switch already
                                // claimed by the same controlId can be set again. Claiming writes
                                // controlId and a LodIndex of 240.
                                if (platform.PrimitiveCount == -2 || platform.PrimitiveCount == controlId)
                                {
                                    if (dir)
                                    {
                                        platform.PrimitiveCount = controlId;
                                        platform.LodIndex = 240;
                                    }
                                    this.platforms[(int)index] = platform;
                                    return 5;
                                }
                                return 4;
                            }
                            else
                            {
                                if (platform.PrimitiveCount == -2 || platform.PrimitiveCount == controlId)
                                {
                                    if (dir)
                                    {
                                        // intMode 0 keeps the switch on its base route, 1 puts it
                                        // on its branch and 2 flips it; other values leave
                                        // IsVisible as is but still claim the switch. Only a flip
                                        // also locks every control link whose Group equals this
                                        // switch's list index and resets its signal group.
                                        switch (intMode)
                                        {
                                            case 0:
                                                platform.IsVisible = false;
                                                break;
                                            case 1:
                                                platform.IsVisible = true;
                                                break;
                                            case 2:
                                                platform.IsVisible = !platform.IsVisible;
                                                break;
                                        }
                                        if (intMode == 2)
                                        {
                                            for (int j = 0; j < this.controlLinks.Count; j++)
                                            {
                                                if ((int)this.controlLinks[j].Group == (int)index)
                                                {
                                                    this.controlLinks[j].Locked = true;
                                                    this.ResetSignalGroup(j, 0);
                                                }
                                            }
                                        }
                                        platform.PrimitiveCount = controlId;
                                        platform.LodIndex = 240;
                                    }
                                    // The local value is stored back so the changes are kept; with
                                    // dir false it goes back unchanged.
                                    this.platforms[(int)index] = platform;
                                    return 3;
                                }
                                return 4;
                            }
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns the node after iaktualni. A node whose Id is -1 or -2 continues at the base of
        /// the switch whose branch it is, or 0 if no switch has it as branch. Otherwise, each
        /// visible On switch based here moves the walk to its branch node, the last such match
        /// winning, and that node's Id is returned.
        /// </summary>
        public int GetNextNode(int iaktualni)
        {
            if (this.heights[iaktualni].Id == -2 || this.heights[iaktualni].Id == -1)
            {
                for (int i = 0; i < this.platforms.Count; i++)
                {
                    if (this.platforms[i].Id == iaktualni)
                    {
                        return (int)this.platforms[i].StartIndex;
                    }
                }
            }
            else
            {
                for (int j = 0; j < this.platforms.Count; j++)
                {
                    if (this.platforms[j].StartIndex == iaktualni && this.platforms[j].IsVisible && this.platforms[j].Parent == ToggleState.On)
                    {
                        iaktualni = (int)this.platforms[j].Id;
                    }
                }
                return this.heights[iaktualni].Id;
            }
            return 0;
        }
        /// <summary>
        /// Finds the predecessor. iaktualni is first mapped with ResolveSwitch in voboji mode,
        /// which leaves switches unchanged, and then the first node whose Id points at the result
        /// is returned. If no node points there, the mapped value itself is returned.
        /// </summary>
        private int FindNodeIndex(int iaktualni)
        {
            iaktualni = this.ResolveSwitch(iaktualni, true);
            for (int i = 0; i < this.heights.Length; i++)
            {
                if (this.heights[i].Id == iaktualni)
                {
                    return i;
                }
            }
            return iaktualni;
        }
        /// <summary>
        /// Returns the index of the first station sphere that contains position, or -1 when none
        /// does; overlapping spheres resolve to the lower index.
        /// </summary>
        public int FindZoneAt(Vector3 position)
        {
            for (int i = 0; i < this.stationSpheres.Length; i++)
            {
                if (this.stationSpheres[i].Contains(position) == ContainmentType.Contains)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Maps signal class i and value f to a number. Class 0 gives 20 for f strictly between 5
        /// and 40 and 22 otherwise, and class 1 gives 22 or 45 on the same range. Class 2 gives 25,
        /// class 3 gives 80 when f is below 5 or above 500 and 60 otherwise, and any other class
        /// gives 20. The bounds are exclusive, so f = 5 gives 22 in class 0 and 60 in class 3.
        /// </summary>
        public int GetSignalAspect(int i, float f)
        {
            if (this.signalClasses[i] == 0)
            {
                if (f > 5f && f < 40f)
                {
                    return 20;
                }
                return 22;
            }
            else
            {
                if (this.signalClasses[i] == 1)
                {
                    if (f > 5f && f < 40f)
                    {
                        return 22;
                    }
                    return 45;
                }
                else
                {
                    if (this.signalClasses[i] == 2)
                    {
                        return 25;
                    }
                    if (this.signalClasses[i] == 3)
                    {
                        if (f < 5f || f > 500f)
                        {
                            return 80;
                        }
                        return 60;
                    }
                }
            }
            return 20;
        }
        /// <summary>
        /// Returns the centre of the switch nearest position within 1500, with Y replaced by the
        /// switch's base StartIndex, so the caller gets both a place and a node in one vector. The
        /// strict comparison keeps the earlier switch on a tie, and no switch within range gives
        /// the zero vector.
        /// </summary>
        public Vector3 FindNearestSwitchPoint(Vector3 position)
        {
            Vector3 result = default(Vector3);
            float nearest = 1500f;
            for (ushort index = 0; index < this.platforms.Count; index += 1)
            {
                ModelInstance2 platform = this.platforms[(int)index];
                float distance = Vector3.Distance(platform.LocalBounds.Center, position);
                if (nearest > distance)
                {
                    nearest = distance;
                    result = platform.LocalBounds.Center;
                    result.Y = (float)platform.StartIndex;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns 1 only for the LookupString3273 text during hours strictly between DayStartHour
        /// and DayEndHour, and 2 for everything else. Example: with bounds 6 and 20, hours 7 to 19
        /// give 1 while 6 and 20 give 2.
        /// </summary>
        public ushort GetTimeOfDayCode(string text)
        {
            if (text == Resources.StringTable.LookupString3270())
            {
                return 2;
            }
            if (text == Resources.StringTable.LookupString3273())
            {
                if (this.context.Clock.cas.Hour < this.clock.DayEndHour && this.context.Clock.cas.Hour > this.clock.DayStartHour)
                {
                    return 1;
                }
                return 2;
            }
            return 2;
        }
        /// <summary>
        /// Converts node through indexMap.IndexOf and checks it together with the two nodes before
        /// it, found with FindNodeIndex. Any zone whose Index is 0 or -1 and whose Steps (written
        /// by AlignSensorToTrain) equals one of those three makes the route protected.
        /// </summary>
        public bool IsRouteProtected(short node)
        {
            node = (short)this.indexMap.IndexOf((int)node);
            int previous = this.FindNodeIndex((int)node);
            int beforePrevious = this.FindNodeIndex(previous);
            for (int i = 0; i < this.zones.Count; i++)
            {
                if (this.zones[i].Index == 0 || this.zones[i].Index == -1)
                {
                    if (this.zones[i].Steps == (int)node)
                    {
                        return true;
                    }
                    if (this.zones[i].Steps == previous)
                    {
                        return true;
                    }
                    if (this.zones[i].Steps == beforePrevious)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Looks at Closed zones within 4000 of position whose Parent vehicle is stopped or moving
        /// faster than 55. Such a zone counts when it lies within 400, or when its Repeats equals
        /// the mapped node or one of the two nodes before it. The predecessors are recomputed for
        /// every qualifying zone, and the first hit returns true.
        /// </summary>
        public bool IsTrainNearSignal(int intNode, Vector3 position)
        {
            intNode = this.indexMap.IndexOf(intNode);
            int previous = intNode;
            float distance = 0f;
            for (ushort index = 0; index < this.zones.Count; index += 1)
            {
                if (this.zones[(int)index].Closed)
                {
                    distance = Vector3.Distance(this.zones[(int)index].Origin, position);
                    if (distance < 4000f)
                    {
                        bool stopped = this.IsVehicleStopped(this.zones[(int)index].Parent);
                        float speed = this.GetVehicleSpeed(this.zones[(int)index].Parent);
                        // Passes for a stopped vehicle or one with a speed above 55; a moving
                        // vehicle at 55 or below is ignored.
                        if (stopped || (!stopped && speed > 55f))
                        {
                            if (distance < 400f)
                            {
                                return true;
                            }
                            if (this.zones[(int)index].Repeats == intNode)
                            {
                                return true;
                            }
                            previous = this.FindNodeIndex(intNode);
                            if (this.zones[(int)index].Repeats == previous)
                            {
                                return true;
                            }
                            previous = this.FindNodeIndex(previous);
                            if (this.zones[(int)index].Repeats == previous)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Opens the file under the string-table prefix, builds a SoundEffect from the stream and
        /// returns a fresh instance of it; each call decodes the file again rather than reusing an
        /// earlier SoundEffect.
        /// </summary>
        public SoundEffectInstance LoadSoundEffect(string path)
        {
            Stream stream = TitleContainer.OpenStream(Resources.StringTable.LookupString3089() + path);
            SoundEffect soundEffect = SoundEffect.FromStream(stream);
            return soundEffect.CreateInstance();
        }
        /// <summary>
        /// For each train with Kind &gt; -1 whose TriggerBounds pass the camera's frustum test,
        /// draws the animated parts of its vehicles. Outside rezimZrcatka it also draws the train's
        /// bogie models and lights. Animated parts are posed from the vehicle's Distance and stored
        /// back into animatedMeshes. Light Scale1 values fade up or down by deltaTime according to
        /// the train's state and are drawn only while positive, so this runs once per frame with a
        /// current deltaTime.
        /// </summary>
        public void UpdateTrains()
        {
            ushort lightMode = 0;
            int signIndex = -1;
            for (ushort trainIndex = 0; trainIndex < this.trains.Count; trainIndex += 1)
            {
                if (this.trains[(int)trainIndex].Kind > -1)
                {
                    // The frustum test gets 1 as its second argument in rezimZrcatka and 2
                    // otherwise.
                    bool visible = this.context.Camera.JeKolizeFrustum(this.trains[(int)trainIndex].TriggerBounds, (!this.context.Camera.rezimZrcatka) ? 2 : 1);
                    if (visible)
                    {
                        EntityQueries.EntityContext entityContext = new EntityQueries.EntityContext();
                        entityContext.Queries = this;
                        entityContext.Entity = this.trains[(int)trainIndex];
                        signIndex = -1;
                        // The filter carries this queries object, the train record and the current
                        // vehicle Slot, so the MatchesContextEntry predicate used on bogies can
                        // read them; Slot advances at the end of each pass.
                        EntityQueries.PathFilter filter = new EntityQueries.PathFilter();
                        filter.Context = entityContext;
                        filter.Slot = 0;
                        while ((int)filter.Slot < this.vehicles.Count)
                        {
                            if (this.vehicles[(int)filter.Slot].Number == filter.Context.Entity.Kind)
                            {
                                // signIndex is looked up again for each vehicle of the train and
                                // supplies the bogie Placement that puts the vehicle's parts into
                                // world space.
                                signIndex = this.bogies.FindIndex(new Predicate<EntityQueries.Sign>(filter.MatchesContextEntry));
                                if (signIndex > -1)
                                {
                                    for (int i = 0; i < this.animatedMeshes.Count; i++)
                                    {
                                        // Only Muted meshes on Channel 1 whose Rank equals this
                                        // vehicle's LaneNumber and whose Key equals this train's
                                        // Kind are posed here.
                                        if (this.animatedMeshes[i].Muted && this.animatedMeshes[i].Channel == 1 && this.animatedMeshes[i].Rank == this.vehicles[(int)filter.Slot].LaneNumber && this.animatedMeshes[i].Key == filter.Context.Entity.Kind)
                                        {
                                            EntityQueries.Crossing crossing = this.animatedMeshes[i];
                                            if (this.vehicles[(int)filter.Slot].Priority == 0)
                                            {
                                                // Priority 0 parts rotate about Y by the vehicle's
                                                // Distance times the part's Volume. The part is then
                                                // offset and placed either directly in the vehicle's
                                                // frame or under another part.
                                                Matrix vehicleWorld = Matrix.CreateRotationY(MathHelper.ToRadians((float)this.vehicles[(int)filter.Slot].Reach)) * Matrix.CreateTranslation(this.vehicles[(int)filter.Slot].Position) * this.bogies[signIndex].Placement;
                                                // Group -1 attaches the part directly to the
                                                // vehicle: local rotation, Offset2 used as X and Z,
                                                // then the vehicle's Reach rotation, its Position
                                                // and the bogie Placement.
                                                if (crossing.Group == -1)
                                                {
                                                    Vector3 vector = new Vector3(crossing.Offset2.X, 0f, crossing.Offset2.Y);
                                                    crossing.Pose = Matrix.CreateRotationY(MathHelper.ToRadians((float)this.vehicles[(int)filter.Slot].Distance * crossing.Volume)) * Matrix.CreateTranslation(vector) * vehicleWorld;
                                                    this.DrawLitModel(crossing.Sound, crossing.Pose, filter.Context.Entity.Index);
                                                }
                                                else
                                                {
                                                    // Otherwise Group is the order, among this vehicle's
                                                    // Channel 1 parts, of the parent part, and the local
                                                    // pose is multiplied by that parent's stored Pose. A
                                                    // parent earlier in animatedMeshes has already been
                                                    // updated this frame, while a later one still holds
                                                    // last frame's pose. If no part has that order, the
                                                    // pose stays local.
                                                    Vector3 offset = new Vector3(crossing.Offset2.X, 0f, crossing.Offset2.Y);
                                                    crossing.Pose = Matrix.CreateRotationY(MathHelper.ToRadians((float)this.vehicles[(int)filter.Slot].Distance * crossing.Volume)) * Matrix.CreateTranslation(offset);
                                                    int partIndex = 0;
                                                    for (int j = 0; j < this.animatedMeshes.Count; j++)
                                                    {
                                                        if (this.animatedMeshes[j].Channel == 1 && this.animatedMeshes[j].Rank == this.vehicles[(int)filter.Slot].LaneNumber && filter.Context.Entity.Kind == this.animatedMeshes[j].Key)
                                                        {
                                                            if (partIndex == crossing.Group)
                                                            {
                                                                crossing.Pose *= this.animatedMeshes[j].Pose;
                                                                break;
                                                            }
                                                            partIndex++;
                                                        }
                                                    }
                                                    this.DrawLitModel(crossing.Sound, crossing.Pose, filter.Context.Entity.Index);
                                                }
                                            }
                                            else
                                            {
                                                if (this.vehicles[(int)filter.Slot].Priority == 1)
                                                {
                                                    // Priority 1 parts slide per mesh. Below a Distance
                                                    // of 2, the whole model moves by -Distance on X. At
                                                    // 2 and above, X stays at -2; the mesh named by
                                                    // LookupString3232 moves by -(Distance - 2) on Z and
                                                    // the others by +(Distance - 2). Example: Distance 3
                                                    // gives X -2, with Z -1 for that mesh and 1 for the
                                                    // rest.
                                                    float shade = 1f;
                                                    foreach (ModelMesh current in this.loadedModels[crossing.Sound].Model.Meshes)
                                                    {
                                                        if (this.vehicles[(int)filter.Slot].Distance < 2f)
                                                        {
                                                            crossing.Pose = Matrix.CreateTranslation(new Vector3(-this.vehicles[(int)filter.Slot].Distance, 0f, 0f));
                                                        }
                                                        else
                                                        {
                                                            crossing.Pose = Matrix.CreateTranslation(new Vector3(-2f, 0f, (current.Name == Resources.StringTable.LookupString3232()) ? (-this.vehicles[(int)filter.Slot].Distance + 2f) : (this.vehicles[(int)filter.Slot].Distance - 2f)));
                                                        }
                                                        Matrix matrix = this.loadedModels[crossing.Sound].bones[current.ParentBone.Index] * crossing.Pose * GeometryUtil.RotationYDegrees(this.vehicles[(int)filter.Slot].Reach) * Matrix.CreateTranslation(this.vehicles[(int)filter.Slot].Position) * this.bogies[signIndex].Placement;
                                                        // shade stays 1 unless the train's Index is above
                                                        // -1; then it is sampled at the mesh's world
                                                        // position and scales both diffuse and ambient
                                                        // light.
                                                        if (filter.Context.Entity.Index > -1)
                                                        {
                                                            shade = this.SampleSection(matrix.Translation, filter.Context.Entity.Index);
                                                        }
                                                        foreach (BasicEffect basicEffect in current.Effects)
                                                        {
                                                            basicEffect.FogEnabled = this.context.Light.jeMlha;
                                                            basicEffect.FogColor = this.context.Light.mlhaBarva;
                                                            basicEffect.FogStart = 100f;
                                                            basicEffect.FogEnd = this.context.Light.mlhaKonec;
                                                            basicEffect.LightingEnabled = true;
                                                            basicEffect.DirectionalLight0.Enabled = true;
                                                            basicEffect.DirectionalLight0.Direction = this.context.Light.smer;
                                                            basicEffect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1 * shade;
                                                            basicEffect.AmbientLightColor = this.context.Light.barvaV1 * shade;
                                                            basicEffect.View = this.context.Camera.MaticeView();
                                                            basicEffect.Projection = this.context.Camera.MaticeProjection();
                                                            basicEffect.World = matrix;
                                                        }
                                                        current.Draw();
                                                    }
                                                }
                                            }
                                            // Storing the updated value lets later parts that name
                                            // this one as Group read its new Pose.
                                            this.animatedMeshes[i] = crossing;
                                        }
                                    }
                                }
                            }
                            filter.Slot += 1;
                        }
                        if (!this.context.Camera.rezimZrcatka)
                        {
                            // Bogies whose Order equals the train's Kind are drawn with their
                            // Label model, faded by fadeByTrain for the train's Category, and with
                            // their Text model lit by the train's Index. A field equal to the
                            // Text48 value is skipped.
                            for (ushort bogieIndex = 0; bogieIndex < this.bogies.Count; bogieIndex += 1)
                            {
                                if (this.bogies[(int)bogieIndex].Order == entityContext.Entity.Kind)
                                {
                                    if (this.bogies[(int)bogieIndex].Label != Resources.StringTable.Text48())
                                    {
                                        this.carModel.DrawModelInstance(this.loadedModels[this.bogies[(int)bogieIndex].Label].Model, this.bogies[(int)bogieIndex].Placement, this.fadeByTrain[this.trains[(int)trainIndex].Category], 1f);
                                    }
                                    if (this.bogies[(int)bogieIndex].Text != Resources.StringTable.Text48())
                                    {
                                        this.DrawLitModel(this.bogies[(int)bogieIndex].Text, this.bogies[(int)bogieIndex].Placement, entityContext.Entity.Index);
                                    }
                                    for (ushort lightIndex = 0; lightIndex < this.lights.Count; lightIndex += 1)
                                    {
                                        // A light belongs to this bogie when its Color equals the
                                        // bogie's Hash and its Tag equals the train's Kind.
                                        // lightMode ends as 1 for the LookupString3202 and 3205
                                        // models, 2 for 3225 and 3218, and 0 for the rest.
                                        if (this.lights[(int)lightIndex].Color == this.bogies[(int)bogieIndex].Hash && this.lights[(int)lightIndex].Tag == entityContext.Entity.Kind)
                                        {
                                            EntityQueries.Tree light = this.lights[(int)lightIndex];
                                            lightMode = 0;
                                            if (light.ModelName == Resources.StringTable.LookupString3202())
                                            {
                                                if (entityContext.Entity.IsActive && entityContext.Entity.Scale > 0f)
                                                {
                                                    // The limit is tested before adding, so one frame
                                                    // can carry Scale1 past 0.3; likewise a fade can
                                                    // leave it below 0, which the Scale1 > 0 test before
                                                    // drawing covers.
                                                    if (light.Scale1 < 0.3f)
                                                    {
                                                        light.Scale1 += 55f * this.deltaTime;
                                                    }
                                                }
                                                else
                                                {
                                                    if (light.Scale1 > 0f)
                                                    {
                                                        light.Scale1 -= 55f * this.deltaTime;
                                                    }
                                                }
                                                lightMode = 1;
                                            }
                                            else
                                            {
                                                if (light.ModelName == Resources.StringTable.LookupString3205())
                                                {
                                                    if (entityContext.Entity.IsVisible && entityContext.Entity.Scale > 0f)
                                                    {
                                                        if (light.Scale1 < 0.3f)
                                                        {
                                                            light.Scale1 += 55f * this.deltaTime;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (light.Scale1 > 0f)
                                                        {
                                                            light.Scale1 -= 55f * this.deltaTime;
                                                        }
                                                    }
                                                    lightMode = 1;
                                                }
                                                else
                                                {
                                                    if (light.ModelName == Resources.StringTable.LookupString3225())
                                                    {
                                                        // Grows toward 0.75 when Stage is 1 with Health
                                                        // below -3, Stage is 0 with Health below -200, or
                                                        // Stage is 1 with Tier 2; otherwise fades at a rate
                                                        // of 50 times deltaTime.
                                                        if (entityContext.Entity.Stage == 1 && entityContext.Entity.Health < -3f)
                                                        {
                                                            if (light.Scale1 < 0.75f)
                                                            {
                                                                light.Scale1 += 50f * this.deltaTime;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if ((entityContext.Entity.Stage == 0 && entityContext.Entity.Health < -200f) || (entityContext.Entity.Stage == 1 && entityContext.Entity.Tier == 2))
                                                            {
                                                                if (light.Scale1 < 0.75f)
                                                                {
                                                                    light.Scale1 += 50f * this.deltaTime;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (light.Scale1 > 0f)
                                                                {
                                                                    light.Scale1 -= 50f * this.deltaTime;
                                                                }
                                                            }
                                                        }
                                                        lightMode = 2;
                                                    }
                                                    else
                                                    {
                                                        // This light also requires the bogie to be IsActive.
                                                        // With a positive Height it grows toward 2;
                                                        // otherwise, under the listed Stage and Tier
                                                        // conditions, it eases toward 1.
                                                        if (light.ModelName == Resources.StringTable.LookupString3223() && this.bogies[(int)bogieIndex].IsActive)
                                                        {
                                                            if (entityContext.Entity.Height > 0f)
                                                            {
                                                                if (light.Scale1 < 2f)
                                                                {
                                                                    light.Scale1 += 55f * this.deltaTime;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if ((entityContext.Entity.Stage == 0 && entityContext.Entity.Tier > 0 && !entityContext.Entity.IsLocked) || (entityContext.Entity.Stage == 1 && entityContext.Entity.Tier == 2))
                                                                {
                                                                    // Moves by the remaining gap times 50 × deltaTime
                                                                    // while the gap exceeds 0.4, then snaps to 1.
                                                                    // Example: Scale1 0.2 with deltaTime 0.016 gains 0.8
                                                                    // × 0.8 = 0.64 and reaches 0.84; the gap is then
                                                                    // 0.16, so the next frame sets 1. A Scale1 above 1,
                                                                    // left over from the Height case, is brought down
                                                                    // the same way.
                                                                    float f = 1f - light.Scale1;
                                                                    if (Math.Abs(f) > 0.4f)
                                                                    {
                                                                        light.Scale1 += f * 50f * this.deltaTime;
                                                                    }
                                                                    else
                                                                    {
                                                                        light.Scale1 = 1f;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (light.Scale1 > 0f)
                                                                    {
                                                                        light.Scale1 -= 50f * this.deltaTime;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (light.ModelName == Resources.StringTable.LookupString3218())
                                                            {
                                                                if (entityContext.Entity.Health < -3f && entityContext.Entity.Stage == 0)
                                                                {
                                                                    if (light.Scale1 < 0.3f)
                                                                    {
                                                                        light.Scale1 += 55f * this.deltaTime;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (light.Scale1 > 0f)
                                                                    {
                                                                        light.Scale1 -= 50f * this.deltaTime;
                                                                    }
                                                                }
                                                                lightMode = 2;
                                                            }
                                                            else
                                                            {
                                                                if (light.ModelName == Resources.StringTable.LookupString3226())
                                                                {
                                                                    if (entityContext.Entity.Tier == 1 && entityContext.Entity.Stage == 1)
                                                                    {
                                                                        if (light.Scale1 < 0.3f)
                                                                        {
                                                                            light.Scale1 += 55f * this.deltaTime;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (light.Scale1 > 0f)
                                                                        {
                                                                            light.Scale1 -= 50f * this.deltaTime;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Only positive scales are drawn; Weight and Elevation
                                            // are each multiplied by Scale1, and the light's
                                            // Transform is placed inside the bogie's Placement.
                                            if (light.Scale1 > 0f)
                                            {
                                                this.DrawScaledModel(light.Transform * this.bogies[(int)bogieIndex].Placement, light.Rotation, lightMode, light.Scale1 * light.Weight, light.Scale1 * light.Elevation);
                                            }
                                            // The updated light, including its new Scale1, is
                                            // written back so the fade continues from it next
                                            // frame.
                                            this.lights[(int)lightIndex] = light;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws a loaded model with the scene's fog and directional light. The mesh named by
        /// LookupString3248 is drawn unlit with textures[textureName], and every other mesh is lit.
        /// Each mesh's world matrix is the model's bones entry for its parent bone times world, so
        /// the mesh is placed within the model before the model is placed in the scene.
        /// </summary>
        public void DrawModel(Matrix world, string modelName, string textureName)
        {
            foreach (ModelMesh current in this.loadedModels[modelName].Model.Meshes)
            {
                foreach (BasicEffect basicEffect in current.Effects)
                {
                    basicEffect.FogEnabled = this.context.Light.jeMlha;
                    basicEffect.FogColor = this.context.Light.mlhaBarva;
                    // FogStart is fixed at 100 while FogEnd follows the current light settings.
                    basicEffect.FogStart = 100f;
                    basicEffect.FogEnd = this.context.Light.mlhaKonec;
                    if (current.Name == Resources.StringTable.LookupString3248())
                    {
                        basicEffect.LightingEnabled = false;
                        basicEffect.DirectionalLight0.Enabled = false;
                        basicEffect.Texture = this.textures[textureName];
                    }
                    else
                    {
                        basicEffect.LightingEnabled = true;
                        basicEffect.DirectionalLight0.Enabled = true;
                        basicEffect.DirectionalLight0.Direction = this.context.Light.smer;
                        basicEffect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                        basicEffect.AmbientLightColor = this.context.Light.barvaV1;
                    }
                    basicEffect.View = this.context.Camera.MaticeView();
                    basicEffect.Projection = this.context.Camera.MaticeProjection();
                    basicEffect.World = this.loadedModels[modelName].bones[current.ParentBone.Index] * world;
                }
                current.Draw();
            }
        }
    }
}
