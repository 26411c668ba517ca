/*
 * Loads one route group from text lookup files, turning each recognised line into zones, signs,
 * stops, wires, paths, trees, vehicles and crossings. It also provides helpers to remove a group,
 * refresh label text, map codes and measure track geometry. LoadRoute reads one lookup file per
 * track and dispatches each line on its first space-separated token; some tokens open a further
 * per-object file. Every object it creates carries objectCount as its group id, and at the end it
 * pairs paths across tracks, places a zone on the network and appends an EntityRecord to trains.
 * RemoveObjectsById later removes objects by that id through IdFieldFilter predicates, and the
 * measuring methods work in inches converted from file metres with SimConstants.InchesPerMeter.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;

namespace Simulation2
{
    internal partial class EntityQueries
    {
        /// <summary>
        /// Builds one group from the lookup files named by link and registers it in the shared
        /// lists. light_group and distance place the group's zone, link1 and link2 feed label text,
        /// times and the record's Owner and Name, and expiry, destination and split_working go
        /// straight into the record. On failure part way, objects already added stay in the lists.
        /// </summary>
        public void LoadRoute(int light_group, float distance, string link1, string link2, DateTime expiry, int destination, bool split_working, string link = "", int track_count = 1)
        {
            // When link equals the Text48 value, PickLabel chooses the name from link1 and
            // overrides any track_count the caller passed.
            if (link == StringTable.Text48())
                link = PickLabel(link1, out track_count);

            // Remembers where this call's paths start, so the pairing step at the end only touches
            // paths added here.
            int start_track_index = paths.Count;
            float track_aspect_length = 0f;
            string link_name = StringTable.Text48();
            // Every object created below is stamped with this id. objectCount is only advanced on
            // the last line, so one call means one id.
            int group_id = objectCount;
            uint ir_code = 0;
            ushort ir_code_panel = 0;
            Vector3 link_offset_metres = new Vector3(0f);
            string file_combined = StringTable.Text48();
            string link_base = StringTable.Text48();

            bool has_first_wire = false;
            bool has_override_aspect = false;

            // The record is filled in gradually. IsDirty starts true and is cleared by any texture
            // line whose key equals Text3208.
            EntityRecord record = new EntityRecord();
            record.IsDirty = true;

            // One pass per track. Most numeric ids read below have file_index added, so an object
            // from the second track differs by one from its twin in the first.
            for (ushort file_index = 0; file_index < track_count; file_index++)
            {
                // The accumulated block is reset per file, so a block left unflushed at the end of
                // one file is not carried into the next.
                link_base = StringTable.Text48();

                // Build filename of lookup array
                file_combined = link;
                // Load lookup array
                Stream fileStream = TitleContainer.OpenStream(StringTable.Text2091() + link + StringTable.Text239());

                // Track index 1 reads a secondary file whose name is built from link_name.
                // link_name comes from a Text2768 line in the first file, so that line must appear
                // there. Index 2 and above reread the primary file.
                if (file_index == 1)
                {
                    // Use secondary file
                    file_combined = StringTable.GetString603() + link_name;
                    fileStream = TitleContainer.OpenStream(StringTable.Text2091() + file_combined + StringTable.Text239());
                }

                StreamReader reader = new StreamReader(fileStream);

                // These counters restart for each file. They become the Owner or LaneNumber of
                // wires and vehicles and the Rank of their crossings, tying each crossing to its
                // parent's position within the file.
                int wire_count = 0;
                int vehicle_count = 0;
                while (reader.Peek() > -1)
                {
                    string line = reader.ReadLine();
                    string[] split = line.Split(' ');

                    // Lines other than Text100 are collected into link_base, and each must contain
                    // a space or split[1] throws. A Text2092 value starts a new block with the
                    // key, while other lines are appended after a Text1785 separator.
                    if (line != StringTable.Text100())
                    {
                        // Replace qoutes remaining
                        split[1] = split[1].Replace(StringTable.Text141(), StringTable.Text48());
                        split[1] = split[1].Replace(StringTable.Text142(), StringTable.Text48());

                        //Group together data that hasnt been separated
                        if (split[1] == StringTable.Text2092())
                            link_base = split[0];
                        else
                            link_base += StringTable.Text1785() + line.Trim();
                    }
                    else
                    {
                        // A Text100 line ends the block and hands it to ParseObjectLine with the
                        // group id, track index and current file name, then clears it for the next
                        // block.
                        ParseObjectLine(link_base, group_id, file_index, file_combined);
                        link_base = StringTable.Text48();
                    }

                    // These dictionaries are keyed by link. With the ContainsKey guard the first
                    // value read wins, and later lines or files cannot overwrite it.
                    if (split[0] == StringTable.Text3276() && !fadeByTrain.ContainsKey(link))
                        fadeByTrain.Add(link, Convert.ToSingle(split[1]));
                    else if (split[0] == StringTable.Text3277() && !gradeLimits.ContainsKey(link))
                        gradeLimits.Add(link, Convert.ToSingle(split[1]));
                    else if (split[0] == StringTable.Text143())
                    {
                        // A parsed value of 2 is folded to 1 and any other value is kept, for
                        // example 3 stays 3. The result becomes record.Stage.
                        ir_code_panel = Convert.ToUInt16(split[1]);
                        if (ir_code_panel == 2)
                            ir_code_panel = 1;
                    }
                    else if (split[0] == StringTable.Text2098())
                        ir_code = Convert.ToUInt16(split[1]);
                    else if (split[0] == StringTable.Text3278() && split[1] == StringTable.Text140())
                        has_override_aspect = true;
                    else if (split[0] == StringTable.Text2768())
                    {
                        // Expects name/length. The name selects the secondary file for track index
                        // 1, and the length, converted by ParseMetersToInches, later becomes a
                        // zone radius when there are several tracks.
                        string[] temp = split[1].Split('/');
                        link_name = temp[0];
                        track_aspect_length = GeometryUtil.ParseMetersToInches(temp[1]);
                    }
                    else if (split[0] == StringTable.Text3279())
                    {
                        string[] temp = split[1].Split('/');
                        // Three slash-separated metre values are scaled to inches, and the result
                        // later becomes the translation in record.Transform.
                        link_offset_metres = new Vector3(Convert.ToSingle(temp[0]) * SimConstants.InchesPerMeter, Convert.ToSingle(temp[1]) * SimConstants.InchesPerMeter, Convert.ToSingle(temp[2]) * SimConstants.InchesPerMeter);
                    }

                    // Frame and Phase are taken only from the first file and rounded to whole
                    // inches after scaling from metres.
                    if (split[0] == StringTable.Text2119() && file_index == 0)
                    {
                        string[] frame_split = split[1].Split('/');
                        record.Frame = (ushort)Math.Round((double)(Convert.ToSingle(frame_split[0]) * SimConstants.InchesPerMeter), 0);
                        record.Phase = (ushort)Math.Round((double)(Convert.ToSingle(frame_split[1]) * SimConstants.InchesPerMeter), 0);
                    }

                    if (split[0] == StringTable.Text3280())
                    {
                        // Layout: [0] index, [1] material, [2] texture, [3] UV Y, [4] UV X, [5]
                        // radius in metres. Map keys are suffixed with link so equal names from
                        // different routes stay distinct in LoadMap.
                        string[] line_split = split[1].Split('/');
                        LoadMap(line_split[1] + link, StringTable.Text139() + link + StringTable.Text138() + line_split[1]);
                        LoadMap(line_split[2] + link, StringTable.Text139() + link + StringTable.Text138() + line_split[2]);

                        Zone zone = new Zone();
                        zone.Parent = group_id;
                        zone.Index = Convert.ToUInt16(line_split[0]) + file_index;

                        zone.Radius = Convert.ToSingle(line_split[5]) * SimConstants.InchesPerMeter; // convert metres to inches

                        zone.Texture = line_split[2] + link;
                        zone.Material = line_split[1] + link;
                        zone.Uv.X = Convert.ToSingle(line_split[4]) * SimConstants.InchesPerMeter;
                        zone.Uv.Y = Convert.ToSingle(line_split[3]) * SimConstants.InchesPerMeter;

                        // Zones start fully transparent.
                        zone.Opacity = 0f;

                        // The closed flag is read only on the last track's file, and only when the
                        // line has a third token. A Text140 value there closes the zone, and every
                        // other case leaves it open.
                        if (split.Length == 3 && file_index + 1 == track_count) { if (split[2] == StringTable.Text140()) zone.Closed = true; else zone.Closed = false; }
                        else
                            zone.Closed = false;

                        zones.Add(zone);
                    }
                    else if (split[0] == StringTable.Text112())
                    {
                        // Layout: [0] id, [1] main map, [2] and [3] optional maps where Text249
                        // means none, [4] height, [5] optional width, [6] code, [7] duration, [8]
                        // flags. Keys use file_combined rather than link, so signs from the
                        // secondary file get their own names.
                        string[] line_split = split[1].Split('/');

                        // Add Textures
                        LoadMap(StringTable.Text3281() + line_split[0] + file_combined, StringTable.Text139() + file_combined + StringTable.Text138() + line_split[1]);
                        if (line_split[2] != StringTable.Text249())
                            LoadMap(StringTable.Text1538() + line_split[0] + file_combined, StringTable.Text139() + file_combined + StringTable.Text138() + line_split[2]);
                        if (line_split[3] != StringTable.Text249())
                            LoadMap(StringTable.Text1537() + line_split[0] + file_combined, StringTable.Text139() + file_combined + StringTable.Text138() + line_split[3]);

                        Sign sign = new Sign();
                        sign.Hash = (uint)Convert.ToUInt16(line_split[0]) + (uint)file_index;
                        sign.Order = group_id;

                        if (line_split[2] == StringTable.Text249()) sign.Label = StringTable.Text48(); else sign.Label = StringTable.Text1538() + line_split[0] + file_combined;
                        if (line_split[3] == StringTable.Text249()) sign.Text = StringTable.Text48(); else sign.Text = StringTable.Text1537() + line_split[0] + file_combined;

                        // Only signs from the first track start active.
                        if (file_index == 0)
                            sign.IsActive = true;
                        else
                            sign.IsActive = false;

                        sign.Name = StringTable.Text3281() + line_split[0] + file_combined;
                        sign.Location = Vector3.Zero;
                        sign.Size = Vector3.Zero;

                        sign.Height = Convert.ToSingle(line_split[4]) * SimConstants.InchesPerMeter;
                        // When the width field is Text249, Width keeps the value a new Sign starts
                        // with.
                        if (line_split[5] != StringTable.Text249()) sign.Width = Convert.ToSingle(line_split[5]) * SimConstants.InchesPerMeter;

                        sign.Code = line_split[6];
                        sign.Duration = Convert.ToSingle(line_split[7]) * SimConstants.InchesPerMeter;

                        sign.Flags = Convert.ToUInt16(line_split[8]);

                        bogies.Add(sign);
                    }
                    else if (split[0] == StringTable.Text3282())
                    {
                        // Layout: [0] phase, [1] delay, [2] optional road map where Text249 means
                        // none, [3] lane map, [4] limit, [5] time in metres, [6] count.
                        string[] line_split = split[1].Split('/');

                        Stop2 stop = new Stop2();
                        stop.Phase = Convert.ToUInt16(line_split[0]) + file_index;
                        stop.Delay = Convert.ToUInt16(line_split[1]) + file_index;
                        stop.Lane = line_split[3] + link;
                        stop.Id = group_id;
                        LoadMap(line_split[3] + link, StringTable.Text139() + link + StringTable.Text138() + line_split[3]);

                        if (line_split[2] != StringTable.Text249())
                        {
                            stop.Road = line_split[2] + link;
                            LoadMap(line_split[2] + link, StringTable.Text139() + link + StringTable.Text138() + line_split[2]);
                        }
                        else
                            stop.Road = StringTable.Text48();

                        stop.Limit = Convert.ToUInt16(line_split[4]);
                        stop.Count = Convert.ToUInt16(line_split[6]);
                        stop.Time = Convert.ToSingle(line_split[5]) * SimConstants.InchesPerMeter;

                        boundaryMarkers.Add(stop);
                    }
                    else if (split[0] == StringTable.Text3283())
                    {
                        // Layout: [0] sub-file name, [1] frames, [2] and [3] target in metres, [4]
                        // seed, and an optional [5] that, when equal to Text94, switches
                        // texture_type and so the directory the sub-file is read from.
                        string[] line_split = split[1].Split('/');
                        string texture_type = StringTable.Text48();
                        if (line_split.Length >= 6) if (line_split[5] == StringTable.Text94()) texture_type = StringTable.Text3284();
                        // load a different set of lookups
                        Stream fileStream2 = TitleContainer.OpenStream(StringTable.Text3285() + texture_type + StringTable.Text3286() + line_split[0] + StringTable.Text239());
                        StreamReader reader2 = new StreamReader(fileStream2);

                        Pedestrian wire = new Pedestrian();
                        wire.Speed = 0f;
                        wire.Owner = wire_count;
                        wire.Target = new Vector2(Convert.ToSingle(line_split[2]) * SimConstants.InchesPerMeter, Convert.ToSingle(line_split[3]) * SimConstants.InchesPerMeter);
                        wire.Seed = Convert.ToUInt16(line_split[4]);
                        wire.Frames = Convert.ToInt16(line_split[1]) + file_index;
                        wire.Id = group_id;

                        // has_first_wire is not reset between files, so only the very first wire
                        // of the whole call starts paused. The override step further down can
                        // pause the rest.
                        if (has_first_wire) wire.Paused = false;
                        else
                        {
                            has_first_wire = true;
                            wire.Paused = true;
                        }

                        // Each sub-file line must contain a space. Text3287 lines add a crossing
                        // on channel 0 owned by this wire, Text114 sets the wire's script and
                        // loads its map, and Text3289 sets Wait.
                        while (reader2.Peek() > -1)
                        {
                            string line2 = reader2.ReadLine();
                            string[] split2 = line2.Split(' ');

                            // Replace qoutes 
                            split2[1] = split2[1].Replace(StringTable.Text141(), StringTable.Text48());
                            split2[1] = split2[1].Replace(StringTable.Text142(), StringTable.Text48());

                            string[] texLine = split2[1].Split('/');

                            if (split2[0] == StringTable.Text3287())
                            {
                                Crossing crossing = new Crossing();
                                crossing.Rank = wire_count;
                                // A Text249 group becomes -1; any other value is parsed as a
                                // short.
                                crossing.Group = (texLine[1] == StringTable.Text249() ? -1 : Convert.ToInt16(texLine[1]));
                                crossing.Offset2 = new Vector2(Convert.ToSingle(texLine[3]) * SimConstants.InchesPerMeter, Convert.ToSingle(texLine[4]) * SimConstants.InchesPerMeter);
                                crossing.Channel = 0;
                                crossing.Sound = texLine[2] + link;
                                crossing.Key = group_id;
                                LoadMap(texLine[2] + link, StringTable.Text3288() + texture_type + StringTable.Text3286() + line_split[0] + StringTable.Text138() + texLine[2]);

                                crossing.Volume = Convert.ToSingle(texLine[5]);
                                animatedMeshes.Add(crossing);
                            }
                            else if (split2[0] == StringTable.Text114())
                            {
                                wire.Script = split2[1] + link;
                                LoadMap(split2[1] + link, StringTable.Text3288() + texture_type + StringTable.Text3286() + line_split[0] + StringTable.Text138() + split2[1]);
                            }
                            else if (split2[0] == StringTable.Text3289())
                                wire.Wait = Convert.ToSingle(split2[1]);
                        }

                        overheadWires.Add(wire);

                        // Incremented after the wire is added, so the first wire's Owner and its
                        // crossings' Rank are 0.
                        wire_count = wire_count + 1;
                    }
                    else if (split[0] == StringTable.Text3290())
                    {
                        // Layout: [0] sub-file name, [1] Z and [2] Y of the entry in metres, [3]
                        // direction where Text404 means not reversed, and an optional [4] that,
                        // when equal to Text94, reads the sub-file from the alternate directory.
                        string[] line_split = split[1].Split('/');
                        string original_file = StringTable.Text48();

                        if (line_split.Length >= 5) if (line_split[4] == StringTable.Text94()) original_file = StringTable.Text3291();

                        Path2 path = new Path2();
                        path.Source = (ushort)group_id;
                        // Serial equals the index this path will take, because it is added at the
                        // end of paths below.
                        path.Serial = (ushort)paths.Count;
                        path.Target = file_index;
                        // The value 100 is a default. The pairing step overwrites Hops with the
                        // partner path's index for paired paths.
                        path.Hops = 100;
                        path.IsReversed = line_split[3] != StringTable.Text404();

                        path.Entry = new Vector3(0f, Convert.ToSingle(line_split[2]) * SimConstants.InchesPerMeter, Convert.ToSingle(line_split[1]) * SimConstants.InchesPerMeter);
                        path.Exit = path.Entry;
                        // With XNA's row-vector order, the translation is applied before the Y
                        // rotation of 0 degrees when reversed and 180 otherwise, so the rotation
                        // turns about the world origin.
                        path.StartPose = (Matrix.CreateTranslation(path.Entry) * Matrix.CreateRotationY(MathHelper.ToRadians((path.IsReversed ? 0f : 180f))));

                        path.IsLooped = false;
                        path.Progress = 0f;
                        path.Cost = 0f;

                        Stream fileStream2 = TitleContainer.OpenStream(StringTable.Text3285() + original_file + StringTable.Text3286() + line_split[0] + StringTable.Text239());
                        StreamReader reader2 = new StreamReader(fileStream2);

                        while (reader2.Peek() > -1)
                        {
                            string line2 = reader2.ReadLine();
                            string[] split2 = line2.Split(' ');
                            split2[1] = split2[1].Replace(StringTable.Text141(), StringTable.Text48());
                            split2[1] = split2[1].Replace(StringTable.Text142(), StringTable.Text48());

                            // Text103 sets Bucket, Text114 sets FromName, Text3293 sets Route, and
                            // both Text3292 and Text3294 set ToName, so the later line wins. Names
                            // are prefixed with the sub-file name, and Text249 values are ignored.
                            if (split2[0] == StringTable.Text103())
                                path.Bucket = Convert.ToUInt16(split2[1]);
                            else if (split2[0] == StringTable.Text114() && split2[1] != StringTable.Text249())
                            {
                                path.FromName = line_split[0] + split2[1];
                                LoadMap(line_split[0] + split2[1], StringTable.Text3288() + original_file + StringTable.Text3286() + line_split[0] + StringTable.Text138() + split2[1]);
                            }
                            else if (split2[0] == StringTable.Text3292() && split2[1] != StringTable.Text249())
                            {
                                path.ToName = line_split[0] + split2[1];
                                LoadMap(line_split[0] + split2[1], StringTable.Text3288() + original_file + StringTable.Text3286() + line_split[0] + StringTable.Text138() + split2[1]);
                            }
                            else if (split2[0] == StringTable.Text3293() && split2[1] != StringTable.Text249())
                            {
                                path.Route = line_split[0] + split2[1];
                                LoadMap(line_split[0] + split2[1], StringTable.Text3288() + original_file + StringTable.Text3286() + line_split[0] + StringTable.Text138() + split2[1]);
                            }
                            else if (split2[0] == StringTable.Text3294() && split2[1] != StringTable.Text249())
                            {
                                path.ToName = line_split[0] + split2[1];
                                LoadMap(line_split[0] + split2[1], StringTable.Text3288() + original_file + StringTable.Text3286() + line_split[0] + StringTable.Text138() + split2[1]);
                            }
                            else if (split2[0] == StringTable.Text2119())
                                path.Heuristic = Convert.ToSingle(split2[1]);
                        }

                        paths.Add(path);
                    }
                    else if (split[0] == StringTable.Text158())
                    {
                        // Layout: [0] file of the main map, [1] its key, then optional key/file
                        // pairs at 2–3, 4–5 and 6–7, loaded directly through contentManager into
                        // textures. The third pair is read only when there are exactly eight
                        // fields.
                        string[] line_split = split[1].Split('/');

                        // Add Textures
                        LoadMap(line_split[1] + link, StringTable.Text139() + link + StringTable.Text197() + line_split[0]);

                        int line_l = line_split.Length;
                        if (line_l >= 4)
                        {
                            // Any pair whose key is Text3208 clears the record's IsDirty flag.
                            // Existing keys are left alone, so the first texture loaded under a
                            // key is kept.
                            if (line_split[2] == StringTable.Text3208()) record.IsDirty = false;
                            if (!textures.ContainsKey(line_split[2] + link)) textures.Add(line_split[2] + link, contentManager.Load<Texture2D>(StringTable.Text139() + link + StringTable.Text197() + line_split[3]));
                        }
                        if (line_l >= 6)
                        {
                            if (line_split[4] == StringTable.Text3208()) record.IsDirty = false;
                            if (!textures.ContainsKey(line_split[4] + link)) textures.Add(line_split[4] + link, contentManager.Load<Texture2D>(StringTable.Text139() + link + StringTable.Text197() + line_split[5]));
                        }
                        if (line_l == 8)
                        {
                            if (line_split[6] == StringTable.Text3208()) record.IsDirty = false;
                            if (!textures.ContainsKey(line_split[6] + link)) textures.Add(line_split[6] + link, contentManager.Load<Texture2D>(StringTable.Text139() + link + StringTable.Text197() + line_split[7]));
                        }
                    }
                    else if (split[0] == StringTable.Text101())
                    {
                        string[] line_split = split[1].Split('/');
                        // Trees whose model is Text3223 are kept only from the first track; trees
                        // with any other model are kept from every track.
                        if ((line_split[1] == StringTable.Text3223() && file_index == 0) || line_split[1] != StringTable.Text3223())
                        {
                            Tree tree = new Tree();
                            tree.Color = (uint)Convert.ToUInt16(line_split[0]) + (uint)file_index;
                            // Position fields [2]–[4] are metres scaled to inches. Rotation [5],
                            // weight [6] and elevation [7] are used as read.
                            tree.Transform = Matrix.CreateTranslation(new Vector3(Convert.ToSingle(line_split[2]) * SimConstants.InchesPerMeter, Convert.ToSingle(line_split[3]) * SimConstants.InchesPerMeter, Convert.ToSingle(line_split[4]) * SimConstants.InchesPerMeter));
                            tree.ModelName = line_split[1];
                            tree.Rotation = Convert.ToInt16(line_split[5]);
                            tree.Scale1 = 1f;
                            tree.Tag = group_id;
                            tree.Weight = Convert.ToSingle(line_split[6]);
                            tree.Elevation = Convert.ToSingle(line_split[7]);
                            lights.Add(tree);
                        }
                    }
                    else if (split[0] == StringTable.Text2126())
                    {
                        // Layout: [0] sub-file, [2] lane offset, [3]–[5] position in metres, [6]
                        // reach, optional [7] mass (30 when missing), optional [8] damaged unless
                        // Text404, and optional [10] which, when Text94, selects the alternate
                        // directory.
                        string[] line_split = split[1].Split('/');
                        string original_file = StringTable.Text48();
                        if (line_split.Length >= 11) if (line_split[10] == StringTable.Text94()) original_file = StringTable.Text3295();

                        Stream fileStream2 = TitleContainer.OpenStream(StringTable.Text3285() + original_file + StringTable.Text3286() + line_split[0] + StringTable.Text239());
                        StreamReader reader2 = new StreamReader(fileStream2);

                        Vehicle train = new Vehicle();
                        train.Number = group_id;
                        train.Distance = 0f;
                        train.LaneNumber = (short)vehicle_count;
                        train.Position = new Vector3(Convert.ToSingle(line_split[3]) * SimConstants.InchesPerMeter, Convert.ToSingle(line_split[4]) * SimConstants.InchesPerMeter, Convert.ToSingle(line_split[5]) * SimConstants.InchesPerMeter);
                        train.LaneOffset = (short)(Convert.ToInt16(line_split[2]) + file_index);
                        train.Reach = Convert.ToSingle(line_split[6]);
                        train.Priority = 0;
                        train.IsDamaged = false;

                        if (line_split.Length >= 8) train.Mass = Convert.ToSingle(line_split[7]); else train.Mass = 30f;
                        if (line_split.Length >= 9) train.IsDamaged = line_split[8] != StringTable.Text404();

                        while (reader2.Peek() > -1)
                        {
                            string line2 = reader2.ReadLine();
                            string[] split2 = line2.Split(' ');
                            split2[1] = split2[1].Replace(StringTable.Text141(), StringTable.Text48());
                            split2[1] = split2[1].Replace(StringTable.Text142(), StringTable.Text48());
                            string[] texLine = split2[1].Split('/');

                            // Crossings read from vehicle sub-files use channel 1, and Rank ties
                            // each to this vehicle's position in the file.
                            if (split2[0] == StringTable.Text3287())
                            {
                                Crossing crossing = new Crossing();
                                crossing.Rank = vehicle_count;
                                crossing.Group = (texLine[1] == StringTable.Text249() ? -1 : Convert.ToInt16(texLine[1]));
                                crossing.Offset2 = new Vector2(Convert.ToSingle(texLine[3]) * SimConstants.InchesPerMeter, Convert.ToSingle(texLine[4]) * SimConstants.InchesPerMeter);
                                crossing.Channel = 1;
                                crossing.Sound = texLine[2] + link;
                                crossing.Key = group_id;
                                LoadMap(texLine[2] + link, StringTable.Text3288() + original_file + StringTable.Text3286() + line_split[0] + StringTable.Text138() + texLine[2]);
                                crossing.Volume = Convert.ToSingle(texLine[5]);
                                animatedMeshes.Add(crossing);
                            }
                            // Text3296 lines add the same kind of crossing but muted. Lines of any
                            // other key reach the else branch.
                            if (split2[0] == StringTable.Text3296())
                            {
                                Crossing crossing = new Crossing();
                                crossing.Rank = vehicle_count;
                                crossing.Group = (texLine[1] == StringTable.Text249() ? -1 : Convert.ToInt16(texLine[1]));
                                crossing.Offset2 = new Vector2(Convert.ToSingle(texLine[3]) * SimConstants.InchesPerMeter, Convert.ToSingle(texLine[4]) * SimConstants.InchesPerMeter);
                                crossing.Channel = 1;
                                crossing.Sound = texLine[2] + link;
                                crossing.Key = group_id;
                                LoadMap(texLine[2] + link, StringTable.Text3288() + original_file + StringTable.Text3286() + line_split[0] + StringTable.Text138() + texLine[2]);
                                crossing.Volume = Convert.ToSingle(texLine[5]);
                                crossing.Muted = true;
                                animatedMeshes.Add(crossing);
                            }
                            else
                            {
                                // A Text114 line with a value is skipped here. Otherwise Text3289
                                // sets the angle and Text3297 the priority.
                                if (split2[0] == StringTable.Text114() && split2[1] != StringTable.Text249())
                                    continue;

                                if (split2[0] == StringTable.Text3289())
                                    train.Angle = Convert.ToSingle(split2[1]);
                                else if (split2[0] == StringTable.Text3297())
                                    train.Priority = Convert.ToUInt16(split2[1]);
                            }
                        }

                        vehicles.Add(train);
                        // Incremented after adding, so LaneNumber and crossing Rank count from 0
                        // in each file.
                        vehicle_count = vehicle_count + 1;
                    }
                }
                reader.Close();
            }

            // Pairs paths across tracks, assuming each track added the same number. Example: start
            // 10, two tracks and six new paths give count 3 and paths.Count 16. The loop runs only
            // for i = 11, linking path 11 to path 13 through Hops both ways.
            if (track_count > 1)
            {
                int count = (paths.Count - start_track_index) / track_count;
                // Needs at least two zones in the list. The second-to-last zone overall takes the
                // length read from the Text2768 line.
                zones[zones.Count - 2].Radius = track_aspect_length;

                for (int i = start_track_index + 1; i < paths.Count - count; i += 2)
                {
                    paths[i].IsLooped = true;
                    paths[i].Hops = i + count - 1;

                    // For Bucket 1, the paired path takes its ToName as its FromName as well.
                    if (paths[i].Bucket == 1)
                        paths[i].FromName = paths[i].ToName;

                    paths[i + count - 1].IsLooped = true;
                    paths[i + count - 1].Hops = i;
                    if (paths[i + count - 1].Bucket == 1)
                        paths[i + count - 1].FromName = paths[i + count - 1].ToName;
                }
            }

            // An override line pauses every wire of this group, not just the first.
            if (has_override_aspect)
            {
                for (int uh = 0; uh < overheadWires.Count; uh++)
                {
                    if (overheadWires[uh].Id == group_id) overheadWires[uh].Paused = true;
                }
            }

            record.Category = link;
            record.Stage = ir_code_panel;
            record.Branch = 0;

            // Adds 0 for link to fadeByTrain when missing. gradeLimits gets 0 only when
            // fadeByTrain already had an entry and gradeLimits has none.
            if (!fadeByTrain.ContainsKey(link)) fadeByTrain.Add(link, 0f); else if (!gradeLimits.ContainsKey(link)) gradeLimits.Add(link, 0f);
            // Only the first zone of this group whose radius is still 0 is placed at (light_group,
            // distance), and the loop ends after it. The updated zone is stored back at the same
            // index.
            for (ushort z = 0; z < zones.Count; z++)
                if (zones[z].Parent == group_id && zones[z].Radius == 0f)
                {
                    Zone zone = zones[z];
                    zone.Origin = GetNodePosition(light_group, distance);

                    float node_height = GetHeight(light_group);

                    zone.Steps = light_group;
                    zone.Pitch = distance;
                    zone.Repeats = light_group;
                    zone.Yaw = distance;

                    // Left is the inverse of the node height divided by 1.4, for example height 10
                    // gives about 0.0714. Right starts equal to it and becomes the per-step
                    // decrement of Yaw.
                    zone.Left = 1f / node_height / 1.4f;
                    zone.Top = node_height;
                    zone.Right = zone.Left;
                    zone.Bottom = zone.Top;

                    float track_remaining_distance = 0f;

                    // Walks backwards along the nodes until Extent and Normal are at least twice
                    // Uv.X apart. When Yaw drops below 0 it wraps by one and moves to the node
                    // from GetNodeInfo, whose [0] is the node and [1] the new step. Example: Yaw
                    // 0.1 with step 0.25 becomes 0.85 on the next node.
                    while (track_remaining_distance < zone.Uv.X * 2f)
                    {
                        zone.Yaw -= 1f * zone.Right;
                        if (zone.Yaw < 0f)
                        {
                            zone.Yaw = zone.Yaw + 1f;
                            float[] jun = GetNodeInfo(zone.Repeats, true, false);
                            zone.Repeats = (ushort)jun[0];
                            zone.Right = jun[1];
                        }
                        zone.Normal = GetNodePosition(zone.Repeats, zone.Yaw);
                        track_remaining_distance = Vector3.Distance(zone.Extent, zone.Normal);
                    }

                    record.Position = zone.Origin;
                    record.Radius = zone.Tangent.Y;
                    // The placed zone supplies the record's position, its radius from Tangent.Y,
                    // and its flags from ResolveNextTrack on light_group.
                    record.Flags = ResolveNextTrack(zone.Steps);

                    zones[z] = zone;

                    break;
                }
            // Labels whose Variant equals this group id get their text from link1 and link2.
            UpdateLabelTexts(group_id, link1, link2);

            record.Kind = group_id;
            record.Priority = -1;
            record.IsLoaded = true;
            record.LastSeen = expiry;
            // Timing comes from ComputeTimes with no extra argument.
            record.History = ComputeTimes(link1, link2, expiry, null);
            record.Level = destination;
            record.Owner = link1;
            record.Name = link2;
            record.Health = 0f;
            record.Weight = 0f;
            record.Mask = ir_code;
            record.IsVisible = false;
            record.IsActive = false;
            record.Scale = 0f;
            // Tier is derived from Category, which holds link.
            record.Tier = GetTimeOfDayCode(record.Category);
            record.Angle = 0f;
            record.Group = 0;
            record.IsLocked = false;
            record.Order = 0;
            record.IsVerified = split_working;
            record.IsHidden = false;
            record.Transform = Matrix.CreateTranslation(link_offset_metres);
            record.Bounds = new BoundingSphere(Vector3.Zero, 20f);
            record.HitBounds = new BoundingSphere(Vector3.Zero, 20f);
            // The zone loop never changes Radius, so this test is true only when no zone of this
            // group had radius 0 and the record got no flags from ResolveNextTrack. In that case
            // Flags takes a fixed value chosen by split_working.
            if (!zones.Any(zn => zn.Parent == group_id && zn.Radius == 0f)) record.Flags = (uint)(split_working ? 132 : 330);
            // Next's upper bound is exclusive, so IsPinned is true for about half of the records
            // and Quota lies between 35 and 54.
            record.IsPinned = GeometryUtil.SharedRandom.Next(0, 2) == 1;
            record.Quota = GeometryUtil.SharedRandom.Next(35, 55);
            trains.Add(record);

            // Only the first segment whose Indices include light_group is claimed by this group.
            // RemoveObjectsById later sets it back to -2.
            for (int x = 0; x < segments.Length; x++)
            {
                if (segments[x].Indices.Contains(light_group))
                {
                    segments[x].Count = group_id;
                    break;
                }
            }
            // Advances the id so the next call stamps its objects differently.
            objectCount++;
        }

        /// <summary>
        /// Only platforms in render group 80 are shown. The method never hides any platform.
        /// </summary>
        public void ActivatePlatforms()
        {
            for (int y = 0; y < platforms.Count; y++)
                if (platforms[y].RenderGroup == 80) platforms[y].IsVisible = true;
        }

        /// <summary>
        /// One filter holding the target id serves every list, each through its own matcher.
        /// Segments and platforms are not removed; a matching Count or PrimitiveCount is set to -2.
        /// </summary>
        public void RemoveObjectsById(int target)
        {
            IdFieldFilter predCal = new IdFieldFilter();
            predCal.Id = target;
            labels.RemoveAll(new Predicate<Billboard>(predCal.MatchesTicketId));
            zones.RemoveAll(new Predicate<Zone>(predCal.MatchesActionId));
            bogies.RemoveAll(new Predicate<Sign>(predCal.MatchesEventId));
            boundaryMarkers.RemoveAll(new Predicate<Stop2>(predCal.MatchesRangeId));
            overheadWires.RemoveAll(new Predicate<Pedestrian>(predCal.MatchesModeId));
            animatedMeshes.RemoveAll(new Predicate<Crossing>(predCal.MatchesGroupId));
            lights.RemoveAll(new Predicate<Tree>(predCal.MatchesLinkId));
            vehicles.RemoveAll(new Predicate<Vehicle>(predCal.MatchesPathId));
            paths.RemoveAll(new Predicate<Path2>(predCal.MatchesBatchId));
            decals.RemoveAll(new Predicate<Decal>(predCal.MatchesChunkId));
            decals2.RemoveAll(new Predicate<Marker>(predCal.MatchesTileId));
            trains.RemoveAll(new Predicate<EntityRecord>(predCal.MatchesEntityId));
            for (int i = 0; i < segments.Length; i++) if (segments[i].Count == predCal.Id) segments[i].Count = -2;
            for (int j = 0; j < platforms.Count; j++) if (platforms[j].PrimitiveCount == predCal.Id) platforms[j].PrimitiveCount = -2;
        }

        /// <summary>
        /// GetLine's result must split on '@' into at least three parts. Layer 120 and above uses
        /// parts 2 and 0, layer 100–119 uses parts 2 and 1, layer 80–99 uses only part 1, and lower
        /// layers use only part 2. For layers of 100 or more, part 2 is replaced by Text48 when
        /// line equals Text404.
        /// </summary>
        public void UpdateLabelTexts(int sig, string line, string original_file)
        {
            string[] temp = clock.GetLine(line, original_file).Split('@');

            for (ushort z = 0; z < labels.Count; z++)
            {
                Billboard k = labels[z];
                if (k.Variant == sig)
                {
                    if (k.Layer >= 120) k.Label = animator.HyphenateText((line != StringTable.Text404() ? temp[2] : StringTable.Text48()), temp[0], k.Layer, false, StringTable.Text48(), StringTable.Text48());
                    else if (k.Layer >= 100) k.Label = animator.HyphenateText((line != StringTable.Text404() ? temp[2] : StringTable.Text48()), temp[1], k.Layer, false, StringTable.Text48(), StringTable.Text48());
                    else if (k.Layer >= 80) k.Label = animator.HyphenateText(StringTable.Text48(), temp[1], k.Layer, false, StringTable.Text48(), StringTable.Text48());
                    else
                        k.Label = animator.HyphenateText(temp[2], StringTable.Text48(), k.Layer, false, StringTable.Text48(), StringTable.Text48());
                    // The edited label is written back at the same index.
                    labels[z] = k;
                }
            }
        }

        /// <summary>
        /// Maps indices 1–21 to codes, for example 4 gives 494, and any other value gives -1.
        /// MapCodeToIndex reverses each pair.
        /// </summary>
        public int MapIndexToCode(int val)
        {
            switch (val)
            {
                case 1: return 69;
                case 2: return 75;
                case 3: return 70;
                case 4: return 494;
                case 5: return 350;
                case 6: return 74;
                case 7: return 76;
                case 8: return 357;
                case 9: return 358;
                case 10: return 359;
                case 11: return 360;
                case 12: return 72;
                case 13: return 73;
                case 14: return 384;
                case 15: return 436;
                case 16: return 465;
                case 17: return 470;
                case 18: return 476;
                case 19: return 477;
                case 20: return 480;
                case 21: return 497;
                default: return -1;
            }
        }

        /// <summary>
        /// Inverse of MapIndexToCode, for example 494 gives 4 again. Unknown codes give 0, not -1,
        /// so an unknown value does not round-trip.
        /// </summary>
        public int MapCodeToIndex(int val)
        {

            switch (val)
            {
                case 69: return 1;
                case 75: return 2;
                case 70: return 3;
                case 494: return 4;
                case 350: return 5;
                case 74: return 6;

                case 76: return 7;
                case 357: return 8;
                case 358: return 9;
                case 359: return 10;
                case 360: return 11;
                case 72: return 12;

                case 73: return 13;
                case 384: return 14;
                case 436: return 15;
                case 465: return 16;
                case 470: return 17;
                case 476: return 18;
                case 477: return 19;
                case 480: return 20;
                case 497: return 21;

                default: return 0;
            }
        }

        /// <summary>
        /// Codes 5, 15, 17, 18 and 19 always give 2 and code 16 gives 4. Every other value draws
        /// from the shared random source in the range 0–4, so repeated calls can differ.
        /// </summary>
        public int GetVariantIndex(int val)
        {
            switch (val)
            {
                case 5: return 2;
                case 15: return 2;
                case 16: return 4;
                case 17: return 2;
                case 18: return 2;
                case 19: return 2;
            }
            return GeometryUtil.SharedRandom.Next(0, 5);
        }


        #region Calculations

        /// <summary>
        /// For a service id outside this list, link.Z and position2.Z are zeroed. The listed ids
        /// are the codes MapIndexToCode gives for indices 4, 5, 17, 18 and 19. Vector3 is a value
        /// type, so the caller's vectors are unchanged.
        /// </summary>
        public string BuildRecordLine(int service_id, Vector3 position, Vector3 link, Vector3 link2, Vector3 position2)
        {
            int[] lpz = new int[] { 350, 470, 476, 477, 494 };

            if (!lpz.Contains(service_id)) { link.Z = 0; position2.Z = 0; }
            // Both Y values written in place of heights are lowered by 2.5 units before
            // formatting.
            return string.Format(StringTable.Text3298(), service_id, position.X, position.Z, link.Y, position.Y - 2.5f, link.X, link.Z, link2.X, link2.Z, position2.Y, link2.Y - 2.5f, position2.X, position2.Z);
        }

        public float GetHeight(int val)
        {
            // Returns the Length of the entry at val, which throws for an index outside heights.
            return heights[val].Length;
        }

        /// <summary>
        /// Approximates the length of the cubic Bezier by summing chords between samples, then adds
        /// the last gap to pos2. Endpoints closer than 200 units use a step of 0.005, about 200
        /// samples; farther ones use 0.0005, about 2000 samples.
        /// </summary>
        public float MeasureCurveLength(Vector3 pos, Vector3 link1, Vector3 link2, Vector3 pos2)
        {
            Vector3 c2 = pos;
            Vector3 c3 = c2;
            float total_dist_units = 0;

            float accuracyCap = 0.0005f;

            if (Vector3.Distance(pos, pos2) < 200) accuracyCap = 0.005f;

            for (float c1 = 0f; c1 < 1f; c1 = c1 + accuracyCap)
            {
                c2 = GeometryUtil.EvaluateBezier(c1, pos, link1, link2, pos2);
                total_dist_units = total_dist_units + Vector3.Distance(c3, c2);
                c3 = c2;
            }
            total_dist_units = total_dist_units + Vector3.Distance(c3, pos2);
            return total_dist_units;
        }

        /// <summary>
        /// Returns, in metres rounded to 0.1, how far pos moves sideways before its distance to
        /// pos2 starts to grow. Heights are ignored. Headings within one unit of each other, or 110
        /// or more apart, give 0.
        /// </summary>
        public float MeasureSpanMeters(Vector3 pos, float aspect_arm, Vector3 pos2, float aspect_arm2)
        {
            pos.Y = 0;
            pos2.Y = 0;

            float signalAngle = AngleDifference(aspect_arm, aspect_arm2, false);

            float lastMeasure = 50000;

            if (signalAngle < 1 && signalAngle > -1)
                return 0;
            else if (signalAngle > -110 && signalAngle < 110)
            {
                Vector3 first = pos;

                bool running = true;

                int accuracy = 3;

                while (running)
                {
                    // The sign of the angle picks the side: both points step perpendicular to
                    // their own heading, at -90 for positive and +90 for negative.
                    if (signalAngle > 0)
                    {
                        pos = OffsetByHeading(pos, aspect_arm - 90, accuracy);
                        pos2 = OffsetByHeading(pos2, aspect_arm2 - 90, accuracy);
                    }
                    else if (signalAngle < 0)
                    {
                        pos = OffsetByHeading(pos, aspect_arm + 90, accuracy);
                        pos2 = OffsetByHeading(pos2, aspect_arm2 + 90, accuracy);
                    }

                    float distanceLength = Vector3.Distance(pos, pos2);

                    // The walk stops on the first step that increases the distance, so the result
                    // includes that overshoot step.
                    if (distanceLength > lastMeasure)
                        running = false;

                    lastMeasure = distanceLength;

                    // The step grows with distance: 80 beyond 800 units, 20 beyond 200, otherwise
                    // 3.
                    if (distanceLength > 800)
                        accuracy = 80;
                    else if (distanceLength > 200)
                        accuracy = 20;
                    else
                        accuracy = 3;
                }

                float lengths = Vector3.Distance(first, pos);


                return (float)Math.Round((lengths / SimConstants.InchesPerMeter), 1);

            }
            else
                return 0;
        }

        public float SampleSection(Vector3 position, int index)
        {
            // Delegates to the route definition at index, which throws for an index out of range.
            return routeDefinitions[index].GetSpeedFactor(position);
        }

        public int FindFreeTrainId()
        {
            // Returns the Index of the first record whose Kind is -1, or -1 when every record is
            // in use. Records from LoadRoute carry their group id as Kind.
            for (int i = 0; i < trains.Count; i++) if (trains[i].Kind == -1) return trains[i].Index;
            return -1;
        }

        public Vector3[] GetSectionCorners(int index)
        {
            // Returns the four points in the order A, B, C, D.
            return new Vector3[] { routeDefinitions[index].PointA, routeDefinitions[index].PointB, routeDefinitions[index].PointC, routeDefinitions[index].PointD };
        }

        public Vector3 GetSectionCenter(int index)
        {
            // Returns PointB of the definition unchanged.
            return routeDefinitions[index].PointB;
        }

        /// <summary>
        /// Signed slope factor from pos to pos2: negative when descending, positive when climbing,
        /// 0 when the heights are equal. Example: a distance of 1127.6641 and a rise of 19.68 give
        /// 1. Distance is 0 only when the heights are also equal, so the division is never reached
        /// with zero.
        /// </summary>
        public float ComputeGradientFactor(Vector3 pos, Vector3 pos2)
        {
            float track_distance = Vector3.Distance(pos, pos2);

            float heightPost = 0;

            if (pos.Y > pos2.Y)
                heightPost = 1127.6641f / track_distance * -1f * Math.Abs(pos.Y - pos2.Y) / 19.68f;
            else if (pos.Y < pos2.Y)
                heightPost = 1127.6641f / track_distance * Math.Abs(pos.Y - pos2.Y) / 19.68f;

            return heightPost;
        }

        #endregion

    }
}
