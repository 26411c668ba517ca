/*
 * Plain serializable render settings holding two Model references and many float values, with
 * sequential layout and no behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Runtime.InteropServices;

namespace Scenery
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class ModelRenderer2
    {
        /// <summary>
        /// Both Model fields hold references only; this class neither loads nor disposes them.
        /// </summary>
        public Model Model;
        public Model LodModel;
        public Vector3 Offset;
        public Matrix Transform;
        public int Layer;
        public int Group;
        /// <summary>
        /// Alpha, Opacity and Fade are separate fields, and nothing here relates or clamps them.
        /// </summary>
        public float Alpha;
        public float Brightness;
        public float Tint;
        public float Opacity;
        public float Fade;
        public float Glow;
        public float Scale;
        public float Spin;
        public float Pulse;
        public bool IsVisible;
        public bool CastsShadow;
        public bool IsAnimated;
    }
}
