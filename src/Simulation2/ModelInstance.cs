/*
 * Wraps an XNA Model loaded through a ContentManager with its absolute bone transforms, so it can
 * be drawn under a given view, projection and world matrix. The loading constructor caches the
 * bone transforms once, and Draw combines each mesh's parent-bone transform with the world matrix.
 * ApplyLighting copies fog and directional-light settings from a Svetlo into every BasicEffect, or
 * switches them off for an instance built without lighting. Draw and ApplyLighting dereference the
 * model, so they need an instance from the loading constructor; IsLoaded tells the two kinds
 * apart.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using JalnoNex;

namespace Simulation2
{
    struct ModelInstance
    {
        Model model;
        /// <summary>
        /// Absolute bone transforms, indexed by bone index and computed once at load.
        /// </summary>
        Matrix[] boneTransforms;
        bool useLighting;
        public bool IsLoaded;

        public ModelInstance(ContentManager content, string assetName, bool lighting)
        {
            model = content.Load<Model>(assetName);
            boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
            useLighting = lighting;
            IsLoaded = true;
        }

        /// <summary>
        /// The parameter is ignored; it only gives the struct a constructor that spells out the
        /// empty, unloaded state.
        /// </summary>
        public ModelInstance(bool unused = false)
        {
            model = null;
            boneTransforms = new Matrix[0];
            useLighting = false;
            IsLoaded = false;
        }

        public void Draw(Matrix view, Matrix projection, Matrix world)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                // The foreach cast throws InvalidCastException if a mesh uses an effect that is
                // not a BasicEffect.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    // The bone transform comes first, so the mesh is placed within the model
                    // before the world matrix moves the whole model.
                    effect.World = boneTransforms[mesh.ParentBone.Index] * world;
                }
                mesh.Draw();
            }
        }

        public void ApplyLighting(bool enabled, Svetlo light)
        {
            // The flag from construction decides this branch, while enabled only toggles the
            // lights, so fog still follows light.jeMlha.
            if (useLighting)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = light.jeMlha;
                        effect.FogColor = light.mlhaBarva;
                        effect.FogStart = 0f;
                        effect.FogEnd = light.mlhaKonec;
                        effect.LightingEnabled = enabled;
                        effect.DirectionalLight0.Enabled = enabled;
                        effect.DirectionalLight0.Direction = light.smer;
                        effect.DirectionalLight0.DiffuseColor = light.difuseV1;
                        effect.AmbientLightColor = light.barvaV1;
                    }
                }
            }
            else
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = false;
                        effect.LightingEnabled = false;
                        effect.DirectionalLight0.Enabled = false;
                    }
                }
            }
        }
    }
}
