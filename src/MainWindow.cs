/*
 * Simulates firing a weapon chosen from a CSV table and draws its recoil pattern, cone of fire,
 * tolerance band and pellet hits, or plots damage over range for several weapons. ParseFile fills
 * and sorts the table, and ConfigurationPanel builds the controls and selects the first entry. The
 * selection handler builds weapons_comparison[0], which CheckAttachments rebuilds from weapon_orig
 * on every attachment change. Mouse, timer and key handlers call Weapon.Fire on each comparison
 * slot, and OnPaint draws every slot. Positions are kept in degrees scaled by Vertical_Pixels, and
 * all number parsing assumes the de-DE decimal comma set in the constructor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using PS2_Weapon_Simulator;

using System.Timers;

class MainWindow : System.Windows.Forms.Form
{
    /// <summary>
    /// Repeats the shot while the left button is held. MouseDown fires the first shot at once and
    /// then starts this timer, and MouseUp stops it. The selection handler sets Interval to the
    /// weapon's Refire_Time in milliseconds. SynchronizingObject is set to the form, so Elapsed
    /// runs on the UI thread and can touch controls.
    /// </summary>
    System.Timers.Timer timer;

    /// <summary>
    /// Target distance in metres. W lowers it but never below 1, and S raises it with no limit.
    /// CalculatePixels divides the target size by it, and the assign-damage buttons and target
    /// readout pass it to CalculateDamage.
    /// </summary>
    public int distance = 5;
    /// <summary>
    /// Screen pixels per degree, and the scale for every degree value drawn: crosshair positions,
    /// CoF diameters and grid cells. CalculatePixels sets it to 33.3 × Zoom, times
    /// ADS_Magnification while aiming down sights. With Zoom 2 and the 2x optic while aiming, that
    /// gives 33.3 × 2 × 2 = 133.2.
    /// </summary>
    public float Vertical_Pixels;
    /// <summary>
    /// Simulated seconds since the last Reset. Each shot after the first adds Refire_Time / 1000,
    /// and the pause button adds the value in tb_pause.
    /// </summary>
    public float time_elapsed = 0;
    /// <summary>
    /// assign_damage counts hits already given to the target. The assign buttons accept a hit only
    /// while it is below shots fired × pellets. target_health is the health still left, and the
    /// three counters are shown on the buttons.
    /// </summary>
    public int assign_damage = 0, target_health = 1000, headshots = 0, legshots = 0, bodyshots = 0;

    CheckBox chk_ShowCoF,
        chk_ShowTolerance,
        chk_ShowRecoilPattern,
        chk_ShowGrid,
        chk_ShowConnectors,
        chk_AngledGrid,
        btn_Record,
        chk_Ignore_Vertical_Recoil,
        chk_Draw_Crosshair_Positions,
        chk_Draw_Bullet_Hits,
        chk_Draw_Target,
        chk_SPA,
        chk_HVA,
        chk_Slugs,
        chk_SmartChoke,
        chk_FG,
        chk_AFG,
        chk_ExMags,
        chk_Compensator,
        chk_Suppressor,
        chk_LS,
        chk_ALS;

    RadioButton Optic_1x, 
        Optic_2x, 
        Optic_3_4x, 
        Optic_4x, 
        Optic_6x, 
        Optic_7x,
        Optic_8x,
        Optic_10x,
        Optic_12x,
        rb_Crouching,
        rb_Standing,
        rb_Moving,
        rb_Still,
        rb_ADSing,
        rb_HipFiring,
        mode_Graphs,
        mode_Simulation;

    GroupBox group_Still_Moving,
        group_ADSing,
        group_Stand_Crouch,
        group_thresholds,
        group_target;

    Label lbl_session_stats,
        lbl_stance,
        lbl_bullets_to_kill,
        lbl_ttk_simulation;

    Button    btn_show_help,
        btn_headshot,
        btn_bodyshot,
        btn_legshot,
        btn_Fire_Burst,
        btn_Reset;

    ListBox lb_weapons; TextBox tb_weapon_stats, 
        burst_stats,
        tb_thresholds,
        tb_target_health,
        tb_damage_multiplier, 
        tb_bonus_headshots,
        tb_target,
        tb_pause,
        tb_Burst_Length;

    /// <summary>
    /// Recording enables the A/D keys in MainWindow_KeyDown and adds the record hint to the burst
    /// text. show_help toggles the legend image drawn in OnPaint.
    /// </summary>
    bool Recording = false, show_help = false;

    /// <summary>
    /// Integer screen zoom, changed one step per wheel notch and never below 1.
    /// </summary>
    int Zoom = 1;
    /// <summary>
    /// Holds the first field of the CSV's first line, which the About box shows.
    /// </summary>
    string Database_Date;
    Random rand;
    Pen pen, pen_red, pen_blue;
    Brush brush, brush_black, brush_red;
    Image img_target, img_help;
    /// <summary>
    /// ConfigX is the left edge of the configuration column, set 450 px in from the right edge in
    /// the constructor. ConfigY is its top. Almost every control and drawing offset is relative to
    /// these two.
    /// </summary>
    public int ConfigX, ConfigY;
    /// <summary>
    /// number_of_weapons is the row count kept by ParseFile. number_of_weapons_in_comparison is the
    /// count of used slots in weapons_comparison, from 1 up to 9.
    /// </summary>
    int number_of_weapons, number_of_weapons_in_comparison = 1;

    /// <summary>
    /// weapons starts with room for 1000 rows, and ParseFile then trims it to the rows actually
    /// read. Its order after sorting matches lb_weapons, so SelectedIndex indexes it directly.
    /// </summary>
    Weapon[] weapons;
    /// <summary>
    /// Slot 0 holds the weapon being edited. Slots 1 and up are snapshots added for comparison.
    /// Every draw, fire and drag loop runs up to number_of_weapons_in_comparison.
    /// </summary>
    Weapon[] weapons_comparison;

    /// <summary>
    /// Last mouse position. The graph crosshair reads it, and middle-button panning uses it as the
    /// press point that the release point is measured against.
    /// </summary>
    int MX, MY;

    /// <summary>
    /// The entry in weapons that slot 0 was built from. CheckAttachments reads base values from it
    /// and writes only to slot 0, so toggling an attachment off returns the base value instead of
    /// compounding changes. DrawTolerance and DrawGrid also read its Vertical_Recoil for line and
    /// grid lengths.
    /// </summary>
    Weapon weapon_orig;
    /// <summary>
    /// Scale applied to Vertical_Pixels while aiming down sights. The 1.35 default equals what
    /// Optic_CheckedChanged gives for the 1x optic.
    /// </summary>
    public double ADS_Magnification = 1.35;

    public MainWindow()
    {
        // Sizes the form to the primary screen less a margin, then the next line maximizes it.
        // AutoScroll lets the fixed-position panel be scrolled to on smaller screens.
        Text = "PlanetSide 2 Weapon Simulator"; System.Drawing.Rectangle resolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds; Height = resolution.Height - 65; Width = resolution.Width - 20; AutoScroll = true;
        System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE"); System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
        // KeyPreview routes W/S/A/D to MainWindow_KeyDown even while a child control has focus.
        // DoubleBuffered cuts flicker when the timer repaints at fire rate.
        WindowState = System.Windows.Forms.FormWindowState.Maximized; DoubleBuffered = true; ConfigX = Width - 450; ConfigY = 10; KeyPreview = true;
        
        // rb_ADSing is created here, before ConfigurationPanel, because selecting the first weapon
        // inside that method reaches CalculatePixels, which reads rb_ADSing.Checked.
        // ConfigurationPanel only places it in its group box later.
        rb_ADSing = new RadioButton();
        rb_ADSing.Location = new System.Drawing.Point(10, 12);
        rb_ADSing.Size = new System.Drawing.Size(80, 30);
        rb_ADSing.Text = "Aiming Down Sights";
        rb_ADSing.CheckedChanged += new System.EventHandler(Rb_ADSing_CheckedChanged);
        // Toggling ADS rescales pixels and rewrites the burst text through the first handler, and
        // it re-derives the attachment stats of slot 0 through CheckAttachments.
        rb_ADSing.CheckedChanged += new System.EventHandler(CheckAttachments);

        weapons = new Weapon[1000]; weapons_comparison = new Weapon[10]; rand = new Random(); pen = new Pen(Color.Black); pen_red = new Pen(Color.Red); brush = new SolidBrush(Color.Orange); brush_black = new SolidBrush(Color.Black); pen_blue = new Pen(Color.Blue); brush_red = new SolidBrush(Color.Red); MouseDown += new MouseEventHandler(MainWindow_MouseDown); MouseUp += new MouseEventHandler(MainWindow_MouseUp); KeyDown += new KeyEventHandler(MainWindow_KeyDown);
        // The Elapsed handler is Fire, the same path as a single click.
        timer = new System.Timers.Timer(); timer.SynchronizingObject = this; timer.Elapsed += new System.Timers.ElapsedEventHandler(Fire);
        // The order is required. ParseFile must fill weapons before ConfigurationPanel lists them
        // and selects the first entry, and LoadDefaults sets check boxes that only exist once the
        // panel is built.
        ParseFile(); ConfigurationPanel(); LoadDefaults();
        // Disabling chk_Draw_Target raises its EnabledChanged event, which runs
        // chk_Draw_Target_CheckedChanged and hides the target controls even if a saved setting had
        // checked the box.
        if (File.Exists("target.jpg")) img_target = Image.FromFile("target.jpg"); else { chk_Draw_Target.Enabled = false; MessageBox.Show("Target.jpg not found. Draw Target mode disabled.", "Error"); }
        if (File.Exists("help.jpg")) img_help = Image.FromFile("help.jpg"); else { btn_show_help.Enabled = false; MessageBox.Show("Help.jpg not found. \"Legend\" button disabled.", "Error"); }
        // Setting chk_FG on and then off raises CheckedChanged twice. Each time CheckAttachments
        // and btn_Reset_Click run, so slot 0's attachment-derived stats, the AFG enabled state and
        // the stats text are computed once at startup; the earlier unchecking in the selection
        // handler raised no event because the box was already off.
        chk_FG.Checked = true; chk_FG.Checked = false;
        // Reset runs after Show so the first burst state and pixel scale are built from the final
        // window size.
        Show(); Reset();
    }

    private void Rb_ADSing_CheckedChanged(object sender, EventArgs e)
    {
        // ADS changes the pixels-per-degree scale, so every drawn position must be rescaled before
        // the text reports the new stance.
        CalculatePixels();
        UpdateBurstStats();
    }

    void Fire(Object sender, EventArgs e)
    {
        FireWeapons();
    }

    void FireWeapons()
    {
        // Each slot fires the same shot with shared state flags. The second argument is a fresh
        // random value in [0,1), where the record keys pass 1 or -1 instead.
        for (int i = 0; i < number_of_weapons_in_comparison; i++) weapons_comparison[i].Fire(rand, rand.NextDouble(), rb_ADSing.Checked, rb_Standing.Checked, rb_Still.Checked, chk_Ignore_Vertical_Recoil.Checked);
        // Time follows slot 0 only, and only from the second shot on, because the first shot fires
        // at time zero. For example, 5 shots at a 100 ms refire add 4 × 0.1 = 0.4 s.
        if (weapons_comparison[0].ShotNumber > 1) time_elapsed += weapons_comparison[0].Refire_Time / 1000f;
        this.Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // Graph mode paints the whole drawing area itself, so simulation drawing is skipped unless
        // its radio is checked.
        if (mode_Graphs.Checked) DrawGraphs(e);

        if (mode_Simulation.Checked)
        {
            // Clears the drawing area up to the session-stats column, which starts at ConfigX -
            // 218. Without the target, a strip below y = 715 is also cleared so old target
            // drawings do not remain.
            e.Graphics.FillRectangle(Brushes.White, 0, 0, ConfigX - 228, Height);
            if (!chk_Draw_Target.Checked) e.Graphics.FillRectangle(Brushes.White, 0, 715, ConfigX - 10, Height);
            for (int i = 0; i < number_of_weapons_in_comparison; i++) DrawForWeapon(e, weapons_comparison[i]);
            // The burst text is rebuilt on every repaint, so it always matches the latest shot
            // count, CoF and target state.
            UpdateBurstStats();
            if (show_help) e.Graphics.DrawImage(img_help, ConfigX - 536, ConfigY + 565);
        }
    }

    void DrawForWeapon(PaintEventArgs e, Weapon weapon)
    {
        if (chk_Draw_Target.Checked)
        {
            // Draws the target image centred horizontally on Target_X, with its top a quarter of
            // its height above Target_Y. All offsets are relative to the weapon's start point.
            e.Graphics.DrawImage(img_target, weapon.Starting_X + weapon.Target_X - weapon.Target_W / 2, weapon.Starting_Y + weapon.Target_Y - weapon.Target_H / 4, weapon.Target_W, weapon.Target_H);
            // Blue drag handle for the target. MouseDown and OnMouseMove test the same area, and
            // OnMouseMove keeps this handle centred under the cursor while dragging.
            e.Graphics.FillEllipse(Brushes.Blue, weapon.Starting_X + weapon.Target_X - 5, weapon.Starting_Y + weapon.Target_Y + weapon.Target_H / 1.4f - 10, 10, 10);
        }
        // Layers are drawn back to front, so crosshair squares and bullet hits end up on top of
        // grid, CoF and pattern lines.
        if (chk_ShowGrid.Checked) DrawGrid(e, weapon);
        if (chk_ShowCoF.Checked) DrawCoF(e, weapon);
        if (chk_ShowConnectors.Checked) DrawConnectors(e, weapon);
        if (chk_ShowRecoilPattern.Checked) DrawPattern(e, weapon);
        if (chk_ShowTolerance.Checked) DrawTolerance(e, weapon);
        if (chk_Draw_Crosshair_Positions.Checked) DrawShots(e, weapon);
        if (chk_Draw_Bullet_Hits.Checked) DrawBullets(e, weapon);
        e.Graphics.DrawString(weapon.Weapon_Name, DefaultFont, Brushes.Black, weapon.Starting_X, weapon.Starting_Y + 18);
        e.Graphics.DrawString(weapon.Attachments, DefaultFont, Brushes.Black, weapon.Starting_X, weapon.Starting_Y + 34);
        // Keeps the slot's stats button just left of its start point, so it moves when the pattern
        // is dragged or panned.
        if (weapon.GetStats != null) weapon.GetStats.Location = new Point((int)weapon.Starting_X - 65, (int)weapon.Starting_Y + 10);
    }

    void DrawTolerance(PaintEventArgs e, Weapon weapon)
    {
        pen.Width = 2;
        // Draws the centre line along the mean recoil angle. Its length is (ShotNumber + 1)
        // vertical-recoil steps plus one degree, all negative, so it points up the screen: with
        // Vertical_Recoil 0.3 and 4 shots it is -(5 × 0.3) - 1 = -2.5 degrees, times
        // Vertical_Pixels.
        DrawAngledLine(e, pen, weapon.Starting_X, weapon.Starting_Y, (weapon.Recoil_Angle_Maximum + weapon.Recoil_Angle_Minimum) / 2, -(weapon.ShotNumber + 1) * weapon_orig.Vertical_Recoil * Vertical_Pixels - Vertical_Pixels);
        // The shared pen is recoloured and widened here and set back to black, width 1, at the
        // end, because the other draw methods use it too.
        pen.Color = Color.Cyan;
        for (int i = 0; i < weapon.ShotNumber; i++)
        {
            // Each shot gets two boundary segments. The start is offset sideways (recoil angle +
            // 90) by plus or minus half the tolerance, corrected by the shot's accumulated and own
            // horizontal recoil, and each segment then runs along the recoil angle for the shot's
            // vertical recoil minus one degree.
            PointF point1 = CalculateAngle(weapon.shot[i].X, weapon.shot[i].Y, 90 + weapon.shot[i].Recoil_Angle, weapon.Horizontal_Recoil_Tolerance / 2 - weapon.shot[i].Accumulated_Horizontal_Recoil + weapon.shot[i].Horizontal_Recoil);
            PointF point2 = CalculateAngle(point1.X, point1.Y, weapon.shot[i].Recoil_Angle, weapon.shot[i].Vertical_Recoil - 1);
            e.Graphics.DrawLine(pen, weapon.Starting_X + point1.X * Vertical_Pixels, weapon.Starting_Y + point1.Y * Vertical_Pixels, weapon.Starting_X + point2.X * Vertical_Pixels, weapon.Starting_Y + point2.Y * Vertical_Pixels);
            point1 = CalculateAngle(weapon.shot[i].X, weapon.shot[i].Y, 90 + weapon.shot[i].Recoil_Angle, -weapon.Horizontal_Recoil_Tolerance / 2 - weapon.shot[i].Accumulated_Horizontal_Recoil + weapon.shot[i].Horizontal_Recoil);
            point2 = CalculateAngle(point1.X, point1.Y, weapon.shot[i].Recoil_Angle, weapon.shot[i].Vertical_Recoil - 1);
            e.Graphics.DrawLine(pen, weapon.Starting_X + point1.X * Vertical_Pixels, weapon.Starting_Y + point1.Y * Vertical_Pixels, weapon.Starting_X + point2.X * Vertical_Pixels, weapon.Starting_Y + point2.Y * Vertical_Pixels);
        }
        pen.Color = Color.Black;
        pen.Width = 1;
    }

    void DrawShots(PaintEventArgs e, Weapon weapon)
    {
        // 7×7 square centred on each crosshair position; the -3 offset centres it on the point.
        for (int i = 0; i < weapon.ShotNumber; i++)
            e.Graphics.FillRectangle(brush, weapon.Starting_X + (float)weapon.shot[i].X * Vertical_Pixels - 3, weapon.Starting_Y + (float)weapon.shot[i].Y * Vertical_Pixels - 3, 7, 7);
    }

    void DrawBullets(PaintEventArgs e, Weapon weapon)
    {
        int i, j;
        // A shot with non-zero pellet spread draws every one of Pellets positions. Any other shot
        // draws only bullets[0], since it carries a single hit.
        for (i = 0; i < weapon.ShotNumber; i++)
            if (weapon.shot[i].Pellet_Spread != 0)
                for (j = 0; j < weapon.Pellets; j++)
                    e.Graphics.FillEllipse(Brushes.Red, weapon.Starting_X + weapon.shot[i].bullets[j].X * Vertical_Pixels - 3, weapon.Starting_Y + weapon.shot[i].bullets[j].Y * Vertical_Pixels - 3, 7, 7);
            else
                e.Graphics.FillEllipse(Brushes.Red, weapon.Starting_X + weapon.shot[i].bullets[0].X * Vertical_Pixels - 3, weapon.Starting_Y + weapon.shot[i].bullets[0].Y * Vertical_Pixels - 3, 7, 7);
    }

    void DrawGrid(PaintEventArgs e, Weapon weapon)
    {
        // Marks the start point, which is also the drag handle tested in MainWindow_MouseDown.
        e.Graphics.FillEllipse(Brushes.Blue, weapon.Starting_X - 5, weapon.Starting_Y - 5, 10, 10);
        int i, j;
        // The upright grid draws rows of one-degree cells upward from the start, four cells right
        // of centre and four left. Rows run up to Convert.ToInt32(Vertical_Recoil × ShotNumber) +
        // 1, so 0.3 × 10 shots gives 3 and rows 1 to 4. Convert.ToInt32 rounds halves to even.
        if (!chk_AngledGrid.Checked)
            for (j = 1; j < Convert.ToInt32(weapon_orig.Vertical_Recoil * weapon.ShotNumber) + 2; j++)
            {
                for (i = 0; i < 4; i++) e.Graphics.DrawRectangle(pen_blue, weapon.Starting_X + Vertical_Pixels * i, weapon.Starting_Y - Vertical_Pixels * j, Vertical_Pixels, Vertical_Pixels);
                for (i = 1; i < 5; i++) e.Graphics.DrawRectangle(pen_blue, weapon.Starting_X - Vertical_Pixels * i, weapon.Starting_Y - Vertical_Pixels * j, Vertical_Pixels, Vertical_Pixels);
            }
        else
        {
            PointF temp = new PointF(weapon.Starting_X, weapon.Starting_Y); 
            PointF temp2 = new PointF(weapon.Starting_X, weapon.Starting_Y);
            // The angled grid is rotated to the mean recoil angle. Each pass steps sideways two
            // cells each way from the current spine point, dropping a one-cell tick along angle +
            // 180 at each step. It then moves the spine one cell along angle + 180, which points
            // up the screen.
            for (i = 0; i < weapon_orig.Vertical_Recoil * weapon.ShotNumber + 2; i++)
            {
                // temp2 is the spine point for this row. temp restarts from it before each side
                // and before the spine step, so the sideways chains never build up across rows.
                temp = temp2;
                for (j = 0; j < 2; j++)
                {
                    temp = DrawAngledLine(e, pen_blue, temp.X, temp.Y, (weapon.Recoil_Angle_Maximum + weapon.Recoil_Angle_Minimum) / 2 + 90, Vertical_Pixels);
                    DrawAngledLine(e, pen_blue, temp.X, temp.Y, (weapon.Recoil_Angle_Maximum + weapon.Recoil_Angle_Minimum) / 2 + 180, Vertical_Pixels);
                }
                temp = temp2;
                for (j = 1; j < 3; j++)
                {
                    temp = DrawAngledLine(e, pen_blue, temp.X, temp.Y, (weapon.Recoil_Angle_Maximum + weapon.Recoil_Angle_Minimum) / 2 + 90, -Vertical_Pixels);
                    DrawAngledLine(e, pen_blue, temp.X, temp.Y, (weapon.Recoil_Angle_Maximum + weapon.Recoil_Angle_Minimum) / 2 + 180, Vertical_Pixels);
                }
                temp = temp2;
                temp2 = DrawAngledLine(e, pen_blue, temp.X, temp.Y, (weapon.Recoil_Angle_Maximum + weapon.Recoil_Angle_Minimum) / 2 + 180, Vertical_Pixels);
            }
        }
    }

    void DrawConnectors(PaintEventArgs e, Weapon weapon)
    {
        pen.Color = Color.Green; pen.Width = 3;
        // Joins each shot to the next. i + 1 < ShotNumber stops before the last shot, since it has
        // no successor.
        for (int i = 0; i + 1 < weapon.ShotNumber; i++)
        {
            e.Graphics.DrawLine(pen, (float)(weapon.Starting_X + weapon.shot[i].X * Vertical_Pixels), (float)(weapon.Starting_Y + weapon.shot[i].Y * Vertical_Pixels), (float)(weapon.Starting_X + weapon.shot[i + 1].X * Vertical_Pixels), (float)(weapon.Starting_Y + weapon.shot[i + 1].Y * Vertical_Pixels));
        }
        pen.Color = Color.Black; pen.Width = 1;
    }

    void DrawPattern(PaintEventArgs e, Weapon weapon)
    {
        PointF vertical_line, horizontal_line;
        for (int i = 0; i < weapon.ShotNumber; i++)
        {
            // Splits each shot's kick into two parts. A black line runs along the shot's recoil
            // angle for its vertical recoil, and a red line runs at right angles for its
            // horizontal recoil, so their end is where the next crosshair position lands.
            vertical_line = CalculateAngle(weapon.shot[i].X, weapon.shot[i].Y, weapon.shot[i].Recoil_Angle, weapon.shot[i].Vertical_Recoil);
            horizontal_line = CalculateAngle(vertical_line.X, vertical_line.Y, 90 + weapon.shot[i].Recoil_Angle, weapon.shot[i].Horizontal_Recoil);
            e.Graphics.DrawLine(pen, (float)(weapon.Starting_X + weapon.shot[i].X * Vertical_Pixels), (float)(weapon.Starting_Y + weapon.shot[i].Y * Vertical_Pixels), weapon.Starting_X + vertical_line.X * Vertical_Pixels, weapon.Starting_Y + vertical_line.Y * Vertical_Pixels);
            e.Graphics.DrawLine(pen_red, weapon.Starting_X + vertical_line.X * Vertical_Pixels, weapon.Starting_Y + vertical_line.Y * Vertical_Pixels, weapon.Starting_X + horizontal_line.X * Vertical_Pixels, weapon.Starting_Y + horizontal_line.Y * Vertical_Pixels);
        }
    }

    void DrawCoF(PaintEventArgs e, Weapon weapon)
    {
        for (int i = 0; i < weapon.ShotNumber; i++)
        {
            // The CoF value is a diameter in degrees. The ellipse is offset by half of it so it is
            // centred on the crosshair.
            float coF = (float)weapon.shot[i].CoF * Vertical_Pixels;
            e.Graphics.DrawEllipse(pen, (float)(weapon.Starting_X + weapon.shot[i].X * Vertical_Pixels) - coF / 2, (float)(weapon.Starting_Y + weapon.shot[i].Y * Vertical_Pixels) - coF / 2, coF, coF);
            // The pellet-spread circle is drawn only when the weapon has spread for the current
            // stance (ADS or hip). It is centred on pellet_spread_coords instead of the crosshair,
            // with a filled dot marking that centre.
            if ((weapon.Pellet_Spread_ADS > 0 && rb_ADSing.Checked) || (weapon.Pellet_Spread_HIP > 0 && !rb_ADSing.Checked))
            {
                pen.Color = Color.LightGreen;
                coF = (float)weapon.shot[i].Pellet_Spread * Vertical_Pixels;
                e.Graphics.DrawEllipse(pen, (float)(weapon.Starting_X + weapon.shot[i].pellet_spread_coords.X * Vertical_Pixels) - coF / 2, (float)(weapon.Starting_Y + weapon.shot[i].pellet_spread_coords.Y * Vertical_Pixels) - coF / 2, coF, coF);
                e.Graphics.FillEllipse(Brushes.LightGreen, (float)(weapon.Starting_X + weapon.shot[i].pellet_spread_coords.X * Vertical_Pixels) - 3, (float)(weapon.Starting_Y + weapon.shot[i].pellet_spread_coords.Y * Vertical_Pixels) - 3, 7, 7);
                pen.Color = Color.Black;
            }
        }
    }

    void DrawGraphs(PaintEventArgs e)
    {
        // The plot box starts at X = 100 and Y = 50. Its width runs up to the legend column at
        // ConfigX - 228 less a margin, and h is the pixel row of zero damage.
        int X = 100, Y = 50, i, w = ConfigX - 278 - X, h = Height - 100;
        Font font = new Font(Control.DefaultFont.FontFamily, 14);
        int max_range = 0, min_range = 100000, max_damage = 0;

        // One 4-px pen per comparison slot, so each weapon's curve and legend name share a colour.
        // Ten pens cover the nine slots used.
        Pen[] pen = new Pen[10];
        pen[0] = new Pen(Color.FromArgb(64, 166, 255));
        pen[1] = new Pen(Color.FromArgb(153, 38, 38));
        pen[2] = new Pen(Color.FromArgb(32, 128, 32));
        pen[3] = new Pen(Color.FromArgb(102, 50, 181));
        pen[4] = new Pen(Color.FromArgb(000, 242, 226));
        pen[5] = new Pen(Color.FromArgb(242, 129, 000));
        pen[6] = new Pen(Color.FromArgb(255, 000, 136));
        pen[7] = new Pen(Color.FromArgb(179, 164, 134));
        pen[8] = new Pen(Color.FromArgb(217, 163, 199));
        pen[9] = new Pen(Color.FromArgb(242, 255, 64));
        for (i = 0; i < 10; i++) pen[i].Width = 4;
        
        PointF[] points = new PointF[4];
        // The scale uses the largest minimum-damage range and the largest maximum damage among the
        // compared weapons, so every curve fits.
        for (i = 0; i < number_of_weapons_in_comparison; i++)
        {
            if (max_range < weapons_comparison[i].Minimum_Damage_Range) max_range = weapons_comparison[i].Minimum_Damage_Range;
            if (min_range > weapons_comparison[i].Minimum_Damage) min_range = weapons_comparison[i].Minimum_Damage;
            if (max_damage < weapons_comparison[i].Maximum_Damage) max_damage = weapons_comparison[i].Maximum_Damage;
        }

        // Pixels per metre, with 10 m of room past the furthest range. With w = 1000 and max_range
        // = 90 that is 1000 / 100 = 10 px per metre.
        float xRatio = (float)w / (max_range + 10);
        // Pixels per damage point. The top of the plot at Y equals max_damage, and h equals zero.
        float yRatio = (float)(h - Y) / max_damage;
        

        e.Graphics.FillRectangle(Brushes.White, 0, 0, ConfigX - 10, Height);
        e.Graphics.FillRectangle(Brushes.Beige, X, Y - 30, w, h - Y + 30);
        for (i = 0; i < number_of_weapons_in_comparison; i++)
        {
            // Each curve is flat at maximum damage to Maximum_Damage_Range, then straight down to
            // Minimum_Damage at Minimum_Damage_Range, then flat to the right edge. Damage is
            // negated so that after scaling and adding h, more damage sits higher: max_damage maps
            // to -max_damage × yRatio + h = Y.
            points[0] = new Point(0, -weapons_comparison[i].Maximum_Damage);
            points[1] = new Point(weapons_comparison[i].Maximum_Damage_Range, -weapons_comparison[i].Maximum_Damage);
            points[2] = new Point(weapons_comparison[i].Minimum_Damage_Range, -weapons_comparison[i].Minimum_Damage);
            points[3] = new Point(max_range + 10, -weapons_comparison[i].Minimum_Damage);
            for (int k = 0; k < 4; k++)
            {
                points[k].X *= xRatio; points[k].X += X; points[k].Y *= yRatio; points[k].Y += h;
            }
            e.Graphics.DrawLine(pen[i], points[0], points[1]);
            e.Graphics.DrawString(Convert.ToString(weapons_comparison[i].Maximum_Damage), font, brush_black, points[0].X - 45, points[0].Y - 12);
            e.Graphics.DrawLine(pen[i], points[1], points[2]);
            e.Graphics.DrawLine(pen[i], points[2], points[3]);
            e.Graphics.DrawString(Convert.ToString(weapons_comparison[i].Minimum_Damage), font, brush_black, points[3].X + 10, points[3].Y - 12);

            // Distance labels every 5 m. Above 200 m the extra j++ makes them every 10 m. Vertical
            // grid lines are drawn only with the grid on, except the j = 0 line, which is the left
            // axis.
            for (int j = 0; j * 5 <= max_range + 10; j++)
            {

                if (chk_ShowGrid.Checked || j < 1) e.Graphics.DrawLine(pen_blue, X + j * xRatio * 5, h, X + j * xRatio * 5, Y - 30);
                e.Graphics.DrawString(j * 5 + "m", DefaultFont, brush_black, X + j * xRatio * 5 - 5, h + 10);
                if (max_range > 200) j++; // range too big, skip every second mark
            }
            // Horizontal lines every 10 damage, spaced wider as max_damage grows: every 20 above
            // 200, 30 above 400, 40 above 600. With the grid off, only the j = 0 baseline is drawn
            // before the break.
            for (int j = 0; j * 10 * yRatio < h - 30; j++)
            {
                e.Graphics.DrawLine(pen_blue, X, h - j * 10 * yRatio, X + w, h - j * 10 * yRatio);
                if (!chk_ShowGrid.Checked) break;
                if (max_damage > 200) j++;
                if (max_damage > 400) j++;
                if (max_damage > 600) j++;
            }

            // Legend rows are 110 px apart in the column right of the plot. The name is drawn in
            // the curve's colour, and stats buttons are moved to match for slots above 0.
            using (Brush legend = new SolidBrush(pen[i].Color)) e.Graphics.DrawString(weapons_comparison[i].Weapon_Name, font, legend, ConfigX - 228, ConfigY + i * 110);
            if (i > 0) weapons_comparison[i].GetStats.Location = new Point(ConfigX - 225, ConfigY + 30 + i * 110);
            e.Graphics.DrawString(weapons_comparison[i].Attachments, DefaultFont, Brushes.Black, ConfigX - 155, ConfigY + 30 + i * 110);

            // The crosshair is drawn only while the mouse is inside the plot box. Its readouts
            // invert the scaling: metres = (MX - X) / xRatio and damage = (h - MY) / yRatio.
            if (MX >= X && MX <= w + X && MY >= Y - 30 && MY <= h)
            {
                e.Graphics.DrawLine(pen_red, MX, Y - 30, MX, h);
                e.Graphics.DrawLine(pen_red, X, MY, w + X, MY);
                e.Graphics.DrawString(Convert.ToInt32((MX - X) / xRatio) + "m", font, brush_red, MX, h + 30);
                e.Graphics.DrawString(Convert.ToString(Convert.ToInt32((h - MY) / yRatio)), font, brush_red, X - 90, MY - 12);
            }
        }
        // Font and pens are created on every paint, so they are disposed here to free GDI handles.
        font.Dispose();
        for (i = 0; i < 10; i++) pen[i].Dispose();
    }

    PointF Random_Bullet_Position(float X, float Y, double CoF)
    {
        // Picks a uniform point in a disc of diameter CoF. Taking the square root of the random
        // radius fraction spreads points evenly by area instead of bunching them near the centre.
        double angle = rand.NextDouble() * Math.PI * 2;
        double r = Math.Sqrt(rand.NextDouble()) * (CoF / 2);
        double bullet_X = X + r * Math.Cos(angle);
        double bullet_Y = Y + r * Math.Sin(angle);
        return new PointF((float)bullet_X, (float)bullet_Y);
    }

    PointF DrawAngledLine(PaintEventArgs e, double X, double Y, double Angle, double Length)
    {
        // Draws with the shared pen field and returns the end point, so callers can chain
        // segments.
        PointF temp = CalculateAngle(X, Y, Angle, Length);
        e.Graphics.DrawLine(pen, (float)X, (float)Y, temp.X, temp.Y);
        return temp;
    }

    PointF DrawAngledLine(PaintEventArgs e, Pen pen, double X, double Y, double Angle, double Length)
    {
        // Same as the overload above with a caller-chosen pen. DrawGrid chains the returned end
        // points to walk the rotated grid.
        PointF temp = CalculateAngle(X, Y, Angle, Length);
        e.Graphics.DrawLine(pen, (float)X, (float)Y, temp.X, temp.Y);
        return temp;
    }

    PointF CalculateAngle(double X, double Y, double Angle, double Length)
    {
        // Adding 90 makes angle 0 point along +Y, so a negative Length goes up the screen. For
        // example, (0, 0), angle 0, length -2 gives (0, -2). Angle 90, length 1 gives cos 180° =
        // -1, so (-1, 0): left. Angles are in degrees and the result is in the same units as X, Y
        // and Length.
        double radian_angle = (90.0 + Angle) * Math.PI / 180.0;
        return new PointF((float)(X + Math.Cos(radian_angle) * Length), (float)(Y + Math.Sin(radian_angle) * Length));
    }

    private void MainWindow_MouseDown(object sender, MouseEventArgs arg)
    {
        // Moves keyboard focus onto a check box whenever the drawing area is clicked.
        chk_AngledGrid.Focus();
        if (arg.Button == MouseButtons.Left)
        {
            for (int i = 0; i < number_of_weapons_in_comparison; i++)
            {
                // A press within 10 px of a start point begins dragging that pattern and returns,
                // so the click does not also fire.
                if (arg.X > weapons_comparison[i].Starting_X - 10 && arg.X < weapons_comparison[i].Starting_X + 10 && arg.Y > weapons_comparison[i].Starting_Y - 10 && arg.Y < weapons_comparison[i].Starting_Y + 10)
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Hand;
                    weapons_comparison[i].dragging = true;
                    return;
                }
                // The target handle's hit area spans from 5 px left of Target_X to half the target
                // width plus 10 px right, and the 10 px band just above Target_Y + Target_H / 1.4
                // where the handle is drawn.
                if (arg.X > weapons_comparison[i].Starting_X + weapons_comparison[i].Target_X - 5 && arg.X < weapons_comparison[i].Starting_X + weapons_comparison[i].Target_X + weapons_comparison[i].Target_W / 2 + 10 && arg.Y > weapons_comparison[i].Starting_Y + weapons_comparison[i].Target_Y + weapons_comparison[i].Target_H / 1.4f - 10 && arg.Y < weapons_comparison[i].Starting_Y + weapons_comparison[i].Target_Y + weapons_comparison[i].Target_H / 1.4f)
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Hand;
                    weapons_comparison[i].TargetDragging = true;
                    return;
                }
            }
            // Fires one shot at once, then starts the timer for repeats every Refire_Time ms until
            // MouseUp. Without the direct call the first shot would wait one full interval.
            FireWeapons();
            timer.Start();
        }
        if (arg.Button == MouseButtons.Middle)
        {
            // Only records where the middle button went down. MainWindow_MouseUp applies the whole
            // pan on release.
            System.Windows.Forms.Cursor.Current = Cursors.Hand;
            MX = arg.X;
            MY = arg.Y;
        }
        this.Invalidate();
    }

    protected override void OnMouseMove(MouseEventArgs arg)
    {
        base.OnMouseMove(arg);
        int i = 0;
        for (; i < number_of_weapons_in_comparison; i++)
        {
            // Shows the hand cursor over any start-point or target handle, using the same hit
            // areas as MainWindow_MouseDown.
            if (arg.X > weapons_comparison[i].Starting_X - 10 && arg.X < weapons_comparison[i].Starting_X + 10 && arg.Y > weapons_comparison[i].Starting_Y - 10 && arg.Y < weapons_comparison[i].Starting_Y + 10) System.Windows.Forms.Cursor.Current = Cursors.Hand;
            if (arg.X > weapons_comparison[i].Starting_X + weapons_comparison[i].Target_X - 5 && arg.X < weapons_comparison[i].Starting_X + weapons_comparison[i].Target_X + weapons_comparison[i].Target_W / 2 + 10 && arg.Y > weapons_comparison[i].Starting_Y + weapons_comparison[i].Target_Y + weapons_comparison[i].Target_H / 1.4f - 10 && arg.Y < weapons_comparison[i].Starting_Y + weapons_comparison[i].Target_Y + weapons_comparison[i].Target_H / 1.4f) System.Windows.Forms.Cursor.Current = Cursors.Hand;
        }
        for (i = 0; i < number_of_weapons_in_comparison; i++)
        {
            if (weapons_comparison[i].dragging)
            {
                // A dragged pattern follows the cursor. Only the dragged slot moves, because the
                // others keep their own absolute starting points.
                weapons_comparison[i].Starting_X = arg.X;
                weapons_comparison[i].Starting_Y = arg.Y; 
                this.Invalidate();
            }
            if (weapons_comparison[i].TargetDragging)
            {
                // Target_X and Target_Y are relative to the start point. The +5 - Target_H / 1.4
                // term cancels the handle's draw offset, so the handle's centre stays under the
                // cursor.
                weapons_comparison[i].Target_X = arg.X - weapons_comparison[i].Starting_X;
                weapons_comparison[i].Target_Y = arg.Y - weapons_comparison[i].Starting_Y + 5 - weapons_comparison[i].Target_H / 1.4f;
                this.Invalidate();
            }
        }
        // In graph mode every move stores the position and repaints, so the crosshair follows the
        // mouse.
        if (mode_Graphs.Checked)
        {
            MX = arg.X;
            MY = arg.Y;
            this.Invalidate();
        }
    }

    private void MainWindow_MouseUp(object sender, MouseEventArgs arg)
    {
        if (arg.Button == MouseButtons.Left)
        {
            // Stops automatic fire and ends any drag. Releasing after a drag stops a timer that
            // was never started, which does nothing.
            timer.Stop();
            for (int i = 0; i < number_of_weapons_in_comparison; i++)
                if (weapons_comparison[i].dragging || weapons_comparison[i].TargetDragging)
                {
                    weapons_comparison[i].dragging = false;
                    weapons_comparison[i].TargetDragging = false;
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                }
        }
        if (arg.Button == MouseButtons.Middle)
        {
            for (int i = 0; i < number_of_weapons_in_comparison; i++)
            {
                // Moves every slot by the release point minus the press point. Pressing at (500,
                // 400) and releasing at (530, 380) shifts all patterns by +30 in X and -20 in Y.
                weapons_comparison[i].Starting_X -= MX - arg.X;
                weapons_comparison[i].Starting_Y -= MY - arg.Y;
            }
            this.Invalidate();
        }
        if (arg.Button == MouseButtons.Right)
        {
            // Checking one radio of the pair unchecks the other, so the ADS handlers run through
            // CheckedChanged. The right button thus toggles ADS like the hint in the burst text
            // says.
            if (rb_ADSing.Checked) rb_HipFiring.Checked = true; else rb_ADSing.Checked = true;
            CalculatePixels();
        }
    }

    private void MainWindow_KeyDown(Object sender, KeyEventArgs e)
    {
        if (Recording)
        {
            if (e.KeyCode == Keys.A)
            {
                // Record mode fires one shot per key press. A passes 1 and D passes -1 where the
                // timer passes a random value, and the burst text labels them as firing left and
                // right.
                for (int i = 0; i < number_of_weapons_in_comparison; i++) weapons_comparison[i].Fire(rand, 1, rb_ADSing.Checked, rb_Standing.Checked, rb_Still.Checked, chk_Ignore_Vertical_Recoil.Checked);
                if (weapons_comparison[0].ShotNumber > 1) time_elapsed += weapons_comparison[0].Refire_Time / 1000f;
                this.Invalidate();
            }
            if (e.KeyCode == Keys.D)
            {
                for (int i = 0; i < number_of_weapons_in_comparison; i++) weapons_comparison[i].Fire(rand, -1, rb_ADSing.Checked, rb_Standing.Checked, rb_Still.Checked, chk_Ignore_Vertical_Recoil.Checked);
                if (weapons_comparison[0].ShotNumber > 1) time_elapsed += weapons_comparison[0].Refire_Time / 1000f;
                this.Invalidate();
            }
        }

        if (e.KeyCode == Keys.W && distance > 1)
        {
            // A smaller distance makes the target larger. CalculatePixels recomputes Target_H and
            // Target_W from the new distance.
            distance--;
            CalculatePixels();
            this.Invalidate();
        }
        if (e.KeyCode == Keys.S)
        {
            distance++;
            CalculatePixels();
            this.Invalidate();
        }
    }

    private void DrawCalculations(PaintEventArgs e)
    {
    }

    /// <summary>
    /// Builds one row per bullets-to-kill band: [0] BTK, [1] from range, [2] to range, [3] damage
    /// at the start of the band, [4] damage at the range where the next band begins. Rows are
    /// allocated up to Minimum_Damage_Range, at least one, and only the used ones survive the null
    /// filter at the end.
    /// </summary>
    private int[][] Calculate_tb_thresholds(Weapon w, float health, float damage_multiplier, int headshots) // damage_multiplier is damage % of an average shot (i.e. 0.5 means BTK = damage at half max damage, 0.25 (T-Lavitz and TRAP uppers) quarter etc.)
                                                                                                           // headshots is number of bonus headshots that a player can get before a hit.
    {
        // At most one row per metre up to Minimum_Damage_Range, and at least one, so a weapon with
        // zero range still gets the first row.
        int[][] returnee = new int[Math.Max(w.Minimum_Damage_Range, 1)][];
        float health_remaining;
        int range = 0, k = 0;

        returnee[k] = new int[5];
        // Health still left after the bonus headshots, each dealing damage ×
        // (Headshot_Damage_Multiplier + 1), divided by the damage multiplier to get effective
        // health. If the headshots alone exceed health, the result is negative and the BTK comes
        // out zero or negative.
        health_remaining = (health - (float)(headshots * CalculateDamage(w, range) * (w.Headshot_Damage_Multiplier + 1))) / damage_multiplier;
        // For health 1000, multiplier 1, no headshots and 143 damage: ceil(1000 / 143) =
        // ceil(6.99) = 7.
        returnee[k][0] = Convert.ToInt32(Math.Ceiling(health_remaining / CalculateDamage(w, range))); // BTK value at k'th range
        returnee[k][1] = 0; // at range from some range...
        returnee[k][3] = Convert.ToInt32(CalculateDamage(w, range)); // damage

        for (range = 0; range < w.Minimum_Damage_Range; range++)
        {
            health_remaining = (health - (float)(headshots * CalculateDamage(w, range) * (w.Headshot_Damage_Multiplier + 1))) / damage_multiplier;
            // A new band starts only when BTK rises. Once damage at some range falls to 142,
            // ceil(1000 / 142) = 8 > 7. The previous row then ends one metre earlier, its [4]
            // records 142, and a new row opens at this range with BTK 8.
            if (returnee[k][0] < Convert.ToInt32(Math.Ceiling(health_remaining / CalculateDamage(w, range))))
            {
                returnee[k][2] = range - 1; // to some range
                returnee[k][4] = Convert.ToInt32(CalculateDamage(w, range)); // to damage
                k++;

                returnee[k] = new int[5]; // new element in range
                returnee[k][0] = Convert.ToInt32(Math.Ceiling(health_remaining / CalculateDamage(w, range))); // BTK value
                returnee[k][1] = range; // from some range...
                returnee[k][3] = Convert.ToInt32(CalculateDamage(w, range)); // from first pellet damage
            }
        }

        // After the loop range equals Minimum_Damage_Range, or 0 if that is not positive, and the
        // last band ends there. Its [4] stays 0, and WriteWeaponStats prints it as an open "m+"
        // band.
        returnee[k][2] = range; // to some range
        // Drops the rows that were allocated but never reached, so Length equals the number of
        // bands.
        return returnee.Where(c => c != null).ToArray(); // return jagged array that doesn't include null values
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        // Moves focus off any text box onto a button.
        btn_Record.Focus();
        // One standard wheel notch reports a Delta of 120, so each notch changes Zoom by one.
        // Integer division turns deltas below 120 into 0.
        Zoom += e.Delta / 120;
        if (Zoom < 1) Zoom = 1;
        CalculatePixels();
    }

    void btn_Reset_Click(object sender, System.EventArgs arg)
    {
        Reset();
    }

    void btn_About_Click(object sender, System.EventArgs arg)
    {
        MessageBox.Show("Version 1.7.\n\nWeapon database from: " + Database_Date + "\n\nOpen \"ReadMe.txt\" in the program folder for instructions.", "PlanetSide 2 Weapon Simulator");
    }

    void btn_Fire_Burst_Click(object sender, System.EventArgs arg)
    {
        // TryParse leaves 0 on bad input, so a non-number fires nothing. The whole burst is fired
        // at once, and time_elapsed advances per shot as in FireWeapons.
        int.TryParse(tb_Burst_Length.Text, out int burst_length);
        for (int i = 0; i < burst_length; i++) FireWeapons();
        this.Invalidate();
    }

    void btn_Record_Click(object sender, System.EventArgs arg)
    {
        // The check box's Checked state is toggled by its Click too, so the button and this flag
        // flip together.
        Recording = !Recording;
        this.Invalidate();
    }

    void btn_Save_Defaults_Click(object sender, System.EventArgs arg)
    {
        // Deleting first and then opening for append rewrites the file from scratch each save. The
        // bool values are written as "True" or "False", which Convert.ToBoolean in LoadDefaults
        // reads back.
        if (File.Exists("settings.ini")) File.Delete("settings.ini");
        TextWriter writer = new StreamWriter("settings.ini", true);
        writer.WriteLine("ShowCoF=" + chk_ShowCoF.Checked);
        writer.WriteLine("DrawBulletHits=" + chk_Draw_Bullet_Hits.Checked);
        writer.WriteLine("ShowTolerance=" + chk_ShowTolerance.Checked);
        writer.WriteLine("ShowRecoilPattern=" + chk_ShowRecoilPattern.Checked);
        writer.WriteLine("DrawTarget=" + chk_Draw_Target.Checked);
        writer.WriteLine("ShowConnectors=" + chk_ShowConnectors.Checked);
        writer.WriteLine("ShowGrid=" + chk_ShowGrid.Checked);
        writer.WriteLine("AngledGrid=" + chk_AngledGrid.Checked);
        writer.WriteLine("IgnoreVerticalRecoil=" + chk_Ignore_Vertical_Recoil.Checked);
        writer.WriteLine("DrawCrosshairPositions=" + chk_Draw_Crosshair_Positions.Checked);
        // Falls back to "Simulation" when neither mode radio is checked.
        string mode = "Simulation";
        if (mode_Simulation.Checked) mode = "Simulation";
        if (mode_Graphs.Checked) mode = "Graphs";
        writer.WriteLine("Mode=" + mode);
        writer.Close();
        this.Invalidate();
    }

    void btn_Load_Defaults_Click(object sender, System.EventArgs arg)
    {
        LoadDefaults();
    }

    void btn_Add_Comparison_Click(object sender, System.EventArgs arg)
    {
        // Caps the comparison at 9 slots, one per graph pen.
        if (number_of_weapons_in_comparison < 9)
        {
            // The new slot copies slot 0 with its current attachments. It is placed four degrees
            // (4 × Vertical_Pixels px) left of the previous slot at the same height, and gets a
            // snapshot of the stats text plus its own stats button.
            weapons_comparison[number_of_weapons_in_comparison++] = new Weapon(weapons_comparison[0]);
            weapons_comparison[number_of_weapons_in_comparison - 1].Starting_X = weapons_comparison[number_of_weapons_in_comparison - 2].Starting_X - Vertical_Pixels * 4;
            weapons_comparison[number_of_weapons_in_comparison - 1].Starting_Y = weapons_comparison[number_of_weapons_in_comparison - 2].Starting_Y;
            weapons_comparison[number_of_weapons_in_comparison - 1].Stats = tb_weapon_stats.Text;
            weapons_comparison[number_of_weapons_in_comparison - 1].InitButton();
            Controls.Add(weapons_comparison[number_of_weapons_in_comparison - 1].GetStats);
        }
        CalculatePixels();
    }

    void btn_Reset_Comparison_Click(object sender, System.EventArgs arg)
    {
        // Slots 1 and up stay in the array but fall out of every loop once the count is 1. The
        // next add overwrites them.
        for (int i = 1; i < number_of_weapons_in_comparison; i++) Controls.Remove(weapons_comparison[i].GetStats);
        number_of_weapons_in_comparison = 1;
        weapons_comparison[0].Starting_X = Width / 2;
        weapons_comparison[0].Starting_Y = Height / 2;
        this.Invalidate();
    }

    void LoadDefaults()
    {
        TextWriter writer;
        // A missing file is first written with the default values below and then read back like
        // any saved file.
        if (!File.Exists("settings.ini"))
        {
            writer = new StreamWriter("settings.ini", true);
            writer.WriteLine("ShowCoF=False");
            writer.WriteLine("DrawBulletHits=False");
            writer.WriteLine("ShowTolerance=True");
            writer.WriteLine("ShowRecoilPattern=False");
            writer.WriteLine("DrawTarget=False");
            writer.WriteLine("ShowConnectors=True");
            writer.WriteLine("ShowGrid=True");
            writer.WriteLine("AngledGrid=True");
            writer.WriteLine("IgnoreVerticalRecoil=False");
            writer.WriteLine("DrawCrosshairPositions=True");
            writer.WriteLine("Mode=Simulation");
            writer.Close();
            MessageBox.Show("Factory default settings loaded.", "settings.ini recreated");
        }
        StreamReader reader = File.OpenText("settings.ini");

        string input;
        while ((input = reader.ReadLine()) != null)
        {
            // Each line is matched by key prefix and the value is the text after the last '='.
            // Unknown lines are ignored. Setting Checked here raises CheckedChanged but not Click,
            // so handlers wired to Click do not run.
            if (input.StartsWith("ShowCoF=")) chk_ShowCoF.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            if (input.StartsWith("DrawBulletHits=")) chk_Draw_Bullet_Hits.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            if (input.StartsWith("ShowTolerance=")) chk_ShowTolerance.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            if (input.StartsWith("ShowRecoilPattern=")) chk_ShowRecoilPattern.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            if (input.StartsWith("DrawTarget=")) chk_Draw_Target.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            if (input.StartsWith("ShowConnectors=")) chk_ShowConnectors.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            if (input.StartsWith("ShowGrid=")) chk_ShowGrid.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            if (input.StartsWith("AngledGrid=")) chk_AngledGrid.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            if (input.StartsWith("IgnoreVerticalRecoil=")) chk_Ignore_Vertical_Recoil.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            if (input.StartsWith("DrawCrosshairPositions=")) chk_Draw_Crosshair_Positions.Checked = Convert.ToBoolean(input.Substring(input.LastIndexOf('=') + 1));
            // Checking a mode radio raises its CheckedChanged handler, which enables or hides the
            // controls for that mode.
            if (input.StartsWith("Mode="))
            {
                input = input.Substring(input.LastIndexOf('=') + 1);
                if (input == "Simulation") mode_Simulation.Checked = true;
                if (input == "Graphs") mode_Graphs.Checked = true;
            }
        }
        reader.Close();
        this.Invalidate();
    }

    void CalculatePixels()
    {
        // Target offsets and the start points of slots 1 and up are turned from pixels back into
        // degrees with the old Vertical_Pixels, then turned back into pixels with the new one.
        // Their positions stay fixed in degrees when zoom or ADS changes. Slot 1 sits 100 px left
        // at 33.3 px per degree, about 3 degrees, and 200 px left after zooming to 66.6.
        for (int i = 0; i < number_of_weapons_in_comparison; i++)
        {
            if (weapons_comparison[i] != null)
            {
                weapons_comparison[i].Target_X /= Vertical_Pixels;
                weapons_comparison[i].Target_Y /= Vertical_Pixels;
            }
        }
        // Other slots are stored relative to slot 0, which stays put on screen and anchors the
        // rescale.
        for (int i = 1; i < number_of_weapons_in_comparison; i++) 
        {
            weapons_comparison[i].Starting_X -= weapons_comparison[0].Starting_X;
            weapons_comparison[i].Starting_X /= Vertical_Pixels;
            weapons_comparison[i].Starting_Y -= weapons_comparison[0].Starting_Y;
            weapons_comparison[i].Starting_Y /= Vertical_Pixels;
        }
        if (rb_ADSing.Checked)
        {
            Vertical_Pixels = (float)(33.3 * Zoom * ADS_Magnification);
        }
        else Vertical_Pixels = 33.3f * Zoom;

        for (int i = 1; i < number_of_weapons_in_comparison; i++)
        {
            weapons_comparison[i].Starting_X *= Vertical_Pixels;
            weapons_comparison[i].Starting_X += weapons_comparison[0].Starting_X;
            weapons_comparison[i].Starting_Y *= Vertical_Pixels;
            weapons_comparison[i].Starting_Y += weapons_comparison[0].Starting_Y;
        }
        for (int i = 0; i < number_of_weapons_in_comparison; i++)
        {
            if (weapons_comparison[i] != null)
            {
                // The target spans 32.02 / distance degrees high and 12.48 / distance wide. At 5 m
                // and 33.3 px per degree that is about 213 × 83 px.
                weapons_comparison[i].Target_H = 32.02f * Vertical_Pixels / distance;
                weapons_comparison[i].Target_W = 12.48f * Vertical_Pixels / distance;
                weapons_comparison[i].Target_X *= Vertical_Pixels;
                weapons_comparison[i].Target_Y *= Vertical_Pixels;
            }
        }
        this.Invalidate();
    }

    void Reset()
    {
        // Init on each slot starts a new burst. The pixel scale, the timer and assign counters are
        // then reset, and health is read from its box, keeping the previous value if the text is
        // not an integer.
        for (int i = 0; i < number_of_weapons_in_comparison; i++) weapons_comparison[i].Init();
        CalculatePixels(); time_elapsed = 0; headshots = 0; bodyshots = 0; legshots = 0; assign_damage = 0; if (int.TryParse(tb_target_health.Text, out int health)) target_health = health;
        this.Invalidate();
    }

    void chk_ShowCoF_Click(object sender, System.EventArgs arg)
    {
        this.Invalidate();
    }

    void chk_ShowTolerance_Click(object sender, System.EventArgs arg)
    {
        this.Invalidate();
    }

    void chk_ShowRecoilPattern_Click(object sender, System.EventArgs arg)
    {
        this.Invalidate();
    }

    void chk_ShowGrid_Click(object sender, System.EventArgs arg)
    {
        // Angled Grid is only meaningful with the grid shown in simulation mode, so it is enabled
        // only then.
        if (chk_ShowGrid.Checked && !mode_Graphs.Checked) chk_AngledGrid.Enabled = true; else chk_AngledGrid.Enabled = false;
        this.Invalidate();
    }

    void chk_ShowConnectors_Click(object sender, System.EventArgs arg)
    {
        this.Invalidate();
    }

    void chk_AngledGrid_Click(object sender, System.EventArgs arg)
    {
        this.Invalidate();
    }

    void chk_Draw_Crosshair_Positions_Click(object sender, System.EventArgs arg)
    {
        this.Invalidate();
    }

    void chk_Draw_Bullet_Hits_Click(object sender, System.EventArgs arg)
    {
        this.Invalidate();
    }

    void chk_Draw_Target_CheckedChanged(object sender, System.EventArgs arg)
    {
        // Showing or hiding the target puts it back at the start point of every slot.
        for (int i = 0; i < number_of_weapons_in_comparison; i++)
        {
            if (weapons_comparison[i] != null)
            {
                weapons_comparison[i].Target_X = 0;
                weapons_comparison[i].Target_Y = 0;
            }
        }
        // This handler also runs on EnabledChanged. A box that is checked but disabled, as in
        // graph mode or without the image, still hides the TTK controls.
        if (chk_Draw_Target.Checked && chk_Draw_Target.Enabled)
        {
            lbl_ttk_simulation.Show(); group_target.Show();
            assign_damage = 0;
        }
        else
        {
            lbl_ttk_simulation.Hide(); group_target.Hide();
        }
        this.Invalidate();
    }

    void ConfigurationPanel()
    {
        btn_Reset = new Button();
        btn_Reset.Location = new Point(ConfigX + 5, ConfigY + 275);
        btn_Reset.Size = new System.Drawing.Size(110, 30);
        btn_Reset.Text = "Reset Burst";
        btn_Reset.Click += new System.EventHandler(this.btn_Reset_Click);
        Controls.Add(btn_Reset);

        // A check box drawn as a button, so it stays visibly pressed while Recording is on.
        btn_Record = new CheckBox();
        btn_Record.Location = new Point(ConfigX + 125, ConfigY + 275);
        btn_Record.Size = new System.Drawing.Size(110, 30);
        btn_Record.Text = "Record Pattern";
        btn_Record.Appearance = Appearance.Button;
        btn_Record.Checked = false;
        btn_Record.TextAlign = ContentAlignment.MiddleCenter;
        btn_Record.Click += new System.EventHandler(this.btn_Record_Click);
        Controls.Add(btn_Record);

        btn_Fire_Burst = new Button();
        btn_Fire_Burst.Location = new Point(ConfigX + 5, ConfigY + 310);
        btn_Fire_Burst.Size = new System.Drawing.Size(110, 30);
        btn_Fire_Burst.Text = "Fire Fixed Burst";
        btn_Fire_Burst.Click += new System.EventHandler(this.btn_Fire_Burst_Click);
        Controls.Add(btn_Fire_Burst);

        Button btn_About = new Button();
        btn_About.Location = new Point(ConfigX + 5, ConfigY + 415);
        btn_About.Size = new System.Drawing.Size(230, 30);
        btn_About.Text = "Help / About";
        btn_About.Click += new System.EventHandler(this.btn_About_Click);
        Controls.Add(btn_About);

        Button btn_Save_Defaults = new Button();
        btn_Save_Defaults.Location = new Point(ConfigX + 5, ConfigY + 380);
        btn_Save_Defaults.Size = new System.Drawing.Size(110, 30);
        btn_Save_Defaults.Text = "Save Configuration";
        btn_Save_Defaults.Click += new System.EventHandler(this.btn_Save_Defaults_Click);
        Controls.Add(btn_Save_Defaults);

        Button btn_Load_Defaults = new Button();
        btn_Load_Defaults.Location = new Point(ConfigX + 125, ConfigY + 380);
        btn_Load_Defaults.Size = new System.Drawing.Size(110, 30);
        btn_Load_Defaults.Text = "Load Configuration";
        btn_Load_Defaults.Click += new System.EventHandler(this.btn_Load_Defaults_Click);
        Controls.Add(btn_Load_Defaults);        

        Label lbl_config = AddLabel(ConfigX + 50, ConfigY - 10, 141, 30, "Configuration", new Font(Control.DefaultFont.FontFamily, 16));
        Label lbl_controls = AddLabel(ConfigX + 70, ConfigY + 240, 95, 30, "Controls", new Font(Control.DefaultFont.FontFamily, 16));
        lbl_session_stats = AddLabel(ConfigX - 218, ConfigY - 10, 208, 30, "Firing Session Stats", new Font(Control.DefaultFont.FontFamily, 16));
        Label lbl_weapon_stats = AddLabel(ConfigX + 50, ConfigY + 455, 150, 30, "Weapon Stats", new Font(Control.DefaultFont.FontFamily, 16));
        Label lbl_Attachments = AddLabel(ConfigX + 50, ConfigY + 770, 180, 30, "Attachments", new Font(Control.DefaultFont.FontFamily, 16));
        Label lbl_optic = AddLabel(ConfigX + 90, ConfigY + 920, 150, 30, "Optic", new Font(Control.DefaultFont.FontFamily, 12));
        lbl_stance = AddLabel(ConfigX - 160, ConfigY + 275, 80, 30, "Stance", new Font(Control.DefaultFont.FontFamily, 16));
        Label lbl_weapon = AddLabel(ConfigX + 300, ConfigY + 120, 150, 30, "Weapon", new Font(Control.DefaultFont.FontFamily, 16));

        Label mode_lbl = AddLabel(ConfigX + 270, ConfigY - 10, 200, 30, "Program Mode", new Font(Control.DefaultFont.FontFamily, 16));
        lbl_bullets_to_kill = AddLabel(ConfigX - 185, ConfigY + 435, 140, 30, "Bullets to Kill", new Font(Control.DefaultFont.FontFamily, 16));
        lbl_ttk_simulation = AddLabel(ConfigX - 195, ConfigY + 700, 160, 30, "TTK Simulation", new Font(Control.DefaultFont.FontFamily, 16));

        chk_ShowCoF = new CheckBox();
        chk_ShowCoF.Location = new Point(ConfigX + 5, ConfigY + 20);
        chk_ShowCoF.Text = "Show Cone of Fire";
        chk_ShowCoF.Size = new System.Drawing.Size(120, 30);
        chk_ShowCoF.Click += new System.EventHandler(this.chk_ShowCoF_Click);
        Controls.Add(chk_ShowCoF);

        chk_ShowTolerance = new CheckBox();
        chk_ShowTolerance.Location = new Point(ConfigX + 5, ConfigY + 50);
        chk_ShowTolerance.Text = "Show Horizontal Recoil Tolerance";
        chk_ShowTolerance.Size = new System.Drawing.Size(200, 30);
        chk_ShowTolerance.Click += new System.EventHandler(this.chk_ShowTolerance_Click);
        Controls.Add(chk_ShowTolerance);

        chk_ShowRecoilPattern = new CheckBox();
        chk_ShowRecoilPattern.Location = new Point(ConfigX + 5, ConfigY + 80);
        chk_ShowRecoilPattern.Text = "Show Recoil Pattern";
        chk_ShowRecoilPattern.Size = new System.Drawing.Size(125, 30);
        chk_ShowRecoilPattern.Click += new System.EventHandler(this.chk_ShowRecoilPattern_Click);
        Controls.Add(chk_ShowRecoilPattern);

        chk_ShowConnectors = new CheckBox();
        chk_ShowConnectors.Location = new Point(ConfigX + 5, ConfigY + 110);
        chk_ShowConnectors.Text = "Show Connectors";
        chk_ShowConnectors.Size = new System.Drawing.Size(110, 30);
        chk_ShowConnectors.Click += new System.EventHandler(this.chk_ShowConnectors_Click);
        Controls.Add(chk_ShowConnectors);

        chk_ShowGrid = new CheckBox();
        chk_ShowGrid.Location = new Point(ConfigX + 5, ConfigY + 140);
        chk_ShowGrid.Text = "Show Grid";
        chk_ShowGrid.Size = new System.Drawing.Size(100, 30);
        chk_ShowGrid.Click += new System.EventHandler(this.chk_ShowGrid_Click);
        Controls.Add(chk_ShowGrid);

        chk_AngledGrid = new CheckBox();
        chk_AngledGrid.Location = new Point(ConfigX + 135, ConfigY + 140);
        chk_AngledGrid.Text = "Angled Grid";
        chk_AngledGrid.Size = new System.Drawing.Size(100, 30);
        chk_AngledGrid.Enabled = true;
        chk_AngledGrid.Click += new System.EventHandler(this.chk_AngledGrid_Click);
        Controls.Add(chk_AngledGrid);

        chk_Ignore_Vertical_Recoil = new CheckBox();
        chk_Ignore_Vertical_Recoil.Location = new Point(ConfigX + 5, ConfigY + 170);
        chk_Ignore_Vertical_Recoil.Text = "Ignore Vertical Recoil";
        chk_Ignore_Vertical_Recoil.Size = new System.Drawing.Size(200, 30);
        chk_Ignore_Vertical_Recoil.CheckedChanged += new System.EventHandler(CheckAttachments);
        Controls.Add(chk_Ignore_Vertical_Recoil);

        tb_weapon_stats = new TextBox();
        tb_weapon_stats.Location = new Point(ConfigX, ConfigY + 485);
        tb_weapon_stats.Size = new System.Drawing.Size(240, 280);
        tb_weapon_stats.ScrollBars = ScrollBars.Vertical;
        tb_weapon_stats.Multiline = true;
        tb_weapon_stats.ReadOnly = true;
        Controls.Add(tb_weapon_stats);

        // Items are added in the sorted order of weapons, so SelectedIndex indexes weapons
        // directly. The handler is attached after filling, and the first selection is made later
        // with SetSelected.
        lb_weapons = new ListBox();
        lb_weapons.Location = new Point(Width - 200, 160);
        lb_weapons.Size = new System.Drawing.Size(200, 855);
        Controls.Add(lb_weapons);
        lb_weapons.BeginUpdate();
        for (int i = 0; i < number_of_weapons; i++) lb_weapons.Items.Add(weapons[i].Type + "   " + weapons[i].Weapon_Name);
        lb_weapons.EndUpdate();
        lb_weapons.SelectedIndexChanged += new System.EventHandler(this.lb_weapons_SelectedIndexChanged);

        chk_Draw_Crosshair_Positions = new CheckBox();
        chk_Draw_Crosshair_Positions.Location = new Point(ConfigX + 5, ConfigY + 200);
        chk_Draw_Crosshair_Positions.Text = "Show Crosshair Positions";
        chk_Draw_Crosshair_Positions.Size = new System.Drawing.Size(200, 30);
        // Wired to the bullet-hits handler. Both handlers only repaint, so either serves.
        chk_Draw_Crosshair_Positions.Click += new System.EventHandler(this.chk_Draw_Bullet_Hits_Click);
        Controls.Add(chk_Draw_Crosshair_Positions);

        chk_Draw_Bullet_Hits = new CheckBox();
        chk_Draw_Bullet_Hits.Location = new Point(ConfigX + 135, ConfigY + 20);
        chk_Draw_Bullet_Hits.Text = "Draw Bullet Hits";
        chk_Draw_Bullet_Hits.Size = new System.Drawing.Size(105, 30);
        chk_Draw_Bullet_Hits.Click += new System.EventHandler(this.chk_Draw_Bullet_Hits_Click);
        Controls.Add(chk_Draw_Bullet_Hits);

        chk_Draw_Target = new CheckBox();
        chk_Draw_Target.Location = new Point(ConfigX + 135, ConfigY + 80);
        chk_Draw_Target.Text = "Draw Target";
        chk_Draw_Target.Size = new System.Drawing.Size(100, 30);
        chk_Draw_Target.CheckedChanged += new System.EventHandler(this.chk_Draw_Target_CheckedChanged);
        // Also wired to EnabledChanged so that disabling the box hides the target controls, as in
        // the constructor's missing-image case.
        chk_Draw_Target.EnabledChanged += new System.EventHandler(this.chk_Draw_Target_CheckedChanged);
        Controls.Add(chk_Draw_Target);

        tb_Burst_Length = new TextBox();
        tb_Burst_Length.Size = new System.Drawing.Size(110, 30);
        tb_Burst_Length.Multiline = true;
        tb_Burst_Length.Location = new Point(ConfigX + 125, ConfigY + 310);
        tb_Burst_Length.Text = "10";
        Controls.Add(tb_Burst_Length);

        burst_stats = new TextBox();
        burst_stats.Size = new System.Drawing.Size(209, 250);
        burst_stats.Multiline = true;
        burst_stats.Location = new Point(ConfigX - 218, ConfigY + 20);
        burst_stats.ReadOnly = true;
        Controls.Add(burst_stats);

        Button btn_Add_Comparison = new Button();
        btn_Add_Comparison.Location = new Point(ConfigX + 5, ConfigY + 345);
        btn_Add_Comparison.Size = new System.Drawing.Size(110, 30);
        btn_Add_Comparison.Text = "Add to comparison";
        btn_Add_Comparison.Click += new System.EventHandler(this.btn_Add_Comparison_Click);
        Controls.Add(btn_Add_Comparison);

        Button btn_Reset_Comparison = new Button();
        btn_Reset_Comparison.Location = new Point(ConfigX + 125, ConfigY + 345);
        btn_Reset_Comparison.Size = new System.Drawing.Size(110, 30);
        btn_Reset_Comparison.Text = "Reset comparison";
        btn_Reset_Comparison.Click += new System.EventHandler(this.btn_Reset_Comparison_Click);
        Controls.Add(btn_Reset_Comparison);

        #region theoretical damage

        // Group for the bullets-to-kill table. Its inputs all raise
        // tb_damage_multiplier_TextChanged, which rebuilds the table through WriteWeaponStats.
        group_thresholds = new GroupBox();
        group_thresholds.Location = new Point(ConfigX - 218, ConfigY + 465);
        group_thresholds.Size = new System.Drawing.Size(209, 230);
        Controls.Add(group_thresholds);

        btn_show_help = new Button();
        btn_show_help.Size = new System.Drawing.Size(90, 40);
        btn_show_help.Location = new Point(109, 180);
        btn_show_help.Click += new System.EventHandler(btn_show_help_Click);
        btn_show_help.Text = "Legend";
        group_thresholds.Controls.Add(btn_show_help);

        tb_bonus_headshots = new TextBox();
        tb_bonus_headshots.Location = new Point(10, 200);
        tb_bonus_headshots.Size = new System.Drawing.Size(90, 30);
        tb_bonus_headshots.Text = "0";
        tb_bonus_headshots.TextChanged += new System.EventHandler(this.tb_damage_multiplier_TextChanged);
        group_thresholds.Controls.Add(tb_bonus_headshots);
        AddLabel(10, 180, 100, 20, "Bonus Headshots", DefaultFont, group_thresholds);

        tb_thresholds = new TextBox();
        tb_thresholds.Location = new Point(5, 60);
        tb_thresholds.Size = new System.Drawing.Size(199, 110);
        tb_thresholds.Multiline = true;
        tb_thresholds.ReadOnly = true;
        tb_thresholds.ScrollBars = ScrollBars.Vertical;
        group_thresholds.Controls.Add(tb_thresholds);

        tb_target_health = new TextBox();
        tb_target_health.Location = new Point(10, 30);
        tb_target_health.Size = new System.Drawing.Size(90, 30);
        tb_target_health.Text = "1000";
        tb_target_health.TextChanged += new System.EventHandler(this.tb_damage_multiplier_TextChanged);
        // The health box has two handlers: one recomputes the threshold table, the other resets
        // target_health for the TTK simulation.
        tb_target_health.TextChanged += new System.EventHandler(tb_target_health_TextChanged);
        group_thresholds.Controls.Add(tb_target_health);

        tb_damage_multiplier = new TextBox();
        tb_damage_multiplier.Location = new Point(110, 30);
        tb_damage_multiplier.Size = new System.Drawing.Size(90, 30);
        // Uses a decimal comma to match the de-DE culture set in the constructor.
        tb_damage_multiplier.Text = "1,0";
        tb_damage_multiplier.TextChanged += new System.EventHandler(this.tb_damage_multiplier_TextChanged);
        group_thresholds.Controls.Add(tb_damage_multiplier);

        AddLabel(110, 10, 90, 20, "Damage Mult.", DefaultFont, group_thresholds);
        AddLabel(10, 10, 90, 20, "Target Health", DefaultFont, group_thresholds);

        #endregion

        #region target

        group_target = new GroupBox();
        group_target.Location = new Point(ConfigX - 218, ConfigY + 730);
        group_target.Size = new System.Drawing.Size(209, 250);
        Controls.Add(group_target);

        tb_target = new TextBox();
        tb_target.Size = new System.Drawing.Size(199, 100);
        tb_target.Location = new Point(5, 10);
        tb_target.ReadOnly = true;
        tb_target.Multiline = true;
        group_target.Controls.Add(tb_target);

        tb_pause = new TextBox();
        tb_pause.Location = new Point(5, 120);
        tb_pause.Size = new System.Drawing.Size(95, 30);
        tb_pause.ReadOnly = true;
        // Filled by UpdateBurstStats with a suggested pause. The button beside it adds that pause
        // to time_elapsed and resets slot 0's CoF.
        group_target.Controls.Add(tb_pause);

        Button btn_pause = new Button();
        btn_pause.Text = "Reset CoF";
        btn_pause.Size = new System.Drawing.Size(100, 30);
        btn_pause.Location = new Point(105, 115);
        btn_pause.Click += new System.EventHandler(btn_pause_Click);
        group_target.Controls.Add(btn_pause);

        AddLabel(40, 150, 140, 30, "Assign Damage", new Font(Control.DefaultFont.FontFamily, 12), group_target);

        btn_headshot = new Button();
        btn_headshot.Location = new Point(5, 180);
        btn_headshot.Size = new System.Drawing.Size(95, 30);
        btn_headshot.Text = "Head";
        btn_headshot.Click += new System.EventHandler(this.btn_headshot_Click);
        group_target.Controls.Add(btn_headshot);

        btn_bodyshot = new Button();
        btn_bodyshot.Location = new Point(110, 180);
        btn_bodyshot.Size = new System.Drawing.Size(95, 30);
        btn_bodyshot.Text = "Body";
        btn_bodyshot.Click += new System.EventHandler(this.btn_bodyshot_Click);
        group_target.Controls.Add(btn_bodyshot);

        btn_legshot = new Button();
        btn_legshot.Location = new Point(5, 215);
        btn_legshot.Size = new System.Drawing.Size(95, 30);
        btn_legshot.Text = "Legs";
        btn_legshot.Click += new System.EventHandler(this.btn_legshot_Click);
        group_target.Controls.Add(btn_legshot);

        Button btn_reset_damage = new Button();
        btn_reset_damage.Location = new Point(110, 215);
        btn_reset_damage.Size = new System.Drawing.Size(95, 30);
        btn_reset_damage.Text = "Reset";
        btn_reset_damage.Click += new System.EventHandler(this.btn_reset_damage_Click);
        group_target.Controls.Add(btn_reset_damage);

        // The target group starts hidden until Draw Target is checked.
        lbl_ttk_simulation.Hide(); group_target.Hide();

        #endregion

        // CreateCheckBox wires both CheckAttachments and btn_Reset_Click, so any attachment change
        // re-derives slot 0 and also clears the burst.
        chk_FG = CreateCheckBox("Forward Grip", ConfigX + 80, ConfigY + 800);
        chk_AFG = CreateCheckBox("Advanced", ConfigX, ConfigY + 800);
        chk_LS = CreateCheckBox("Laser Sight", ConfigX + 80, ConfigY + 820);
        chk_ALS = CreateCheckBox("Advanced", ConfigX, ConfigY + 820);
        chk_ExMags = CreateCheckBox("Extended Magazine", ConfigX, ConfigY + 840);
        chk_ExMags.Size = new System.Drawing.Size(150, 30);
        // Soft Point and Slug share a position, and so do High Velocity and Smart Choke. The
        // selection handler shows the shotgun pair or the ammo pair, never both.
        chk_SPA = CreateCheckBox("Soft Point Ammo", ConfigX + 130, ConfigY + 865);
        chk_SPA.Size = new System.Drawing.Size(150, 30);
        chk_HVA = CreateCheckBox("High Velocity Ammo", ConfigX, ConfigY + 865);
        chk_HVA.Size = new System.Drawing.Size(150, 30);
        chk_Slugs = CreateCheckBox("Slug Ammunition", ConfigX, ConfigY + 865);
        chk_Slugs.Size = new System.Drawing.Size(120, 30);
        chk_SmartChoke = CreateCheckBox("Smart Choke", ConfigX + 130, ConfigY + 865);
        chk_SmartChoke.Size = new System.Drawing.Size(120, 30);
        chk_Compensator = CreateCheckBox("Compensator", ConfigX, ConfigY + 890);
        chk_Suppressor = CreateCheckBox("Suppressor", ConfigX + 130, ConfigY + 890);

        // Checking Optic_1x raises Optic_CheckedChanged and CalculatePixels, which is why
        // rb_ADSing has to exist already.
        Optic_1x = CreateRadioButton("1x", ConfigX, ConfigY + 950);
        Optic_2x = CreateRadioButton("2x", ConfigX + 40, ConfigY + 950);
        Optic_3_4x = CreateRadioButtonW("3.4x", ConfigX + 80, ConfigY + 950);
        Optic_4x = CreateRadioButton("4x", ConfigX + 125, ConfigY + 950);
        Optic_6x = CreateRadioButton("6x", ConfigX + 165, ConfigY + 950);
        Optic_7x = CreateRadioButtonW("7x", ConfigX, ConfigY + 975);
        Optic_8x = CreateRadioButtonW("8x", ConfigX + 45, ConfigY + 975);
        Optic_10x = CreateRadioButtonW("10x", ConfigX + 90, ConfigY + 975);
        Optic_12x = CreateRadioButtonW("12x", ConfigX + 135, ConfigY + 975);
        Optic_1x.Checked = true;

        // Selecting the first entry raises lb_weapons_SelectedIndexChanged. Every control that
        // handler and its callees touch must already exist at this point.
        lb_weapons.SetSelected(0, true);

        // groupbox 

        group_Stand_Crouch = new GroupBox();
        // The stance groups are built after the first weapon selection. That path reads only
        // rb_ADSing, which is already created.
        group_Stand_Crouch.Location = new Point(ConfigX - 218, ConfigY + 300);
        group_Stand_Crouch.Size = new System.Drawing.Size(208, 50);

        rb_Standing = new RadioButton();
        rb_Standing.Location = new System.Drawing.Point(10, 12);
        rb_Standing.Size = new System.Drawing.Size(80, 30);
        rb_Standing.Text = "Standing";
        group_Stand_Crouch.Controls.Add(rb_Standing);

        rb_Crouching = new RadioButton();
        rb_Crouching.Location = new System.Drawing.Point(100, 12);
        rb_Crouching.Size = new System.Drawing.Size(80, 30);
        rb_Crouching.Text = "Crouching";
        group_Stand_Crouch.Controls.Add(rb_Crouching);
        // Checked is set before the handler is attached, so this raises no event. One handler per
        // pair is enough, because checking Crouching unchecks Standing and raises rb_Standing's
        // CheckedChanged too.
        rb_Standing.Checked = true;
        rb_Standing.CheckedChanged += new System.EventHandler(Rb_Moving_CheckedChanged);
        Controls.Add(group_Stand_Crouch);

        // groupbox 2

        group_Still_Moving = new GroupBox();
        group_Still_Moving.Location = new Point(ConfigX - 218, ConfigY + 340);
        group_Still_Moving.Size = new System.Drawing.Size(208, 50);

        rb_Still = new RadioButton();
        rb_Still.Location = new System.Drawing.Point(10, 12);
        rb_Still.Size = new System.Drawing.Size(80, 30);
        rb_Still.Text = "Still";
        group_Still_Moving.Controls.Add(rb_Still);

        rb_Moving = new RadioButton();
        rb_Moving.Location = new System.Drawing.Point(100, 12);
        rb_Moving.Size = new System.Drawing.Size(80, 30);
        rb_Moving.Text = "Moving";
        group_Still_Moving.Controls.Add(rb_Moving);
        rb_Still.Checked = true;
        // As with Standing/Crouching, checking either radio changes rb_Moving, so its single
        // handler covers both.
        rb_Moving.CheckedChanged += new System.EventHandler(Rb_Moving_CheckedChanged);
        Controls.Add(group_Still_Moving);

        // groupbox 3

        group_ADSing = new GroupBox();
        group_ADSing.Location = new Point(ConfigX - 218, ConfigY + 380);
        group_ADSing.Size = new System.Drawing.Size(208, 50);

        group_ADSing.Controls.Add(rb_ADSing);

        rb_HipFiring = new RadioButton();
        rb_HipFiring.Location = new System.Drawing.Point(100, 12);
        rb_HipFiring.Size = new System.Drawing.Size(80, 30);
        rb_HipFiring.Text = "Hip firing";
        group_ADSing.Controls.Add(rb_HipFiring);
        // rb_ADSing was never checked, so making Hip firing the default raises no ADS handlers.
        rb_HipFiring.Checked = true;
        Controls.Add(group_ADSing);

        //checkboxes (mode)
        GroupBox group_mode = new GroupBox();
        group_mode.Location = new Point(ConfigX + 250, ConfigY + 20);
        group_mode.Size = new Size(200, 90);

        // Neither mode radio is checked here. LoadDefaults checks one from settings.ini, and that
        // raises the handler that sets up the panel.
        mode_Graphs = new RadioButton();
        mode_Graphs.Text = "Graphs";
        mode_Graphs.Font = new Font(Control.DefaultFont.FontFamily, 14);
        mode_Graphs.Size = new System.Drawing.Size(150, 30);
        mode_Graphs.Location = new Point(30, 10);
        mode_Graphs.CheckedChanged += new EventHandler(mode_Graphs_CheckedChanged);
        group_mode.Controls.Add(mode_Graphs);

        mode_Simulation = new RadioButton();
        mode_Simulation.Text = "Simulation";
        mode_Simulation.Font = new Font(Control.DefaultFont.FontFamily, 14);
        mode_Simulation.Size = new System.Drawing.Size(150, 30);
        mode_Simulation.Location = new Point(30, 50);
        mode_Simulation.CheckedChanged += new EventHandler(mode_Simulation_CheckedChanged);
        group_mode.Controls.Add(mode_Simulation);

        Controls.Add(group_mode);
    }

    void btn_legshot_Click(object sender, EventArgs e)
    {
        // A hit can be assigned only while fewer hits have been assigned than pellets fired. Body
        // and leg hits also need a number in the damage multiplier box.
        if (weapons_comparison[0].ShotNumber * weapons_comparison[0].Pellets - assign_damage > 0 && double.TryParse(tb_damage_multiplier.Text, out _)) 
        {
            legshots++;
            assign_damage++;
            // A leg hit deals 0.9 × multiplier × damage at distance, rounded. With damage 143 and
            // multiplier 1 that is 128.7, which becomes 129.
            target_health -= Convert.ToInt32(0.9 * Convert.ToDouble(tb_damage_multiplier.Text) * CalculateDamage(weapons_comparison[0], distance));
            this.Invalidate();
        }
    }
    void btn_bodyshot_Click(object sender, EventArgs e)
    {
        // The same hit cap as the leg button applies. A body hit deals multiplier × damage at
        // distance.
        if (weapons_comparison[0].ShotNumber * weapons_comparison[0].Pellets - assign_damage > 0 && double.TryParse(tb_damage_multiplier.Text, out _))
        {
            bodyshots++;
            assign_damage++;
            target_health -= Convert.ToInt32(Convert.ToDouble(tb_damage_multiplier.Text) * CalculateDamage(weapons_comparison[0], distance));
            this.Invalidate();
        }
    }

    void btn_pause_Click(object sender, EventArgs e)
    {
        // Adds the suggested pause shown in tb_pause and drops slot 0's CoF back to its minimum
        // for the current stance, like a recovery. The text was produced by Convert.ToString under
        // the same culture, so it parses back.
        time_elapsed += (float)Convert.ToDouble(tb_pause.Text);
        weapons_comparison[0].CurrentCoF = weapons_comparison[0].GetCurrentMinimumCoF(rb_ADSing.Checked, rb_Standing.Checked, rb_Still.Checked);
        this.Invalidate();
    }

    void tb_target_health_TextChanged(object sender, EventArgs e)
    {
        // Keeps the last valid health if the new text is not an integer.
        if (int.TryParse(tb_target_health.Text, out int health)) target_health = health;
        this.Invalidate();
    }
    void btn_reset_damage_Click(object sender, EventArgs e)
    {
        // Clears only the assigned hits and target health. The fired burst and time_elapsed stay.
        headshots = 0; bodyshots = 0; legshots = 0; assign_damage = 0; if (int.TryParse(tb_target_health.Text, out int health)) target_health = health;
        this.Invalidate();
    }
    void btn_headshot_Click(object sender, EventArgs e)
    {
        // A headshot deals (Headshot_Damage_Multiplier + 1) × damage at distance. With multiplier
        // 1 and 143 damage that is 286. It does not use the damage multiplier box.
        if (weapons_comparison[0].ShotNumber * weapons_comparison[0].Pellets - assign_damage > 0)
        {
            headshots++;
            assign_damage++;
            target_health -= Convert.ToInt32((weapons_comparison[0].Headshot_Damage_Multiplier + 1) * CalculateDamage(weapons_comparison[0], distance));
            this.Invalidate();
        }
    }
    void btn_show_help_Click(object sender, EventArgs e)
    {
        show_help = !show_help; this.Invalidate();
    }

    private void tb_damage_multiplier_TextChanged(object sender, EventArgs e)
    {
        WriteWeaponStats();
    }

    private void mode_Simulation_CheckedChanged(object sender, EventArgs e)
    {
        if (mode_Simulation.Checked)
        {
            // Turns back on all simulation-only controls. Angled Grid follows the grid box, as in
            // chk_ShowGrid_Click.
            chk_Draw_Bullet_Hits.Enabled = true; chk_Draw_Crosshair_Positions.Enabled = true; chk_Draw_Target.Enabled = true; chk_Ignore_Vertical_Recoil.Enabled = true; chk_ShowConnectors.Enabled = true; chk_ShowRecoilPattern.Enabled = true; chk_ShowTolerance.Enabled = true; chk_ShowCoF.Enabled = true;
            if (chk_ShowGrid.Checked) chk_AngledGrid.Enabled = true;
            lbl_session_stats.Show(); burst_stats.Show(); lbl_bullets_to_kill.Show(); group_thresholds.Show(); tb_thresholds.Show(); lbl_stance.Show(); group_Still_Moving.Show(); group_ADSing.Show(); group_Stand_Crouch.Show();
            btn_Fire_Burst.Enabled = true; btn_Reset.Enabled = true; btn_Record.Enabled = true; tb_Burst_Length.Enabled = true;
        }
        this.Invalidate();
    }

    private void mode_Graphs_CheckedChanged(object sender, EventArgs e)
    {
        if (mode_Graphs.Checked)
        {
            // Graph mode disables or hides every control that only affects the simulation drawing
            // or burst.
            chk_Draw_Bullet_Hits.Enabled = false; chk_Draw_Crosshair_Positions.Enabled = false; chk_Draw_Target.Enabled = false; chk_Ignore_Vertical_Recoil.Enabled = false; chk_ShowConnectors.Enabled = false; chk_ShowRecoilPattern.Enabled = false; chk_ShowTolerance.Enabled = false; chk_ShowCoF.Enabled = false;
            chk_AngledGrid.Enabled = false;
            lbl_bullets_to_kill.Hide(); group_thresholds.Hide();
            lbl_session_stats.Hide(); burst_stats.Hide(); tb_thresholds.Hide(); lbl_stance.Hide(); group_Still_Moving.Hide(); group_ADSing.Hide (); group_Stand_Crouch.Hide();
            btn_Fire_Burst.Enabled = false; btn_Reset.Enabled = false; btn_Record.Enabled = false; tb_Burst_Length.Enabled = false;
        }
        this.Invalidate();
    }

    private void Rb_Moving_CheckedChanged(object sender, EventArgs e)
    {
        UpdateBurstStats();
    }

    void UpdateBurstStats()
    {
        // Rebuilt from scratch on every call. OnPaint calls it each repaint, so the text tracks
        // every shot.
        burst_stats.Text = null;
        if (rb_ADSing.Checked) burst_stats.AppendText("Aiming Down Sights"); else burst_stats.AppendText("Hip firing");
        if (rb_Standing.Checked) burst_stats.AppendText(" while standing "); else burst_stats.AppendText (" while crouching ");
        if (rb_Moving.Checked) burst_stats.AppendText ("moving.\n"); else burst_stats.AppendText ("still.\n");
        if (rb_ADSing.Checked) burst_stats.AppendText ("ADS Magnification: " + ADS_Magnification + "x\n");
        burst_stats.AppendText ("Screen Zoom: " + Zoom + "x\n");
        burst_stats.AppendText ("Current Cone of Fire: " + weapons_comparison[0].GetCurrentCoF(rb_ADSing.Checked, rb_Standing.Checked, rb_Still.Checked) + " degrees\n");
        burst_stats.AppendText ("\n");
        burst_stats.AppendText ("### CONTROLS ###\n");
        burst_stats.AppendText ("Left Mouse Button to fire.\n");
        burst_stats.AppendText ("Right Mouse Button to ADS.\n");
        burst_stats.AppendText ("Middle Mouse Button - hold and drag to move recoil pattern.\n");
        burst_stats.AppendText ("Mouse wheel to change zoom.");
        if (chk_ShowGrid.Checked)
        {
            burst_stats.AppendText("\n");
            burst_stats.AppendText("\n");
            burst_stats.AppendText("Grid enabled.\n");
            burst_stats.AppendText("1 notch = 1 degree");
        }
        if (Recording)
        {
            burst_stats.AppendText("\n");
            burst_stats.AppendText("\n");
            burst_stats.AppendText("RECORD PATTERN MODE ENABLED\n");
            burst_stats.AppendText("Press A to fire a shot left\n");
            burst_stats.AppendText("Press D to fire a shot right");
        }

        if (chk_Draw_Target.Checked)
        {
            // Suggested pause: one refire interval plus the CoF above the current minimum divided
            // by 20. A 100 ms refire with CoF 3 and minimum 1 gives 0.1 + 2 / 20 = 0.2 s.
            tb_pause.Text = Convert.ToString(weapons_comparison[0].Refire_Time / 1000f + (weapons_comparison[0].CurrentCoF - weapons_comparison[0].GetCurrentMinimumCoF(rb_ADSing.Checked, rb_Standing.Checked, rb_Still.Checked)) / 20);
            tb_target.Text = "";
            tb_target.AppendText("Distance: " + distance + "m\n");
            tb_target.AppendText("Damage at distance: " + CalculateDamage(weapons_comparison[0], distance) + "\n");
            tb_target.AppendText("Time elapsed: " + time_elapsed + "s\n");
            tb_target.AppendText("Shots fired: " + (weapons_comparison[0].ShotNumber * weapons_comparison[0].Pellets) + "\n");
            // Hits still to assign: shots × pellets minus assign_damage. The assign buttons stop
            // at zero.
            tb_target.AppendText("Shots to assign: " + (weapons_comparison[0].ShotNumber * weapons_comparison[0].Pellets - assign_damage) + "\n");
            tb_target.AppendText("Remaining health: " + target_health + "\n");
            if (target_health <= 0) tb_target.AppendText("TARGET DEAD");
            btn_bodyshot.Text = "Body (" + bodyshots + ")";
            btn_headshot.Text = "Head (" + headshots + ")";
            btn_legshot.Text = "Leg (" + legshots + ")";
        }
    }

    float CalculateDamage(Weapon weapon, int distance)
    {
        // Full damage inside Maximum_Damage_Range and floor damage beyond Minimum_Damage_Range.
        // Between them the nested square roots reduce to MinDmg + (MaxDmg - MinDmg) × (MinRange -
        // d) / (MinRange - MaxRange), a straight line. For 143 at 10 m to 112 at 65 m, d = 37.5
        // gives 112 + 31 × 27.5 / 55 = 127.5.
        if (distance < weapon.Maximum_Damage_Range) return weapon.Maximum_Damage;
        else if (distance > weapon.Minimum_Damage_Range) return weapon.Minimum_Damage;
        else return (float)Math.Sqrt(Math.Sqrt((weapon.Maximum_Damage - weapon.Minimum_Damage) * (weapon.Maximum_Damage - weapon.Minimum_Damage) + (weapon.Minimum_Damage_Range - weapon.Maximum_Damage_Range) * (weapon.Minimum_Damage_Range - weapon.Maximum_Damage_Range)) * (weapon.Minimum_Damage_Range - distance) / (weapon.Minimum_Damage_Range - weapon.Maximum_Damage_Range) * Math.Sqrt((weapon.Maximum_Damage - weapon.Minimum_Damage) * (weapon.Maximum_Damage - weapon.Minimum_Damage) + (weapon.Minimum_Damage_Range - weapon.Maximum_Damage_Range) * (weapon.Minimum_Damage_Range - weapon.Maximum_Damage_Range)) * (weapon.Minimum_Damage_Range - distance) / (weapon.Minimum_Damage_Range - weapon.Maximum_Damage_Range) - (weapon.Minimum_Damage_Range - distance) * (weapon.Minimum_Damage_Range - distance)) + weapon.Minimum_Damage;
    }

    CheckBox CreateCheckBox(string title, int X, int Y)
    {
        // Every attachment box gets the same two handlers, so ticking one re-derives stats and
        // resets the burst.
        CheckBox temp = new CheckBox();
        temp.Text = title;
        temp.Location = new Point(X, Y);
        temp.CheckedChanged += new System.EventHandler(CheckAttachments);
        temp.CheckedChanged += new System.EventHandler(btn_Reset_Click);
        Controls.Add(temp);
        return temp;
    }

    Label AddLabel(int X, int Y, int W, int H, string text, Font font)
    {
        Label temp = new Label();
        temp.Location = new Point(X, Y);
        temp.Size = new System.Drawing.Size(W, H);
        temp.Text = text;
        temp.Font = font;
        Controls.Add(temp); return temp;
    }

    Label AddLabel(int X, int Y, int W, int H, string text, Font font, GroupBox groupbox)
    {
        // Same as the overload above but adds the label to a group box, so X and Y are relative to
        // that box.
        Label temp = new Label();
        temp.Location = new Point(X, Y);
        temp.Size = new System.Drawing.Size(W, H);
        temp.Text = text;
        temp.Font = font;
        groupbox.Controls.Add(temp);
        return temp;
    }

    RadioButton CreateRadioButton(string title, int X, int Y)
    {
        RadioButton temp = new RadioButton();
        temp.Text = title;
        temp.Location = new Point(X, Y);
        temp.Width = 40;
        temp.CheckedChanged += new System.EventHandler(Optic_CheckedChanged);
        Controls.Add(temp);
        return temp;
    }

    /// <summary>
    /// Same as CreateRadioButton but 45 px wide, for the longer labels.
    /// </summary>
    RadioButton CreateRadioButtonW(string title, int X, int Y)
    {
        RadioButton temp = new RadioButton();
        temp.Text = title;
        temp.Location = new Point(X, Y);
        temp.Width = 45;
        temp.CheckedChanged += new System.EventHandler(Optic_CheckedChanged);
        Controls.Add(temp);
        return temp;
    }

    void Optic_CheckedChanged(object sender, EventArgs e)
    {
        // Each checked state becomes 0 or 1, so the sum equals the magnification of the one
        // checked optic. 3.4x gives 3.4, and 1x maps to 1.35. The handler runs for the radio being
        // unchecked as well as the one being checked.
        ADS_Magnification = 1.35 * Convert.ToInt32(Optic_1x.Checked) + 2 * Convert.ToInt32(Optic_2x.Checked) + 3.4 * Convert.ToInt32(Optic_3_4x.Checked) + 4 * Convert.ToInt32(Optic_4x.Checked) + 6 * Convert.ToInt32(Optic_6x.Checked) + 7 * Convert.ToInt32(Optic_7x.Checked) + 8 * Convert.ToInt32(Optic_8x.Checked) + 10 * Convert.ToInt32(Optic_10x.Checked) + 12 * Convert.ToInt32(Optic_12x.Checked);
        CalculatePixels();
        this.Invalidate();
    }

    void CheckAttachments(Object sender, System.EventArgs arg)
    {
        #region Light kit etc
        // Advanced Forward Grip and Advanced Laser Sight need their base attachment. Unchecking
        // the base also unchecks and locks the advanced box, which raises CheckAttachments again.
        if (!chk_FG.Checked)
        {
            chk_AFG.Checked = false; chk_AFG.Enabled = false;
        }
        else chk_AFG.Enabled = true;
        if (!chk_LS.Checked) 
        {
            chk_ALS.Checked = false; chk_ALS.Enabled = false; 
        }
        else chk_ALS.Enabled = true;
        #region attachments
        // Ranges start from weapon_orig each call, so toggling never compounds. With max 10 m, min
        // 65 m and HVA checked, the ranges become 8 m and 85 m. The suppressor cuts the
        // minimum-damage range by 10 for SMGs and 20 otherwise.
        weapons_comparison[0].Maximum_Damage_Range = weapon_orig.Maximum_Damage_Range + 5 * Convert.ToInt32(chk_SPA.Checked) - 2 * Convert.ToInt32(chk_HVA.Checked) - 5 * Convert.ToInt32(chk_Suppressor.Checked);
        weapons_comparison[0].Minimum_Damage_Range = weapon_orig.Minimum_Damage_Range + 20 * Convert.ToInt32(chk_HVA.Checked) - 20 * Convert.ToInt32(chk_Suppressor.Checked) * Convert.ToInt32(weapons_comparison[0].Type != "SMG") - 10 * Convert.ToInt32(chk_Suppressor.Checked) * Convert.ToInt32(weapons_comparison[0].Type == "SMG");
        // Velocity multiplier: 1, minus 5% for Soft Point, plus 5% for High Velocity, minus the
        // suppressor penalty. A 600 m/s carbine with suppressor gives 600 × 0.65 = 390.
        weapons_comparison[0].Projectile_Velocity = Convert.ToInt32((weapon_orig.Projectile_Velocity) * (1.00f - 0.05f * Convert.ToInt32(chk_SPA.Checked) + 0.05f * Convert.ToInt32(chk_HVA.Checked) - (float)(SuppressorVelocityPenalty(weapons_comparison[0]))));
        // Hip CoF scales by 1 + 0.2 with compensator, - 0.33 with laser, and a further - 0.07 with
        // advanced laser. Laser plus advanced gives × 0.60.
        weapons_comparison[0].CoF_Crouching_Moving_HIP = weapon_orig.CoF_Crouching_Moving_HIP * (1 + 0.2 * Convert.ToInt32(chk_Compensator.Checked) - 0.33 * Convert.ToInt32(chk_LS.Checked) - 0.07 * Convert.ToInt32(chk_ALS.Checked));
        weapons_comparison[0].CoF_Crouching_Still_Hip = weapon_orig.CoF_Crouching_Still_Hip * (1 + 0.2 * Convert.ToInt32(chk_Compensator.Checked) - 0.33 * Convert.ToInt32(chk_LS.Checked) - 0.07 * Convert.ToInt32(chk_ALS.Checked));
        weapons_comparison[0].CoF_Standing_Moving_Hip = weapon_orig.CoF_Standing_Moving_Hip * (1 + 0.2 * Convert.ToInt32(chk_Compensator.Checked) - 0.33 * Convert.ToInt32(chk_LS.Checked) - 0.07 * Convert.ToInt32(chk_ALS.Checked));
        weapons_comparison[0].CoF_Standing_Still_Hip = weapon_orig.CoF_Standing_Still_Hip * (1 + 0.2 * Convert.ToInt32(chk_Compensator.Checked) - 0.33 * Convert.ToInt32(chk_LS.Checked) - 0.07 * Convert.ToInt32(chk_ALS.Checked));
        // Compensator removes 15% of vertical recoil, and Forward Grip another 15% for type
        // "Sniper Rifle" only. The listed IDs below replace this with a compensator-only factor.
        weapons_comparison[0].Vertical_Recoil = weapon_orig.Vertical_Recoil * (1 - 0.15 * Convert.ToInt32(chk_Compensator.Checked) - 0.15 * Convert.ToInt32(chk_FG.Checked) * Convert.ToInt32(weapons_comparison[0].Type == "Sniper Rifle"));
        if (weapons_comparison[0].ID == 7170) weapons_comparison[0].Vertical_Recoil = weapon_orig.Vertical_Recoil * (1 - 0.2 * Convert.ToInt32(chk_Compensator.Checked));
        if (weapons_comparison[0].ID == 7108 || weapons_comparison[0].ID == 7125) weapons_comparison[0].Vertical_Recoil = weapon_orig.Vertical_Recoil * (1 - 0.25 * Convert.ToInt32(chk_Compensator.Checked));
        // Later matches override earlier ones, so the last applicable rule sets the size. With
        // extended magazines on and no rule matching, Magazine_Size keeps its current value.
        if (chk_ExMags.Checked)
        {
            if (weapons_comparison[0].Type == "SMG" && weapons_comparison[0].ID != 27001 && weapons_comparison[0].ID != 28001 && weapons_comparison[0].ID != 29001) weapons_comparison[0].Magazine_Size = weapon_orig.Magazine_Size + 10;
            if (weapons_comparison[0].Type == "LMG" || weapons_comparison[0].ID == 803732 || weapons_comparison[0].ID == 803779 || weapons_comparison[0].ID == 7533 || weapons_comparison[0].ID == 7540) weapons_comparison[0].Magazine_Size = weapon_orig.Magazine_Size * 2;
            if (weapons_comparison[0].Type == "Shotgun" || weapons_comparison[0].ID == 7390)
            {
                if (FireMode(weapons_comparison[0].Fire_Mode) >= 0) weapons_comparison[0].Magazine_Size = weapon_orig.Magazine_Size + 4;
                if (FireMode(weapons_comparison[0].Fire_Mode) == -1) weapons_comparison[0].Magazine_Size = weapon_orig.Magazine_Size + 2; // if it's a pump-action
                if (weapons_comparison[0].ID == 75083) weapons_comparison[0].Magazine_Size = weapon_orig.Magazine_Size + 2; // Hunter
            }
            if (weapons_comparison[0].ID == 7528 || weapons_comparison[0].ID == 803756) weapons_comparison[0].Magazine_Size = weapon_orig.Magazine_Size + 3; // Plasma pistols
            if (weapons_comparison[0].Weapon_Name.Contains("Emissary")) weapons_comparison[0].Magazine_Size = weapon_orig.Magazine_Size + 5;
            if (weapons_comparison[0].ID == 7390) weapons_comparison[0].Magazine_Size = weapon_orig.Magazine_Size + 1;
        }
        else weapons_comparison[0].Magazine_Size = weapon_orig.Magazine_Size;
        // The forward-grip bonus is 25%, or 33% with Advanced, and scales horizontal recoil,
        // tolerance and both recoil angles alike.
        weapons_comparison[0].Horizontal_Recoil_Minimum = weapon_orig.Horizontal_Recoil_Minimum * (1 - FG_Recoil_Bonus(weapons_comparison[0]));
        weapons_comparison[0].Horizontal_Recoil_Maximum = weapon_orig.Horizontal_Recoil_Maximum * (1 - FG_Recoil_Bonus(weapons_comparison[0]));
        weapons_comparison[0].Horizontal_Recoil_Tolerance = weapon_orig.Horizontal_Recoil_Tolerance - weapon_orig.Horizontal_Recoil_Tolerance * FG_Recoil_Bonus(weapons_comparison[0]);
        weapons_comparison[0].Recoil_Angle_Maximum = weapon_orig.Recoil_Angle_Maximum * (1 - FG_Angle_Bonus());
        weapons_comparison[0].Recoil_Angle_Minimum = weapon_orig.Recoil_Angle_Minimum * (1 - FG_Angle_Bonus());

        // chk_Slugs is visible only for shotguns and the one ID shown in
        // lb_weapons_SelectedIndexChanged, so the slug and choke block touches only those weapons.
        if (chk_Slugs.Visible)
        {
            // Slugs reset slot 0 to one pellet with no spread and a fixed 300 m/s. Hip CoF becomes
            // 1.75 × base, replacing the laser and compensator scaling above. A damage profile is
            // chosen by FireMode, with pump-action (-1) getting the higher one.
            if (chk_Slugs.Checked)
            {
                chk_SmartChoke.Enabled = false; chk_SmartChoke.Checked = false;
                weapons_comparison[0].Pellets = 1;
                weapons_comparison[0].Pellet_Spread_ADS = 0;
                weapons_comparison[0].Pellet_Spread_HIP = 0;
                weapons_comparison[0].CoF_Crouching_Moving_HIP = weapon_orig.CoF_Crouching_Moving_HIP * 1.75;
                weapons_comparison[0].CoF_Crouching_Still_Hip = weapon_orig.CoF_Crouching_Still_Hip * 1.75;
                weapons_comparison[0].CoF_Standing_Moving_Hip = weapon_orig.CoF_Standing_Moving_Hip * 1.75;
                weapons_comparison[0].CoF_Standing_Still_Hip = weapon_orig.CoF_Standing_Still_Hip * 1.75;
                weapons_comparison[0].Projectile_Velocity = 300;
                if (FireMode(weapons_comparison[0].Fire_Mode) >= 0)
                {
                    weapons_comparison[0].Maximum_Damage = 500;
                    weapons_comparison[0].Maximum_Damage_Range = 10;
                    weapons_comparison[0].Minimum_Damage = 360;
                    weapons_comparison[0].Minimum_Damage_Range = 40;
                }
                if (FireMode(weapons_comparison[0].Fire_Mode) == -1)
                {
                    weapons_comparison[0].Maximum_Damage = 800;
                    weapons_comparison[0].Maximum_Damage_Range = 10;
                    weapons_comparison[0].Minimum_Damage = 400;
                    weapons_comparison[0].Minimum_Damage_Range = 40;
                }
            }
            else
            {
                // Unticking slugs restores pellets and damage. The ranges, velocity and CoFs above
                // were already recomputed from weapon_orig in this call.
                chk_SmartChoke.Enabled = true;
                weapons_comparison[0].Pellets = weapon_orig.Pellets; 
                weapons_comparison[0].Maximum_Damage = weapon_orig.Maximum_Damage;
                weapons_comparison[0].Minimum_Damage = weapon_orig.Minimum_Damage;
            }
            if (chk_SmartChoke.Enabled)
            {
                // Smart Choke tightens ADS pellet spread by 0.5 and widens hip spread by 0.5 from
                // the base values.
                if (chk_SmartChoke.Checked)
                {
                    weapons_comparison[0].Pellet_Spread_ADS = weapon_orig.Pellet_Spread_ADS - 0.5;
                    weapons_comparison[0].Pellet_Spread_HIP = weapon_orig.Pellet_Spread_HIP + 0.5;
                }
                else
                {
                    weapons_comparison[0].Pellet_Spread_ADS = weapon_orig.Pellet_Spread_ADS;
                    weapons_comparison[0].Pellet_Spread_HIP = weapon_orig.Pellet_Spread_HIP;
                }
            }
        }

        #endregion

        // Rebuilt from the boxes each call. An Advanced grip or laser replaces the base name
        // instead of being listed beside it.
        weapons_comparison[0].Attachments = "";
        if (chk_AFG.Checked) weapons_comparison[0].Attachments += "Advanced Forward Grip\n"; else if (chk_FG.Checked) weapons_comparison[0].Attachments += "Forward Grip\n";
        if (chk_ALS.Checked) weapons_comparison[0].Attachments += "Advanced Laser Sight\n"; else if (chk_LS.Checked) weapons_comparison[0].Attachments += "Laser Sight\n";
        if (chk_ExMags.Checked) weapons_comparison[0].Attachments += "Extended Magazine\n";
        if (chk_SPA.Checked) weapons_comparison[0].Attachments += "SPA\n";
        if (chk_HVA.Checked) weapons_comparison[0].Attachments += "HVA\n";
        if (chk_Slugs.Checked) weapons_comparison[0].Attachments += "Slug Ammunition\n";
        if (chk_SmartChoke.Checked) weapons_comparison[0].Attachments += "Smart Choke\n";
        if (chk_Suppressor.Checked) weapons_comparison[0].Attachments += "Suppressor\n";
        if (chk_Compensator.Checked) weapons_comparison[0].Attachments += "Compensator\n";

        WriteWeaponStats();
        this.Invalidate();
        #endregion
    }

    void lb_weapons_SelectedIndexChanged(Object sender, EventArgs e)
    {
        // The attachment boxes are cleared before slot 0 is replaced, so the CheckAttachments
        // calls they raise act on the previous weapon. The new slot then starts from a copy of the
        // base entry with no attachments.
        chk_Ignore_Vertical_Recoil.Checked = false;
        chk_FG.Checked = false; chk_LS.Checked = false; chk_SPA.Checked = false; chk_HVA.Checked = false; chk_Slugs.Checked = false; chk_SmartChoke.Checked = false; chk_Suppressor.Checked = false; chk_Compensator.Checked = false; Optic_1x.Checked = true; chk_ExMags.Checked = false;
        weapons_comparison[0] = new Weapon(weapons[lb_weapons.SelectedIndex]);
        weapons_comparison[0].Attachments = "";
        weapons_comparison[0].Starting_X = Width / 2;
        weapons_comparison[0].Starting_Y = Height / 2;
        // weapon_orig refers to the table entry itself. CheckAttachments only reads it, and all
        // changes go to slot 0.
        weapon_orig = weapons[lb_weapons.SelectedIndex];
        // Shotguns and the listed ID get Slug/Smart Choke and lose Soft Point/High Velocity.
        // CheckAttachments uses chk_Slugs.Visible to decide whether to run its slug and choke
        // block.
        if (weapons_comparison[0].Type == "Shotgun" || weapons_comparison[0].ID == 7390)
        {
            chk_Slugs.Show();
            chk_SmartChoke.Show();
            chk_SPA.Hide();
            chk_HVA.Hide();
        }
        else
        {
            chk_Slugs.Hide();
            chk_SmartChoke.Hide();
            chk_SPA.Show();
            chk_HVA.Show();
        }
        // Auto-fire repeats at the weapon's refire time. ParseFile sets 1000 ms when the table has
        // none, so the interval is never left blank.
        timer.Interval = weapons_comparison[0].Refire_Time;
        WriteWeaponStats();
        Reset();
        this.Invalidate(); 
    }

    double SuppressorVelocityPenalty(Weapon weapon)
    {
        if (chk_Suppressor.Checked)
        {
            // Fraction of velocity lost with the suppressor: 0.2 for SMGs, 0.35 for carbines,
            // other fixed values for the listed name and ID, and 0.4 otherwise.
            if (weapon.Type == "SMG") return 0.2;
            else if (weapon.Weapon_Name.Contains("Emissary")) return 0.12;
            else if (weapon.Type == "Carbine") return 0.35;
            else if (weapon.ID == 7301) return 0.505;
            else return 0.4;
        }
        else return 0;
    }

    double FG_Recoil_Bonus(Weapon weapon)
    {
        if (chk_FG.Checked)
        {
            // 25% with Forward Grip alone and 33% with Advanced. CheckAttachments subtracts the
            // result from 1.
            if (chk_AFG.Checked) return 0.33; else return 0.25;
        }
        else return 0;
    }

    double FG_Angle_Bonus()
    {
        if (chk_FG.Checked)
        {
            if (chk_AFG.Checked) return 0.33; else return 0.25;
        }
        else return 0;
    }

    void WriteWeaponStats()
    {
        tb_weapon_stats.Text = null;
        tb_weapon_stats.AppendText("Weapon ID: " + weapons_comparison[0].ID + "\n");
        tb_weapon_stats.AppendText("Name: " + weapons_comparison[0].Weapon_Name + "\n");
        tb_weapon_stats.AppendText("Faction: " + weapons_comparison[0].Faction + "\n");
        tb_weapon_stats.AppendText("Type: " + weapons_comparison[0].Type + "\n");
        tb_weapon_stats.AppendText("Damage: " + weapons_comparison[0].Maximum_Damage + " @ " + weapons_comparison[0].Maximum_Damage_Range + "m - " + weapons_comparison[0].Minimum_Damage + " @ " + weapons_comparison[0].Minimum_Damage_Range + "m\n");
        if (weapons_comparison[0].Pellets > 1)
        {
            if (weapons_comparison[0].Pellet_Spread_ADS == weapons_comparison[0].Pellet_Spread_HIP)
            {
                tb_weapon_stats.AppendText("Pellets: " + weapons_comparison[0].Pellets + " / Pellet Spread: " + weapons_comparison[0].Pellet_Spread_ADS + "\n");
            }
            else
            {
                tb_weapon_stats.AppendText("Pellets: " + weapons_comparison[0].Pellets + " / Pellet Spread: " + weapons_comparison[0].Pellet_Spread_ADS + " / " + weapons_comparison[0].Pellet_Spread_HIP + "\n");
            }
        }
        tb_weapon_stats.AppendText("Headshot Damage Multiplier: " + (1 + weapons_comparison[0].Headshot_Damage_Multiplier) + "x\n");
        // Fire modes containing "Action" skip the rate-of-fire line.
        if (!weapons_comparison[0].Fire_Mode.Contains("Action"))
            tb_weapon_stats.AppendText("Rate of Fire: " + weapons_comparison[0].Rate_of_Fire + "\n");
        tb_weapon_stats.AppendText("Projectile Velocity: " + weapons_comparison[0].Projectile_Velocity + " m/s \n");
        tb_weapon_stats.AppendText("Ammo: " + weapons_comparison[0].Magazine_Size + " / " + weapons_comparison[0].Ammo_Pool + " \n");
        if (weapons_comparison[0].Fire_Mode != "Pump-Action" && !weapons_comparison[0].Weapon_Name.Contains("Baron"))
            tb_weapon_stats.AppendText("Reload Time: " + weapons_comparison[0].Short_Reload / 1000 + " s / " + weapons_comparison[0].Long_Reload / 1000 + " s \n");
        tb_weapon_stats.AppendText("ADS Movement Speed Multiplier: " + weapons_comparison[0].ADS_Movement_Speed_Multiplier + "\n");
        tb_weapon_stats.AppendText("Hip Fire CoFs: " + weapons_comparison[0].CoF_Crouching_Still_Hip + " / " + weapons_comparison[0].CoF_Crouching_Moving_HIP + " / " + weapons_comparison[0].CoF_Standing_Still_Hip + " / " + weapons_comparison[0].CoF_Standing_Moving_Hip + "\n");
        tb_weapon_stats.AppendText("ADS Fire CoFs: " + weapons_comparison[0].CoF_Crouching_Still_ADS + " / " + weapons_comparison[0].CoF_Crouching_Moving_ADS + " / " + weapons_comparison[0].CoF_Standing_Still_ADS + " / " + weapons_comparison[0].CoF_Standing_Moving_ADS + "\n");
        tb_weapon_stats.AppendText("CoF Bloom: " + weapons_comparison[0].CoF_Bloom_ADS + " / " + weapons_comparison[0].CoF_Bloom_Hip + " \n");
        tb_weapon_stats.AppendText("Recoil Angle: " + weapons_comparison[0].Recoil_Angle_Minimum + " - " + weapons_comparison[0].Recoil_Angle_Maximum + "\n");
        tb_weapon_stats.AppendText("Vertical Recoil: " + weapons_comparison[0].Vertical_Recoil + "\n");
        tb_weapon_stats.AppendText("First Shot Recoil Multiplier: " + weapons_comparison[0].First_Shot_Recoil_Multiplier + "x\n");
        tb_weapon_stats.AppendText("Horizontal Recoil: " + weapons_comparison[0].Horizontal_Recoil_Minimum + " - " + weapons_comparison[0].Horizontal_Recoil_Maximum + "\n");
        tb_weapon_stats.AppendText("Horizontal Recoil Tolerance: " + weapons_comparison[0].Horizontal_Recoil_Tolerance + "\n");
        tb_weapon_stats.AppendText("Recoil Recovery Rate: " + weapons_comparison[0].Recoil_Recovery_Rate + "\n");
        tb_weapon_stats.AppendText("Fire Mode: " + weapons_comparison[0].Fire_Mode);

        // While the user types in a number box, dots are turned into the decimal comma the de-DE
        // culture parses. The caret is put back at the end, because setting Text moves it.
        if (tb_target_health.Focused) 
        {
            tb_target_health.Text = tb_target_health.Text.Replace('.', ',');
            tb_target_health.SelectionStart = tb_target_health.Text.Length;
            tb_target_health.SelectionLength = 0;
        }
        if (tb_damage_multiplier.Focused) 
        {
            tb_damage_multiplier.Text = tb_damage_multiplier.Text.Replace('.', ',');
            tb_damage_multiplier.SelectionStart = tb_damage_multiplier.Text.Length;
            tb_damage_multiplier.SelectionLength = 0;
        }

        // The table is built only when health is a non-negative number, bonus headshots a
        // non-negative integer and the multiplier positive, so Calculate_tb_thresholds never
        // divides by a zero multiplier.
        if (tb_target_health.Text != "" && tb_bonus_headshots.Text != "" && tb_damage_multiplier.Text != "")
            if (double.TryParse(tb_target_health.Text, out double health) && health >= 0 && int.TryParse(tb_bonus_headshots.Text, out int bonus_headshots) && bonus_headshots >= 0 && double.TryParse(tb_damage_multiplier.Text, out double multiplier) && multiplier > 0)
            {
                int[][] thresholds = Calculate_tb_thresholds(weapons_comparison[0], (float)Convert.ToDouble(tb_target_health.Text), (float)Convert.ToDouble(tb_damage_multiplier.Text), Convert.ToInt32(tb_bonus_headshots.Text));

                tb_thresholds.Text = null;
                tb_thresholds.AppendText("Target Effective Health: " + (float)(Convert.ToDouble(tb_target_health.Text) / Convert.ToDouble(tb_damage_multiplier.Text)) + "\n");
                if (Convert.ToInt32(tb_bonus_headshots.Text) > 0)
                {
                    if (Convert.ToInt32(tb_bonus_headshots.Text) == 1) tb_thresholds.AppendText("After 1 headshot\n");
                    else tb_thresholds.AppendText("After " + Convert.ToInt32(tb_bonus_headshots.Text) + " headshots\n");
                }
                for (int i = 0; i < thresholds.Length; i++)
                {
                    // The time per band is (ceil(BTK / Pellets) - 1) × refire, since the first
                    // shot lands at time zero. BTK 7 with one pellet at 75 ms gives 0.45 s, and
                    // BTK 10 with 6 pellets gives one refire interval.
                    if (i + 1 == thresholds.Length)
                        tb_thresholds.AppendText("BTK of " + thresholds[i][0] + " at " + thresholds[i][1] + "m+ (" + (Math.Ceiling((double)thresholds[i][0] / weapons_comparison[0].Pellets) - 1) * (weapons_comparison[0].Refire_Time / 1000f) + "s)");
                    else
                        tb_thresholds.AppendText("BTK of " + thresholds[i][0] + " from " + thresholds[i][1] + "m to " + thresholds[i][2] + "m (" + (Math.Ceiling((double)thresholds[i][0] / weapons_comparison[0].Pellets) - 1) * (weapons_comparison[0].Refire_Time / 1000f) + "s)\n");
                }

            }
    }

    void ParseFile()
    {
        StreamReader reader = null;
        if (File.Exists("Stats.csv")) reader = File.OpenText("Stats.csv");
        else { MessageBox.Show("Failed to open database file. Make sure that \"Stats.csv\" file is in application folder. Program will be closed.", "Database error"); if (System.Windows.Forms.Application.MessageLoop) System.Windows.Forms.Application.Exit(); else System.Environment.Exit(1); }

        // The first line holds only the date field. Weapon rows start on the next line.
        string line = reader.ReadLine(); // first line contains date of database update
        string[] data = line.Split(',');
        Database_Date = data[0];

        int i = 0;
        while ((line = reader.ReadLine()) != null)
        {
            // Fields are split on plain commas, so no field may contain one. Rows whose type
            // (column 3) is one of the cases below are skipped before any parsing.
            data = line.Split(',');
            switch (data[3])
            {
                case "AA MAX (Left)": continue;
                case "AA MAX (Right)": continue;
                case "AI MAX (Left)": continue;
                case "AI MAX (Right)": continue;
                case "ANT Top Turret": continue;
                case "AV MAX (Left)": continue;
                case "AV MAX (Right)": continue;
                case "Flash Primary Weapon": continue;
                case "Galaxy Left Weapon": continue;
                case "Galaxy Right Weapon": continue;
                case "Galaxy Tail Weapon": continue;
                case "Galaxy Top Weapon": continue;
                case "Harasser Top Gunner": continue;
                case "Liberator Belly Weapon": continue;
                case "Liberator Nose Cannon": continue;
                case "Liberator Tail Weapon": continue;
                case "Lightning Primary Weapon ": continue;
                case "Magrider Gunner Weapon": continue;
                case "Magrider Primary Weapon": continue;
                case "Mosquito Nose Cannon": continue;
                case "Mosquito Wing Mount": continue;
                case "Prowler Gunner Weapon": continue;
                case "Prowler Primary Weapon": continue;
                case "Reaver Nose Cannon": continue;
                case "Reaver Wing Mount": continue;
                case "Scythe Nose Cannon": continue;
                case "Scythe Wing Mount": continue;
                case "Sunderer Front Gunner": continue;
                case "Sunderer Rear Gunner": continue;
                case "Valkyrie Nose Gunner": continue;
                case "Vanguard Gunner Weapon": continue;
                case "Vanguard Primary Weapon": continue;
                case "Vehicle Abilities": continue;
                case "Heavy Gun": continue;
                default: break;
            }
            weapons[i] = new Weapon();
            weapons[i].ID = Convert.ToInt32(data[0]);
            weapons[i].Weapon_Name = data[1];
            weapons[i].Faction = data[2];
            weapons[i].Type = data[3];
            weapons[i].Maximum_Damage = Convert.ToInt32(data[4]); 
            weapons[i].Maximum_Damage_Range = Convert.ToInt32(data[5]);
            weapons[i].Minimum_Damage = Convert.ToInt32(data[6]);
            weapons[i].Minimum_Damage_Range = Convert.ToInt32(data[7]);
            weapons[i].Headshot_Damage_Multiplier = Convert.ToDouble(data[8].Replace('.', ','));
            // A blank refire time becomes 1000 ms. Rate of fire is per minute, so a 75 ms refire
            // gives 60000 / 75 = 800.
            if (data[9] != "") weapons[i].Refire_Time = Convert.ToInt32(data[9]); else weapons[i].Refire_Time = 1000; // Universal for all entries that don't have refire
            weapons[i].Rate_of_Fire = 60000 / weapons[i].Refire_Time;
            weapons[i].Pellets = Convert.ToInt32(data[10]);
            // A blank velocity becomes 1, except for the one name tested, which gets a fixed 325.
            if (data[12] != "") weapons[i].Projectile_Velocity = Convert.ToInt32(data[12]); else 
            {
                if (data[1] == "Spiker") weapons[i].Projectile_Velocity = 325; 
                else weapons[i].Projectile_Velocity = 1;
            }
            if (data[13] != "-") weapons[i].Equip_Time = Convert.ToDouble(data[13].Replace('.', ',')); else weapons[i].Equip_Time = 1;
            if (data[14] != "") weapons[i].Magazine_Size = Convert.ToInt32(data[14]); else weapons[i].Magazine_Size = 1;
            if (data[15] != "") weapons[i].Ammo_Pool = Convert.ToInt32(data[15]); else weapons[i].Ammo_Pool = 1;
            if (data[16] != "NaN") weapons[i].Long_Reload = Convert.ToInt32(data[16]); else weapons[i].Long_Reload = 1;
            if (data[17] != "") weapons[i].Short_Reload = Convert.ToInt32(data[17]); else weapons[i].Short_Reload = 1;
            // Decimal columns use dots in the file. They are turned into commas because the thread
            // culture is de-DE.
            weapons[i].ADS_Movement_Speed_Multiplier = Convert.ToDouble(data[18].Replace('.', ','));
            weapons[i].CoF_Bloom_Hip = Convert.ToDouble(data[19].Replace('.', ','));
            weapons[i].CoF_Bloom_ADS = Convert.ToDouble(data[20].Replace('.', ','));
            weapons[i].CoF_Standing_Still_Hip = Convert.ToDouble(data[21].Replace('.', ','));
            weapons[i].CoF_Crouching_Still_Hip = Convert.ToDouble(data[22].Replace('.', ','));
            weapons[i].CoF_Standing_Moving_Hip = Convert.ToDouble(data[23].Replace('.', ','));
            weapons[i].CoF_Sprint = Convert.ToDouble(data[24].Replace('.', ','));
            weapons[i].CoF_Crouching_Moving_HIP = Convert.ToDouble(data[25].Replace('.', ','));
            weapons[i].CoF_Standing_Still_ADS = Convert.ToDouble(data[26].Replace('.', ','));
            weapons[i].CoF_Crouching_Still_ADS = Convert.ToDouble(data[27].Replace('.', ','));
            weapons[i].CoF_Standing_Moving_ADS = Convert.ToDouble(data[28].Replace('.', ','));
            weapons[i].CoF_Crouching_Moving_ADS = Convert.ToDouble(data[29].Replace('.', ','));
            weapons[i].Recoil_Angle_Maximum = Convert.ToDouble(data[30].Replace('.', ','));
            weapons[i].Recoil_Angle_Minimum = Convert.ToDouble(data[31].Replace('.', ','));
            weapons[i].Vertical_Recoil = Convert.ToDouble(data[32].Replace('.', ','));
            weapons[i].Horizontal_Recoil_Maximum = Convert.ToDouble(data[33].Replace('.', ','));
            weapons[i].Horizontal_Recoil_Minimum = Convert.ToDouble(data[34].Replace('.', ','));
            weapons[i].Horizontal_Recoil_Tolerance = Convert.ToDouble(data[35].Replace('.', ','));
            weapons[i].First_Shot_Recoil_Multiplier = Convert.ToDouble(data[36].Replace('.', ','));
            weapons[i].Recoil_Recovery_Rate = Convert.ToInt32(data[37]);
            weapons[i].Fire_Mode = data[38];
            // One spread column feeds both hip and ADS pellet spread. Smart Choke later separates
            // them.
            if (data[39].Length > 0) weapons[i].Pellet_Spread_HIP = weapons[i].Pellet_Spread_ADS = Convert.ToDouble(data[39].Replace('.', ','));
            else weapons[i].Pellet_Spread_HIP = weapons[i].Pellet_Spread_ADS = 0;
            i++;
        }
        reader.Close();
        // The count is taken before trimming and sorting; both keep the same rows.
        number_of_weapons = i;
        weapons = weapons.Where(c => c != null).ToArray();
        // Sorted by Type so the list groups weapons by category. Array.Sort is not stable, so
        // order within one type can differ from the file.
        Array.Sort(weapons, delegate(Weapon x, Weapon y) { return x.Type.CompareTo(y.Type); });
    }

    int FireMode(string FM)
    {
        // Maps the fire-mode text to a code: 1 single-shot modes, 0 automatic modes and anything
        // unlisted, 2 and 3 for 2x and 3x burst modes, -1 pump action, -2 bolt action.
        // CheckAttachments uses only >= 0 and -1 to pick magazine and slug values.
        if (FM == "Semi-Auto" || FM == "Charge" || FM == "Single Shot") return 1;
        else if (FM == "Auto / Semi-Auto" || FM == "Auto" || FM == "Auto / 3x Burst / Semi-Auto" || FM == "Auto / 2x Burst / Semi-Auto" || FM == "2x Burst / Auto / Semi-Auto" || FM == "Auto / Semi-Auto / 3x Burst") return 0;
        else if (FM == "2x Burst / Semi-Auto" || FM == "Semi-Auto / 2x Burst" || FM == "Charge / 2x Burst") return 2;
        else if (FM == "Semi-Auto / 3x Burst" || FM == "3x Burst / Semi-Auto" || FM == "Semi-Auto / 3x Burst / 2x Burst") return 3;
        else if (FM == "Pump-Action") return -1;
        else if (FM == "Bolt Action") return -2;
        else return 0;
    }
}
