/*
 * Opens the real main window with known settings and gives tests extension methods to read private
 * fields, call private handlers, pick list entries, press buttons by caption, send keys and paint
 * into a bitmap. Every test goes through Open first, so each window starts from the same settings
 * file. The assembly attribute runs tests one at a time, since they share the working folder and
 * that file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Opens the real window in the test's output folder and reaches its private members by reflection.
static class Window
{
    /// <summary>
    /// Instance members only, public or not, so private fields and handlers are reachable but
    /// static members are not.
    /// </summary>
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    public static MainWindow Open()
    {
        // Makes the test output folder the working folder, so settings.ini is written and read
        // beside the test binaries.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        // Rewrites settings.ini before each window so that a configuration saved by an earlier
        // test cannot leak into the next one.
        File.WriteAllText("settings.ini", "ShowCoF=True\nDrawBulletHits=True\nShowTolerance=True\nShowRecoilPattern=True\nDrawTarget=False\nShowConnectors=True\nShowGrid=True\nAngledGrid=True\nIgnoreVerticalRecoil=False\nDrawCrosshairPositions=True\nMode=Simulation\n");
        return new MainWindow();
    }

    public static T Get<T>(this MainWindow w, string name)
    {
        return (T)typeof(MainWindow).GetField(name, All).GetValue(w);
    }

    public static object Call(this MainWindow w, string name, params object[] args)
    {
        // Finds the method by name alone, so args must match its parameters in number and order;
        // an exception thrown inside comes back wrapped in a TargetInvocationException.
        return typeof(MainWindow).GetMethod(name, All).Invoke(w, args);
    }

    public static string Read(this MainWindow w, string name)
    {
        return w.Get<TextBox>(name).Text;
    }

    public static PS2_Weapon_Simulator.Weapon Weapon(this MainWindow w, int slot = 0)
    {
        // Slot 0 is the weapon being edited; higher slots hold comparison copies and stay null
        // until one is added.
        return w.Get<PS2_Weapon_Simulator.Weapon[]>("weapons_comparison")[slot];
    }

    public static void Select(this MainWindow w, string name)
    {
        ListBox lb = w.Get<ListBox>("lb_weapons");
        // Matches the end of the entry, after the type prefix; a name with no match gives -1,
        // which clears the selection.
        lb.SelectedIndex = lb.Items.Cast<string>().ToList().FindIndex(s => s.EndsWith(name));
    }

    public static void Press(this MainWindow w, string text)
    {
        Find(w, text).PerformClick();
    }

    /// <summary>
    /// Searches the control tree depth first and returns the first button with exactly that
    /// caption, or null if there is none.
    /// </summary>
    static Button Find(Control parent, string text)
    {
        foreach (Control c in parent.Controls)
        {
            if (c is Button && c.Text == text) return (Button)c;
            Button b = Find(c, text);
            if (b != null) return b;
        }
        return null;
    }

    public static void Key(this MainWindow w, Keys key)
    {
        // Calls the key handler directly with just the key and no modifiers.
        w.Call("MainWindow_KeyDown", w, new KeyEventArgs(key));
    }

    // Paints the window into a bitmap through its own OnPaint, as a repaint on screen does.
    public static Bitmap Painted(this MainWindow w)
    {
        Bitmap bmp = new Bitmap(w.Width, w.Height);
        // OnPaint draws into the bitmap's Graphics with the whole window as the clip rectangle,
        // and the caller must dispose of the returned bitmap.
        using (Graphics g = Graphics.FromImage(bmp)) w.Call("OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, w.Width, w.Height)));
        return bmp;
    }
}
