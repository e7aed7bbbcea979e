/*
 * Holds one simulated shot: its aim point, its cone of fire, its pellet positions, the recoil that
 * places the next shot, and the running horizontal recoil total.
 */
using System.Drawing;

namespace PS2_Weapon_Simulator
{
    class Shot
    {
        public double X;
        public double Y;
        public double Vertical_Recoil;
        public double Horizontal_Recoil;
        public double Recoil_Angle;
        public double Accumulated_Horizontal_Recoil;
        public PointF[] bullets;
        public PointF pellet_spread_coords;
        public double CoF;
        public double Pellet_Spread;  //Shotgun specific thingy :D
        public Shot(double x, double y, double ACR, Weapon wpn)
        {
            X = x;
            Y = y;
            Accumulated_Horizontal_Recoil = ACR;
            // One slot per pellet, filled later by Weapon.Fire; with zero Pellets the array is
            // empty.
            bullets = new PointF[wpn.Pellets];

        }
    }
}
