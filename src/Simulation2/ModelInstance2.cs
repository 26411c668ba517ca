/*
 * Holds one model instance's placement, bounds, visibility and level-of-detail data as public
 * mutable fields with no behaviour of its own, so every caller shares and updates this state
 * directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Simulation2
{
    class ModelInstance2
    {
        public ushort RenderGroup;

        public bool IsCulled;

        public ushort LodIndex;

        public BoundingSphere LocalBounds;

        /// <summary>
        /// Nothing in this class keeps WorldBounds in step with LocalBounds or WorldMatrix; whoever
        /// changes those must update it.
        /// </summary>
        public BoundingSphere WorldBounds;

        public bool CastsShadow;

        public Matrix ViewMatrix;

        public Matrix WorldMatrix;

        public Matrix LocalMatrix;

        public int PrimitiveCount;

        public string Name;

        public Vector3 Position;

        public ToggleState Parent;

        public int StartIndex;

        public int Id;

        public bool IsEnabled;

        public bool IsDirty;

        public bool IsVisible;

        /// <summary>
        /// Nullable, so readers must handle an unset value before using it as an index.
        /// </summary>
        public int? MaterialIndex;

        public int? TextureIndex;

        public int Level;

        public float MinDistance;

        public float MaxDistance;

        public float Scale;

        public float FadeDistance;
    }
}
