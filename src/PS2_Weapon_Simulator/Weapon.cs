/*
 * Simulates a weapon's spray pattern as a chain of shots, each placed from the previous one by
 * that shot's recoil and scattered within a cone of fire. Fire is called once per shot and reads
 * the previous entry of the shot array, so shots must be fired in order from ShotNumber 0. Init
 * clears the history, and Fire reruns it automatically when the 200-slot array fills. CurrentCoF
 * is shared state: it is reset to the stance minimum on the first shot, grows by bloom after each
 * shot, and is capped at 3 when aiming down sights or 7 otherwise. GetCurrentCoF reports and
 * normalises that value, and a WinForms button shows the Stats text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PS2_Weapon_Simulator
{
    internal class Weapon : IEnumerable<Weapon>
    {
        public double Vertical_Recoil;
        public double Horizontal_Recoil_Minimum;
        public double Horizontal_Recoil_Maximum;
        public double Horizontal_Recoil_Tolerance;
        public double First_Shot_Recoil_Multiplier;
        public double Headshot_Damage_Multiplier;
        public double Short_Reload;
        public double Long_Reload;
        public double CoF_Standing_Still_ADS;
        public double CoF_Standing_Moving_ADS;
        public double CoF_Crouching_Still_ADS;
        public double CoF_Crouching_Moving_ADS;
        public double CoF_Standing_Still_Hip;
        public double CoF_Standing_Moving_Hip;
        public double CoF_Crouching_Still_Hip;
        public double CoF_Sprint;
        public double CoF_Crouching_Moving_HIP;
        public double CoF_Bloom_ADS;
        public double CoF_Bloom_Hip;
        public double Recoil_Angle_Minimum;
        public double Recoil_Angle_Maximum;
        public double Equip_Time;
        public double ADS_Movement_Speed_Multiplier;
        //Shotgun specific stuff here
        public double Pellet_Spread_ADS;
        public double Pellet_Spread_HIP;

        public int Rate_of_Fire;
        public int Maximum_Damage;
        public int Maximum_Damage_Range;
        public int Minimum_Damage;
        public int Minimum_Damage_Range;
        public int Projectile_Velocity;
        public int Magazine_Size;
        public int Recoil_Recovery_Rate;
        public int Pellets;
        public int Ammo_Pool;
        public int Refire_Time;

        public string Weapon_Name;
        public string Faction;
        public string Type;
        public string Fire_Mode;
        public string Attachments;
        public string Stats;

        public int ID;

        public float Starting_X;
        public float Starting_Y;
        public float Target_X;
        public float Target_Y;
        public float Target_W;
        public float Target_H;

        /// <summary>
        /// Index of the next slot in shot to fill; zero means the next Fire call starts a new spray
        /// at the origin.
        /// </summary>
        public int ShotNumber;
        /// <summary>
        /// History of shots for the current spray, sized 200 by Init; each entry's recoil fields
        /// are read by the following Fire call.
        /// </summary>
        public Shot[] shot;
        public Button GetStats;

        /// <summary>
        /// Cone of fire for the next shot; carries bloom from one Fire call to the next.
        /// </summary>
        public double CurrentCoF;

        public bool dragging = false;
        public bool TargetDragging = false;
        public Weapon()
        {
            Init();
        }
        /// <summary>
        /// Copies the weapon stats, identity and target position, but not Starting_X, Starting_Y,
        /// Target_W, Target_H, Stats, the button or the drag flags; the copy starts with an empty
        /// shot history from Init.
        /// </summary>
        public Weapon(Weapon w)
        {
            Vertical_Recoil = w.Vertical_Recoil;
            Horizontal_Recoil_Minimum = w.Horizontal_Recoil_Minimum;
            Horizontal_Recoil_Maximum = w.Horizontal_Recoil_Maximum;
            Horizontal_Recoil_Tolerance = w.Horizontal_Recoil_Tolerance;
            First_Shot_Recoil_Multiplier = w.First_Shot_Recoil_Multiplier;
            Headshot_Damage_Multiplier = w.Headshot_Damage_Multiplier;
            Short_Reload = w.Short_Reload;
            Long_Reload = w.Long_Reload;
            CoF_Standing_Still_ADS = w.CoF_Standing_Still_ADS;
            CoF_Standing_Moving_ADS= w.CoF_Standing_Moving_ADS;
            CoF_Crouching_Still_ADS= w.CoF_Crouching_Still_ADS;
            CoF_Crouching_Moving_ADS= w.CoF_Crouching_Moving_ADS;
            CoF_Standing_Still_Hip= w.CoF_Standing_Still_Hip;
            CoF_Standing_Moving_Hip= w.CoF_Standing_Moving_Hip;
            CoF_Crouching_Still_Hip= w.CoF_Crouching_Still_Hip;
            CoF_Sprint= w.CoF_Sprint;
            CoF_Crouching_Moving_HIP = w.CoF_Crouching_Moving_HIP;
            CoF_Bloom_ADS= w.CoF_Bloom_ADS;
            CoF_Bloom_Hip= w.CoF_Bloom_Hip;
            Recoil_Angle_Minimum = w.Recoil_Angle_Minimum;
            Recoil_Angle_Maximum = w.Recoil_Angle_Maximum;
            Equip_Time = w.Equip_Time;
            ADS_Movement_Speed_Multiplier = w.ADS_Movement_Speed_Multiplier;
            Rate_of_Fire = w.Rate_of_Fire;
            Maximum_Damage = w.Maximum_Damage;
            Maximum_Damage_Range= w.Maximum_Damage_Range;
            Minimum_Damage_Range = w.Minimum_Damage_Range;
            Minimum_Damage= w.Minimum_Damage;
            Projectile_Velocity = w.Projectile_Velocity;
            Magazine_Size = w.Magazine_Size;
            Recoil_Recovery_Rate= w.Recoil_Recovery_Rate;
            Pellets = w.Pellets;
            Ammo_Pool = w.Ammo_Pool;
            Refire_Time = w.Refire_Time;   
            Weapon_Name = w.Weapon_Name;
            Faction= w.Faction;
            Type= w.Type;
            ID = w.ID;
            Pellet_Spread_ADS = w.Pellet_Spread_ADS;
            Pellet_Spread_HIP = w.Pellet_Spread_HIP;
            Fire_Mode = w.Fire_Mode;
            Attachments = w.Attachments;
            Target_X = w.Target_X;
            Target_Y = w.Target_Y;
            
            Init();
        }
        /// <summary>
        /// Must run after Starting_X and Starting_Y are set, because the button's location is
        /// computed only once here, 65 pixels left of and 10 below the start point.
        /// </summary>
        public void InitButton()
        {
           GetStats = new Button();
            GetStats.Text = "Get stats";
            GetStats.Size = new Size(60, 30);
            GetStats.Location = new Point((int)Starting_X-65, (int)Starting_Y+10);

            GetStats.Click += new EventHandler(GetStats_Click);

        }

        private void GetStats_Click(object sender, EventArgs e)
        {
            // Appends the attachment list only when Attachments is not the empty string.
            if (Attachments != "")
                MessageBox.Show(Stats + "\n\nATTACHMENTS:\n" + Attachments + "\nYou can press Ctrl + C to copy\nthe contents of this message box.", "Weapon Stats");
            else
                MessageBox.Show(Stats + "\n\nYou can press Ctrl + C to copy\nthe contents of this message box.", "Weapon Stats");
        }

        /// <summary>
        /// Replaces the history with 200 empty slots, so previous shots are dropped and the next
        /// Fire call starts again at the origin.
        /// </summary>
        public void Init()
        {
            shot= new Shot[200];
            ShotNumber = 0;
        }

        /// <summary>
        /// Enumerating a Weapon, for example with foreach or LINQ, throws NotSupportedException
        /// because both enumerators throw.
        /// </summary>
        public IEnumerator<Weapon> GetEnumerator()
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Returns the cone of fire for the next shot and also stores it. The value is raised to
        /// the stance minimum if it is below it or if no shot has been fired, then capped at 3 when
        /// ADSing or 7 otherwise. Example: CurrentCoF 4.2, ADSing true and a minimum of 0.5 gives
        /// 3.
        /// </summary>
        public double GetCurrentCoF(bool ADSing, bool Standing, bool Still)
        {
            double x = GetCurrentMinimumCoF(ADSing, Standing, Still);

            if ((CurrentCoF < x) || (ShotNumber == 0))
                CurrentCoF = x;

            if (ADSing && CurrentCoF > 3.0)
                CurrentCoF = 3;
            else if (CurrentCoF > 7.0)
                CurrentCoF = 7;
            
            

            return CurrentCoF;
        }
        /// <summary>
        /// Builds a three-character key from the flags in the order ADSing, Standing, Still, each
        /// as 1 or 0. For example, aiming, crouching and still gives "101" and selects
        /// CoF_Crouching_Still_ADS. All eight combinations are covered, so the 0.0 default is never
        /// returned.
        /// </summary>
        public double GetCurrentMinimumCoF(bool ADSing,bool Standing, bool Still)
        {
            double x=0.0;
            switch (Convert.ToString(Convert.ToInt32(ADSing)) + Convert.ToString(Convert.ToInt32(Standing)) + Convert.ToString(Convert.ToInt32(Still)))
            {
                case "111":
                    x = CoF_Standing_Still_ADS;
                    break;
                case "011":
                    x = CoF_Standing_Still_Hip;
                    break;
                case "101":
                    x=CoF_Crouching_Still_ADS;
                    break;
                case "001":
                    x=CoF_Crouching_Still_Hip;
                    break;
                case "110":
                    x=CoF_Standing_Moving_ADS;
                    break;
                case "010":
                    x=CoF_Standing_Moving_Hip;
                    break;
                case "100":
                    x=CoF_Crouching_Moving_ADS;
                    break;
                case "000":
                    x=CoF_Crouching_Moving_HIP;
                    break;
                
            }
            

            

            return x;
        }
        /// <summary>
        /// Adds one shot to the spray. Left_or_Right above 0.5 makes the horizontal recoil positive
        /// and otherwise negative, and Ignore_Vertical_Recoil zeroes the vertical kick stored for
        /// the next shot.
        /// </summary>
        public void Fire(Random rand, double Left_or_Right, bool ADSing, bool Standing, bool Still, bool Ignore_Vertical_Recoil)
        
        {
            // Restarts the spray when all 200 slots are used, so the next shot is placed at the
            // origin instead of indexing past the array.
            if (ShotNumber >= shot.Length)  Init();

            PointF coordinates = new PointF(0,0);
          double CoF=0.0;
            // Same stance lookup as GetCurrentMinimumCoF.
            switch (Convert.ToString(Convert.ToInt32(ADSing)) + Convert.ToString(Convert.ToInt32(Standing)) + Convert.ToString(Convert.ToInt32(Still)))
            {
                case "111":
                    CoF = CoF_Standing_Still_ADS;
                    break;
                case "011":
                    CoF = CoF_Standing_Still_Hip;
                    break;
                case "101":
                    CoF = CoF_Crouching_Still_ADS;
                    break;
                case "001":
                    CoF = CoF_Crouching_Still_Hip;
                    break;
                case "110":
                    CoF = CoF_Standing_Moving_ADS;
                    break;
                case "010":
                    CoF = CoF_Standing_Moving_Hip;
                    break;
                case "100":
                    CoF = CoF_Crouching_Moving_ADS;
                    break;
                case "000":
                    CoF = CoF_Crouching_Moving_HIP;
                    break;

            }

            if (ShotNumber == 0)
            {
                // The first shot sits at the origin and resets any bloom left from a previous
                // spray; coordinates stays (0,0) for it.
                shot[0]=new Shot(0,0,0,this);
                
                CurrentCoF = CoF;
            }
            else
            {
                // Moves from the previous shot by its vertical recoil along its recoil angle, then
                // by its horizontal recoil at right angles to that, and carries over its
                // accumulated horizontal recoil.
                coordinates = CalculateAngle(shot[ShotNumber - 1].X, shot[ShotNumber - 1].Y, shot[ShotNumber - 1].Recoil_Angle, shot[ShotNumber - 1].Vertical_Recoil);

                coordinates = CalculateAngle(coordinates.X, coordinates.Y, 90+shot[ShotNumber - 1].Recoil_Angle, shot[ShotNumber - 1].Horizontal_Recoil);
                shot[ShotNumber] = new Shot(coordinates.X, coordinates.Y,shot[ShotNumber-1].Accumulated_Horizontal_Recoil,this);
               
            }
            // Bloom never leaves the cone below the current stance's minimum.
            if (CurrentCoF<CoF)
            CurrentCoF = CoF;
            shot[ShotNumber].CoF = CurrentCoF;
            if (ADSing) shot[ShotNumber].Pellet_Spread = Pellet_Spread_ADS; else shot[ShotNumber].Pellet_Spread = Pellet_Spread_HIP;

            
            // The pellet group centre is scattered within the cone of fire around the aim point,
            // then each pellet is scattered within the pellet spread around that centre.
            shot[ShotNumber].pellet_spread_coords = Random_Bullet_Position(rand,coordinates.X,coordinates.Y, CurrentCoF);
            for (int i = 0; i < Pellets; i++)
                
            shot[ShotNumber].bullets[i]= Random_Bullet_Position(rand, shot[ShotNumber].pellet_spread_coords.X, shot[ShotNumber].pellet_spread_coords.Y, shot[ShotNumber].Pellet_Spread);

            // Vertical recoil is stored negated, and on the first shot it is also multiplied by
            // First_Shot_Recoil_Multiplier. Convert.ToInt32(!Ignore_Vertical_Recoil) is 0 or 1, so
            // ignoring recoil stores 0.
            if (ShotNumber == 0) 
                shot[0].Vertical_Recoil = -1*Vertical_Recoil * First_Shot_Recoil_Multiplier*Convert.ToInt32(!Ignore_Vertical_Recoil);
            else
                shot[ShotNumber].Vertical_Recoil = -1 * Vertical_Recoil * Convert.ToInt32(!Ignore_Vertical_Recoil);
            

            // The recoil values stored here are not applied to this shot but to the position of
            // the next one.
            shot[ShotNumber].Recoil_Angle = Recoil_Angle_Minimum + rand.NextDouble() * (Recoil_Angle_Maximum - Recoil_Angle_Minimum);

            if (Left_or_Right > 0.5)
                shot[ShotNumber].Horizontal_Recoil = Horizontal_Recoil_Minimum + rand.NextDouble() * (Horizontal_Recoil_Maximum - Horizontal_Recoil_Minimum);
            else
                shot[ShotNumber].Horizontal_Recoil = -1 * (Horizontal_Recoil_Minimum + rand.NextDouble() * (Horizontal_Recoil_Maximum - Horizontal_Recoil_Minimum));

             // Once the previous accumulated horizontal recoil exceeds half the tolerance in
             // either direction, the sign is forced back toward zero. Example: with tolerance 1.0
             // and a previous total of 0.6, the kick becomes negative whatever Left_or_Right was.
             if ((ShotNumber > 0)&& (Math.Abs(shot[ShotNumber-1].Accumulated_Horizontal_Recoil) > Horizontal_Recoil_Tolerance/2))
            {
            if (shot[ShotNumber-1].Accumulated_Horizontal_Recoil > 0)
                    shot[ShotNumber].Horizontal_Recoil = -1 * Math.Abs(shot[ShotNumber].Horizontal_Recoil);
                else
                    shot[ShotNumber].Horizontal_Recoil = Math.Abs(shot[ShotNumber].Horizontal_Recoil);
            }

            // Starts from the previous total passed through the Shot constructor, so it is a
            // running sum across the spray.
            shot[ShotNumber].Accumulated_Horizontal_Recoil += shot[ShotNumber].Horizontal_Recoil;

            
            
            ShotNumber++;
            
            // Bloom is added after the shot, so it only widens later shots; the same 3 or 7 cap as
            // GetCurrentCoF then applies.
            if (ADSing) CurrentCoF+=CoF_Bloom_ADS;else CurrentCoF+=CoF_Bloom_Hip;
            
            
            if (ADSing && CurrentCoF > 3.0)
                CurrentCoF = 3;
            else if (CurrentCoF > 7.0)
                CurrentCoF = 7;
            
            
                
            }
        
        

        /// <summary>
        /// Angle is in degrees and 90 is added before conversion, so Angle 0 points along +Y. For
        /// example, Angle 0 with Length -0.5 moves the point to (X, Y - 0.5), up to float rounding.
        /// Fire passes 90 plus the recoil angle for horizontal recoil, which at recoil angle 0
        /// points along -X.
        /// </summary>
        private PointF CalculateAngle(double X,double Y, double Angle,double Length)
        {
            double armAngle = (Math.PI * (90 + Angle)) / 180;
            return new PointF((float)(X + Math.Cos(armAngle) * Length), (float)(Y + Math.Sin(armAngle) * Length));
        }
        /// <summary>
        /// Picks a uniformly distributed point in a disc of diameter CoF around (X, Y); taking the
        /// square root of the random radius keeps points from crowding the centre. Example: a draw
        /// of 0.25 gives a radius of 0.5 × CoF/2 = CoF/4.
        /// </summary>
        private PointF Random_Bullet_Position(Random rand, float X, float Y, double CoF)
        {
            double angle = rand.NextDouble() * Math.PI * 2;
            double radius = Math.Sqrt(rand.NextDouble()) * (CoF/2);

            // convert from polar to rectangular coordinates
            double x = X + radius * Math.Cos(angle);
            double y = Y + radius * Math.Sin(angle);

            return new PointF((float)x, (float)y);
        }
    }
}
