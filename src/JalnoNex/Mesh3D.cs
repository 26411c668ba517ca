using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JalnoNex
{
    public static class Mesh3D
    {
        public static BoundingBox VytvoritBoundingBox(ModelMesh mesh, Matrix boneTransform, Matrix world)
        {
            Matrix transform = boneTransform * world;
            Vector3 min = new Vector3(float.MaxValue);
            Vector3 max = new Vector3(float.MinValue);
            bool found = false;
            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                if (part.VertexBuffer == null || part.NumVertices == 0)
                    continue;
                int stride = part.VertexBuffer.VertexDeclaration.VertexStride;
                int positionOffset = PositionOffset(part.VertexBuffer.VertexDeclaration);
                if (positionOffset < 0)
                    continue;
                Vector3[] positions = new Vector3[part.NumVertices];
                part.VertexBuffer.GetData(part.VertexOffset * stride + positionOffset, positions, 0, part.NumVertices, stride);
                foreach (Vector3 position in positions)
                {
                    Vector3 transformed = Vector3.Transform(position, transform);
                    min = Vector3.Min(min, transformed);
                    max = Vector3.Max(max, transformed);
                    found = true;
                }
            }
            if (!found)
            {
                BoundingSphere sphere = mesh.BoundingSphere.Transform(transform);
                return BoundingBox.CreateFromSphere(sphere);
            }
            return new BoundingBox(min, max);
        }

        public static BoundingSphere VytvoritBoundingSphere(Model model, Matrix world)
        {
            if (model == null)
                return new BoundingSphere(world.Translation, 0f);
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            BoundingSphere result = default(BoundingSphere);
            bool first = true;
            foreach (ModelMesh mesh in model.Meshes)
            {
                BoundingSphere sphere = mesh.BoundingSphere.Transform(transforms[mesh.ParentBone.Index] * world);
                result = first ? sphere : BoundingSphere.CreateMerged(result, sphere);
                first = false;
            }
            return first ? new BoundingSphere(world.Translation, 0f) : result;
        }

        public static Ray VratitRay(Vector2 screenPoint, Matrix view, Matrix projection, Viewport viewport)
        {
            Vector3 near = viewport.Unproject(new Vector3(screenPoint, 0f), projection, view, Matrix.Identity);
            Vector3 far = viewport.Unproject(new Vector3(screenPoint, 1f), projection, view, Matrix.Identity);
            Vector3 direction = far - near;
            if (direction != Vector3.Zero)
                direction.Normalize();
            return new Ray(near, direction);
        }

        public static float? IntersectDistanceBox(BoundingBox box, Vector2 screenPoint, Matrix view, Matrix projection, Viewport viewport)
        {
            return VratitRay(screenPoint, view, projection, viewport).Intersects(box);
        }

        public static Vector2 Konvert3Ddo2D(Vector3 position, Vector2 screenSize, Matrix view, Matrix projection)
        {
            Vector4 clip = Vector4.Transform(new Vector4(position, 1f), view * projection);
            if (clip.W <= 0f)
                return new Vector2(-1f, -1f);
            Vector2 ndc = new Vector2(clip.X / clip.W, clip.Y / clip.W);
            return new Vector2((ndc.X + 1f) * 0.5f * screenSize.X, (1f - ndc.Y) * 0.5f * screenSize.Y);
        }

        private static int PositionOffset(VertexDeclaration declaration)
        {
            foreach (VertexElement element in declaration.GetVertexElements())
                if (element.VertexElementUsage == VertexElementUsage.Position && element.UsageIndex == 0 && element.VertexElementFormat == VertexElementFormat.Vector3)
                    return element.Offset;
            return -1;
        }
    }
}
