/*
 * Checks the weapon model directly, along with a few private calculations of the window: the cone
 * picked per stance and the bloom caps, first-shot and horizontal recoil, the 200-shot buffer,
 * damage falloff and bullets-to-kill bands, fire-mode parsing with the magazine and slug rules,
 * and database defaults. Rifle builds a weapon from known numbers so every expected value can be
 * traced by hand, while the window-based tests use the loaded database.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PS2_Weapon_Simulator;
using Xunit;

// The rules that the window's jobs rest on.
public class RuleTests
{
    /// <summary>
    /// Each stance gets its own cone (1 to 4 from the hip, 0.1 to 0.4 aiming), so a wrong pick
    /// shows. Minimum and maximum horizontal recoil are both 0.5, so every horizontal kick is
    /// exactly ±0.5, and the 0.6 tolerance is just above a single kick.
    /// </summary>
    static Weapon Rifle()
    {
        Weapon w = new Weapon();
        w.Pellets = 1;
        w.CoF_Crouching_Moving_HIP = 1; w.CoF_Crouching_Still_Hip = 2; w.CoF_Standing_Moving_Hip = 3; w.CoF_Standing_Still_Hip = 4;
        w.CoF_Crouching_Moving_ADS = 0.1; w.CoF_Crouching_Still_ADS = 0.2; w.CoF_Standing_Moving_ADS = 0.3; w.CoF_Standing_Still_ADS = 0.4;
        w.Vertical_Recoil = 0.3; w.First_Shot_Recoil_Multiplier = 2;
        w.Horizontal_Recoil_Minimum = w.Horizontal_Recoil_Maximum = 0.5; w.Horizontal_Recoil_Tolerance = 0.6;
        return w;
    }

    [Fact]
    public void Each_stance_picks_its_cone_and_bloom_is_capped_at_3_aiming_and_7_from_the_hip()
    {
        Weapon w = Rifle();
        double[] expected = { 1, 2, 3, 4, 0.1, 0.2, 0.3, 0.4 };
        for (int key = 0; key < 8; key++)
        {
            // The loop index encodes the stance as bits, 4 for aiming, 2 for standing and 1 for
            // still, so index 5 means aiming while crouching still and expects 0.2.
            bool ads = (key & 4) != 0, standing = (key & 2) != 0, still = (key & 1) != 0;
            Assert.Equal(expected[key], w.GetCurrentMinimumCoF(ads, standing, still));
            // After Init the first shot's cone is the stance minimum, since no bloom has built up
            // yet.
            w.Init();
            w.Fire(new Random(1), 1, ads, standing, still, false);
            Assert.Equal(expected[key], w.shot[0].CoF);
        }
        w.CoF_Bloom_ADS = w.CoF_Bloom_Hip = 2.5;
        w.Init();
        for (int i = 0; i < 5; i++) w.Fire(new Random(i), 1, true, true, true, false);
        Assert.Equal(3, w.GetCurrentCoF(true, true, true));
        // With 2.5 bloom while aiming from standing still, the cones run 0.4, then 0.4 + 2.5 =
        // 2.9, then 3, where the aiming cap holds.
        Assert.Equal(new[] { 0.4, 2.9, 3 }, w.shot.Take(3).Select(s => Math.Round(s.CoF, 6)));
        // Switching to the hip without Init keeps the built-up bloom, which grows until it reaches
        // the hip cap of 7.
        for (int i = 0; i < 5; i++) w.Fire(new Random(i), 1, false, true, true, false);
        Assert.Equal(7, w.CurrentCoF);
        Assert.Equal(7, w.GetCurrentCoF(false, true, true));
    }

    /// <summary>
    /// The first shot kicks 0.3 × 2 = 0.6 and later shots 0.3. Horizontal kicks alternate because,
    /// after +0.5, another +0.5 would drift to 1.0, past the 0.6 tolerance, so the next kick turns
    /// back.
    /// </summary>
    [Fact]
    public void First_shot_kicks_by_its_multiplier_and_tolerance_turns_the_drift_back()
    {
        Weapon w = Rifle();
        for (int i = 0; i < 4; i++) w.Fire(new Random(i), 1, false, true, true, false);
        Assert.Equal(new[] { -0.6, -0.3, -0.3, -0.3 }, w.shot.Take(4).Select(s => Math.Round(s.Vertical_Recoil, 6)));
        Assert.Equal(new[] { 0.5, -0.5, 0.5, -0.5 }, w.shot.Take(4).Select(s => s.Horizontal_Recoil));
        w.Init();
        // Passing 0 instead of 1 as the second argument makes the first kick -0.5, and the
        // alternation follows from there.
        for (int i = 0; i < 2; i++) w.Fire(new Random(i), 0, false, true, true, false);
        Assert.Equal(new[] { -0.5, 0.5 }, w.shot.Take(2).Select(s => s.Horizontal_Recoil));
    }

    [Fact]
    public void The_200_shot_buffer_starts_over_at_the_origin()
    {
        Weapon w = Rifle();
        for (int i = 0; i < 200; i++) w.Fire(new Random(i), 1, false, true, true, false);
        Assert.Equal(200, w.ShotNumber);
        // After 200 shots the last aim point lies about 0.6 + 198 × 0.3 = 60 above the start,
        // hence below -50.
        Assert.True(w.shot[199].Y < -50);
        // The 201st shot starts a new burst: the count is 1, the aim is back at 0, the first-shot
        // multiplier applies again and the old entries are cleared.
        w.Fire(new Random(0), 1, false, true, true, false);
        Assert.Equal(1, w.ShotNumber);
        Assert.Equal(0, w.shot[0].Y);
        Assert.Equal(-0.6, w.shot[0].Vertical_Recoil, 6);
        Assert.Null(w.shot[1]);
    }

    [Fact]
    public void Damage_is_flat_then_falls_then_flat_and_gives_the_bands()
    {
        using (MainWindow w = Window.Open())
        {
            Weapon rifle = w.Weapon();
            Func<int, float> damage = d => (float)w.Call("CalculateDamage", rifle, d);
            // Damage is 143 up to 10m, falls linearly to 125 at 65m and stays there, so at 38m it
            // is 125 + 18 × 27 / 55 ≈ 133.8.
            Assert.Equal(new float[] { 143, 143, 143 }, new[] { 0, 9, 10 }.Select(damage));
            Assert.Equal(125 + 18 * 27 / 55f, damage(38), 3);
            Assert.Equal(new float[] { 125, 125, 125 }, new[] { 65, 66, 300 }.Select(damage));

            // Each band row starts with the bullet count and the band's first and last metre. The
            // first covers 0 to 10m with 10 bullets, the last ends at 65m with 12, and each next
            // row adds one bullet and starts one metre after the previous end.
            int[][] bands = (int[][])w.Call("Calculate_tb_thresholds", rifle, 1000f, 0.5f, 1);
            Assert.Equal(new[] { 10, 0, 10, 143, 143 }, bands[0]);
            Assert.Equal(new[] { 12, 65 }, new[] { bands.Last()[0], bands.Last()[2] });
            Assert.True(bands.Zip(bands.Skip(1), (a, b) => b[0] == a[0] + 1 && b[1] == a[2] + 1).All(x => x));
        }
    }

    [Fact]
    public void Fire_mode_picks_the_magazine_and_slug_rules()
    {
        using (MainWindow w = Window.Open())
        {
            Func<string, int> mode = m => (int)w.Call("FireMode", m);
            // FireMode gives the burst size for burst modes wherever the burst appears in the
            // text, 1 for plain semi-auto, 0 for auto or unknown text, and -1 and -2 for pump and
            // bolt action.
            Assert.Equal(new[] { 1, 0, 2, 3, -1, -2, 0 }, new[] { "Semi-Auto", "Auto / Semi-Auto", "Semi-Auto / 2x Burst", "3x Burst / Semi-Auto", "Pump-Action", "Bolt Action", "Other" }.Select(mode));

            CheckBox mags = w.Get<CheckBox>("chk_ExMags"), slugs = w.Get<CheckBox>("chk_Slugs"), choke = w.Get<CheckBox>("chk_SmartChoke");
            // Extended magazines give each weapon its own size, so the size is checked weapon by
            // weapon.
            foreach (var row in new[] { Tuple.Create("Wasp SMG", 50), Tuple.Create("Anvil LMG", 200), Tuple.Create("Breacher PS", 8), Tuple.Create("Thresher AS", 10), Tuple.Create("Ranger AR", 30) })
            {
                w.Select(row.Item1);
                mags.Checked = true;
                Assert.Equal(row.Item2, w.Weapon().Magazine_Size);
            }

            w.Select("Thresher AS");
            // The smart choke sets pellet spread to 2 aiming and 3 from the hip; ticking slugs
            // then unticks and disables it.
            choke.Checked = true;
            Assert.Equal(new[] { 2.0, 3.0 }, new[] { w.Weapon().Pellet_Spread_ADS, w.Weapon().Pellet_Spread_HIP });
            slugs.Checked = true;
            Assert.False(choke.Checked || choke.Enabled);
            Assert.Contains("Damage: 500 @ 10m - 360 @ 40m\n", w.Read("tb_weapon_stats"));
            w.Select("Breacher PS");
            // On the six-pellet shotgun, slugs set one pellet and 300 m/s, and unticking them
            // brings back the 125 @ 8m - 50 @ 20m falloff and six pellets.
            slugs.Checked = true;
            Assert.Contains("Damage: 800 @ 10m - 400 @ 40m\n", w.Read("tb_weapon_stats"));
            Assert.Equal(new[] { 1, 300 }, new[] { w.Weapon().Pellets, w.Weapon().Projectile_Velocity });
            slugs.Checked = false;
            Assert.Contains("Damage: 125 @ 8m - 50 @ 20m\nPellets: 6", w.Read("tb_weapon_stats"));
            // A suppressor on that shotgun shows 3m and 0m as the range ends and 240 m/s.
            w.Get<CheckBox>("chk_Suppressor").Checked = true;
            Assert.Contains("Damage: 125 @ 3m - 50 @ 0m\n", w.Read("tb_weapon_stats"));
            Assert.Contains("Projectile Velocity: 240 m/s", w.Read("tb_weapon_stats"));

            w.Select("Wasp SMG");
            w.Get<CheckBox>("chk_Suppressor").Checked = true;
            Assert.Contains("Damage: 125 @ 3m - 100 @ 40m\n", w.Read("tb_weapon_stats"));
            Assert.Contains("Projectile Velocity: 380 m/s", w.Read("tb_weapon_stats"));
        }
    }

    [Fact]
    public void Database_fields_that_are_empty_or_marked_take_their_defaults()
    {
        using (MainWindow w = Window.Open())
        {
            // Eight weapons load, and empty or marked fields take defaults. The rates match 60000
            // divided by the refire time, rounded down: 60000 / 1000 = 60 and 60000 / 86 ≈ 697.7,
            // shown as 697.
            Weapon[] weapons = w.Get<Weapon[]>("weapons");
            Assert.Equal(8, weapons.Length);
            Weapon pump = weapons.Single(x => x.Weapon_Name == "Breacher PS"), rifle = weapons.Single(x => x.Weapon_Name == "Ranger AR");
            Assert.Equal(new[] { 1000, 60 }, new[] { pump.Refire_Time, pump.Rate_of_Fire });
            Assert.Equal(new[] { 1.0, 1, 1, 3, 3 }, new[] { pump.Equip_Time, pump.Long_Reload, pump.Short_Reload, pump.Pellet_Spread_ADS, pump.Pellet_Spread_HIP });
            Assert.Equal(new[] { 0.75, 2755, 2150, 0, 0, 0.26, -20 }, new[] { rifle.Equip_Time, rifle.Long_Reload, rifle.Short_Reload, rifle.Pellet_Spread_ADS, rifle.Pellet_Spread_HIP, rifle.Vertical_Recoil, rifle.Recoil_Angle_Minimum });
            Assert.Equal(697, rifle.Rate_of_Fire);
        }
    }
}
