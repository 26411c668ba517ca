/*
 * Moves each anchor and cluster to the mean X and Z of the blocks linked to it by id, with Y taken
 * from the camera controller's terrain height at that point. Anchors are done first, so a cluster
 * with no blocks can copy an anchor position that has already been updated. Anchors with no
 * matching blocks keep their old position.
 */
using System.Linq;

namespace Scenery
{
    internal partial class LevelEditor
    {
        /// <summary>
        /// Recalculates the positions of anchors and clusters from their blocks.
        /// </summary>
        public void Recalculate()
        {
            // The running sums are reset for every anchor and cluster, and calY only collects
            // cluster rotations.
            float calX = 0.0F;
            float calZ = 0.0F;
            float calY = 0.0F;
            ushort count = 0;

            for(int i=0; i < anchors3.Count; ++i)
            {
                var csComponent = anchors3[i];
                //  It is the average of all its blocks.
                calX = 0.0F;
                calZ = 0.0F;
                count = 0;
                
                for(int j=0; j < blocks.Count; ++j)
                {
                    var mesh = blocks[j];

                    if (mesh.AnchorId == csComponent.Id)
                    {
                        calX += mesh.Position.X;
                        calZ += mesh.Position.Z;
                        count++;
                    }
                }

                // An anchor with no blocks is skipped, which also avoids dividing by zero.
                if (count > 0)
                {
                    csComponent.Position.X = (calX / count);
                    csComponent.Position.Z = (calZ / count);
                    // calculate height of the terrain
                    csComponent.Position.Y = cameraController.GetHeightAt(csComponent.Position, true);

                    // The height was sampled before this shift, so it belongs to the unshifted
                    // spot. For example, a single block at X 50 puts the anchor at X 250.
                    if (count == 1)
                        csComponent.Position.X += 200f;

                    anchors3[i] = csComponent;
                }
            }

            // clusters
            //  It is the average of all its blocks, including their rotation.
            for (int i=0; i < clusters.Count; ++i)
            {
                var csModel = clusters[i];

                calX = 0.0F;
                calZ = 0.0F;
                calY = 0.0f;
                count = 0;

                for (int j=0; j < this.blocks.Count; ++j)
                {
                    var csMesh = this.blocks[j];

                    if (csMesh.ClusterId == csModel.Id)
                    {
                        calX += csMesh.Position.X;
                        calZ += csMesh.Position.Z;
                        calY += csMesh.Rotation.Y;
                        count++;
                    }
                }
                
                if (count > 0)
                {
                    csModel.Position.X = (calX / count);
                    csModel.Position.Z = (calZ / count);
                    // calculate height of the terrain
                    csModel.Position.Y = cameraController.GetHeightAt(csModel.Position, true);
                    // Heading is the plain mean of the blocks' Y rotations plus 90. For example,
                    // rotations 0 and 90 give a mean of 45, so the heading is 135.
                    csModel.Heading = (calY / count) + 90f;
                    clusters[i] = csModel;
                }
                else // takes the anchor positions
                {
                    // Each pass overwrites the position, so the cluster ends at the last anchor's
                    // position. If there are no anchors, it keeps its old one.
                    for (int j=0; j < this.anchors3.Count; ++j)
                    {
                        var csComponent = this.anchors3[j];

                        csModel.Position = csComponent.Position;

                        clusters[i] = csModel;
                    }
                }
            }
        }
   }
}
