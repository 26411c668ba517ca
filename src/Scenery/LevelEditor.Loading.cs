/*
 * Builds the level editor's whole working state in one pass: rendering effects, palettes and fixed
 * item entries, then route text split on '|' into four sections, each parsed line by line into
 * nodes, links, cables, bounds, water, cells, arrow groups, anchors and other placed objects.
 * Assets go into two string-keyed caches. Content folders are scanned for portal and waypoint
 * entries, and a definitions stream fills doors and a compacted skin-texture array. Toolbar
 * labels, info widgets and four two-level menus follow, with ids counted upward from the existing
 * buttons. Order matters: doors exist before section 1 is matched against them, and anchors are
 * all read before their curves are built.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Simulation2;

namespace Scenery
{
    internal partial class LevelEditor
    {
        /// <summary>
        /// Fills every editor collection and resource from content and route data. screenWidth
        /// positions the right-hand toolbar column and its sub-panels so they stay on screen at any
        /// width. Any malformed numeric field in the mesh, route, definitions or entity text makes
        /// a Convert call throw, which aborts the rest of the build partway through.
        /// </summary>
        public void BuildLevel(int screenHeight, int screenWidth)
        {
            // The effect is built before the cube map is attached, and the lighting and reflection
            // settings are applied afterwards to that same instance.
            texture = content.Load<Texture2D>(StringTable.Text318());
            environmentEffect = new EnvironmentMapEffect(graphicsDevice);
            Texture2D envMap = content.Load<Texture2D>(StringTable.GetString564());
            // The cross-layout texture becomes a cube map, with SimConstants.BufferSizeSmall
            // passed as the size argument of the conversion.
            environmentEffect.EnvironmentMap = GeometryUtil.CreateCubeFromCross(graphicsDevice, envMap, SimConstants.BufferSizeSmall);
            environmentEffect.EnableDefaultLighting();
            // EnvironmentMapAmount 1 gives the reflection full weight. FresnelFactor 0.7 makes the
            // reflection depend on viewing angle. A zero EnvironmentMapSpecular removes the map's
            // specular term, so reflections only modulate the lit colour.
            environmentEffect.EnvironmentMapAmount = 1;
            environmentEffect.FresnelFactor = 0.7f;
            environmentEffect.EnvironmentMapSpecular = Vector3.Zero;
            // Every menuHelp slot receives the Text48 string, so no entry is left null when it is
            // drawn or compared later.
            for (ushort u = 0; u < menuHelp.Length; ++u)
                menuHelp[u] = StringTable.Text48();
            // Each line of this stream is one mesh chunk. The line is split on '.', and the sixth
            // field (index 5) holds the packed geometry, so a line with fewer than six fields
            // throws. Peek returning -1 ends the loop at end of stream.
            Stream theST0 = TitleContainer.OpenStream(StringTable.GetString565());
            // Encoding.Default is only the fallback. With byte-order-mark detection enabled, a BOM
            // at the start of the stream selects the encoding instead.
            StreamReader theReader = new StreamReader(theST0, System.Text.Encoding.Default, true);
            List<MeshChunk> tempMSD = new List<MeshChunk>();
            while (theReader.Peek() > -1)
            {
                MeshChunk tempMSD2 = new MeshChunk();
                string[] largeSplit = theReader.ReadLine().Split('.');
                // ParseMeshData returns the vertices and writes the triangle indices through the
                // out parameter. Both go into the same MeshChunk, so the indices refer to that
                // chunk's own vertex array.
                tempMSD2.Vertices = GeometryUtil.ParseMeshData(out tempMSD2.Indices, largeSplit[5]);
                // Normals are recomputed from the index triangles, so any normals in the packed
                // data are replaced before the chunk is stored.
                tempMSD2.Vertices = GeometryUtil.RecalculateNormals(tempMSD2.Vertices, tempMSD2.Indices);
                tempMSD.Add(tempMSD2);
            }

            // items keeps the order of the lines in the stream, so a chunk's index equals its line
            // position.
            items = tempMSD.ToArray();
            // Four vertices start at the origin with an Up normal and zero texture coordinates.
            // The index list that follows, 0-1-3 and 3-1-2, forms two triangles sharing the 1–3
            // edge, so once positioned the four corners draw as one quad.
            vertices = new VertexPositionNormalTexture[] { 
                new VertexPositionNormalTexture(new Vector3(0.0f, 0, 0.0f), Vector3.Up, Vector2.Zero),
                 new VertexPositionNormalTexture(new Vector3(0.0f, 0, 0.0f), Vector3.Up, Vector2.Zero),
                  new VertexPositionNormalTexture(new Vector3(0.0f, 0, 0.0f), Vector3.Up, Vector2.Zero),
                   new VertexPositionNormalTexture(new Vector3(0.0f, 0, 0.0f), Vector3.Up, Vector2.Zero)};
            indices = new int[] { 0, 1, 3, 3, 1, 2 };
            // A fixed twelve-entry palette indexed by number. Entries 6 and 10 carry explicit
            // alpha (210 and 100), so they blend when drawn. The rest are opaque.
            colors = new Color[12];
            colors[0] = new Color(51, 51, 51);
            colors[1] = new Color(65, 65, 65);
            colors[2] = Color.White;
            colors[3] = new Color(40, 40, 40);
            colors[4] = Color.DarkGreen;
            colors[5] = Color.Red;
            colors[6] = new Color(210, 210, 210, 210);
            colors[7] = new Color(19, 119, 187);
            colors[8] = new Color(17, 181, 0);
            colors[9] = new Color(157, 157, 157);
            colors[10] = new Color(10, 10, 10, 100);
            colors[11] = new Color(150, 150, 150);

            // Slots 0–2 and 3–5 get the same three strings, so the two triples read identically.
            // Slots 6–9 are distinct.
            menuOptions[0] = StringTable.Text259();
            menuOptions[1] = StringTable.GetString566();
            menuOptions[2] = StringTable.GetString567();
            menuOptions[3] = StringTable.Text259();
            menuOptions[4] = StringTable.GetString566();
            menuOptions[5] = StringTable.GetString567();
            menuOptions[6] = StringTable.Text183();
            menuOptions[7] = StringTable.GetString568();
            menuOptions[8] = StringTable.GetString569();
            menuOptions[9] = StringTable.GetString570();
            overlayEffect = new BasicEffect(graphicsDevice);
            // selectedIds and redoIndices each start with one -1 entry, so code that reads their
            // first element finds a value even before anything is chosen or undone.
            selectedIds.Add(-1);
            redoIndices.Add(-1);
            // With both TextureEnabled and VertexColorEnabled, textured geometry drawn with this
            // effect is tinted by each vertex's colour. World starts at identity, so vertices are
            // used in their own coordinates until a caller changes it.
            basicEffect = new BasicEffect(graphicsDevice){World = Matrix.Identity,TextureEnabled = true,VertexColorEnabled=true };
            terrain.IsFullscreen =true;

            // Six ItemEntry records follow, each built fresh before it is filled and added, so no
            // two entries share field values by accident. The four transparent ones cover
            // adjoining bound ranges 18–25, 25–30, 30–48 and 48–90, with Scale falling as the
            // range rises (13.717 down to 7.91). All share the Text48 label.
            ItemEntry tempFilet = new ItemEntry();
            tempFilet.Path = StringTable.GetString571();
            tempFilet.IsTransparent = true;
            tempFilet.Label = StringTable.Text48();
            tempFilet.LowerBound = 18;
            tempFilet.UpperBound = 25;
            tempFilet.Scale = 13.717f;
            tempFilet.InnerRadius = 373.3296f;
            tempFilet.OuterRadius = 396.59137f;

            enemies.Add(tempFilet);
            tempFilet = new ItemEntry();
            tempFilet.Path = StringTable.GetString572();
            tempFilet.IsTransparent = true;
            tempFilet.Label = StringTable.Text48();
            tempFilet.LowerBound = 25;
            tempFilet.UpperBound = 30;
            tempFilet.Scale = 11.914f;
            tempFilet.InnerRadius = 405.88034f;
            tempFilet.OuterRadius = 431.7792f;

            enemies.Add(tempFilet);
            tempFilet = new ItemEntry();
            tempFilet.Path = StringTable.GetString573();
            tempFilet.IsTransparent = true;
            tempFilet.Label = StringTable.Text48();
            tempFilet.LowerBound = 30;
            tempFilet.UpperBound = 48;
            tempFilet.Scale = 10.41f;
            tempFilet.InnerRadius = 419.97122f;
            tempFilet.OuterRadius = 443.94147f;

            enemies.Add(tempFilet);
            tempFilet = new ItemEntry();
            tempFilet.Path = StringTable.GetString574();
            tempFilet.IsTransparent = true;
            tempFilet.Label = StringTable.Text48();
            tempFilet.LowerBound = 48;
            tempFilet.UpperBound = 90;
            tempFilet.Scale = 7.91f;
            tempFilet.InnerRadius = 525.456f;
            tempFilet.OuterRadius = 550.21344f;

            enemies.Add(tempFilet);
            // The two opaque entries overlap the transparent ranges (18–48 and 48–98). They are
            // the only ones that set Offset, so the transparent entries keep Offset's default.
            tempFilet = new ItemEntry();
            tempFilet.Path = StringTable.GetString575();
            tempFilet.IsTransparent = false;
            tempFilet.Label = StringTable.Text48();
            tempFilet.LowerBound = 18;
            tempFilet.UpperBound = 48;
            tempFilet.Scale = 7.01f;
            tempFilet.InnerRadius = 240.096f;
            tempFilet.Offset = 186.96f;
            tempFilet.OuterRadius = 448.9402f;

            enemies.Add(tempFilet);
            tempFilet = new ItemEntry();
            tempFilet.Path = StringTable.GetString576();
            tempFilet.IsTransparent = false;
            tempFilet.Label = StringTable.Text48();
            tempFilet.LowerBound = 48;
            tempFilet.UpperBound = 98;
            tempFilet.Scale = 4.637f;
            tempFilet.InnerRadius = 324.8381f;
            tempFilet.Offset = 264.65665f;
            tempFilet.OuterRadius = 590.4f;

            enemies.Add(tempFilet);

            // notes is sized to exactly 23 and filled at indices 0 through 22, one StringTable
            // string each.
            notes = new string[23];
            notes[0] = StringTable.GetString577();
            notes[1] = StringTable.GetString578();
            notes[2] = StringTable.GetString579();
            notes[3] = StringTable.GetString580();
            notes[4] = StringTable.GetString581();
            notes[5] = StringTable.GetString582();
            notes[6] = StringTable.GetString583();
            notes[7] = StringTable.GetString584();
            notes[8] = StringTable.GetString585();
            notes[9] = StringTable.GetString586();
            notes[10] = StringTable.GetString587();
            notes[11] = StringTable.GetString588();
            notes[12] = StringTable.GetString589();
            notes[13] = StringTable.GetString590();
            notes[14] = StringTable.GetString591();
            notes[15] = StringTable.GetString592();
            notes[16] = StringTable.GetString593();
            notes[17] = StringTable.GetString594();
            notes[18] = StringTable.GetString595();
            notes[19] = StringTable.GetString596();
            notes[20] = StringTable.GetString597();
            notes[21] = StringTable.GetString598();
            notes[22] = StringTable.GetString599();
            // Five anchor slots, each set to the origin, so callers find a defined position in
            // every slot before any editing.
            anchors = new Vector3[5];
            for (int i = 0; i < 5; ++i)
                anchors[i] = Vector3.Zero;
            // Only channel slot 2 is set to -1 here. The other channelVolumes entries keep
            // whatever they already held.
            channelVolumes[2] = -1;
            font = content.Load<SpriteFont>(StringTable.GetString600());
            hudFont = content.Load<SpriteFont>(StringTable.GetString601());

            // Route data is split on '|' into sections read by index: 3 holds nodes and links, 2
            // bounds, water and cells, 1 arrow groups, 0 anchors and other objects. If fewer than
            // four sections come back, Text48 entries are appended so indices 0–3 always exist.
            // For example, two sections get two padding entries. Extra sections are kept but not
            // read.
            string[] largeDatas = this.LoadRouteData(StringTable.GetString602()).Split('|');
            if (largeDatas.Length < 4)
                largeDatas = largeDatas.Concat(Enumerable.Repeat(StringTable.Text48(), 4 - largeDatas.Length)).ToArray();
            // Section 3 is processed only when it differs from the Text48 string. Each non-Text48
            // line is split on '/', and its first field chooses the record type: Text391 for a
            // link, Text392 for a constraint list, Text182 for a cable, anything else for a node.
            if (largeDatas[3] != StringTable.Text48())
            {
                string[] threeSplit = largeDatas[3].Split('\n');
                foreach (string threeSplit1 in threeSplit)
                {
                    if (threeSplit1 != StringTable.Text48())
                    {
                        string[] includingElevators1 = threeSplit1.Split('/');
                        if (includingElevators1[0] == StringTable.Text391())
                        {
                            // A link line needs at least twelve fields: merge flag, from/to ids,
                            // variant, five parameters and two more flags. Each flag is true only
                            // when its field equals Text94. Kind is fixed at 17 for every link
                            // read here.
                            ActorState tempELEV = new ActorState
                            {
                                IsMerge = includingElevators1[1] == StringTable.Text94(),
                                FromId = Convert.ToInt16(includingElevators1[2]),
                                ToId = Convert.ToInt16(includingElevators1[3]),
                                Variant = Convert.ToUInt16(includingElevators1[4]),
                                Param1 = Convert.ToUInt16(includingElevators1[5]),
                                Param2 = Convert.ToUInt16(includingElevators1[6]),
                                Param3 = Convert.ToUInt16(includingElevators1[7]),
                                Param4 = Convert.ToUInt16(includingElevators1[8]),
                                Param5 = Convert.ToUInt16(includingElevators1[9]),
                                CalmAnimate = includingElevators1[10] == StringTable.Text94(),
                                Loops = includingElevators1[11] == StringTable.Text94(),
                                Kind = 17
                            };
                            // Only non-merge links of variant 0 read the extra position fields
                            // 12–20 and get matrices. Variant 1 forces CalmAnimate true whether or
                            // not it merges. Every other combination keeps the flags as parsed.
                            if (tempELEV.IsMerge == false)
                            {
                                if (tempELEV.Variant == 0)
                                {
                                    // X and Z come from fields 12/14 (start) and 16/18 (end). Y is
                                    // then replaced by the terrain height at that spot, so the
                                    // stored positions sit on the ground before the offsets are
                                    // added.
                                    Vector3 initPositionElevator0 = new Vector3(Convert.ToInt32(includingElevators1[12]), 0, Convert.ToInt32(includingElevators1[14]));
                                    Vector3 finalPositionElevator0 = new Vector3(Convert.ToInt32(includingElevators1[16]), 0, Convert.ToInt32(includingElevators1[18]));
                                    initPositionElevator0.Y = cameraController.GetHeightAt(initPositionElevator0, true);
                                    finalPositionElevator0.Y = cameraController.GetHeightAt(finalPositionElevator0, true);
                                    // The odd fields between the coordinates hold the start height
                                    // offset, the heading, the end height offset and two idle
                                    // rotation values. IdleRotation.X is read as unsigned, so a
                                    // negative value there throws.
                                    tempELEV.StartOffset = Convert.ToInt16(includingElevators1[13]);
                                    tempELEV.Heading = Convert.ToInt16(includingElevators1[15]);
                                    tempELEV.EndOffset = Convert.ToInt16(includingElevators1[17]);
                                    tempELEV.IdleRotation.Y =Convert.ToInt16(includingElevators1[19]);
                                    tempELEV.IdleRotation.X = Convert.ToUInt16(includingElevators1[20]) ;

                                    // XNA composes row vectors, so the start model is first turned
                                    // about Y by Heading degrees and then moved. For example,
                                    // Heading 90 at ground point (100, h, 200) with StartOffset 5
                                    // turns a quarter turn and lands at (100, h+5, 200).
                                    tempELEV.StartMatrix = GeometryUtil.RotationYDegrees(tempELEV.Heading) * Matrix.CreateTranslation(new Vector3(initPositionElevator0.X, initPositionElevator0.Y + tempELEV.StartOffset, initPositionElevator0.Z));
                                    // The end transform adds a tilt about X of IdleRotation.X ×
                                    // -90 degrees before the Y turn. A value of 1 tilts -90°, 2
                                    // tilts -180°, and 0 leaves it upright. Only then is it moved
                                    // to the end ground point raised by EndOffset.
                                    tempELEV.EndMatrix = GeometryUtil.RotationXDegrees(tempELEV.IdleRotation.X * -90f) * GeometryUtil.RotationYDegrees(tempELEV.IdleRotation.Y) * Matrix.CreateTranslation(new Vector3(finalPositionElevator0.X, finalPositionElevator0.Y + tempELEV.EndOffset, finalPositionElevator0.Z));
                                }
                                else if (tempELEV.Variant == 1)
                                    tempELEV.CalmAnimate = true;
                            }
                            else if (tempELEV.IsMerge == true && tempELEV.Variant == 1)
                                tempELEV.CalmAnimate = true;
                            // Every parsed link is stored, including merge links and variants
                            // without matrices.
                            links.Add(tempELEV);

                        }
                        else if (includingElevators1[0] == StringTable.Text392())
                        {
                            // A constraint line whose second field is Text48 adds nothing.
                            // Otherwise every field from index 1 on is a dash-separated triple,
                            // for example "3-7-40", which gives FirstId 3, SecondId 7 and Size 40.
                            // Each triple becomes a non-shallow entry.
                            if (includingElevators1[1] != StringTable.Text48())
                            {
                                for (ushort anyUShort1 = 1; anyUShort1 < includingElevators1.Count(); ++anyUShort1)
                                {
                                    string[] anySplit111 = includingElevators1[anyUShort1].Split('-');
                                    ActorEntry tempZorp = new ActorEntry();
                                    tempZorp.IsShallow = false;
                                    tempZorp.FirstId = Convert.ToInt16(anySplit111[0]);
                                    tempZorp.SecondId = Convert.ToInt16(anySplit111[1]);
                                    tempZorp.Size = Convert.ToUInt16(anySplit111[2]);
                                    constraints.Add(tempZorp);
                                }
                            }
                        }
                        else if (includingElevators1[0] == StringTable.Text182())
                        {
                            // A cable line's fields after the tag are points written as "x_h_z".
                            // The three arrays are sized to that count, so a tag-only line
                            // produces empty arrays.
                            Cable spinners = new Cable();
                            spinners.Points = new Vector3[includingElevators1.Count() - 1];
                            spinners.AdditionalHeights = new float[includingElevators1.Count() - 1];
                            Vector3[] spinner_checkList = new Vector3[includingElevators1.Count() - 1];
                            for (ushort spinnerFP = 1; spinnerFP < includingElevators1.Count(); spinnerFP++)
                            {
                                string[] spinnerSplit = includingElevators1[spinnerFP].Split('_');
                                // Each point is placed on the terrain at (x, z). The h value is
                                // stored separately in AdditionalHeights, not in the point.
                                spinners.Points[spinnerFP - 1] = new Vector3(Convert.ToInt32(spinnerSplit[0]), 0, Convert.ToInt32(spinnerSplit[2]));
                                spinners.Points[spinnerFP - 1].Y = cameraController.GetHeightAt(spinners.Points[spinnerFP - 1], true);
                                spinners.AdditionalHeights[spinnerFP-1]=Convert.ToSingle(spinnerSplit[1]);
                                // The ribbon uses a raised copy of each point. "10_2.5_20" keeps
                                // Points at (10, ground, 20) but feeds (10, ground+2.5, 20) to the
                                // ribbon. Convert.ToSingle parses h with the current culture's
                                // decimal separator.
                                spinner_checkList[spinnerFP - 1] = spinners.Points[spinnerFP - 1];
                                spinner_checkList[spinnerFP - 1].Y += spinners.AdditionalHeights[spinnerFP - 1];
                            }
                            // CreateRibbon builds width-3 geometry along the raised points and
                            // returns the triangle indices through the out parameter. Bounds are
                            // then computed from those vertices, so they enclose the ribbon rather
                            // than the ground points.
                            spinners.Vertices = meshBuilder2.CreateRibbon(out spinners.Indices, spinner_checkList, 3f);
                            spinners.Bounds = GeometryUtil.ComputeBounds(ref spinners.Vertices);
                            cables.Add(spinners);
                        }
                        else
                        {
                            // Shadow casting defaults to true and is read from field 6 only when
                            // the line has at least seven fields, so older six-field node lines
                            // still cast shadows.
                            bool castsShadow = true;
                            if (includingElevators1.Length >= 7) castsShadow = (includingElevators1[6] == StringTable.Text94());
                            // NextId starts at -1 and is filled in by the link pass below. X and Z
                            // come from fields 3 and 5, the height offset from field 4, and the
                            // terrain height from the camera controller replaces Y.
                            Node tempNO0 = new Node
                            {
                                CastsShadow = castsShadow,
                                Id = Convert.ToInt16(includingElevators1[0]),
                                ParentId = Convert.ToInt16(includingElevators1[1]),
                                NextId = -1,
                                Kind = Convert.ToUInt16(includingElevators1[2]),
                                Position = new Vector3(Convert.ToInt32(includingElevators1[3]), 0, Convert.ToInt32(includingElevators1[5])),
                                HeightOffset = Convert.ToInt16(includingElevators1[4])
                            };
                            tempNO0.Position.Y = cameraController.GetHeightAt(tempNO0.Position, true);
                            nodes.Add(tempNO0);
                        }
                    }
                }
                // Chains nodes using the links. For each link, the first node whose Id equals
                // FromId gets NextId = ToId. A link with no matching FromId changes nothing. If
                // several links share a FromId, the last one processed wins. The node is read,
                // changed and written back, so the list holds the update even if Node is a value
                // type.
                for (int anyInt = 0; anyInt < links.Count; ++anyInt)
                {
                    ActorState tempSE1 = links[anyInt];
                    for (int anyInt1 = 0; anyInt1 < nodes.Count; ++anyInt1)
                    {
                        Node tempSE2 = nodes[anyInt1];
                        if (tempSE2.Id == tempSE1.FromId)
                        {
                            tempSE2.NextId = tempSE1.ToId;
                            nodes[anyInt1] = tempSE2;
                            break;
                        }
                    }
                }
                // Placement is refreshed for all nodes only after every NextId is set, so each
                // refresh sees the final chain.
                for (int anyInt = 0; anyInt < nodes.Count; ++anyInt)
                {
                    RefreshPlacement(anyInt, false, false, false);
                }
                // Curb pieces are created in a separate pass, after every node's placement has
                // already been refreshed.
                for (int anyInt = 0; anyInt < nodes.Count; ++anyInt)
                    CreateCurbPieces(anyInt);
            }

            // Models load into modelCache under StringTable keys. The dedicated fields in between
            // hold models that are used directly rather than by key.
            modelCache.Add(StringTable.GetString604(), content.Load<Model>(StringTable.GetString605()));
            modelCache.Add(StringTable.GetString606(), content.Load<Model>(StringTable.GetString607()));
            modelCache.Add(StringTable.GetString608(), content.Load<Model>(StringTable.GetString609()));
            towerModel = content.Load<Model>(StringTable.GetString610());
            groundModel = content.Load<Model>(StringTable.GetString611());
            wallModel = content.Load<Model>(StringTable.GetString612());
            rockModel = content.Load<Model>(StringTable.GetString613());
            propModel = content.Load<Model>(StringTable.GetString614());
            bridgeModel = content.Load<Model>(StringTable.GetString615());
            stairModel = content.Load<Model>(StringTable.GetString616());
            fenceModel = content.Load<Model>(StringTable.GetString617());
            roofModel = content.Load<Model>(StringTable.GetString618());
            doorModel = content.Load<Model>(StringTable.GetString619());
            modelCache.Add(StringTable.GetString620(), content.Load<Model>(StringTable.GetString621()));
            modelCache.Add(StringTable.GetString622(), content.Load<Model>(StringTable.GetString623()));
            modelCache.Add(StringTable.GetString624(), content.Load<Model>(StringTable.GetString625()));
            modelCache.Add(StringTable.GetString626(), content.Load<Model>(StringTable.GetString627()));
            modelCache.Add(StringTable.GetString628(), content.Load<Model>(StringTable.GetString629()));
            modelCache.Add(StringTable.GetString630(), content.Load<Model>(StringTable.GetString631()));
            modelCache.Add(StringTable.GetString632(), content.Load<Model>(StringTable.GetString633()));
            modelCache.Add(StringTable.GetString634(), content.Load<Model>(StringTable.GetString635()));
            modelCache.Add(StringTable.GetString636(), content.Load<Model>(StringTable.GetString637()));
            modelCache.Add(StringTable.GetString638(), content.Load<Model>(StringTable.GetString639()));
            modelCache.Add(StringTable.GetString640(), content.Load<Model>(StringTable.GetString641()));
            modelCache.Add(StringTable.GetString642(), content.Load<Model>(StringTable.GetString643()));
            modelCache.Add(StringTable.GetString644(), content.Load<Model>(StringTable.GetString645()));
            modelCache.Add(StringTable.GetString646(), content.Load<Model>(StringTable.GetString647()));
            modelCache.Add(StringTable.GetString648(), content.Load<Model>(StringTable.GetString649()));
            modelCache.Add(StringTable.GetString650(), content.Load<Model>(StringTable.GetString651()));
            modelCache.Add(StringTable.GetString652(), content.Load<Model>(StringTable.GetString653()));
            modelCache.Add(StringTable.GetString654(), content.Load<Model>(StringTable.GetString655()));
            modelCache.Add(StringTable.GetString656(), content.Load<Model>(StringTable.GetString657()));
            modelCache.Add(StringTable.GetString658(), content.Load<Model>(StringTable.GetString659()));
            modelCache.Add(StringTable.GetString660(), content.Load<Model>(StringTable.GetString661()));
            modelCache.Add(StringTable.GetString662(), content.Load<Model>(StringTable.GetString663()));
            modelCache.Add(StringTable.GetString664(), content.Load<Model>(StringTable.GetString665()));
            modelCache.Add(StringTable.GetString666(), content.Load<Model>(StringTable.GetString667()));
            modelCache.Add(StringTable.GetString668(), content.Load<Model>(StringTable.GetString669()));
            modelCache.Add(StringTable.GetString670(), content.Load<Model>(StringTable.GetString671()));

            // Textures go into textures2 under StringTable keys, and later code looks them up by
            // those same keys, for example the widget size text and the toolbar icons.
            textures2.Add(StringTable.GetString672(), content.Load<Texture2D>(StringTable.GetString673()));
            textures2.Add(StringTable.GetString674(), content.Load<Texture2D>(StringTable.GetString675()));
            textures2.Add(StringTable.GetString676(), content.Load<Texture2D>(StringTable.GetString677()));
            textures2.Add(StringTable.GetString678(), content.Load<Texture2D>(StringTable.GetString679()));
            textures2.Add(StringTable.GetString680(), content.Load<Texture2D>(StringTable.GetString681()));
            textures2.Add(StringTable.GetString682(), content.Load<Texture2D>(StringTable.GetString683()));
            textures2.Add(StringTable.GetString684(), content.Load<Texture2D>(StringTable.GetString685()));
            textures2.Add(StringTable.GetString686(), content.Load<Texture2D>(StringTable.GetString687()));
            textures2.Add(StringTable.GetString688(), content.Load<Texture2D>(StringTable.GetString689()));
            textures2.Add(StringTable.GetString690(), content.Load<Texture2D>(StringTable.GetString691()));
            textures2.Add(StringTable.GetString692(), content.Load<Texture2D>(StringTable.GetString693()));
            textures2.Add(StringTable.GetString694(), content.Load<Texture2D>(StringTable.GetString695()));
            textures2.Add(StringTable.GetString696(), content.Load<Texture2D>(StringTable.GetString697()));
            textures2.Add(StringTable.GetString698(), content.Load<Texture2D>(StringTable.GetString699()));
            textures2.Add(StringTable.GetString700(), content.Load<Texture2D>(StringTable.GetString701()));
            textures2.Add(StringTable.GetString702(), content.Load<Texture2D>(StringTable.GetString703()));
            textures2.Add(StringTable.GetString704(), content.Load<Texture2D>(StringTable.GetString705()));
            textures2.Add(StringTable.GetString706(), content.Load<Texture2D>(StringTable.GetString707()));
            textures2.Add(StringTable.GetString708(), content.Load<Texture2D>(StringTable.GetString709()));
            textures2.Add(StringTable.GetString710(), content.Load<Texture2D>(StringTable.GetString711()));
            textures2.Add(StringTable.GetString712(), content.Load<Texture2D>(StringTable.GetString713()));
            textures2.Add(StringTable.GetString714(), content.Load<Texture2D>(StringTable.GetString715()));
            textures2.Add(StringTable.GetString716(), content.Load<Texture2D>(StringTable.GetString717()));
            textures2.Add(StringTable.GetString718(), content.Load<Texture2D>(StringTable.GetString719()));
            textures2.Add(StringTable.GetString720(), content.Load<Texture2D>(StringTable.GetString721()));
            textures2.Add(StringTable.GetString722(), content.Load<Texture2D>(StringTable.GetString723()));
            textures2.Add(StringTable.GetString724(), content.Load<Texture2D>(StringTable.GetString725()));
            textures2.Add(StringTable.GetString726(), content.Load<Texture2D>(StringTable.GetString727()));
            textures2.Add(StringTable.GetString728(), content.Load<Texture2D>(StringTable.GetString729()));
            textures2.Add(StringTable.GetString730(), content.Load<Texture2D>(StringTable.GetString731()));
            textures2.Add(StringTable.GetString732(), content.Load<Texture2D>(StringTable.GetString733()));
            textures2.Add(StringTable.GetString734(), content.Load<Texture2D>(StringTable.GetString735()));
            textures2.Add(StringTable.GetString736(), content.Load<Texture2D>(StringTable.GetString737()));
            textures2.Add(StringTable.GetString738(), content.Load<Texture2D>(StringTable.GetString739()));
            textures2.Add(StringTable.GetString740(), content.Load<Texture2D>(StringTable.GetString741()));
            textures2.Add(StringTable.GetString742(), content.Load<Texture2D>(StringTable.GetString743()));
            // These entries are generated 1×1 textures built from colour functions, not loaded
            // assets, so they need no content file.
            textures2.Add(StringTable.GetString744(), GeometryUtil.CreateTextureFromFunction(graphicsDevice, 1, 1, GetShadowColor));
            textures2.Add(StringTable.GetString745(), GeometryUtil.CreateTextureFromFunction(graphicsDevice, 1, 1, GetHighlightColor));
            textures2.Add(StringTable.GetString746(), GeometryUtil.CreateTextureFromFunction(graphicsDevice, 1, 1, GetGridColor));
            textures2.Add(StringTable.GetString747(), GeometryUtil.CreateTextureFromFunction(graphicsDevice, 1, 1, GetSelectionColor));
            textures2.Add(StringTable.GetString748(), GeometryUtil.CreateTextureFromFunction(graphicsDevice, 1, 1, (xx) => { return Color.White; }));
            // This function returns Black for an even argument and Gray for an odd one.
            textures2.Add(StringTable.GetString749(), GeometryUtil.CreateTextureFromFunction(graphicsDevice, 1, 1, (xx) => { if (xx % 2 == 0) return Color.Black; else return Color.Gray; }));
            textures2.Add(StringTable.GetString750(), content.Load<Texture2D>(StringTable.GetString751()));
            textures2.Add(StringTable.GetString752(), content.Load<Texture2D>(StringTable.GetString753()));
            textures2.Add(StringTable.GetString754(), content.Load<Texture2D>(StringTable.GetString755()));
            textures2.Add(StringTable.GetString756(), content.Load<Texture2D>(StringTable.GetString757()));
            textures2.Add(StringTable.GetString758(), content.Load<Texture2D>(StringTable.GetString759()));
            textures2.Add(StringTable.GetString760(), content.Load<Texture2D>(StringTable.GetString761()));
            // Several keys here load the same asset name. The ContentManager returns its cached
            // instance for a repeated name, so these keys share one texture.
            textures2.Add(StringTable.GetString762(), content.Load<Texture2D>(StringTable.GetString763()));
            textures2.Add(StringTable.GetString764(), content.Load<Texture2D>(StringTable.GetString763()));
            textures2.Add(StringTable.GetString765(), content.Load<Texture2D>(StringTable.GetString763()));
            textures2.Add(StringTable.GetString766(), content.Load<Texture2D>(StringTable.GetString763()));
            textures2.Add(StringTable.GetString767(), content.Load<Texture2D>(StringTable.GetString763()));
            textures2.Add(StringTable.GetString768(), content.Load<Texture2D>(StringTable.GetString769()));
            textures2.Add(StringTable.GetString770(), content.Load<Texture2D>(StringTable.GetString771()));
            textures2.Add(StringTable.GetString772(), content.Load<Texture2D>(StringTable.GetString773()));
            textures2.Add(StringTable.GetString774(), content.Load<Texture2D>(StringTable.GetString757()));
            textures2.Add(StringTable.GetString775(), content.Load<Texture2D>(StringTable.GetString776()));
            textures2.Add(StringTable.GetString777(), content.Load<Texture2D>(StringTable.GetString778()));
            textures2.Add(StringTable.GetString779(), content.Load<Texture2D>(StringTable.GetString780()));
            textures2.Add(StringTable.GetString781(), content.Load<Texture2D>(StringTable.GetString782()));
            textures2.Add(StringTable.GetString783(), content.Load<Texture2D>(StringTable.GetString784()));
            textures2.Add(StringTable.GetString785(), content.Load<Texture2D>(StringTable.GetString786()));
            textures2.Add(StringTable.GetString787(), content.Load<Texture2D>(StringTable.GetString788()));
            textures2.Add(StringTable.GetString789(), content.Load<Texture2D>(StringTable.GetString790()));
            textures2.Add(StringTable.GetString791(), content.Load<Texture2D>(StringTable.GetString792()));
            textures2.Add(StringTable.GetString793(), content.Load<Texture2D>(StringTable.GetString794()));
            textures2.Add(StringTable.GetString795(), content.Load<Texture2D>(StringTable.GetString796()));
            textures2.Add(StringTable.GetString797(), content.Load<Texture2D>(StringTable.GetString798()));
            textures2.Add(StringTable.GetString799(), content.Load<Texture2D>(StringTable.GetString800()));
            textures2.Add(StringTable.GetString801(), content.Load<Texture2D>(StringTable.GetString802()));
            textures2.Add(StringTable.GetString803(), content.Load<Texture2D>(StringTable.GetString804()));
            textures2.Add(StringTable.GetString805(), content.Load<Texture2D>(StringTable.GetString806()));
            textures2.Add(StringTable.GetString807(), content.Load<Texture2D>(StringTable.GetString808()));
            textures2.Add(StringTable.GetString809(), content.Load<Texture2D>(StringTable.GetString810()));
            textures2.Add(StringTable.GetString811(), content.Load<Texture2D>(StringTable.GetString812()));
            textures2.Add(StringTable.GetString813(), content.Load<Texture2D>(StringTable.GetString814()));
            textures2.Add(StringTable.GetString815(), content.Load<Texture2D>(StringTable.GetString802()));
            textures2.Add(StringTable.GetString816(), content.Load<Texture2D>(StringTable.GetString800()));
            textures2.Add(StringTable.GetString817(), content.Load<Texture2D>(StringTable.GetString804()));
            textures2.Add(StringTable.GetString818(), content.Load<Texture2D>(StringTable.GetString806()));
            textures2.Add(StringTable.GetString819(), content.Load<Texture2D>(StringTable.GetString820()));
            textures2.Add(StringTable.GetString821(), content.Load<Texture2D>(StringTable.GetString822()));
            textures2.Add(StringTable.GetString823(), content.Load<Texture2D>(StringTable.GetString824()));
            textures2.Add(StringTable.GetString825(), content.Load<Texture2D>(StringTable.GetString826()));
            textures2.Add(StringTable.GetString827(), content.Load<Texture2D>(StringTable.GetString828()));
            textures2.Add(StringTable.GetString829(), content.Load<Texture2D>(StringTable.GetString830()));
            textures2.Add(StringTable.GetString831(), content.Load<Texture2D>(StringTable.GetString832()));
            textures2.Add(StringTable.GetString833(), content.Load<Texture2D>(StringTable.GetString834()));
            textures2.Add(StringTable.GetString835(), content.Load<Texture2D>(StringTable.GetString836()));
            textures2.Add(StringTable.GetString837(), content.Load<Texture2D>(StringTable.GetString838()));
            textures2.Add(StringTable.GetString839(), content.Load<Texture2D>(StringTable.GetString840()));
            textures2.Add(StringTable.GetString841(), content.Load<Texture2D>(StringTable.GetString842()));
            textures2.Add(StringTable.GetString843(), content.Load<Texture2D>(StringTable.GetString844()));
            textures2.Add(StringTable.LookupString845(), content.Load<Texture2D>(StringTable.LookupString846()));
            textures2.Add(StringTable.LookupString847(), content.Load<Texture2D>(StringTable.LookupString848()));
            textures2.Add(StringTable.LookupString849(), content.Load<Texture2D>(StringTable.LookupString850()));
            textures2.Add(StringTable.LookupString851(), content.Load<Texture2D>(StringTable.LookupString852()));
            textures2.Add(StringTable.LookupString853(), content.Load<Texture2D>(StringTable.LookupString854()));
            textures2.Add(StringTable.LookupString855(), content.Load<Texture2D>(StringTable.LookupString856()));
            textures2.Add(StringTable.LookupString857(), content.Load<Texture2D>(StringTable.LookupString858()));
            textures2.Add(StringTable.LookupString859(), content.Load<Texture2D>(StringTable.LookupString860()));
            textures2.Add(StringTable.LookupString861(), content.Load<Texture2D>(StringTable.LookupString862()));
            textures2.Add(StringTable.LookupString863(), content.Load<Texture2D>(StringTable.LookupString864()));
            textures2.Add(StringTable.LookupString865(), content.Load<Texture2D>(StringTable.LookupString866()));
            textures2.Add(StringTable.LookupString867(), content.Load<Texture2D>(StringTable.LookupString868()));
            textures2.Add(StringTable.LookupString869(), content.Load<Texture2D>(StringTable.LookupString870()));
            textures2.Add(StringTable.LookupString871(), content.Load<Texture2D>(StringTable.LookupString872()));
            textures2.Add(StringTable.LookupString873(), content.Load<Texture2D>(StringTable.LookupString874()));
            textures2.Add(StringTable.LookupString875(), content.Load<Texture2D>(StringTable.LookupString876()));
            textures2.Add(StringTable.LookupString877(), content.Load<Texture2D>(StringTable.LookupString878()));
            textures2.Add(StringTable.LookupString879(), content.Load<Texture2D>(StringTable.LookupString880()));
            textures2.Add(StringTable.LookupString881(), content.Load<Texture2D>(StringTable.LookupString882()));
            textures2.Add(StringTable.LookupString883(), content.Load<Texture2D>(StringTable.LookupString884()));
            textures2.Add(StringTable.LookupString885(), content.Load<Texture2D>(StringTable.LookupString886()));
            textures2.Add(StringTable.LookupString887(), content.Load<Texture2D>(StringTable.LookupString888()));
            // Fifteen link textures, kinds 0 through 14 inclusive. Each key is LookupString1379
            // followed by the kind number, and each path is LinkTexturePath followed by the same
            // number. For example, kind 7 uses key prefix+"7" and path prefix+"7".
            for (int kind = 0; kind <= 14; kind++)
                textures2.Add(StringTable.LookupString1379() + kind, content.Load<Texture2D>(StringTable.LinkTexturePath() + kind));

            // Toolbar labels. Ids with parent -1 and a final true form the top row of 45×45 icons,
            // stepped 46 pixels apart from x 0 to 552. Each ends with the textures2 key of its
            // icon.
            AddLabel(0, -1, StringTable.LookupString889(), 0, 0, 45, 45, StringTable.LookupString890(), StringTable.GetString819(), 0, true);
            AddLabel(3, -1, StringTable.LookupString891(), 46, 0, 45, 45, StringTable.LookupString892(), StringTable.GetString825(), 0, true);
            AddLabel(2764, -1, StringTable.LookupString893(), 92, 0, 45, 45, StringTable.LookupString894(), StringTable.LookupString849(), 0, true);
            AddLabel(2758, -1, StringTable.LookupString895(), 138, 0, 45, 45, StringTable.LookupString896(), StringTable.LookupString845(), 0, true);
            AddLabel(5, -1, StringTable.LookupString897(), 184, 0, 45, 45, StringTable.LookupString898(), StringTable.GetString843(), 0, true);
            AddLabel(2, -1, StringTable.LookupString899(), 230, 0, 45, 45, StringTable.LookupString900(), StringTable.GetString823(), 0, true);
            AddLabel(6, -1, StringTable.LookupString901(), 276, 0, 45, 45, StringTable.LookupString902(), StringTable.GetString831(), 0, true);
            AddLabel(8, -1, StringTable.LookupString903(), 322, 0, 45, 45, StringTable.LookupString904(), StringTable.GetString835(), 0, true);
            AddLabel(4, -1, StringTable.LookupString905(), 368, 0, 45, 45, StringTable.LookupString906(), StringTable.GetString827(), 0, true);
            AddLabel(7, -1, StringTable.LookupString907(), 414, 0, 45, 45, StringTable.GetString584(), StringTable.GetString833(), 0, true);
            AddLabel(1, -1, StringTable.LookupString908(), 460, 0, 45, 45, StringTable.LookupString909(), StringTable.GetString821(), 0, true);
            AddLabel(2752, -1, StringTable.LookupString910(), 506, 0, 45, 45, StringTable.LookupString911(), StringTable.LookupString847(), 0, true);
            AddLabel(2751, -1, StringTable.LookupString912(), 552, 0, 45, 45, StringTable.LookupString913(), StringTable.GetString839(), 0, true);
            // The right column sits 40 pixels in from screenWidth at y 0, 52 and 104. For example,
            // at a width of 1280 these labels sit at x 1240.
            AddLabel(9, -1, StringTable.LookupString914(), screenWidth - 40, 0, 40, 40, StringTable.LookupString915(), StringTable.GetString839(), 0, true);
            AddLabel(15, -1, StringTable.LookupString916(), screenWidth - 40, 52, 40, 40, StringTable.LookupString917(), StringTable.GetString841(), 0, true);
            AddLabel(16, -1, StringTable.LookupString918(), screenWidth - 40, 104, 40, 40, StringTable.LookupString919(), StringTable.LookupString865(), 0, true);
            // Children of 9 are 150-wide text rows at screenWidth-191 (150 wide plus 41 clearance
            // for the icon column). They are stacked 26 pixels apart with a height of 25, leaving
            // a one-pixel gap.
            AddLabel(28, 9, StringTable.LookupString920(), screenWidth - 191, 0, 150, 25, StringTable.LookupString921(), StringTable.Text48(), 0, false);
            AddLabel(10, 9, StringTable.LookupString922(), screenWidth - 191, 26, 150, 25, StringTable.LookupString923(), StringTable.Text48(), 0, false);
            AddLabel(11, 9, StringTable.LookupString924(), screenWidth - 191, 52, 150, 25, StringTable.LookupString915(), StringTable.Text48(), 0, false);
            AddLabel(12, 9, StringTable.LookupString925(), screenWidth - 191, 78, 150, 25, StringTable.LookupString926(), StringTable.Text48(), 0, false);
            AddLabel(13, 9, StringTable.LookupString927(), screenWidth - 191, 104, 150, 25, StringTable.LookupString928(), StringTable.Text48(), 0, false);
            // Children of 15 use the same column at y 156, 78, 104 and 130. They are listed in
            // that order, so their y order differs from their id order.
            AddLabel(17, 15, StringTable.LookupString912(), screenWidth - 191, 156, 150, 25, StringTable.LookupString929(), StringTable.Text48(), 0, false);
            AddLabel(18, 15, StringTable.LookupString930(), screenWidth - 191, 78, 150, 25, StringTable.LookupString931(), StringTable.Text48(), 0, false);
            AddLabel(36, 15, StringTable.LookupString932(), screenWidth - 191, 104, 150, 25, StringTable.LookupString933(), StringTable.Text48(), 0, false);
            AddLabel(37, 15, StringTable.LookupString934(), screenWidth - 191, 130, 150, 25, StringTable.LookupString935(), StringTable.Text48(), 0, false);
            // Children of 37 open one column further left, at screenWidth-342, which is 191 plus
            // another 151.
            AddLabel(38, 37, StringTable.LookupString936(), screenWidth - 342, 130, 150, 25, StringTable.LookupString937(), StringTable.Text48(), 0, false);
            AddLabel(39, 37, StringTable.LookupString938(), screenWidth - 342, 156, 150, 25, StringTable.LookupString939(), StringTable.Text48(), 0, false);
            AddLabel(2785, 37, StringTable.LookupString940(), screenWidth - 342, 182, 150, 25, StringTable.LookupString941(), StringTable.Text48(), 0, false);
            AddLabel(2786, 37, StringTable.LookupString942(), screenWidth - 342, 208, 150, 25, StringTable.LookupString943(), StringTable.Text48(), 0, false);
            // Children of 16 are 40×36 icons in two columns (screenWidth-81 and -123), stepped 37
            // pixels down from y 104.
            AddLabel(20, 16, StringTable.LookupString944(), screenWidth - 81, 104, 40, 36, StringTable.LookupString945(), StringTable.LookupString851(), 0, false);
            AddLabel(21, 16, StringTable.LookupString946(), screenWidth - 81, 141, 40, 36, StringTable.LookupString947(), StringTable.LookupString853(), 0, false);
            AddLabel(22, 16, StringTable.LookupString948(), screenWidth - 81, 178, 40, 36, StringTable.LookupString949(), StringTable.LookupString855(), 0, false);
            AddLabel(23, 16, StringTable.LookupString950(), screenWidth - 81, 215, 40, 36, StringTable.LookupString951(), StringTable.LookupString857(), 0, false);
            AddLabel(24, 16, StringTable.LookupString952(), screenWidth - 123, 104, 40, 36, StringTable.LookupString953(), StringTable.LookupString859(), 0, false);
            AddLabel(25, 16, StringTable.LookupString954(), screenWidth - 123, 141, 40, 36, StringTable.LookupString955(), StringTable.LookupString861(), 0, false);
            AddLabel(26, 16, StringTable.LookupString956(), screenWidth - 123, 178, 40, 36, StringTable.LookupString957(), StringTable.LookupString863(), 0, false);
            AddLabel(27, 16, StringTable.LookupString958(), screenWidth - 123, 215, 40, 36, StringTable.LookupString959(), StringTable.LookupString865(), 0, false);
            // Every child of 28 gets the same rectangle at y -30, above the top edge of the
            // screen, and a Text48 texture key.
            AddLabel(29, 28, StringTable.LookupString960(), screenWidth - 342, -30, 150, 25, StringTable.LookupString961(), StringTable.Text48(), 0, false);
            AddLabel(30, 28, StringTable.LookupString962(), screenWidth - 342, -30, 150, 25, StringTable.LookupString963(), StringTable.Text48(), 0, false);
            AddLabel(31, 28, StringTable.LookupString964(), screenWidth - 342, -30, 150, 25, StringTable.LookupString965(), StringTable.Text48(), 0, false);
            AddLabel(32, 28, StringTable.LookupString966(), screenWidth - 342, -30, 150, 25, StringTable.LookupString929(), StringTable.Text48(), 0, false);
            AddLabel(33, 28, StringTable.LookupString967(), screenWidth - 342, -30, 150, 25, StringTable.LookupString902(), StringTable.Text48(), 0, false);
            AddLabel(34, 28, StringTable.LookupString968(), screenWidth - 342, -30, 150, 25, StringTable.LookupString906(), StringTable.Text48(), 0, false);
            AddLabel(35, 28, StringTable.LookupString969(), screenWidth - 342, -30, 150, 25, StringTable.LookupString904(), StringTable.Text48(), 0, false);
            AddLabel(40, 28, StringTable.LookupString970(), screenWidth - 342, -30, 150, 25, StringTable.LookupString971(), StringTable.Text48(), 0, false);
            AddLabel(2759, 28, StringTable.LookupString972(), screenWidth - 342, -30, 150, 25, StringTable.LookupString896(), StringTable.Text48(), 0, false);
            AddLabel(2760, 28, StringTable.LookupString973(), screenWidth - 342, -30, 150, 25, StringTable.LookupString911(), StringTable.Text48(), 0, false);
            AddLabel(2765, 28, StringTable.LookupString974(), screenWidth - 342, -30, 150, 25, StringTable.LookupString975(), StringTable.Text48(), 0, false);
            // Children of 2752 drop below its top-row icon at x 506, starting at y 55 just under
            // the 45-pixel button.
            AddLabel(2753, 2752, StringTable.LookupString976(), 506, 55, 150, 25, StringTable.LookupString977(), StringTable.Text48(), 0, false);
            AddLabel(2754, 2752, StringTable.LookupString978(), 506, 81, 150, 25, StringTable.LookupString979(), StringTable.Text48(), 0, false);
            AddLabel(2755, 2752, StringTable.LookupString980(), 506, 107, 150, 25, StringTable.LookupString981(), StringTable.Text48(), 0, false);
            AddLabel(2782, 2752, StringTable.LookupString982(), 506, 133, 150, 25, StringTable.LookupString983(), StringTable.Text48(), 0, false);
            AddLabel(2783, 2752, StringTable.LookupString984(), 506, 159, 150, 25, StringTable.LookupString985(), StringTable.Text48(), 0, false);
            AddLabel(2794, 2752, StringTable.LookupString986(), 506, 185, 150, 25, StringTable.LookupString987(), StringTable.Text48(), 0, false);
            AddLabel(2795, 2752, StringTable.LookupString988(), 506, 211, 150, 25, StringTable.LookupString989(), StringTable.Text48(), 0, false);
            AddLabel(2788, 2752, StringTable.LookupString990(), 506, 237, 150, 25, StringTable.LookupString991(), StringTable.Text48(), 0, false);
            // Children of 2755 form a second column at x 656 (506 + 150). It starts level with its
            // parent row at y 107 and runs 26 pixels per item down to 653.
            AddLabel(2756, 2755, StringTable.LookupString980(), 656, 107, 150, 25, StringTable.LookupString992(), StringTable.Text48(), 0, false);
            AddLabel(2757, 2755, StringTable.LookupString993(), 656, 133, 150, 25, StringTable.LookupString994(), StringTable.Text48(), 0, false);
            AddLabel(2761, 2755, StringTable.LookupString995(), 656, 159, 150, 25, StringTable.LookupString996(), StringTable.Text48(), 0, false);
            AddLabel(2762, 2755, StringTable.LookupString997(), 656, 185, 150, 25, StringTable.LookupString998(), StringTable.Text48(), 0, false);
            AddLabel(2763, 2755, StringTable.LookupString999(), 656, 211, 150, 25, StringTable.LookupString1000(), StringTable.Text48(), 0, false);
            AddLabel(2769, 2755, StringTable.LookupString1001(), 656, 237, 150, 25, StringTable.LookupString1002(), StringTable.Text48(), 0, false);
            AddLabel(2770, 2755, StringTable.LookupString1003(), 656, 263, 150, 25, StringTable.LookupString1004(), StringTable.Text48(), 0, false);
            AddLabel(2771, 2755, StringTable.LookupString1005(), 656, 289, 150, 25, StringTable.LookupString1006(), StringTable.Text48(), 0, false);
            AddLabel(2772, 2755, StringTable.LookupString1007(), 656, 315, 150, 25, StringTable.LookupString1008(), StringTable.Text48(), 0, false);
            AddLabel(2774, 2755, StringTable.LookupString1009(), 656, 341, 150, 25, StringTable.LookupString1010(), StringTable.Text48(), 0, false);
            AddLabel(2767, 2755, StringTable.LookupString1011(), 656, 367, 150, 25, StringTable.LookupString1012(), StringTable.Text48(), 0, false);
            AddLabel(2768, 2755, StringTable.LookupString1013(), 656, 393, 150, 25, StringTable.LookupString1014(), StringTable.Text48(), 0, false);
            AddLabel(2766, 2755, StringTable.LookupString1015(), 656, 419, 150, 25, StringTable.LookupString1016(), StringTable.Text48(), 0, false);
            AddLabel(2773, 2755, StringTable.LookupString1017(), 656, 445, 150, 25, StringTable.LookupString1018(), StringTable.Text48(), 0, false);
            AddLabel(2775, 2755, StringTable.LookupString1019(), 656, 471, 150, 25, StringTable.LookupString1020(), StringTable.Text48(), 0, false);
            AddLabel(2776, 2755, StringTable.LookupString1021(), 656, 497, 150, 25, StringTable.LookupString1022(), StringTable.Text48(), 0, false);
            AddLabel(2789, 2755, StringTable.LookupString1023(), 656, 523, 150, 25, StringTable.LookupString1024(), StringTable.Text48(), 0, false);
            AddLabel(2790, 2755, StringTable.LookupString1025(), 656, 549, 150, 25, StringTable.LookupString1026(), StringTable.Text48(), 0, false);
            AddLabel(2791, 2755, StringTable.LookupString1027(), 656, 575, 150, 25, StringTable.LookupString1028(), StringTable.Text48(), 0, false);
            AddLabel(2792, 2755, StringTable.LookupString1029(), 656, 601, 150, 25, StringTable.LookupString1030(), StringTable.Text48(), 0, false);
            AddLabel(2793, 2755, StringTable.LookupString1031(), 656, 627, 150, 25, StringTable.LookupString1032(), StringTable.Text48(), 0, false);
            AddLabel(2796, 2755, StringTable.LookupString1033(), 656, 653, 150, 25, StringTable.LookupString1034(), StringTable.Text48(), 0, false);
            // Children of 1, 2 and 5 hang under their own top-row icons at x 460, 230 and 184. The
            // groups under 2 and 5 use 170-wide rows.
            AddLabel(2777, 1, StringTable.LookupString1035(), 460, 55, 150, 25, StringTable.LookupString1036(), StringTable.Text48(), 0, false);
            AddLabel(2778, 1, StringTable.LookupString1037(), 460, 81, 150, 25, StringTable.LookupString1038(), StringTable.Text48(), 0, false);
            AddLabel(2779, 1, StringTable.LookupString1039(), 460, 107, 150, 25, StringTable.LookupString1040(), StringTable.Text48(), 0, false);
            AddLabel(2780, 1, StringTable.LookupString1041(), 460, 133, 150, 25, StringTable.LookupString1042(), StringTable.Text48(), 0, false);
            AddLabel(2781, 1, StringTable.LookupString1043(), 460, 159, 150, 25, StringTable.LookupString1044(), StringTable.Text48(), 0, false);
            AddLabel(2787, 1, StringTable.LookupString1045(), 460, 185, 150, 25, StringTable.LookupString1046(), StringTable.Text48(), 0, false);
            AddLabel(267, 2, StringTable.LookupString1047(), 230, 55, 170, 25, StringTable.LookupString1048(), StringTable.Text48(), 0, false);
            AddLabel(268, 2, StringTable.LookupString1049(), 230, 81, 170, 25, StringTable.LookupString1050(), StringTable.Text48(), 0, false);
            AddLabel(269, 2, StringTable.LookupString1051(), 230, 107, 170, 25, StringTable.LookupString1052(), StringTable.Text48(), 0, false);
            AddLabel(270, 2, StringTable.LookupString1053(), 230, 133, 170, 25, StringTable.LookupString1054(), StringTable.Text48(), 0, false);
            AddLabel(271, 2, StringTable.LookupString1055(), 230, 159, 170, 25, StringTable.LookupString1056(), StringTable.Text48(), 0, false);
            AddLabel(272, 2, StringTable.LookupString1057(), 230, 185, 170, 25, StringTable.LookupString1058(), StringTable.Text48(), 0, false);
            AddLabel(273, 2, StringTable.LookupString1059(), 230, 211, 170, 25, StringTable.LookupString1060(), StringTable.Text48(), 0, false);
            AddLabel(274, 2, StringTable.LookupString1061(), 230, 237, 170, 25, StringTable.LookupString1062(), StringTable.Text48(), 0, false);
            AddLabel(275, 2, StringTable.LookupString1063(), 230, 263, 170, 25, StringTable.LookupString1064(), StringTable.Text48(), 0, false);
            AddLabel(276, 2, StringTable.LookupString1065(), 230, 289, 170, 25, StringTable.LookupString1066(), StringTable.Text48(), 0, false);
            AddLabel(2750, 5, StringTable.LookupString1067(), 184, 55, 170, 25, StringTable.LookupString1068(), StringTable.Text48(), 0, false);
            AddLabel(2749, 5, StringTable.LookupString1069(), 184, 81, 170, 25, StringTable.LookupString1070(), StringTable.Text48(), 0, false);
            AddLabel(289, 5, StringTable.LookupString1071(), 184, 107, 170, 25, StringTable.LookupString1072(), StringTable.Text48(), 0, false);
            AddLabel(290, 5, StringTable.LookupString1073(), 184, 133, 170, 25, StringTable.LookupString1074(), StringTable.Text48(), 0, false);
            AddLabel(291, 5, StringTable.LookupString1075(), 184, 159, 170, 25, StringTable.LookupString1076(), StringTable.Text48(), 0, false);
            AddLabel(292, 5, StringTable.LookupString1077(), 184, 185, 170, 25, StringTable.LookupString1078(), StringTable.Text48(), 0, false);
            AddLabel(2784, 5, StringTable.LookupString1079(), 184, 211, 170, 25, StringTable.LookupString1080(), StringTable.Text48(), 0, false);

            // This widget's text is built from the current pixel width and height of one textures2
            // entry, so that texture must already be in textures2.
            string isOriginalName = StringTable.LookupString1081() + textures2[StringTable.LookupString887()].Width + StringTable.Text342() + textures2[StringTable.LookupString887()].Height;
            AddWidget(500, 510, StringTable.LookupString923(), false, isOriginalName, 337, 35, -1);

            isOriginalName = StringTable.LookupString1082();
            // This widget is placed 550 pixels in from the right edge, so it follows the screen
            // width. The others use fixed positions.
            AddWidget(300, 70, StringTable.LookupString1083(), true, isOriginalName, screenWidth - 550, 0, -1);

            // The widget text is built by appending each StringTable piece in order, and the
            // result is passed whole to AddWidget.
            isOriginalName = StringTable.LookupString1084();
            isOriginalName += StringTable.LookupString1085();
            isOriginalName += StringTable.LookupString1086();
            isOriginalName += StringTable.LookupString1087();
            isOriginalName += StringTable.LookupString1088();
            isOriginalName += StringTable.LookupString1089();
            isOriginalName += StringTable.LookupString1090();
            isOriginalName += StringTable.LookupString1091();
            isOriginalName += StringTable.LookupString1092();
            isOriginalName += StringTable.LookupString1093();
            isOriginalName += StringTable.LookupString1094();
            isOriginalName += StringTable.LookupString1095();
            isOriginalName += StringTable.LookupString1096();
            isOriginalName += StringTable.LookupString1097();
            isOriginalName += StringTable.LookupString1098();
            isOriginalName += StringTable.LookupString1099();
            isOriginalName += StringTable.LookupString1100();
            isOriginalName += StringTable.LookupString1101();
            isOriginalName += StringTable.LookupString1102();
            isOriginalName += StringTable.LookupString1103();
            isOriginalName += StringTable.LookupString1104();
            isOriginalName += StringTable.LookupString1105();
            isOriginalName += StringTable.LookupString1106();
            isOriginalName += StringTable.LookupString1107();
            isOriginalName += StringTable.LookupString1108();
            isOriginalName += StringTable.LookupString1109();
            isOriginalName += StringTable.LookupString1110();
            isOriginalName += StringTable.LookupString1111();
            isOriginalName += StringTable.LookupString1112();
            isOriginalName += StringTable.LookupString1113();
            isOriginalName += StringTable.LookupString1114();

            AddWidget(230, 230, StringTable.LookupString1115(), false, isOriginalName, 100, 100, -1);

            isOriginalName = StringTable.LookupString1116();
            isOriginalName += StringTable.LookupString1117();
            isOriginalName += StringTable.LookupString1118();
            isOriginalName += StringTable.LookupString1119();
            isOriginalName += StringTable.LookupString1120();
            isOriginalName += StringTable.LookupString1121();
            isOriginalName += StringTable.LookupString1122();
            isOriginalName += StringTable.LookupString1123();
            isOriginalName += StringTable.LookupString1124();
            isOriginalName += StringTable.LookupString1125();
            isOriginalName += StringTable.LookupString1126();
            isOriginalName += StringTable.LookupString1127();
            isOriginalName += StringTable.LookupString1128();
            isOriginalName += StringTable.LookupString1129();
            isOriginalName += StringTable.LookupString1099();
            isOriginalName += StringTable.LookupString1130();
            isOriginalName += StringTable.LookupString1131();
            isOriginalName += StringTable.LookupString1132();
            isOriginalName += StringTable.LookupString1133();
            isOriginalName += StringTable.LookupString1134();
            isOriginalName += StringTable.LookupString1135();

            AddWidget(230, 230, StringTable.LookupString1136(), false, isOriginalName, 10, 50, -1);

            isOriginalName = StringTable.LookupString1137();
            isOriginalName += StringTable.LookupString1138();
            isOriginalName += StringTable.LookupString1139();
            isOriginalName += StringTable.LookupString1140();
            isOriginalName += StringTable.LookupString1141();
            isOriginalName += StringTable.LookupString1142();
            isOriginalName += StringTable.LookupString1143();
            isOriginalName += StringTable.LookupString1144();
            isOriginalName += StringTable.LookupString1145();
            isOriginalName += StringTable.LookupString1146();
            isOriginalName += StringTable.LookupString1147();
            isOriginalName += StringTable.LookupString1148();
            isOriginalName += StringTable.LookupString1149();
            isOriginalName += StringTable.LookupString1150();
            isOriginalName += StringTable.LookupString1151();
            isOriginalName += StringTable.LookupString1152();
            isOriginalName += StringTable.LookupString1153();
            isOriginalName += StringTable.LookupString1154();
            isOriginalName += StringTable.LookupString1155();
            isOriginalName += StringTable.LookupString1156();
            isOriginalName += StringTable.LookupString1157();
            isOriginalName += StringTable.LookupString1158();
            isOriginalName += StringTable.LookupString1159();
            isOriginalName += StringTable.LookupString1160();
            isOriginalName += StringTable.LookupString1161();
            isOriginalName += StringTable.LookupString1162();
            isOriginalName += StringTable.LookupString1163();
            isOriginalName += StringTable.LookupString1164();
            isOriginalName += StringTable.LookupString1165();
            isOriginalName += StringTable.LookupString1166();
            isOriginalName += StringTable.LookupString1167();
            isOriginalName += StringTable.LookupString1168();
            isOriginalName += StringTable.LookupString1169();
            isOriginalName += StringTable.LookupString1170();
            isOriginalName += StringTable.LookupString1171();
            isOriginalName += StringTable.LookupString1172();
            isOriginalName += StringTable.LookupString1173();
            isOriginalName += StringTable.LookupString1174();
            isOriginalName += StringTable.LookupString1175();
            isOriginalName += StringTable.LookupString1176();
            isOriginalName += StringTable.LookupString1177();
            isOriginalName += StringTable.LookupString1178();
            isOriginalName += StringTable.LookupString1179();
            isOriginalName += StringTable.LookupString1180();
            isOriginalName += StringTable.LookupString1181();
            isOriginalName += StringTable.LookupString1182();
            isOriginalName += StringTable.LookupString1183();

            AddWidget(450, 250, StringTable.LookupString1184(), false, isOriginalName, 10, 50, -1);

            isOriginalName = StringTable.LookupString1185();
            AddWidget(300, 40, StringTable.LookupString1186(), false, isOriginalName, 480, 80, -1);

            isOriginalName = StringTable.LookupString1187();
            AddWidget(300, 40, StringTable.LookupString1188(), false, isOriginalName, 480, 160, -1);

            // These two widgets start with the Text48 string as their text.
            AddWidget(500, 350, StringTable.LookupString1189(), false, StringTable.Text48(), 10, 340, -1);
            AddWidget(569, 350, StringTable.LookupString1190(), false, StringTable.Text48(), 480, 240, -1);

            isOriginalName = StringTable.LookupString1191();
            isOriginalName += StringTable.LookupString1192();
            isOriginalName += StringTable.LookupString1193();
            isOriginalName += StringTable.LookupString1194();
            isOriginalName += StringTable.LookupString1195();
            isOriginalName += StringTable.LookupString1196();
            isOriginalName += StringTable.LookupString1197();
            isOriginalName += StringTable.LookupString1198();
            isOriginalName += StringTable.LookupString1199();
            isOriginalName += StringTable.LookupString1200();
            isOriginalName += StringTable.LookupString1201();
            isOriginalName += StringTable.LookupString1202();
            isOriginalName += StringTable.LookupString1203();
            isOriginalName += StringTable.LookupString1204();
            isOriginalName += StringTable.LookupString1205();
            isOriginalName += StringTable.LookupString1206();
            isOriginalName += StringTable.LookupString1207();
            isOriginalName += StringTable.LookupString1208();
            isOriginalName += StringTable.LookupString1209();
            AddWidget(450, 160, StringTable.LookupString1210(), false, isOriginalName, 10, 320, -1);

            isOriginalName = StringTable.LookupString1211();
            isOriginalName += StringTable.LookupString1212();
            isOriginalName += StringTable.LookupString1213();
            AddWidget(300, 100, StringTable.LookupString933(), false, isOriginalName, 10, 320, -1);

            AddWidget(400, 600, StringTable.LookupString1214(), false, StringTable.Text48(), 10, 50, -1);

            // Scans the content folder tree recursively for costume files. After the three
            // replacements, each path is split on '/'. Its first segment names the costume folder,
            // and the third '-'-separated part of that folder name becomes Name, so a folder name
            // with fewer than three such parts throws.
            string[] theCostumes = System.IO.Directory.GetFiles(System.IO.Path.Combine(content.RootDirectory, StringTable.LookupString1215()), StringTable.LookupString1216(), System.IO.SearchOption.AllDirectories);
            for (int se = 0; se < theCostumes.Count(); ++se)
            {
                theCostumes[se] = theCostumes[se].Replace(StringTable.LookupString1217(), StringTable.Text48());
                theCostumes[se] = theCostumes[se].Replace(StringTable.Text337(), StringTable.Text48());
                theCostumes[se] = theCostumes[se].Replace(StringTable.Text307(), StringTable.Text138());
                string[] keySplit = theCostumes[se].Split('/');
                string[] keySplit2 = keySplit[0].Split('-');

                ContentRef tempCostume = new ContentRef();
                // Each costume has a descriptor file named from the folder. The using block
                // disposes its stream once the lines are read.
                using (Stream costumeStream = TitleContainer.OpenStream(StringTable.LookupString1218() + keySplit[0] + StringTable.Text239()))
                {
                    StreamReader costumeReader = new StreamReader(costumeStream, System.Text.Encoding.Default, true);
                    string tempSplit;
                    int ba = 0;
                    while (costumeReader.Peek() > -1)
                    {
                        tempSplit = costumeReader.ReadLine();
                        switch (ba)
                        {
                            case 0:
                                tempCostume.Id = Convert.ToUInt16(tempSplit);
                                break;
                            case 1:
                                tempCostume.Description = tempSplit;
                                break;
                            default:
                                if (ba >= 3 && tempSplit == StringTable.LookupString1219())
                                {
                                    string[] xaSplit = System.IO.Directory.GetFiles(System.IO.Path.Combine(content.RootDirectory, StringTable.LookupString1215() + keySplit[0] + StringTable.Text307()), StringTable.LookupString1220(), System.IO.SearchOption.AllDirectories);
                                    for (int xa = 0; xa < xaSplit.Count(); ++xa)
                                    {
                                        // Each extra's file name, once stripped, is '_'-separated
                                        // into name, numeric id and description. It needs at least
                                        // three parts, and the id must be numeric.
                                        xaSplit[xa] = xaSplit[xa].Replace(StringTable.LookupString1217() + keySplit[0] + StringTable.LookupString1221(), StringTable.Text48());
                                        xaSplit[xa] = xaSplit[xa].Replace(StringTable.Text337(), StringTable.Text48());
                                        string[] addSplit = xaSplit[xa].Split('_');
                                        ContentRef tempAddition = new ContentRef();
                                        tempAddition.Id = Convert.ToUInt16(addSplit[1]);
                                        tempAddition.Name = addSplit[0];
                                        tempAddition.Description = addSplit[2];
                                        tempAddition.Folder = keySplit[0];
                                        tempAddition.IsExtra = true;
                                        // Extras go into portals before their parent costume,
                                        // because the costume itself is only added after its whole
                                        // file is read.
                                        portals.Add(tempAddition);
                                    }
                                }

                                break;
                        }
                        ba++;
                    }
                }
                tempCostume.Name = keySplit2[2];
                tempCostume.Folder = keySplit[0];
                portals.Add(tempCostume);
            }

            // Waypoint sound entries come from a recursive file scan. The stripped path is stored
            // as Path, and its second '_' part must be numeric for the Id.
            string[] spacesPlz = System.IO.Directory.GetFiles(System.IO.Path.Combine(content.RootDirectory, StringTable.LookupString1222()), StringTable.LookupString1220(), System.IO.SearchOption.AllDirectories);
            for (int se = 0; se < spacesPlz.Count(); ++se)
            {
                spacesPlz[se] = spacesPlz[se].Replace(StringTable.LookupString1223(), StringTable.Text48());
                spacesPlz[se] = spacesPlz[se].Replace(StringTable.Text337(), StringTable.Text48());
                SoundRef tempAddition = new SoundRef();
                string[] tempAddition2 = spacesPlz[se].Split('_');
                tempAddition.Id = Convert.ToUInt16(tempAddition2[1]);
                tempAddition.Path = spacesPlz[se];
                waypoints.Add(tempAddition);
            }
            // Section 2 is processed only when it differs from Text48. Every GetString528
            // occurrence is removed first, then each line is split on '/' and its tag field
            // chooses a bounds box, a water surface or a cell.
            if (largeDatas[2] != StringTable.Text48())
            {
                largeDatas[2] = largeDatas[2].Replace(StringTable.GetString528(), StringTable.Text48());
                string[] otherSplit = largeDatas[2].Split('\n');
                foreach (string otherSplit1 in otherSplit)
                {
                    if (otherSplit1 != StringTable.Text48())
                    {
                        string[] threeSplit = otherSplit1.Split('/');
                        if (threeSplit[0] == StringTable.Text184())
                        {
                            Bounds otherTemp = new Bounds();
                            otherTemp.Corners = new Vector3[2];
                            // The two corner fields give X and Z as Int32 and Y as Int16.
                            // BoundingBox takes them as given, so the first corner must be the
                            // smaller one on every axis for Contains tests to work.
                            otherTemp.Corners[0] = new Vector3(Convert.ToInt32(threeSplit[1]), Convert.ToInt16(threeSplit[2]), Convert.ToInt32(threeSplit[3]));
                            otherTemp.Corners[1]=new Vector3(Convert.ToInt32(threeSplit[4]), Convert.ToInt16(threeSplit[5]), Convert.ToInt32(threeSplit[6]));
                            otherTemp.Box = new BoundingBox(otherTemp.Corners[0], otherTemp.Corners[1]);
                            // The box is stretched 10 units down and up. For example, corner
                            // heights 0 and 50 become a box spanning -10 to 60.
                            otherTemp.Box.Min.Y -=10;
                            otherTemp.Box.Max.Y += 10;
                            bounds.Add(otherTemp);
                        }
                        else if (threeSplit[0] == StringTable.Text391())
                        {
                            // A water line has fourteen fields: an integer, four floats, then four
                            // X/Z corner pairs. Every corner's Y is set to the first float, which
                            // is also passed to WaterSurface, so the surface is flat at that
                            // height and does not follow the terrain.
                            int major = Convert.ToInt16(threeSplit[1]);
                            float major2 = Convert.ToSingle(threeSplit[2]);
                            float major3 = Convert.ToSingle(threeSplit[3]);
                            float major4 = Convert.ToSingle(threeSplit[4]);
                            float major5 = Convert.ToSingle(threeSplit[5]);
                            Vector3[] major6 = new Vector3[4];
                            major6[0].X = Convert.ToInt32(threeSplit[6]);
                            major6[0].Z = Convert.ToInt32(threeSplit[7]);

                            major6[1].X = Convert.ToInt32(threeSplit[8]);
                            major6[1].Z = Convert.ToInt32(threeSplit[9]);

                            major6[2].X = Convert.ToInt32(threeSplit[10]);
                            major6[2].Z = Convert.ToInt32(threeSplit[11]);

                            major6[3].X = Convert.ToInt32(threeSplit[12]);
                            major6[3].Z = Convert.ToInt32(threeSplit[13]);

                            for (int ex = 0; ex < major6.Length; ex++) major6[ex].Y = major2;
                            WaterSurface tempMapScroller = new WaterSurface(graphicsDevice, content, scene, major6, major, major2, major3, major4, major5);
                            itemList.Add(tempMapScroller);
                        }
                        else
                        {
                            // A cell line gives position (Int16 X and Y) in fields 0–1, rotation
                            // in field 2, a flag equal to Text94 in field 3, and a text value in
                            // field 4.
                            Vector2 tempPosition = new Vector2(Convert.ToInt16(threeSplit[0]), Convert.ToInt16(threeSplit[1]));
                            float tempRotation = Convert.ToSingle(threeSplit[2]);
                            bool vertexApply = threeSplit[3] == StringTable.Text94();
                            // With six or more fields, field 5 is an '_' list of group numbers.
                            // They are stored as a Region at the same position, and that region
                            // goes into regions before FindSpawnGroups is called for this
                            // position.
                            if (threeSplit.Length >= 6)
                            {
                                string[] threeSplit112 = threeSplit[5].Split('_');
                                Region tempZone = new Region();
                                tempZone.Location = tempPosition;
                                tempZone.Groups = new int[threeSplit112.Length];
                                for (int rc = 0; rc < threeSplit112.Length; ++rc)
                                    tempZone.Groups[rc] = Convert.ToInt16(threeSplit112[rc]);
                                regions.Add(tempZone);
                            }
                            cells.Add(new EditorLine(cameraController, tempRotation, vertexApply, tempPosition, threeSplit[4], FindSpawnGroups(tempPosition)));
                        }
                    }
                }
              }
            // Reads the definitions stream, with UTF-8 as fallback unless a BOM says otherwise.
            // theSkins collects each distinct skin number once, in first-seen order.
            List<ushort> theSkins = new List<ushort>();
            Stream theST = TitleContainer.OpenStream(StringTable.GetString439());
            StreamReader theSR = new StreamReader(theST, System.Text.Encoding.UTF8, true);
            while (theSR.Peek() > -1)
            {
                string[] screwSplit = theSR.ReadLine().Split('/');
                string scrst = StringTable.Text48();
                // The skin number in field 3 chooses a prefix by size: below 10, below 100, below
                // 1000, or none. A one-, two- or three-digit number therefore gets a different
                // prefix in the file name.
                ushort bcush = System.Convert.ToUInt16(screwSplit[3]);
                if (bcush < 10) scrst = StringTable.GetString440();
                else if (bcush < 100) scrst = StringTable.GetString441();
                else if (bcush < 1000) scrst = StringTable.Text404();
                // A definition is kept only if its skin file exists under ContentRoot. Lines whose
                // skin file is missing are skipped completely and add nothing to doors or
                // theSkins.
                if (System.IO.File.Exists(contentLocation.ContentRoot + StringTable.GetString442() + scrst + bcush + StringTable.Text337()))
                {
                    EditorLink tempZorp = new EditorLink();
                    tempZorp.Id = Convert.ToUInt16(screwSplit[0]);
                    tempZorp.Format = Convert.ToUInt16(screwSplit[2]);
                    tempZorp.Skin = Convert.ToUInt16(screwSplit[3]);
                    tempZorp.Group = Convert.ToUInt16(screwSplit[4]);
                    tempZorp.Layer = Convert.ToUInt16(screwSplit[5]);
                    // Fields 0 and 2–9 fill the header values. Vertex data starts at field 13, so
                    // the array is first sized to the number of fields after the thirteenth.
                    tempZorp.Vertices = new Vector3[screwSplit.Count() - 13];
                    tempZorp.AtlasName = screwSplit[9];
                    tempZorp.Size = (ushort)GeometryUtil.ParseMetersToInches(screwSplit[8]);
                    tempZorp.UVs = new Vector2(GeometryUtil.ParseMetersToInches(screwSplit[6]), GeometryUtil.ParseMetersToInches(screwSplit[7]));
                    // Format 0 reads one vertex per field. The GetString443 marker gives
                    // (-1,-1,-1). Otherwise "x;y;z" gives x and y through ParseMetersToInches and
                    // z as a raw float.
                    if (tempZorp.Format == 0)
                    {
                        for (ushort ez = 13; ez < screwSplit.Count(); ++ez)
                        {
                            if (screwSplit[ez] == StringTable.GetString443())
                                tempZorp.Vertices[ez - 13] = -Vector3.One;
                            else
                            {
                                string[] ee1 = screwSplit[ez].Split(';');
                                tempZorp.Vertices[ez - 13] = new Vector3(GeometryUtil.ParseMetersToInches(ee1[0]), GeometryUtil.ParseMetersToInches(ee1[1]), Convert.ToSingle(ee1[2]));
                            }
                        }
                    }
                    else if (tempZorp.Format == 1)
                    {
                        string[] blaSplit = screwSplit[13].Split('_');
                        string[] blaSplit2 = screwSplit[14].Split('_');
                        ushort tempShort = 0;
                        tempZorp.Vertices = new Vector3[blaSplit.Count()];
                        tempZorp.Indices = new int[blaSplit2.Count()*3];
                        // Texture coordinates are read only when UVs.X is 0, so the u and v parts
                        // are ignored when field 6 sets a non-zero value.
                        if(tempZorp.UVs.X ==0)tempZorp.TexCoords = new Vector2[blaSplit.Count()];
                        for (ushort blu = 0; blu < blaSplit.Count(); ++blu)
                        {
                            string[] blaSplit1 = blaSplit[blu].Split(';');
                            tempZorp.Vertices[blu] = GeometryUtil.ParseVector3Scaled(blaSplit1[0], blaSplit1[1], blaSplit1[2], true);
                            if (tempZorp.UVs.X == 0) tempZorp.TexCoords[blu] = new Vector2(Convert.ToSingle(blaSplit1[3]), Convert.ToSingle(blaSplit1[4]));
                        }
                        for (ushort blo = 0; blo < blaSplit2.Count(); ++blo)
                        {
                            string[] blaSplit1 = blaSplit2[blo].Split(';');
                            tempZorp.Indices[tempShort++] = Convert.ToUInt16(blaSplit1[0]);
                            tempZorp.Indices[tempShort++] = Convert.ToUInt16(blaSplit1[1]);
                            tempZorp.Indices[tempShort++] = Convert.ToUInt16(blaSplit1[2]);
                        }
                    }
                    // BaseScaling becomes the largest absolute X or Y over all vertices, times
                    // 1.7; Z is ignored. For example, a largest |X| of 10 and |Y| of 4 gives 17. A
                    // marker vertex counts as 1.
                    foreach (Vector3 ab in tempZorp.Vertices)
                    {
                        if (Math.Abs(ab.X) > tempZorp.BaseScaling) tempZorp.BaseScaling = Math.Abs(ab.X);
                        if (Math.Abs(ab.Y) > tempZorp.BaseScaling) tempZorp.BaseScaling = Math.Abs(ab.Y);
                    }
                    tempZorp.BaseScaling *= 1.7f;
                    // Skin numbers are replaced by dense indices into theSkins. Skins 45, 12, 45
                    // become 0, 1, 0, with theSkins [45, 12], so textures can be a compact array.
                    if (theSkins.Contains(tempZorp.Skin))
                        tempZorp.Skin = (ushort)theSkins.IndexOf(tempZorp.Skin);
                    else
                    {
                        theSkins.Add(tempZorp.Skin);
                        tempZorp.Skin = (ushort)(theSkins.Count - 1);
                    }

                    doors.Add(tempZorp);
                }
            }

            string p2 = StringTable.Text48();
            // textures[i] is loaded for theSkins[i], so each door's remapped Skin indexes it
            // directly.
            textures = new Texture2D[theSkins.Count];
            for (ushort u = 0; u < theSkins.Count; ++u)
            {
                p2 = StringTable.Text48();
                if (theSkins[u] < 10)
                    p2 = StringTable.GetString440();
                else if (theSkins[u] < 100)
                    p2 = StringTable.GetString441();
                else if (theSkins[u] < 1000)
                    p2 = StringTable.Text404();

                // When the light's jeZima flag is set and a variant file exists, the variant asset
                // is loaded. Otherwise the base asset with the same prefix and number is used. The
                // existence check uses a file path, while the load uses the content asset name.
                if (scene.Light.jeZima == true && System.IO.File.Exists(contentLocation.ContentRoot + StringTable.GetString442() + p2 + theSkins[u] + StringTable.Text339()))
                    textures[u] = content.Load<Texture2D>(StringTable.GetString444() + p2 + theSkins[u] + StringTable.Text341());
                else
                    textures[u] = content.Load<Texture2D>(StringTable.GetString444() + p2 + theSkins[u]);

            }

            // Section 1 builds arrow groups. Each line's '/' fields go into an IdFilter, and
            // doors.FindIndex uses its Matches as the predicate. A line that matches no door is
            // dropped, which is why doors must already be loaded.
            if (largeDatas[1] != StringTable.Text48())
            {
                String[] twoSplit = largeDatas[1].Split('\n');
                int sr2 = 0;
                foreach (string twoSplit1 in twoSplit)
                {

                    if (twoSplit1 != StringTable.Text48())
                    {
                        IdFilter tefw = new IdFilter();
                        tefw.Parts = twoSplit1.Split('/');
                        int p = doors.FindIndex(tefw.Matches);
                        if (p > -1)
                        {
                            ArrowGroup tempTape2 = new ArrowGroup();
                            tempTape2.IsLocked = true;
                            tempTape2.Id = Convert.ToUInt16(tefw.Parts[0]);
                            tempTape2.Points = new Vector3[System.Linq.Enumerable.Count(tefw.Parts) - 1];
                            tempTape2.Rotations = new Vector3[System.Linq.Enumerable.Count(tefw.Parts) - 1];
                            // Each later field is "x;z;yaw" with optional height, X rotation and Z
                            // rotation. Missing optional parts become 0. For example, "5;8;90"
                            // gives point (5, 0, 8) and rotation (0, 90, 0).
                            for (ushort u2 = 1; u2 < tefw.Parts.Count(); ++u2)
                            {
                                string[] as2 = tefw.Parts[u2].Split(';');
                                sr2 = System.Linq.Enumerable.Count(as2);
                                tempTape2.Points[u2 - 1] = new Vector3(Convert.ToSingle(as2[0]), sr2 > 3? Convert.ToSingle(as2[3]):0, Convert.ToSingle(as2[1]));
                                tempTape2.Rotations[u2 - 1] = new Vector3(sr2 > 4 ? Convert.ToSingle(as2[4]) : 0, Convert.ToSingle(as2[2]), sr2 > 5 ? Convert.ToSingle(as2[5]) : 0);
                            }

                            arrowGroups.Add(tempTape2);

                            // The mesh is rebuilt for the group just added, at index Count-1,
                            // after it is already in the list.
                            RebuildMesh(arrowGroups.Count - 1);
                        }
                    }
                }
            }
            // Only these four collections are emptied before section 0 is read. The other lists
            // filled above keep their contents.
            anchors2.Clear();
            links2.Clear();
            billboards.Clear();
            landmarks.Clear();

            if (largeDatas[0] != StringTable.Text48())
            {
                String[] twoSplit = largeDatas[0].Split('\n');
                foreach (string twoSplit1 in twoSplit)
                {
                    if (twoSplit1 != StringTable.Text48())
                    {
                        string[] fs89 = twoSplit1.Split('/');
                        // The first character of the first field chooses the record type. A digit
                        // means an anchor, and 'k', 'x' and 'o' mean beacon, link and building. An
                        // empty first field would throw on the character index.
                        if (Char.IsNumber(fs89[0][0]))
                        {
                            Anchor tempSubject = new Anchor();
                            // An anchor line has at least nine fields: id, linked id, X, height,
                            // Z, then X/Y/Z rotation and kind. The stored position sits on the
                            // terrain, and the height is kept separately.
                            tempSubject.Id = Convert.ToUInt16(fs89[0]);
                            tempSubject.LinkedId = Convert.ToInt16(fs89[1]);
                            tempSubject.Position = new Vector3(Convert.ToSingle(fs89[2]), 0, Convert.ToSingle(fs89[4]));
                            tempSubject.Height = Convert.ToSingle(fs89[3]);
                            tempSubject.Rotation.X = Convert.ToSingle(fs89[5]);
                            tempSubject.Rotation.Y = Convert.ToSingle(fs89[6]);
                            // The Y rotation is rounded to two decimals and then wrapped into
                            // 0–360. For example, -30 becomes 330 and 725 becomes 5. Exactly 360
                            // and 0 are left unchanged.
                            tempSubject.Rotation.Y = (float)Math.Round(tempSubject.Rotation.Y, 2);
                            
                            tempSubject.Position.Y = GetHeightAt(tempSubject.Position, true);
                            tempSubject.LinkA = -1;
                            tempSubject.LinkB = -1;

                            while (tempSubject.Rotation.Y> 360) tempSubject.Rotation.Y -= 360;
                            while (tempSubject.Rotation.Y <0) tempSubject.Rotation.Y += 360;

                            tempSubject.Rotation.Z = Convert.ToSingle(fs89[7]);
                            tempSubject.Kind = Convert.ToUInt16(fs89[8]);
                            tempSubject.IsFixed = false;
                            // Fields 9–11 are optional: a fixed flag equal to Text94, then two
                            // link ids. Anything missing keeps false or -1.
                            if (fs89.Length >= 10) tempSubject.IsFixed =( fs89[9]==StringTable.Text94());
                            if (fs89.Length >= 11) tempSubject.LinkA = Convert.ToInt16(fs89[10]);
                            if (fs89.Length >= 12) tempSubject.LinkB = Convert.ToInt16(fs89[11]);
                            anchors2.Add(tempSubject);
                        }
                        else if (fs89[0][0] == 'k')
                        {
                            // A beacon takes integer X and Z from fields 1–2 and an id from field
                            // 3. The float from field 4 is used only when the line has exactly
                            // five fields, and is 0 otherwise. Its height lookup passes false
                            // where the other records pass true.
                            Vector3 tempVec = new Vector3(Convert.ToInt32(fs89[1]),0, Convert.ToInt32(fs89[2]));
                            tempVec.Y = GetHeightAt(tempVec, false);
                            float tempFlt = fs89.Length ==5? Convert.ToSingle(fs89[4]): 0;
                            quests.Add(new Beacon2(tempVec, Convert.ToInt16(fs89[3]),tempFlt));

                        }
                        else if (fs89[0][0] == 'x')
                        {
                            // A link records a node index and an offset along it. Name and Extra
                            // fall back to Text48 when fields 5 and 6 are absent. Its position and
                            // bearing are filled in only at the very end of the build.
                            Link tempRoomText = new Link();
                            tempRoomText.Id = Convert.ToUInt16(fs89[1]);
                            tempRoomText.TargetId = Convert.ToInt16(fs89[2]);
                            tempRoomText.NodeIndex = Convert.ToUInt16(fs89[3]);
                            tempRoomText.Offset = Convert.ToSingle(fs89[4]);

                            if (Enumerable.Count(fs89) >= 6) tempRoomText.Name = fs89[5];
                            else tempRoomText.Name = StringTable.Text48();
                            if (Enumerable.Count(fs89) >= 7) tempRoomText.Extra = fs89[6];
                            else tempRoomText.Extra = StringTable.Text48();

                            links2.Add(tempRoomText);
                        }
                        else if (fs89[0][0] == 'o')
                        {
                            // A building takes id, next id and kind from fields 1–3, integer X/Z
                            // from fields 4 and 6, and height from field 5. Its Y is replaced by
                            // the terrain height.
                            Building tempBuilding = new Building
                            {
                                Id = Convert.ToInt16(fs89[1]),
                                NextId = Convert.ToInt16(fs89[2]),
                                Kind = Convert.ToUInt16(fs89[3]),
                                Position = new Vector3(Convert.ToInt32(fs89[4]), 0, Convert.ToInt32(fs89[6])),
                                Height = Convert.ToInt16(fs89[5])
                            };
                            tempBuilding.Position.Y = cameraController.GetHeightAt(tempBuilding.Position, true);
                            landmarks.Add(tempBuilding);
                        }
                        else
                        {
                            // Unrecognised lines whose first field is Text391 also become decal
                            // entries. In both cases the line is appended to header with Text343
                            // after it, so it survives in the header text.
                            if (fs89[0] == StringTable.Text391())
                            {
                                Vector3 tempVec = new Vector3(Convert.ToSingle(fs89[4]), Convert.ToSingle(fs89[5]), Convert.ToSingle(fs89[6]));
                                // Unlike the other records, the decal's own Y from field 5 is kept
                                // and the terrain height is added on top.
                                tempVec.Y += GetHeightAt(tempVec, true);

                                BoundsEntry tempBumpData = new BoundsEntry();

                                // The decal is tilted about X by field 7 and then turned about Y
                                // by field 8 before being moved. Its bounds are a size-400 cube
                                // around the raised point.
                                tempBumpData.Transform = GeometryUtil.RotationXFromString(fs89[7]) * GeometryUtil.RotationYFromString(fs89[8]) *Matrix.CreateTranslation(tempVec);
                                tempBumpData.Bounds = GeometryUtil.CreateCubeBounds(tempVec, 400f);
                                tempBumpData.Name = fs89[3];
                                decals.Add(tempBumpData);
                            }
                            header = header + twoSplit1 + StringTable.Text343();
                        }
                    }
                }
                // Builds curves only after every anchor is loaded, so a link to a later anchor
                // resolves. The first anchor whose Id equals LinkedId is used. If none matches,
                // the default Anchor's position and rotation are used instead.
                for (int hq = 0; hq < anchors2.Count; hq++)
                {
                    Anchor current = anchors2[hq];
                    if (current.LinkedId != -1)
                    {
                        Anchor linked = new Anchor();
                        float distance;
                        for (int hv = 0; hv < anchors2.Count; hv++)
                        {
                            Anchor candidate = anchors2[hv];
                            if (candidate.Id == current.LinkedId)
                            {
                                linked = candidate;
                                break;
                            }
                        }
                        // Control points sit a fixed fraction of the span out from each end. For
                        // example, anchors 293 apart give distance 100.
                        distance = Vector3.Distance(linked.Position, current.Position) / 2.93f;
                        // ControlA goes forward along the anchor's heading and rises by its X
                        // rotation × distance/100. A pitch of 5 at distance 100 raises it by 5.
                        current.ControlA = GeometryUtil.MoveAlongHeading(current.Position, current.Rotation.Y, distance);
                        current.ControlA.Y += current.Rotation.X * (distance / 100f);
                        // ControlB goes backward from the linked anchor (heading minus 180°) and
                        // drops by the linked X rotation scaled the same way, so the curve leaves
                        // and arrives along each anchor's facing.
                        current.ControlB = GeometryUtil.MoveAlongHeading(linked.Position, linked.Rotation.Y - 180f, distance);
                        current.ControlB.Y -= linked.Rotation.X * (distance / 100f);
                        // The curve's end points are each anchor's position offset by its stored
                        // height. The updated anchor is written back before RefreshNode runs, so
                        // the refresh reads the new curve.
                        current.Curve = BuildCurve(OffsetHeight(current.Position, current.Height, (ushort)0), current.ControlA, current.ControlB, OffsetHeight(linked.Position, linked.Height, (ushort)0));
                        anchors2[hq] = current;
                        RefreshNode(hq, false);
                    }
                    else anchors2[hq].Bounds = GeometryUtil.CreateCubeBounds(anchors2[hq].Position, 20f);
                }
                // Segments are updated for every landmark only after all anchors have their
                // curves, and only when section 0 was processed.
                for (int ia = 0; ia < landmarks.Count; ia++) UpdateSegment(ia, true, false);
            }

            // Parts and entities come from two files in the route folder, read through
            // contentLocation rather than from the route sections.
            string partsText = contentLocation.ReadFile(System.IO.Path.Combine(RouteFolder(), StringTable.LookupString1225()));
            LoadParts(partsText);
            string[] entityLines = contentLocation.ReadFile(System.IO.Path.Combine(RouteFolder(), StringTable.LookupString1226())).Split('\n');
            if (entityLines.Count() > 0)
            {
                for (int id = 0; id < entityLines.Count(); id++)
                {
                    if (entityLines[id] != StringTable.Text48())
                    {
                        string[] entitySplit = entityLines[id].Split('/');
                        ushort kind = Convert.ToUInt16(entitySplit[0]);
                        // Kind 13 is a sphere: centre from fields 1–2 parsed with Text404 for the
                        // middle value, Y from the terrain, and the radius in field 3 used
                        // unscaled.
                        if (kind == 13)
                        {
                            Vector3 center = GeometryUtil.ParseVector3Scaled(entitySplit[1], StringTable.Text404(), entitySplit[2], false);
                            center.Y = GetHeightAt(center, true);
                            BoundingSphereItem sphereItem = new BoundingSphereItem();
                            sphereItem.Sphere = new BoundingSphere(center, Convert.ToSingle(entitySplit[3]));
                            dialogs.Add(sphereItem);
                        }
                        else if (kind == 14)
                        {
                            Vector3 boxMin = GeometryUtil.ParseVector3Scaled(entitySplit[1], StringTable.Text404(), entitySplit[2], false);
                            Vector3 boxMax = GeometryUtil.ParseVector3Scaled(entitySplit[3], StringTable.Text404(), entitySplit[4], false);
                            boxMin.Y = GetHeightAt(boxMin, true);
                            boxMax.Y = GetHeightAt(boxMax, true);
                            BoundingBoxItem boxItem = new BoundingBoxItem();
                            boxItem.Box = new BoundingBox(boxMin, boxMax);
                            boxRegions.Add(boxItem);
                        }
                        else
                        {
                            // Every other kind is kept as its raw line with its kind number. Only
                            // kind 12 also stores a position, read as unscaled floats from fields
                            // 2–4.
                            Entity tempEntity = new Entity();
                            tempEntity.Data = entityLines[id];
                            tempEntity.Kind = kind;
                            if (tempEntity.Kind == 12) tempEntity.Position = new Vector3(Convert.ToSingle(entitySplit[2]), Convert.ToSingle(entitySplit[3]), Convert.ToSingle(entitySplit[4]));
                            animations.Add(tempEntity);
                        }
                    }
                }
            }
            // Every fieldValues slot is reset to Text48.
            for (int ir = 0; ir < fieldValues.Count(); ir++) fieldValues[ir] = StringTable.Text48();
            spriteBatch = new SpriteBatch(graphicsDevice);
            int nextId = 0;
            // nextId starts one above the largest Id now in buttons, or at 1 if none exceeds 0, so
            // menu label ids do not collide with ids already present.
            for (int it = 0; it < buttons.Count; it++) if (buttons[it].Id > nextId) nextId = buttons[it].Id;
            // Menu ids index these arrays directly. Ids in the second and third menus must stay
            // below 100, and in the fourth below 50.
            labels = new string[100];
            names = new string[100];
            tags = new string[50];
            nextId++;

            // Menu text is '|'-separated entries. Each entry's '_' fields are the id, a caption,
            // then "id:caption" sub-entries. Every entry needs at least three fields, since field
            // 2 is read to test for sub-entries.
            string menuText = StringTable.LookupString1227();
            menuText += StringTable.LookupString1228();
            menuText += StringTable.LookupString1229();
            menuText += StringTable.LookupString1230();
            menuText += StringTable.LookupString1231();
            menuText += StringTable.LookupString1232();
            menuText += StringTable.LookupString1233();
            menuText += StringTable.LookupString1234();
            int rowY = 50;
            string[] menuEntries = menuText.Split('|');
            for (int iw = 0; iw < menuEntries.Count(); iw++)
            {
                string[] entrySplit = menuEntries[iw].Split('_');
                // The top entry is stored in indexToText under its parsed id, and its label hangs
                // under label 0 at x 0. It is shown without an item count.
                indexToText.Add(Convert.ToUInt16(entrySplit[0]), entrySplit[0] + StringTable.Text51() + entrySplit[1]);
                int parentId = nextId;
                AddLabel(parentId, 0, StringTable.LookupString1235() + entrySplit[0], 0, rowY, 170, 25, entrySplit[1], StringTable.Text48(), 0, false);
                nextId++;
                // Sub-labels start level with their parent row and step down 26 pixels at x 171.
                // The count from CountItemsOfKind with group 0 is appended to their captions. For
                // example, "4_A_7:B_8:C" puts B at rowY and C at rowY+26.
                int subY = rowY;
                if (entrySplit[2] != StringTable.Text48())
                {
                    for (int jb = 2; jb < entrySplit.Count(); jb++)
                    {
                        string[] subSplit = entrySplit[jb].Split(':');
                        string countText = StringTable.LookupString1236() + CountItemsOfKind(Convert.ToUInt16(subSplit[0]), (ushort)0) + StringTable.Text142();
                        indexToText.Add(Convert.ToUInt16(subSplit[0]), subSplit[0] + StringTable.Text51() + subSplit[1] + countText);
                        AddLabel(nextId, parentId, StringTable.LookupString1235() + subSplit[0], 171, subY, 170, 25, subSplit[1] + countText, StringTable.Text48(), 0, false);
                        nextId++;
                        subY += 26;
                    }
                }
                // rowY advances only 26 per top-level entry however many sub-labels it has, so the
                // next parent row starts right below this one.
                rowY += 26;
            }
            // The line index is reset, the log limit set to 44 and the model selection applied
            // once the first menu exists.
            currentLineIndex = 0;
            logLimit = 44;
            ApplyModelSelection(false);
            // The extra increment leaves one unused id between consecutive menus.
            nextId++;

            // The second menu uses the same format, hangs under label 3 at x 46 with subs at 217,
            // stores text in labels, and counts items with group 1.
            menuText = StringTable.LookupString1237();
            menuText += StringTable.LookupString1238();
            menuText += StringTable.LookupString1239();
            menuText += StringTable.LookupString1240();
            menuText += StringTable.LookupString1241();
            menuText += StringTable.LookupString1242();
            menuText += StringTable.LookupString1243();
            rowY = 50;
            menuEntries = menuText.Split('|');
            for (int jg = 0; jg < menuEntries.Count(); jg++)
            {
                string[] entrySplit = menuEntries[jg].Split('_');
                labels[Convert.ToUInt16(entrySplit[0])] = entrySplit[0] + StringTable.Text51() + entrySplit[1];
                int parentId = nextId;
                AddLabel(parentId, 3, StringTable.LookupString1244() + entrySplit[0], 46, rowY, 170, 25, entrySplit[1], StringTable.Text48(), 0, false);
                nextId++;
                int subY = rowY;
                if (entrySplit[2] != StringTable.Text48())
                {
                    for (int jl = 2; jl < entrySplit.Count(); jl++)
                    {
                        string[] subSplit = entrySplit[jl].Split(':');
                        string countText = StringTable.LookupString1236() + CountItemsOfKind(Convert.ToUInt16(subSplit[0]), (ushort)1) + StringTable.Text142();
                        labels[Convert.ToUInt16(subSplit[0])] = subSplit[0] + StringTable.Text51() + subSplit[1] + countText;
                        AddLabel(nextId, parentId, StringTable.LookupString1244() + subSplit[0], 217, subY, 170, 25, subSplit[1] + countText, StringTable.Text48(), 0, false);
                        nextId++;
                        subY += 26;
                    }
                }
                rowY += 26;
            }
            nextId++;

            // The third menu hangs under label 2758 at x 138 with subs at 309, stores text in
            // names, and counts with group 2.
            menuText = StringTable.LookupString1245();
            menuText += StringTable.LookupString1246();
            menuText += StringTable.LookupString1247();
            menuText += StringTable.LookupString1248();
            menuText += StringTable.LookupString1249();
            menuText += StringTable.LookupString1250();
            menuText += StringTable.LookupString1251();
            rowY = 50;
            menuEntries = menuText.Split('|');
            for (int jq = 0; jq < menuEntries.Count(); jq++)
            {
                string[] entrySplit = menuEntries[jq].Split('_');
                names[Convert.ToUInt16(entrySplit[0])] = entrySplit[0] + StringTable.Text51() + entrySplit[1];
                int parentId = nextId;
                AddLabel(parentId, 2758, StringTable.LookupString1252() + entrySplit[0], 138, rowY, 170, 25, entrySplit[1], StringTable.Text48(), 0, false);
                nextId++;
                int subY = rowY;
                if (entrySplit[2] != StringTable.Text48())
                {
                    for (int jv = 2; jv < entrySplit.Count(); jv++)
                    {
                        string[] subSplit = entrySplit[jv].Split(':');
                        string countText = StringTable.LookupString1236() + CountItemsOfKind(Convert.ToUInt16(subSplit[0]), (ushort)2) + StringTable.Text142();
                        names[Convert.ToUInt16(subSplit[0])] = subSplit[0] + StringTable.Text51() + subSplit[1] + countText;
                        AddLabel(nextId, parentId, StringTable.LookupString1252() + subSplit[0], 309, subY, 170, 25, subSplit[1] + countText, StringTable.Text48(), 0, false);
                        nextId++;
                        subY += 26;
                    }
                }
                rowY += 26;
            }
            nextId++;

            // The fourth menu hangs under label 2764 at x 92 with subs at 263, stores text in
            // tags, and counts with group 3. Each menu's parent id and x match the top-row icon
            // placed earlier at that x.
            menuText = StringTable.LookupString1253();
            menuText += StringTable.LookupString1254();
            menuText += StringTable.LookupString1255();
            menuText += StringTable.LookupString1256();
            rowY = 50;
            menuEntries = menuText.Split('|');
            for (int ka = 0; ka < menuEntries.Count(); ka++)
            {
                string[] entrySplit = menuEntries[ka].Split('_');
                tags[Convert.ToUInt16(entrySplit[0])] = entrySplit[0] + StringTable.Text51() + entrySplit[1];
                int parentId = nextId;
                AddLabel(parentId, 2764, StringTable.LookupString1257() + entrySplit[0], 92, rowY, 170, 25, entrySplit[1], StringTable.Text48(), 0, false);
                nextId++;
                int subY = rowY;
                if (entrySplit[2] != StringTable.Text48())
                {
                    for (int kf = 2; kf < entrySplit.Count(); kf++)
                    {
                        string[] subSplit = entrySplit[kf].Split(':');
                        string countText = StringTable.LookupString1236() + CountItemsOfKind(Convert.ToUInt16(subSplit[0]), (ushort)3) + StringTable.Text142();
                        tags[Convert.ToUInt16(subSplit[0])] = subSplit[0] + StringTable.Text51() + subSplit[1] + countText;
                        AddLabel(nextId, parentId, StringTable.LookupString1257() + subSplit[0], 263, subY, 170, 25, subSplit[1] + countText, StringTable.Text48(), 0, false);
                        nextId++;
                        subY += 26;
                    }
                }
                rowY += 26;
            }
            // Runs last, after all sections are read. Each link is placed at its offset along its
            // node index, and a second point 0.05 further along gives the direction, so Bearing
            // points the way the path continues there.
            for (int kk = 0; kk < links2.Count; kk++)
            {
                Vector3 ahead = ComputeNodePosition((int)links2[kk].NodeIndex, links2[kk].Offset + 0.05f);
                links2[kk].Position = ComputeNodePosition((int)links2[kk].NodeIndex, links2[kk].Offset);
                links2[kk].Bearing = GeometryUtil.ComputeBearing(links2[kk].Position, ahead);
            }
        }
    }
}
