/*
 * Drives the real main window through its own controls, handlers and private fields to check each
 * job a user can do: listing and selecting weapons, firing by mouse, fixed burst or recorded keys,
 * zoom and optics, attachments, bullets-to-kill bands, target hits, the comparison set, graphs
 * mode, saved configuration and the help image. Every test opens a fresh window with the same
 * settings file, then reads results back from text boxes, from the live weapon in comparison slot
 * 0, or from a painted bitmap. Expected texts use a comma as the decimal separator, so the tests
 * rely on a culture that formats and parses numbers that way.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// One test a job of the window, driven through its own controls and handlers.
public class JobTests
{
    /// <summary>
    /// Each entry is the weapon type, three spaces and the name, ordered by type, and the first
    /// entry is selected on start so its stats and bands appear without a click.
    /// </summary>
    [Fact]
    public void Start_lists_the_weapons_by_type_and_shows_the_first()
    {
        using (MainWindow w = Window.Open())
        {
            ListBox lb = w.Get<ListBox>("lb_weapons");
            Assert.Equal(new[] { "Assault Rifle   Ranger AR", "Carbine   Kestrel C", "LMG   Anvil LMG", "Pistol   Sidearm P9" }, lb.Items.Cast<string>().Take(4));
            // Both shotgun entries are folded to the single word Shotgun, so only their place in
            // the type order is checked and not which of the two comes first.
            Assert.Equal(new[] { "Shotgun", "Shotgun", "SMG   Wasp SMG", "Sniper Rifle   Longshot BR" }, lb.Items.Cast<string>().Skip(4).Select(s => s.StartsWith("Shotgun") ? "Shotgun" : s));
            Assert.Equal(0, lb.SelectedIndex);
            Assert.Contains("Name: Ranger AR\n", w.Read("tb_weapon_stats"));
            Assert.Contains("Damage: 143 @ 10m - 125 @ 65m\n", w.Read("tb_weapon_stats"));
            // With the default 1000 effective health, 7 × 143 = 1001 kills up to 10m; at 11m the
            // falloff gives about 142.7, and seven hits reach only about 999, so the count becomes
            // 8.
            Assert.Contains("BTK of 7 from 0m to 10m", w.Read("tb_thresholds"));
            Assert.Contains("BTK of 8 at 11m+", w.Read("tb_thresholds"));
        }
    }

    /// <summary>
    /// Shotgun boxes (slugs, smart choke) and ammunition boxes (SPA, HVA) are shown only for
    /// weapons that take them, and selecting a weapon starts it with every box clear.
    /// </summary>
    [Fact]
    public void Selecting_a_weapon_shows_its_stats_and_attachments_and_starts_with_none()
    {
        using (MainWindow w = Window.Open())
        {
            w.Select("Breacher PS");
            Assert.Contains("Name: Breacher PS\n", w.Read("tb_weapon_stats"));
            Assert.Contains("Pellets: 6 / Pellet Spread: 3\n", w.Read("tb_weapon_stats"));
            Assert.True(w.Get<CheckBox>("chk_Slugs").Visible && w.Get<CheckBox>("chk_SmartChoke").Visible);
            Assert.False(w.Get<CheckBox>("chk_SPA").Visible || w.Get<CheckBox>("chk_HVA").Visible);
            // Ticking slugs both lists the attachment and changes the live weapon at once: its six
            // pellets become one.
            w.Get<CheckBox>("chk_Slugs").Checked = true;
            Assert.Equal("Slug Ammunition\n", w.Weapon().Attachments);
            Assert.Equal(1, w.Weapon().Pellets);

            w.Select("Kestrel C");
            Assert.Contains("Name: Kestrel C\n", w.Read("tb_weapon_stats"));
            Assert.False(w.Get<CheckBox>("chk_Slugs").Visible || w.Get<CheckBox>("chk_SmartChoke").Visible);
            Assert.True(w.Get<CheckBox>("chk_SPA").Visible && w.Get<CheckBox>("chk_HVA").Visible);
            w.Get<CheckBox>("chk_Compensator").Checked = true;
            Assert.Equal("Compensator\n", w.Weapon().Attachments);

            // Coming back to the shotgun carries nothing over: the slug box is clear, the
            // attachment list is empty and all six pellets are back.
            w.Select("Breacher PS");
            Assert.False(w.Get<CheckBox>("chk_Slugs").Checked);
            Assert.Equal("", w.Weapon().Attachments);
            Assert.Equal(6, w.Weapon().Pellets);
        }
    }

    [Fact]
    public void Holding_the_left_button_fires_at_the_refire_time_with_growing_cone_and_stance()
    {
        using (MainWindow w = Window.Open())
        {
            // Painting fills burst_stats; before any shot the cone is the rifle's standing, still,
            // hip-fire minimum of 3 degrees.
            w.Painted();
            Assert.Contains("Current Cone of Fire: 3 degrees", w.Read("burst_stats"));
            System.Timers.Timer timer = w.Get<System.Timers.Timer>("timer");
            // A left press fires the first shot at once and starts the timer at the 86 ms refire
            // time for the shots that follow.
            w.Call("MainWindow_MouseDown", w, new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
            Assert.Equal(1, w.Weapon().ShotNumber);
            Assert.True(timer.Enabled);
            Assert.Equal(86, timer.Interval);
            // The timer's shots run on the window's thread, so none lands while it is busy.
            Thread.Sleep(300);
            Assert.Equal(1, w.Weapon().ShotNumber);
            // Pumping messages for about 500 ms lets the timer's shots through; at 86 ms apart
            // that is five or six more, and the 3 to 10 range leaves room for timer jitter.
            for (DateTime end = DateTime.Now.AddMilliseconds(500); DateTime.Now < end; Thread.Sleep(5)) Application.DoEvents();
            w.Call("MainWindow_MouseUp", w, new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
            Application.DoEvents();
            Assert.False(timer.Enabled);
            Assert.InRange(w.Weapon().ShotNumber, 3, 10);

            // Each aim point moves from the last by its vertical kick along the recoil angle, then
            // by its horizontal kick at right angles to it.
            var shots = w.Weapon().shot;
            // The first kick is the 0.26 vertical recoil times the 1.5 first-shot multiplier, and
            // it is negative because the aim climbs toward smaller Y; the second shot uses the
            // plain 0.26.
            Assert.Equal(-0.26 * 1.5, shots[0].Vertical_Recoil, 6);
            Assert.Equal(-0.26, shots[1].Vertical_Recoil, 6);
            Assert.InRange(shots[0].Recoil_Angle, -20, 20);
            Assert.InRange(Math.Abs(shots[0].Horizontal_Recoil), 0.15, 0.2);
            // Because the vertical and horizontal kicks are at right angles, the distance between
            // the first two aim points is their hypotenuse, whatever the recoil angle is.
            double moved = Math.Sqrt(Math.Pow(shots[1].X - shots[0].X, 2) + Math.Pow(shots[1].Y - shots[0].Y, 2));
            Assert.Equal(Math.Sqrt(Math.Pow(shots[0].Vertical_Recoil, 2) + Math.Pow(shots[0].Horizontal_Recoil, 2)), moved, 5);
            Assert.True(shots[1].Y < 0);
            w.Painted();
            // The fifth space-separated word of that line is the cone value, so "Current Cone of
            // Fire: 3,5 degrees" yields 3,5; each shot adds 0.1 degree, and five shots give 3 +
            // 0.5.
            double cone = Convert.ToDouble(w.Read("burst_stats").Split('\n').First(l => l.StartsWith("Current Cone of Fire: ")).Split(' ')[4]);
            Assert.Equal(3 + 0.1 * w.Weapon().ShotNumber, cone, 6);

            // Stance changes rewrite burst_stats at once, with no repaint: after a reset,
            // crouching gives 2.5, crouching while moving gives 3, and aiming down sights in that
            // same stance gives 0.4 degrees.
            w.Press("Reset Burst");
            w.Get<RadioButton>("rb_Crouching").Checked = true;
            Assert.Contains("Current Cone of Fire: 2,5 degrees", w.Read("burst_stats"));
            w.Get<RadioButton>("rb_Moving").Checked = true;
            Assert.Contains("Current Cone of Fire: 3 degrees", w.Read("burst_stats"));
            w.Get<RadioButton>("rb_ADSing").Checked = true;
            Assert.Contains("Aiming Down Sights while crouching moving.", w.Read("burst_stats"));
            Assert.Contains("Current Cone of Fire: 0,4 degrees", w.Read("burst_stats"));

            // With vertical recoil ignored, every shot of the fixed burst keeps a zero vertical
            // kick, including the first shot, which would otherwise be multiplied.
            w.Get<CheckBox>("chk_Ignore_Vertical_Recoil").Checked = true;
            w.Press("Fire Fixed Burst");
            Assert.All(w.Weapon().shot.Take(10), s => Assert.Equal(0, s.Vertical_Recoil));
        }
    }

    /// <summary>
    /// Burst time counts the gaps between shots, so five shots at 0.086 s leave four gaps, or 0.344
    /// s. Reset Burst zeroes both the count and the clock, and an empty length box fires nothing
    /// rather than failing.
    /// </summary>
    [Fact]
    public void Fixed_burst_fires_the_number_in_its_box_and_reset_empties_it()
    {
        using (MainWindow w = Window.Open())
        {
            w.Get<TextBox>("tb_Burst_Length").Text = "5";
            w.Press("Fire Fixed Burst");
            Assert.Equal(5, w.Weapon().ShotNumber);
            Assert.Equal(4 * 0.086f, w.time_elapsed, 4);
            w.Press("Reset Burst");
            Assert.Equal(0, w.Weapon().ShotNumber);
            Assert.Equal(0, w.time_elapsed);
            w.Get<TextBox>("tb_Burst_Length").Text = "";
            w.Press("Fire Fixed Burst");
            Assert.Equal(0, w.Weapon().ShotNumber);
        }
    }

    /// <summary>
    /// A and D fire only in record mode, so the first A leaves the count at 0. Once recording, A
    /// gives a positive horizontal kick and D a negative one, so each key forces its own side.
    /// </summary>
    [Fact]
    public void Record_pattern_fires_left_with_A_and_right_with_D()
    {
        using (MainWindow w = Window.Open())
        {
            w.Key(Keys.A);
            Assert.Equal(0, w.Weapon().ShotNumber);
            w.Call("btn_Record_Click", w, EventArgs.Empty);
            w.Key(Keys.A);
            w.Key(Keys.D);
            Assert.Equal(2, w.Weapon().ShotNumber);
            Assert.True(w.Weapon().shot[0].Horizontal_Recoil > 0);
            Assert.True(w.Weapon().shot[1].Horizontal_Recoil < 0);
            w.Painted();
            Assert.Contains("RECORD PATTERN MODE ENABLED", w.Read("burst_stats"));
        }
    }

    /// <summary>
    /// Vertical_Pixels is the drawing scale in pixels per degree. The comparison copy sits 4
    /// degrees from the live weapon, measured as the Starting_X gap divided by that scale, and that
    /// angle must hold through every scale change.
    /// </summary>
    [Fact]
    public void Wheel_optics_and_right_button_set_the_scale_and_comparisons_keep_their_angle()
    {
        using (MainWindow w = Window.Open())
        {
            Func<float> pixels = () => w.Vertical_Pixels;
            Func<float> degreesApart = () => (w.Weapon(0).Starting_X - w.Weapon(1).Starting_X) / pixels();
            Assert.Equal(33.3f, pixels(), 3);
            w.Press("Add to comparison");
            Assert.Equal(4, degreesApart(), 3);

            // One wheel notch (delta 120) doubles the scale from 33.3 to 66.6, and the comparison
            // positions are moved with it, so the 4-degree gap stays.
            w.Call("OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
            Assert.Equal(66.6f, pixels(), 3);
            Assert.Equal(4, degreesApart(), 3);
            // Picking the 4x optic while firing from the hip stores the magnification but leaves
            // the scale alone.
            w.Get<RadioButton>("Optic_4x").Checked = true;
            Assert.Equal(4, w.ADS_Magnification);
            Assert.Equal(66.6f, pixels(), 3);
            // A right-button release switches to aiming down sights, which multiplies the zoomed
            // scale by the optic: 33.3 × 2 × 4 = 266.4 pixels per degree. A second release
            // switches back to hip fire.
            w.Call("MainWindow_MouseUp", w, new MouseEventArgs(MouseButtons.Right, 1, 100, 100, 0));
            Assert.True(w.Get<RadioButton>("rb_ADSing").Checked);
            Assert.Equal(33.3f * 2 * 4, pixels(), 2);
            Assert.Equal(4, degreesApart(), 3);
            w.Call("MainWindow_MouseUp", w, new MouseEventArgs(MouseButtons.Right, 1, 100, 100, 0));
            Assert.True(w.Get<RadioButton>("rb_HipFiring").Checked);
            // Three notches out (delta -360) from twice the base scale still end at 33.3, so
            // zooming out stops at the base scale.
            w.Call("OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -360));
            Assert.Equal(33.3f, pixels(), 3);
            Assert.Equal(4, degreesApart(), 3);
        }
    }

    /// <summary>
    /// The forward grip scales horizontal recoil by 0.75 and narrows the recoil angle to ±15. The
    /// advanced grip replaces that factor with 0.67 instead of stacking on it, and any attachment
    /// change clears the burst fired before it.
    /// </summary>
    [Fact]
    public void Attachments_change_the_stats_without_stacking_and_are_listed()
    {
        using (MainWindow w = Window.Open())
        {
            CheckBox grip = w.Get<CheckBox>("chk_FG"), advanced = w.Get<CheckBox>("chk_AFG");
            w.Press("Fire Fixed Burst");
            grip.Checked = true;
            Assert.Equal(0, w.Weapon().ShotNumber);
            Assert.Contains("Horizontal Recoil: " + 0.15 * 0.75 + " - " + 0.2 * 0.75 + "\n", w.Read("tb_weapon_stats"));
            Assert.Contains("Recoil Angle: -15 - 15\n", w.Read("tb_weapon_stats"));
            advanced.Checked = true;
            Assert.Equal(0.2 * 0.67, w.Weapon().Horizontal_Recoil_Maximum, 6);
            // Unticking the grip also unticks and disables the advanced grip, and the plain 0,15 -
            // 0,2 range returns.
            grip.Checked = false;
            Assert.False(advanced.Checked || advanced.Enabled);
            Assert.Contains("Horizontal Recoil: 0,15 - 0,2\n", w.Read("tb_weapon_stats"));
            // Toggling the grip on, off and on again applies 0.75 once and does not compound it.
            grip.Checked = true;
            grip.Checked = false;
            grip.Checked = true;
            Assert.Equal(0.2 * 0.75, w.Weapon().Horizontal_Recoil_Maximum, 6);

            // The suppressor moves the falloff from 10 to 65m down to 5 to 45m and shows 360 m/s;
            // HVA on top moves the start to 3m and brings the end back to 65m.
            w.Get<CheckBox>("chk_Suppressor").Checked = true;
            Assert.Contains("Damage: 143 @ 5m - 125 @ 45m\n", w.Read("tb_weapon_stats"));
            Assert.Contains("Projectile Velocity: 360 m/s", w.Read("tb_weapon_stats"));
            w.Get<CheckBox>("chk_HVA").Checked = true;
            Assert.Contains("Damage: 143 @ 3m - 125 @ 65m\n", w.Read("tb_weapon_stats"));
            // The compensator scales vertical recoil by 0.85 and the hip cone by 1.2. The laser
            // sight's -0.33 is added to that factor rather than multiplied: 3 × (1 + 0.2 - 0.33) =
            // 2.61.
            w.Get<CheckBox>("chk_Compensator").Checked = true;
            Assert.Equal(0.26 * 0.85, w.Weapon().Vertical_Recoil, 6);
            Assert.Equal(3 * 1.2, w.Weapon().CoF_Standing_Still_Hip, 6);
            w.Get<CheckBox>("chk_LS").Checked = true;
            Assert.Equal(3 * (1 + 0.2 - 0.33), w.Weapon().CoF_Standing_Still_Hip, 6);
            // Attachments are listed in a fixed order, not the order they were ticked: the
            // suppressor was ticked before HVA but is listed after it.
            Assert.Equal("Forward Grip\nLaser Sight\nHVA\nSuppressor\nCompensator\n", w.Weapon().Attachments);
        }
    }

    /// <summary>
    /// Effective health is health divided by the damage multiplier, so 500 / 0.5 = 1000. With 500
    /// health and multiplier 1, four hits kill at every range (4 × 143 = 572, and even 4 × 125 =
    /// 500), giving one band at 0m+ that lasts three refire gaps.
    /// </summary>
    [Fact]
    public void Bullets_to_kill_follow_health_multiplier_and_headshots()
    {
        using (MainWindow w = Window.Open())
        {
            w.Get<TextBox>("tb_target_health").Text = "500";
            Assert.Equal("Target Effective Health: 500\nBTK of 4 at 0m+ (" + 3 * (double)0.086f + "s)", w.Read("tb_thresholds"));
            w.Get<TextBox>("tb_damage_multiplier").Text = "0,5";
            Assert.StartsWith("Target Effective Health: 1000\nBTK of 7 from 0m to 10m (" + 6 * (double)0.086f + "s)\nBTK of 8 at 11m+", w.Read("tb_thresholds"));
            // A bonus headshot gets its own line and lowers the body-shot counts of the bands that
            // follow it.
            w.Get<TextBox>("tb_bonus_headshots").Text = "1";
            Assert.StartsWith("Target Effective Health: 1000\nAfter 1 headshot\nBTK of 3 from 0m to 10m", w.Read("tb_thresholds"));
            string bands = w.Read("tb_thresholds");
            // Input that does not parse (an empty multiplier, a lone minus sign) or a negative
            // headshot count leaves the last bands as they were.
            w.Get<TextBox>("tb_damage_multiplier").Text = "";
            Assert.Equal(bands, w.Read("tb_thresholds"));
            w.Get<TextBox>("tb_damage_multiplier").Text = "0,5";
            w.Get<TextBox>("tb_bonus_headshots").Text = "-";
            w.Get<TextBox>("tb_bonus_headshots").Text = "-1";
            Assert.Equal(bands, w.Read("tb_thresholds"));
        }
    }

    /// <summary>
    /// Each fired shot becomes one hit to assign to head, body or leg. Each assignment subtracts
    /// that part's damage at the target's distance, and clicks beyond the number of fired shots add
    /// nothing.
    /// </summary>
    [Fact]
    public void Target_takes_assigned_hits_until_dead_and_resets()
    {
        using (MainWindow w = Window.Open())
        {
            w.Get<CheckBox>("chk_Draw_Target").Checked = true;
            Assert.True(w.Get<GroupBox>("group_target").Visible);
            w.Get<TextBox>("tb_Burst_Length").Text = "3";
            w.Press("Fire Fixed Burst");
            w.Painted();
            // The target starts at 5m, inside the flat 143-damage range.
            Assert.Contains("Distance: 5m\nDamage at distance: 143\n", w.Read("tb_target"));
            Assert.Contains("Shots fired: 3\nShots to assign: 3\nRemaining health: 1000\n", w.Read("tb_target"));

            // A headshot here removes 286, twice the 143 body damage.
            w.Get<Button>("btn_headshot").PerformClick();
            Assert.Equal(1000 - 286, w.target_health);
            w.Get<TextBox>("tb_damage_multiplier").Text = "";
            w.Get<Button>("btn_bodyshot").PerformClick();
            w.Get<TextBox>("tb_damage_multiplier").Text = "1,0";
            w.Get<Button>("btn_bodyshot").PerformClick();
            w.Get<Button>("btn_legshot").PerformClick();
            w.Get<Button>("btn_bodyshot").PerformClick();
            // Of the four clicks after the headshot, only two count: the body click made while the
            // multiplier box was empty is ignored, and the last body click finds no shots left.
            // That gives 1000 - 286 - 143 - 129 = 442 and a body counter of 1.
            Assert.Equal(1000 - 286 - 143 - 129, w.target_health);
            w.Painted();
            Assert.Contains("Shots to assign: 0\n", w.Read("tb_target"));
            Assert.Equal("Body (1)", w.Get<Button>("btn_bodyshot").Text);

            // The pause box holds the wait that Reset CoF adds to the elapsed time, here 0.086 +
            // 0.3 / 20 = 0.101 s, and the reset also returns the cone to its 3-degree minimum.
            float before = w.time_elapsed;
            double pause = Convert.ToDouble(w.Read("tb_pause"));
            Assert.Equal(0.086 + 0.3 / 20, pause, 4);
            w.Press("Reset CoF");
            Assert.Equal(before + pause, w.time_elapsed, 4);
            Assert.Equal(3, w.Weapon().CurrentCoF);

            w.Press("Fire Fixed Burst");
            w.Get<Button>("btn_headshot").PerformClick();
            w.Get<Button>("btn_headshot").PerformClick();
            w.Painted();
            // Health is not refilled between bursts, so two 286 headshots take the remaining 442
            // to -130 and the box ends with TARGET DEAD.
            Assert.EndsWith("Remaining health: -130\nTARGET DEAD", w.Read("tb_target"));
            w.Press("Reset");
            Assert.Equal(1000, w.target_health);
            Assert.Equal(0, w.headshots);

            // Each S press moves the target 1m farther, so 5 + 60 = 65m, where damage reaches its
            // 125 floor; W brings it closer but never below 1m, even after 70 presses.
            for (int i = 0; i < 60; i++) w.Key(Keys.S);
            w.Painted();
            Assert.Contains("Distance: 65m\nDamage at distance: 125\n", w.Read("tb_target"));
            for (int i = 0; i < 70; i++) w.Key(Keys.W);
            Assert.Equal(1, w.distance);

            // The health box keeps its last value that parsed: 800 stays through the later 800,
            // and empty texts, and Reset refills the target to it.
            TextBox health = w.Get<TextBox>("tb_target_health");
            health.Text = "800";
            health.Text = "800,";
            health.Text = "";
            w.Press("Reset Burst");
            w.Press("Reset");
            Assert.Equal(800, w.target_health);
        }
    }

    /// <summary>
    /// Slot 0 is the live weapon and eight more slots hold copies, so ten presses stop at a count
    /// of 9 and slot 9 stays empty. Each copy keeps its name, attachments and stats text and adds a
    /// Get stats button to the window; resetting removes those buttons and leaves only the live
    /// slot.
    /// </summary>
    [Fact]
    public void Comparison_copies_the_weapon_up_to_eight_times_and_resets()
    {
        using (MainWindow w = Window.Open())
        {
            w.Select("Kestrel C");
            w.Get<CheckBox>("chk_Compensator").Checked = true;
            for (int i = 0; i < 10; i++) w.Press("Add to comparison");
            Assert.Equal(9, w.Get<int>("number_of_weapons_in_comparison"));
            Assert.Null(w.Weapon(9));
            Assert.Equal("Kestrel C", w.Weapon(8).Weapon_Name);
            Assert.Equal("Compensator\n", w.Weapon(8).Attachments);
            Assert.Equal(w.Read("tb_weapon_stats"), w.Weapon(8).Stats);
            Assert.Equal("Get stats", w.Weapon(8).GetStats.Text);
            Assert.Contains(w.Weapon(8).GetStats, w.Controls.Cast<Control>());
            w.Press("Reset comparison");
            Assert.Equal(1, w.Get<int>("number_of_weapons_in_comparison"));
            Assert.DoesNotContain(w.Weapon(8).GetStats, w.Controls.Cast<Control>());
        }
    }

    /// <summary>
    /// Graphs mode disables the firing controls and hides the bullets-to-kill box. The painted
    /// column at x 101 must hold both colours, so the copy and the newly selected weapon are both
    /// drawn, and simulation mode brings the controls back.
    /// </summary>
    [Fact]
    public void Graphs_mode_draws_every_compared_weapon_and_simulation_restores_the_controls()
    {
        using (MainWindow w = Window.Open())
        {
            w.Press("Add to comparison");
            w.Select("Longshot BR");
            w.Get<RadioButton>("mode_Graphs").Checked = true;
            Assert.False(w.Get<CheckBox>("chk_ShowCoF").Enabled || w.Get<Button>("btn_Fire_Burst").Enabled);
            Assert.False(w.Get<GroupBox>("group_thresholds").Visible);
            using (Bitmap chart = w.Painted())
            {
                var column = Enumerable.Range(0, chart.Height).Select(y => chart.GetPixel(101, y).ToArgb()).ToList();
                Assert.Contains(Color.FromArgb(64, 166, 255).ToArgb(), column);
                Assert.Contains(Color.FromArgb(153, 38, 38).ToArgb(), column);
            }
            w.Get<RadioButton>("mode_Simulation").Checked = true;
            Assert.True(w.Get<CheckBox>("chk_ShowCoF").Enabled && w.Get<Button>("btn_Fire_Burst").Enabled);
            Assert.True(w.Get<GroupBox>("group_thresholds").Visible);
        }
    }

    /// <summary>
    /// Saving writes a key=value line for each option to settings.ini in the working folder, and
    /// loading reads them back over the current choices.
    /// </summary>
    [Fact]
    public void Configuration_is_saved_to_and_loaded_from_settings_ini()
    {
        using (MainWindow w = Window.Open())
        {
            w.Get<CheckBox>("chk_ShowCoF").Checked = false;
            w.Get<RadioButton>("mode_Graphs").Checked = true;
            w.Press("Save Configuration");
            string saved = File.ReadAllText("settings.ini");
            Assert.Contains("ShowCoF=False", saved);
            Assert.Contains("ShowGrid=True", saved);
            Assert.Contains("Mode=Graphs", saved);
            w.Get<CheckBox>("chk_ShowCoF").Checked = true;
            w.Get<RadioButton>("mode_Simulation").Checked = true;
            w.Press("Load Configuration");
            Assert.False(w.Get<CheckBox>("chk_ShowCoF").Checked);
            Assert.True(w.Get<RadioButton>("mode_Graphs").Checked);
        }
    }

    /// <summary>
    /// The help image is checked through one pixel at a fixed offset from the configuration panel's
    /// origin: light grey while the image is shown and white once it is hidden again.
    /// </summary>
    [Fact]
    public void About_shows_the_database_date_and_legend_toggles_the_help_image()
    {
        using (MainWindow w = Window.Open())
        {
            Assert.Equal("2026-12-01", w.Get<string>("Database_Date"));
            Point spot = new Point(w.ConfigX - 526, w.ConfigY + 575);
            w.Get<Button>("btn_show_help").PerformClick();
            using (Bitmap shown = w.Painted()) Assert.Equal(Color.FromArgb(232, 232, 232).ToArgb(), shown.GetPixel(spot.X, spot.Y).ToArgb());
            w.Get<Button>("btn_show_help").PerformClick();
            using (Bitmap hidden = w.Painted()) Assert.Equal(Color.White.ToArgb(), hidden.GetPixel(spot.X, spot.Y).ToArgb());
        }
    }
}
