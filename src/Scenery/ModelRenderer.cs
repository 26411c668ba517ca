/*
 * Loads scenery models through a content manager into an indexed list of entries and draws them
 * with BasicEffect or with two shared EnvironmentMapEffect instances. Most draw methods read view
 * and projection from the context's Camera and fog and light values from its Light on every call.
 * AddModel returns a list position that callers pass back to DrawModel, DrawFaded and the lookup
 * methods. LoadEnvironmentMaps has to run before any draw that uses the environment-map effects or
 * the stored graphics device. ApplyLighting pushes the current light state into both shared
 * effects and into the variant models of the entries.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Simulation2;

namespace Scenery
{
    /// <summary>
    /// Each added model lives in a private ModelEntry; per-entry state such as alpha and effect
    /// settings persists between draws, because each method sets only the effect fields it needs.
    /// </summary>
    class ModelRenderer
    {
        /// <summary>
        /// Set once by the constructor; its Camera and Light are read during drawing rather than
        /// cached, so light or camera changes take effect on the next draw.
        /// </summary>
        SimulationContext gD;
        ContentManager cm;

        GraphicsDevice graphics;

        /// <summary>
        /// Both stay null until LoadEnvironmentMaps runs; emaVlastniModel draws the '_' meshes
        /// inside DrawModel, and emaMapModel draws in DrawReflectiveModel and DrawReflectiveMesh.
        /// </summary>
        EnvironmentMapEffect emaVlastniModel, emaMapModel;
        /// <summary>
        /// At draw time envMapSlunecni is chosen whenever Light.jeTma is true; otherwise
        /// emaVlastniModel uses envMapLampy and emaMapModel uses envMap.
        /// </summary>
        TextureCube envMap, envMapSlunecni, envMapLampy;

        /// <summary>
        /// Not assigned in this class; when Light.lampySviti is set, DrawModel reads elements 4, 5
        /// and 44 to 49, so the array needs at least 50 valid entry indices before such a draw.
        /// </summary>
        public int[] ModelIndices;

        /// <summary>
        /// Starts as a string-table text and is replaced by the entry count as a decimal string on
        /// each AddModel.
        /// </summary>
        public string CountText;

        /// <summary>
        /// Entries kept in insertion order; an entry's position in this list is the index handed
        /// out by AddModel.
        /// </summary>
        List<ModelEntry> objekty;

        /// <summary>
        /// Maps an entry key to the mesh index whose effects SetMeshTexture retextures.
        /// </summary>
        Dictionary<string, int> indexyMeshuCeleModely;

        #region Inicializace
        public ModelRenderer(ContentManager content, SimulationContext context)
        {
            CountText = Resources.StringTable.Text48();
            objekty = new List<ModelEntry>();
            indexyMeshuCeleModely = new Dictionary<string, int>();
            // Each comma-separated piece, prefixed by a fixed string-table text, becomes a key
            // mapped to mesh 0; Add throws ArgumentException if two pieces produce the same key.
            string[] aus = Resources.StringTable.GetString445().Split(',');
            for (int i = 0; i < aus.Length; i++)
                indexyMeshuCeleModely.Add(Resources.StringTable.GetString446() + aus[i], 0);
            // The indexer inserts or overwrites, so these lines can replace values set by the loop
            // above; the Add calls further down throw if their key already exists.
            indexyMeshuCeleModely[Resources.StringTable.GetString447()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString448()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString449()] = 2;
            indexyMeshuCeleModely[Resources.StringTable.GetString450()] = 2;
            indexyMeshuCeleModely[Resources.StringTable.GetString451()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString452()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString453()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString454()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString455()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString456()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString457()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString458()] = 1;
            indexyMeshuCeleModely[Resources.StringTable.GetString459()] = 1;
            indexyMeshuCeleModely.Add(Resources.StringTable.GetString460(), 2);
            indexyMeshuCeleModely.Add(Resources.StringTable.GetString461(), 1);
            indexyMeshuCeleModely.Add(Resources.StringTable.GetString462(), 1);
            indexyMeshuCeleModely.Add(Resources.StringTable.GetString463(), 0);
            // The content manager is kept because every AddModel loads through it.
            gD = context;
            cm = content;
        }

        /// <summary>
        /// Sets the device used by the manual mesh-part drawing and creates both environment-map
        /// effects, so it must precede DrawModel on entries with '_' meshes, both reflective draws
        /// and ApplyLighting.
        /// </summary>
        public void LoadEnvironmentMaps(GraphicsDevice device)
        {
            graphics = device;

            // Each cube map is built from a cross-layout texture at its own size constant; the
            // texture name depends on Light.JeJasno() at load time only, so a later change of that
            // state needs another call to pick the other textures.
            envMap = GeometryUtil.CreateCubeFromCross(graphics, cm.Load<Texture2D>(Resources.StringTable.GetString464() + (gD.Light.JeJasno() ? Resources.StringTable.GetString466() : Resources.StringTable.GetString465())), SimConstants.BufferSizeLarge);
            envMapSlunecni = GeometryUtil.CreateCubeFromCross(graphics, cm.Load<Texture2D>(Resources.StringTable.GetString467()), SimConstants.BufferSizeSmall);
            envMapLampy = GeometryUtil.CreateCubeFromCross(graphics, cm.Load<Texture2D>(Resources.StringTable.GetString464() + (gD.Light.JeJasno() ? Resources.StringTable.GetString469() : Resources.StringTable.GetString468())), SimConstants.BufferSizeMedium);

            // These initial maps are only defaults; the draw methods and ApplyLighting reassign
            // EnvironmentMap from Light.jeTma.
            emaVlastniModel = new EnvironmentMapEffect(graphics);
            emaVlastniModel.EnvironmentMap = envMapLampy;

            emaMapModel = new EnvironmentMapEffect(graphics);
            emaMapModel.EnvironmentMap = envMap;
        }
        #endregion

        #region Metody
        /// <summary>
        /// Duplicate keys are accepted; the key lookups then find the first one. Loading happens in
        /// the ModelEntry constructor, so a load failure throws before the list changes. Example:
        /// on an empty list the first call returns 0 and the third returns 2.
        /// </summary>
        public int AddModel(string path, string key, ushort priority, bool usesFog = true)
        {
            objekty.Add(new ModelEntry(cm, path, gD.SavedPath, priority, usesFog, key));
            CountText = objekty.Count + "";
            return objekty.Count - 1;
        }
        /// <summary>
        /// Only the upper bound of index is checked, so an index past the end draws nothing while a
        /// negative one throws. The model is drawn by one of three paths, then any lamp add-on
        /// model is drawn at the same world matrix.
        /// </summary>
        public void DrawModel(int index, Matrix world, bool useVariant = false)
        {
            if (index >= objekty.Count) { return; }
            // The variant is used only when requested and the entry actually loaded one; otherwise
            // the main model is drawn.
            if (useVariant && objekty[index].HasVariant)
            {
                for (int i = 0; i < objekty[index].VariantModel.Meshes.Count; i++)
                {
                    foreach (BasicEffect e in objekty[index].VariantModel.Meshes[i].Effects)
                    {
                        e.PreferPerPixelLighting = true;
                        e.View = gD.Camera.MaticeView();
                        e.Projection = gD.Camera.MaticeProjection();
                        // The absolute bone transform is applied before the caller's world matrix,
                        // placing each mesh inside the model and then the model in the scene.
                        e.World = objekty[index].VariantBoneTransforms[objekty[index].VariantModel.Meshes[i].ParentBone.Index] * world;
                        e.FogEnabled = gD.Light.jeMlha;
                        e.FogColor = gD.Light.mlhaBarva;
                        e.FogStart = 0f;
                        e.FogEnd = gD.Light.mlhaKonec;
                        e.LightingEnabled = true;
                        e.DirectionalLight0.Enabled = true;
                        e.DirectionalLight0.Direction = gD.Light.smer;
                        e.DirectionalLight0.DiffuseColor = gD.Light.difuseV1;
                        e.AmbientLightColor = gD.Light.barvaV1;
                    }
                    objekty[index].VariantModel.Meshes[i].Draw();
                }
            }
            else
            {
                // HasSpecialMeshes is fixed at load time by the mesh names, so only entries with
                // '_', '-' or the named mesh take the per-mesh branching below.
                if (objekty[index].HasSpecialMeshes)
                {
                    for (int i = 0; i < objekty[index].MainModel.Meshes.Count; i++)
                    {
                        // The first character is read, so mesh names here must be non-empty.
                        if (objekty[index].MainModel.Meshes[i].Name[0] == '_')
                        {
                            // '_' meshes are drawn through the shared emaVlastniModel with the
                            // texture of the mesh's own first effect. The reflection is 0.3 times
                            // Light.emaOdraz; with emaOdraz 0.8 the amount is 0.24. Direction,
                            // diffuse and ambient are not set here, so those left by ApplyLighting
                            // apply.
                            emaVlastniModel.FogEnabled = gD.Light.jeMlha;
                            emaVlastniModel.FogColor = gD.Light.mlhaBarva;
                            emaVlastniModel.FogStart = 0f;
                            emaVlastniModel.FogEnd = gD.Light.mlhaKonec;
                            emaVlastniModel.FresnelFactor = 0;
                            emaVlastniModel.EnvironmentMapAmount = 0.3f * gD.Light.emaOdraz;
                            // The first effect must be a BasicEffect; otherwise the as-cast yields
                            // null and reading Texture throws.
                            emaVlastniModel.Texture = (objekty[index].MainModel.Meshes[i].Effects[0] as BasicEffect).Texture;
                            emaVlastniModel.Projection = gD.Camera.MaticeProjection();
                            emaVlastniModel.View = gD.Camera.MaticeView();
                            emaVlastniModel.EnvironmentMap = gD.Light.jeTma ? envMapSlunecni : envMapLampy;
                            foreach (ModelMeshPart meshPart in objekty[index].MainModel.Meshes[i].MeshParts)
                            {
                                emaVlastniModel.World = objekty[index].BoneTransforms[objekty[index].MainModel.Meshes[i].ParentBone.Index] * world;
                                // Mesh parts are submitted by hand because the mesh's own Draw
                                // would use its BasicEffect instead of this effect.
                                graphics.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                                graphics.Indices = meshPart.IndexBuffer;
                                // Applying the pass before the draw call puts the effect's current
                                // parameters on the device; without it the part would draw with
                                // whatever state was set before.
                                emaVlastniModel.CurrentTechnique.Passes[0].Apply();
                                // The base vertex is 0 because the part's vertex offset is already
                                // given to SetVertexBuffer.
                                graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                            }
                        }
                        else
                        {
                            if (objekty[index].MainModel.Meshes[i].Name == Resources.StringTable.Text158())
                            {
                                // The mesh with this name is drawn only while Light.jeTma is true,
                                // unlit but still fogged; otherwise it is skipped entirely.
                                if (gD.Light.jeTma)
                                {
                                    foreach (BasicEffect e in objekty[index].MainModel.Meshes[i].Effects)
                                    {
                                        e.View = gD.Camera.MaticeView();
                                        e.Projection = gD.Camera.MaticeProjection();
                                        e.World = objekty[index].BoneTransforms[objekty[index].MainModel.Meshes[i].ParentBone.Index] * world;
                                        e.FogEnabled = gD.Light.jeMlha;
                                        e.FogColor = gD.Light.mlhaBarva;
                                        e.FogStart = 0f;
                                        e.FogEnd = gD.Light.mlhaKonec;
                                        e.LightingEnabled = false;
                                        e.DirectionalLight0.Enabled = false;
                                    }
                                    objekty[index].MainModel.Meshes[i].Draw();
                                }
                            }
                            else if (objekty[index].MainModel.Meshes[i].Name[0] == '-' && gD.Light.lampySviti || !objekty[index].UsesFog)
                            {
                                // Reached for a name starting with '-' while Light.lampySviti is
                                // set, or for any mesh of an entry created with usesFog false,
                                // since && binds tighter than ||; such meshes draw unlit and
                                // without fog.
                                foreach (BasicEffect e in objekty[index].MainModel.Meshes[i].Effects)
                                {
                                    e.View = gD.Camera.MaticeView();
                                    e.Projection = gD.Camera.MaticeProjection();
                                    e.World = objekty[index].BoneTransforms[objekty[index].MainModel.Meshes[i].ParentBone.Index] * world;
                                    e.FogEnabled = false;
                                    e.LightingEnabled = false;
                                    e.DirectionalLight0.Enabled = false;
                                }
                                objekty[index].MainModel.Meshes[i].Draw();
                            }
                            else
                            {
                                // Every remaining mesh gets the standard per-pixel directional
                                // light and fog from the context's Light.
                                foreach (BasicEffect e in objekty[index].MainModel.Meshes[i].Effects)
                                {
                                    e.PreferPerPixelLighting = true;
                                    e.View = gD.Camera.MaticeView();
                                    e.Projection = gD.Camera.MaticeProjection();
                                    e.World = objekty[index].BoneTransforms[objekty[index].MainModel.Meshes[i].ParentBone.Index] * world;
                                    e.FogEnabled = gD.Light.jeMlha;
                                    e.FogColor = gD.Light.mlhaBarva;
                                    e.FogStart = 0f;
                                    e.FogEnd = gD.Light.mlhaKonec;
                                    e.LightingEnabled = true;
                                    e.DirectionalLight0.Enabled = true;
                                    e.DirectionalLight0.Direction = gD.Light.smer;
                                    e.DirectionalLight0.DiffuseColor = gD.Light.difuseV1;
                                    e.AmbientLightColor = gD.Light.barvaV1;
                                }
                                objekty[index].MainModel.Meshes[i].Draw();
                            }
                        }
                    }
                }
                else
                {
                    // Entries with no special meshes draw every mesh with the same standard
                    // lighting and fog.
                    for (int i=0;i<objekty[index].MainModel.Meshes.Count;i++)
                    {
                        foreach (BasicEffect e in objekty[index].MainModel.Meshes[i].Effects)
                        {
                            e.PreferPerPixelLighting = true;
                            e.View = gD.Camera.MaticeView();
                            e.Projection = gD.Camera.MaticeProjection();
                            e.World = objekty[index].BoneTransforms[objekty[index].MainModel.Meshes[i].ParentBone.Index] * world;
                            e.FogEnabled = gD.Light.jeMlha;
                            e.FogColor = gD.Light.mlhaBarva;
                            e.FogStart = 0f;
                            e.FogEnd = gD.Light.mlhaKonec;
                            e.LightingEnabled = true;
                            e.DirectionalLight0.Enabled = true;
                            e.DirectionalLight0.Direction = gD.Light.smer;
                            e.DirectionalLight0.DiffuseColor = gD.Light.difuseV1;
                            e.AmbientLightColor = gD.Light.barvaV1;
                        }
                        objekty[index].MainModel.Meshes[i].Draw();
                    }
                }
            }
            // While lamps are on, certain keys draw a second entry from ModelIndices at the same
            // world matrix. That entry's effects receive only matrices, so its fog and lighting
            // are whatever was last set on them. The first test is a separate if, so the chain
            // below is still evaluated.
            if (gD.Light.lampySviti)
            {
                if (objekty[index].Key == Resources.StringTable.GetString470())
                    objekty[ModelIndices[5]].DrawWithMatrices(gD.Camera.MaticeView(), gD.Camera.MaticeProjection(), world, false);
                if (objekty[index].Key == Resources.StringTable.GetString471())
                    objekty[ModelIndices[4]].DrawWithMatrices(gD.Camera.MaticeView(), gD.Camera.MaticeProjection(), world, false);
                else if (objekty[index].Key == Resources.StringTable.GetString472())
                    objekty[ModelIndices[44]].DrawWithMatrices(gD.Camera.MaticeView(), gD.Camera.MaticeProjection(), world, false);
                else if (objekty[index].Key == Resources.StringTable.GetString473())
                    objekty[ModelIndices[45]].DrawWithMatrices(gD.Camera.MaticeView(), gD.Camera.MaticeProjection(), world, false);
                else if (objekty[index].Key == Resources.StringTable.GetString474())
                    objekty[ModelIndices[46]].DrawWithMatrices(gD.Camera.MaticeView(), gD.Camera.MaticeProjection(), world, false);
                else if (objekty[index].Key == Resources.StringTable.GetString475())
                    objekty[ModelIndices[47]].DrawWithMatrices(gD.Camera.MaticeView(), gD.Camera.MaticeProjection(), world, false);
                else if (objekty[index].Key == Resources.StringTable.GetString476())
                    objekty[ModelIndices[48]].DrawWithMatrices(gD.Camera.MaticeView(), gD.Camera.MaticeProjection(), world, false);
                else if (objekty[index].Key == Resources.StringTable.GetString477())
                    objekty[ModelIndices[49]].DrawWithMatrices(gD.Camera.MaticeView(), gD.Camera.MaticeProjection(), world, false);
            }
        }
        /// <summary>
        /// Draws a model that is not in the list; bone transforms are computed and allocated on
        /// each call rather than cached.
        /// </summary>
        public void DrawStaticModel(Model model, Matrix world)
        {
            Matrix[] matriceModelu = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(matriceModelu);
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                foreach (BasicEffect e in model.Meshes[i].Effects)
                {
                    e.PreferPerPixelLighting = true;
                    e.View = gD.Camera.MaticeView();
                    e.Projection = gD.Camera.MaticeProjection();
                    e.World = matriceModelu[model.Meshes[i].ParentBone.Index] * world;
                    e.FogEnabled = gD.Light.jeMlha;
                    e.FogColor = gD.Light.mlhaBarva;
                    e.FogStart = 0f;
                    e.FogEnd = gD.Light.mlhaKonec;
                    e.LightingEnabled = true;
                    e.DirectionalLight0.Enabled = true;
                    e.DirectionalLight0.Direction = gD.Light.smer;
                    e.DirectionalLight0.DiffuseColor = gD.Light.difuseV1;
                    e.AmbientLightColor = gD.Light.barvaV1;
                }
                model.Meshes[i].Draw();
            }
        }
        /// <summary>
        /// The alpha is written into every effect of the main model and stays there, so later
        /// DrawModel or DrawWithMatrices calls on this entry keep it until it is set again. No
        /// index check is made.
        /// </summary>
        public void DrawFaded(int index, Matrix world, float alpha)
        {
            objekty[index].SetAlpha(alpha);
            objekty[index].DrawWithMatrices(gD.Camera.MaticeView(), gD.Camera.MaticeProjection(), world);
        }
        /// <summary>
        /// Draws the main model with fixed ambient colours: tint 0 is red, 1 green, 2 a 0.85 grey;
        /// any other value leaves the ambient colour as previously set.
        /// </summary>
        public void DrawTinted(ushort index, Matrix world, ushort tint)
        {
            Model mod = GetModel(index);
            Matrix[] matriceModelu = new Matrix[mod.Bones.Count];
            mod.CopyAbsoluteBoneTransformsTo(matriceModelu);
            foreach (ModelMesh mesh in mod.Meshes)
            {
                foreach (BasicEffect e in mesh.Effects)
                {
                    e.LightingEnabled = true;
                    e.DirectionalLight0.Enabled = true;
                    e.DirectionalLight0.Direction = new Vector3(0, 0, 0);
                    e.DirectionalLight0.DiffuseColor = new Vector3(1, 1, 1);
                    if (tint == 0)
                    {
                        e.AmbientLightColor = new Vector3(1, 0, 0);
                    }
                    else if (tint == 1)
                    {
                        e.AmbientLightColor = new Vector3(0, 1, 0);
                    }
                    else if (tint == 2)
                    {
                        e.AmbientLightColor = new Vector3(0.85f, 0.85f, 0.85f);
                    }
                    e.View = gD.Camera.MaticeView();
                    e.Projection = gD.Camera.MaticeProjection();
                    e.World = matriceModelu[mesh.ParentBone.Index] * world;
                }
                mesh.Draw();
            }
            // This pass draws nothing; it resets the effects to the context's light so that draws
            // that set only matrices do not keep the tint.
            foreach (ModelMesh mesh in mod.Meshes)
            {
                foreach (BasicEffect e in mesh.Effects)
                {
                    e.LightingEnabled = true;
                    e.DirectionalLight0.Enabled = true;
                    e.DirectionalLight0.Direction = gD.Light.smer;
                    e.DirectionalLight0.DiffuseColor = gD.Light.difuseV1;
                    e.AmbientLightColor = gD.Light.barvaV1;
                    e.View = gD.Camera.MaticeView();
                    e.Projection = gD.Camera.MaticeProjection();
                    e.World = matriceModelu[mesh.ParentBone.Index] * world;
                }
            }
        }
        /// <summary>
        /// Brightness scales the context's diffuse and ambient light, and reflection scales
        /// Light.emaOdraz. Example: reflection 0.5 with emaOdraz 0.8 gives a map amount of 0.4, and
        /// brightness 0.5 turns an ambient of (0.4, 0.4, 0.4) into (0.2, 0.2, 0.2).
        /// </summary>
        public void DrawReflectiveModel(Model model, Matrix world, float reflection, float brightness)
        {
            Matrix[] matriceModelu = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(matriceModelu);
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                emaMapModel.FresnelFactor = 0;
                emaMapModel.EnvironmentMapAmount = reflection * gD.Light.emaOdraz;
                emaMapModel.EnvironmentMap = gD.Light.jeTma ? envMapSlunecni : envMap;
                emaMapModel.FogEnabled = gD.Light.jeMlha;
                emaMapModel.FogColor = gD.Light.mlhaBarva;
                emaMapModel.FogStart = 0f;
                emaMapModel.FogEnd = gD.Light.mlhaKonec;
                emaMapModel.Texture = (model.Meshes[i].Effects[0] as BasicEffect).Texture;
                emaMapModel.Projection = gD.Camera.MaticeProjection();
                emaMapModel.View = gD.Camera.MaticeView();
                emaMapModel.DirectionalLight0.Enabled = true;
                emaMapModel.DirectionalLight0.Direction = gD.Light.smer;
                emaMapModel.DirectionalLight0.DiffuseColor = gD.Light.difuseV1 * brightness;
                emaMapModel.AmbientLightColor = gD.Light.barvaV1 * brightness;
                foreach (ModelMeshPart meshPart in (model.Meshes[i]).MeshParts)
                {
                    emaMapModel.World = matriceModelu[model.Meshes[i].ParentBone.Index] * world;
                    graphics.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                    graphics.Indices = meshPart.IndexBuffer;
                    emaMapModel.CurrentTechnique.Passes[0].Apply();
                    graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
                }
            }
        }
        /// <summary>
        /// Unlike DrawReflectiveModel no bone transform is applied: world goes to the effect
        /// unchanged, so the caller passes the mesh's final matrix.
        /// </summary>
        public void DrawReflectiveMesh(ModelMesh mesh, Matrix world, float reflection, float brightness)
        {
            emaMapModel.FresnelFactor = 0;
            emaMapModel.EnvironmentMapAmount = reflection * gD.Light.emaOdraz;
            emaMapModel.FogEnabled = gD.Light.jeMlha;
            emaMapModel.FogColor = gD.Light.mlhaBarva;
            emaMapModel.FogStart = 0f;
            emaMapModel.FogEnd = gD.Light.mlhaKonec;
            emaMapModel.Texture = (mesh.Effects[0] as BasicEffect).Texture;
            emaMapModel.Projection = gD.Camera.MaticeProjection();
            emaMapModel.View = gD.Camera.MaticeView();
            emaMapModel.EnvironmentMap = gD.Light.jeTma ? envMapSlunecni : envMap;
            emaMapModel.DirectionalLight0.Enabled = true;
            emaMapModel.DirectionalLight0.Direction = gD.Light.smer;
            emaMapModel.DirectionalLight0.DiffuseColor = gD.Light.difuseV1 * brightness;
            emaMapModel.AmbientLightColor = gD.Light.barvaV1 * brightness;
            foreach (ModelMeshPart meshPart in (mesh.MeshParts))
            {
                emaMapModel.World = world;
                graphics.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
                graphics.Indices = meshPart.IndexBuffer;
                emaMapModel.CurrentTechnique.Passes[0].Apply();
                graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
            }
        }
        #endregion

        #region Metody ohledne vyhledani objektu
        /// <summary>
        /// Linear scan over all entries, comparing keys with ordinal string equality.
        /// </summary>
        public bool HasModel(string key)
        {
            foreach (var ad in objekty)
                if (ad.Key == key) return true;
            return false;
        }
        /// <summary>
        /// Returns the first entry with the key. On a miss it prints the key to the console and
        /// returns 65000 instead of throwing.
        /// </summary>
        public ushort FindIndex(string key)
        {
            for (ushort i = 0; i < objekty.Count; i++)
                if (objekty[i].Key == key) return i;
            Console.WriteLine(key);
            return 65000;
        }
        public Model GetModel(ushort index)
        {
            return objekty[index].MainModel;
        }
        /// <summary>
        /// A missing key makes FindIndex return 65000, which indexes the list directly, so unless
        /// the list has more than 65000 entries this throws ArgumentOutOfRangeException.
        /// </summary>
        public Model GetModelByKey(string key)
        {
            return objekty[FindIndex(key)].MainModel;
        }
        public ushort GetPriority(ushort index)
        {
            return objekty[index].Priority;
        }
        /// <summary>
        /// Changes only the first entry with the key and does nothing if no entry matches.
        /// </summary>
        public void SetPriority(string key, ushort priority)
        {
            for (ushort i = 0; i < objekty.Count; i++)
                if (objekty[i].Key == key) {
                    objekty[i].Priority = priority;
                    return;
                }
        }
        /// <summary>
        /// Every entry whose key is in the table gets the texture on all effects of the mapped
        /// mesh; that mesh index must exist in the entry's main model or the Meshes indexer throws.
        /// </summary>
        public void SetMeshTexture(Texture2D texture)
        {
            for (int i = 0; i < objekty.Count; i++)
                if (indexyMeshuCeleModely.ContainsKey(objekty[i].Key))
                foreach (BasicEffect be in objekty[i].MainModel.Meshes[indexyMeshuCeleModely[objekty[i].Key]].Effects)
                    be.Texture = texture;
        }
        /// <summary>
        /// Only the list is emptied; ModelIndices is left as is, so it must be rebuilt along with
        /// the entries before lamp add-ons are drawn again.
        /// </summary>
        public void Clear()
        {
            objekty.Clear();
        }
        #endregion

        #region Metoda ohledne zmeny barvy a mlhy pri prepnuti noc / den
        /// <summary>
        /// Sets light and fog on both shared effects with difuseV2. The reflective draws later
        /// overwrite emaMapModel's diffuse and ambient with brightness-scaled values, but DrawModel
        /// does not set emaVlastniModel's light, so the values here are the ones used for '_'
        /// meshes.
        /// </summary>
        public void ApplyLighting(bool lightingEnabled)
        {
            emaVlastniModel.EnvironmentMap = gD.Light.jeTma ? envMapSlunecni : envMapLampy;
            emaVlastniModel.EnvironmentMapSpecular = Vector3.Zero;
            emaVlastniModel.FogColor = gD.Light.mlhaBarva;
            emaVlastniModel.FogStart = 0f;
            emaVlastniModel.FogEnabled = gD.Light.jeMlha;
            emaVlastniModel.DirectionalLight0.Enabled = true;
            emaVlastniModel.DirectionalLight0.Direction = gD.Light.smer;
            emaVlastniModel.DirectionalLight0.DiffuseColor = gD.Light.difuseV2;
            emaVlastniModel.DirectionalLight0.SpecularColor = Vector3.One;
            emaVlastniModel.AmbientLightColor = gD.Light.barvaV1;
            emaVlastniModel.FresnelFactor = 0;
            emaVlastniModel.EnvironmentMapAmount = gD.Light.emaOdraz;
            emaMapModel.EnvironmentMap = gD.Light.jeTma ? envMapSlunecni : envMap;
            emaMapModel.EnvironmentMapSpecular = Vector3.Zero;
            emaMapModel.FogColor = gD.Light.mlhaBarva;
            emaMapModel.FogStart = 0f;
            emaMapModel.FogEnabled = gD.Light.jeMlha;
            emaMapModel.DirectionalLight0.Enabled = true;
            emaMapModel.DirectionalLight0.Direction = gD.Light.smer;
            emaMapModel.DirectionalLight0.DiffuseColor = gD.Light.difuseV2;
            emaMapModel.DirectionalLight0.SpecularColor = Vector3.One;
            emaMapModel.AmbientLightColor = gD.Light.barvaV1;
            emaMapModel.FresnelFactor = 0;
            emaMapModel.EnvironmentMapAmount = gD.Light.emaOdraz;
            // Entries with the listed keys get a fixed direction (2, -1, 1), diffuse of 0.15 grey
            // and ambient of (0.456, 0.48, 0.43) in place of the context's light; all others take
            // the context's light. ApplyFog changes only variant models.
            for (ushort i = 0; i < objekty.Count; i++)
            {
                ModelEntry s = objekty[i];
                if (s.Key == Resources.StringTable.GetString478() || s.Key == Resources.StringTable.GetString479() || s.Key == Resources.StringTable.GetString480() ||
                    s.Key == Resources.StringTable.GetString481() || s.Key == Resources.StringTable.GetString482() || s.Key == Resources.StringTable.GetString483() ||
                    s.Key == Resources.StringTable.GetString484() || s.Key == Resources.StringTable.GetString485() || s.Key == Resources.StringTable.GetString486() ||
                    s.Key == Resources.StringTable.GetString487() || s.Key == Resources.StringTable.GetString488() || s.Key == Resources.StringTable.GetString489() ||
                    s.Key == Resources.StringTable.GetString490())
                    s.ApplyFog(gD.Light.jeMlha, gD.Light.mlhaBarva, gD.Light.mlhaKonec, lightingEnabled, new Vector3(2, -1, 1),
                        new Vector3(0.15f, 0.15f, 0.15f), new Vector3(0.456f, 0.48f, 0.43f));
                else
                    s.ApplyFog(gD.Light.jeMlha, gD.Light.mlhaBarva, gD.Light.mlhaKonec, lightingEnabled, gD.Light.smer,
                        gD.Light.difuseV1, gD.Light.barvaV1);
            }
        }
        #endregion

        /// <summary>
        /// Holds one loaded model, its optional variant, absolute bone transforms cached at load, a
        /// bounding sphere and the key and priority used for lookups.
        /// </summary>
        private class ModelEntry
        {
            public Model MainModel, VariantModel;
            public Matrix[] BoneTransforms, VariantBoneTransforms;
            public BoundingSphere BoundingSphere;
            public string Key;
            public bool HasSpecialMeshes = false, HasVariant, UsesFog;
            public ushort Priority;

            /// <summary>
            /// Bone transforms are copied once here, so later changes to the model's bones are not
            /// seen by the draw methods.
            /// </summary>
            public ModelEntry(ContentManager content, string path, string savedPath, ushort priority, bool usesFog, string key)
            {
                Priority = priority;
                MainModel = content.Load<Model>(path);
                BoneTransforms = new Matrix[MainModel.Bones.Count];
                MainModel.CopyAbsoluteBoneTransformsTo(BoneTransforms);
                for (int i = 0; i < MainModel.Meshes.Count; i++) {
                    // A mesh named with the same string-table text that CountText starts with is
                    // skipped; otherwise a name starting with '_' or '-', or equal to the named
                    // mesh, marks the entry as special. Names must be non-empty because the first
                    // character is read.
                    if (MainModel.Meshes[i].Name != Resources.StringTable.Text48())
                        if (MainModel.Meshes[i].Name[0] == '_' || MainModel.Meshes[i].Name == Resources.StringTable.Text158() || MainModel.Meshes[i].Name[0] == '-')
                            HasSpecialMeshes = true;
                }
                // The variant is loaded only if a file exists at a path built from savedPath, the
                // asset path and string-table pieces; the asset actually loaded is the path with a
                // different suffix.
                string amo = savedPath + Resources.StringTable.adk() + path + Resources.StringTable.aGg();
                if (System.IO.File.Exists(amo))
                {
                    VariantModel = content.Load<Model>(path + Resources.StringTable.aGH());
                    VariantBoneTransforms = new Matrix[VariantModel.Bones.Count];
                    VariantModel.CopyAbsoluteBoneTransformsTo(VariantBoneTransforms);
                    HasVariant = true;
                }
                else HasVariant = false;
                // Computed from the main model with a zero translation; SetBoundingCenter later
                // moves its centre.
                BoundingSphere = JalnoNex.Mesh3D.VytvoritBoundingSphere(MainModel, Matrix.CreateTranslation(new Vector3(0)));
                UsesFog = usesFog;
                Key = key;
            }
            #region GETTERS
            /// <summary>
            /// BoundingSphere is a struct field, so this updates the stored sphere and returns a
            /// copy of it.
            /// </summary>
            public BoundingSphere SetBoundingCenter(Vector3 center)
            {
                BoundingSphere.Center = center;
                return BoundingSphere;
            }
            #endregion

            #region Metody 
            /// <summary>
            /// Sets only the three matrices, so fog, lighting and alpha keep whatever values
            /// earlier calls left on the effects.
            /// </summary>
            public void DrawWithMatrices(Matrix view, Matrix projection, Matrix world, bool useVariant = false)
            {
                if (useVariant)
                {
                    foreach (ModelMesh mesh in VariantModel.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.PreferPerPixelLighting = true;
                            effect.View = view;
                            effect.Projection = projection;
                            effect.World = VariantBoneTransforms[mesh.ParentBone.Index] * world;
                        }
                        mesh.Draw();
                    }
                }
                else
                {
                    foreach (ModelMesh mesh in MainModel.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.PreferPerPixelLighting = true;
                            effect.View = view;
                            effect.Projection = projection;
                            effect.World = BoneTransforms[mesh.ParentBone.Index] * world;
                        }
                        mesh.Draw();
                    }
                }
            }
            /// <summary>
            /// Only variant models are touched; an entry without a variant is left unchanged, and
            /// its main model gets its light from DrawModel's per-draw settings instead.
            /// </summary>
            public void ApplyFog(bool fogEnabled, Vector3 fogColor, float fogEnd, bool lightingEnabled, Vector3 direction, Vector3 diffuse, Vector3 ambient)
            {
                if (HasVariant)
                {
                    foreach (ModelMesh mesh in VariantModel.Meshes)
                    {
                        if (UsesFog)
                        {
                            foreach (BasicEffect e in mesh.Effects)
                            {
                                e.FogEnabled = fogEnabled;
                                e.FogColor = fogColor;
                                e.FogStart = 0f;
                                e.FogEnd = fogEnd;
                                e.LightingEnabled = lightingEnabled;
                                e.DirectionalLight0.Enabled = lightingEnabled;
                                e.DirectionalLight0.Direction = direction;
                                e.DirectionalLight0.DiffuseColor = diffuse;
                                e.AmbientLightColor = ambient;
                            }
                        }
                        else
                        {
                            // Entries created with usesFog false draw their variant unlit and
                            // without fog, whatever arguments are passed.
                            foreach (BasicEffect e in mesh.Effects)
                            {
                                e.FogEnabled = false;
                                e.LightingEnabled = false;
                                e.DirectionalLight0.Enabled = false;
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Only the main model's effects receive the alpha; the variant keeps its own.
            /// </summary>
            public void SetAlpha(float alpha)
            {
                foreach (ModelMesh mesh in MainModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                        effect.Alpha = alpha;
                }
            }
            #endregion
        }
    }
}
