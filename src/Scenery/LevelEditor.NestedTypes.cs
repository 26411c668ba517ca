/*
 * Declares types nested in the level editor: a struct pairing vertex and index arrays with a
 * bounding box, and five enumerations whose members take the values zero upward in declared order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Scenery {
    internal partial class LevelEditor {
        /// <summary>
        /// Copying this struct copies only the array references, so copies share their Vertices and
        /// Indices arrays; the ushort counts range from 0 to 65535.
        /// </summary>
        private struct Attachment {
            public Vector3 Origin;
            public Vector3 Size;
            public VertexPositionNormalTexture[] Vertices;
            public int[] Indices;
            public BoundingBox Bounds;
            public ushort VertexCount;
            public ushort IndexCount;
        }


        private enum ChunkState {
            Stage0,Stage1,Stage2,Stage3,Stage4,Stage5,Stage6,Stage7,Stage8,Stage9,Stage10,Stage11,Stage12,Stage13
        }

        private enum BrushState {
            Step0,Step1,Step2,Step3,Step4,Step5,Step6,Step7,Step8,Step9,Step10,Step11,Step12,Step13,Step14,Step15,Step16,Step17,Step18
        }

        private enum CameraMode {
            Mode0,Mode1,Mode2,Mode3,Mode4
        }
        
        /// <summary>
        /// With no access modifier, this nested enum is private, as is ChunkToggle.
        /// </summary>
        enum ChunkFlag {
            Flag0,Flag1,Flag2,Flag3,Flag4,Flag5,Flag6,Flag7,Flag8,Flag9,Flag10,
        }

        enum ChunkToggle {
            Toggle0,Toggle1
        }
               
    }
}
