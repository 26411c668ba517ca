/*
 * Splits a track area given by four corner points into spheres and turns a target position into a
 * speed factor from 0.1 to 1. Set PointA through PointD, then call BuildZones before
 * GetSpeedFactor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Scenery
{
    internal class TrackZone
    {
        public BoundingSphere MidZone;
        public BoundingSphere LeftZone;
        public BoundingSphere RightZone;
        public BoundingSphere InnerZone;
        public Vector3 PointA;
        public Vector3 PointB;
        public Vector3 PointC;
        public Vector3 PointD;
        public int[] Waypoints;
        private float lengthAB = 0f;
        private float lengthCD = 0f;
        public bool IsActive = true;
        /// <summary>
        /// Skips the first '/'-separated field and parses the rest as 16-bit numbers: "x/3/7"
        /// yields Waypoints {3, 7}, and a non-numeric field throws.
        /// </summary>
        public TrackZone(string s, bool normalaANo)
        {
            IsActive = normalaANo;
            var dataF = s.Split(new char[] { '/' });
            Waypoints = new int[dataF.Length - 1];
            for (int i = 1; i < dataF.Length; i++)
                Waypoints[i - 1] = Convert.ToInt16(dataF[i]);
        }
        public void BuildZones()
        {
            Vector3 stred = (PointA + PointD) / 2;
            Vector3 stredAB = (PointA + PointB) / 2;
            Vector3 stredCD = (PointC + PointD) / 2;
            Vector3 stredBC = (PointC + PointB) / 2;
            lengthAB = Vector3.Distance(PointA, PointB);
            lengthCD = Vector3.Distance(PointC, PointD);
            MidZone = new BoundingSphere(stred, Vector3.Distance(PointA, stred));
            LeftZone = new BoundingSphere(stredAB, Vector3.Distance(PointA, stredAB));
            RightZone = new BoundingSphere(stredCD, Vector3.Distance(PointD, stredCD));
            // The inner sphere gets 40 units of radius beyond half of BC.
            InnerZone = new BoundingSphere(stredBC, Vector3.Distance(stredBC, PointB) + 40);
        }
        public float GetSpeedFactor(Vector3 cil)
        {
            // Moves the target to the inner sphere's height so only horizontal position decides.
            // The inner zone wins over the side zones because it is tested first.
            cil.Y = InnerZone.Center.Y;
            if (InnerZone.Contains(cil) == ContainmentType.Contains)
                return 0.1f;
            else if (LeftZone.Contains(cil) == ContainmentType.Contains)
            {
                // Scales by the distance to B over AB: with AB at 100, a point 30 from B gives
                // 0.3, and one 5 from B gives 0.05, which is raised to 0.1.
                float vzdalenost = Vector3.Distance(cil, PointB) / lengthAB;
                return vzdalenost < 0.1f ? 0.1f : vzdalenost;
            }
            else if (RightZone.Contains(cil) == ContainmentType.Contains)
            {
                float vzdalenost = Vector3.Distance(cil, PointC) / lengthCD;
                return vzdalenost < 0.1f ? 0.1f : vzdalenost;
            }
            else
                return 1f;
        }
    }
}
