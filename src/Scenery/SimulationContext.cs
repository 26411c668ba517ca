/*
 * Bundles the camera, world resources, lighting, clock and the flags and paths that a running
 * simulation shares. The constructor creates the four objects and passes the two angles to the
 * camera. LoadContent must follow before the world is used, because it is what hands the world the
 * content manager and host.
 */
using BCrypt.Net;
using Microsoft.Xna.Framework;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Color     = Microsoft.Xna.Framework.Color;
using XColor    = System.Drawing.Color;
using XPoint    = System.Drawing.Point;

namespace Scenery
{
    internal class SimulationContext
    {
        public JalnoNex.Kamera Camera;
        public global::Simulation2.TextResources GameWorld;
        public JalnoNex.Svetlo Light;
        public JalnoNex.Cas Clock;
        public bool IsSuspended = false;
        public LevelEditor.EditMode Mode = LevelEditor.EditMode.Save;
        public bool IsEnabled = true;
        public string SavedPath = Resources.StringTable.Text48();
        public bool IsDirty = false;
        public string ResumePath = Resources.StringTable.Text48();
        public int FrameCounter = 0;
        public SimulationContext(float horizontalAngle, float verticalAngle)
        {
            Camera = new JalnoNex.Kamera(horizontalAngle, verticalAngle);
            GameWorld = new global::Simulation2.TextResources();
            Light = new JalnoNex.Svetlo();
            Clock = new JalnoNex.Cas();
        }
        /// <summary>
        /// Only the world is loaded here; the light and clock are usable once constructed.
        /// </summary>
        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager ContentManager, global::Simulation2.GameHost host)
        {
            GameWorld.Initialize(ContentManager, host);
        }
    }
}
