using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiamondBeer.Tests
{
  /// <summary>
  /// Runs DiamondBeer's Program.Main on a thread of its own, as the program starts, and reaches
  /// the BeerForm that it opens. The timer is stopped so that each test moves the game on by
  /// ticks of a chosen length.
  /// </summary>
  sealed class Game : IDisposable
  {
    public static readonly string SettingsPath = Path.Combine(Path.GetDirectoryName(typeof(BeerForm).Assembly.Location), "Settings.xml");
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    private readonly Thread thread;
    private Exception failure;
    public readonly BeerForm Form;

    public Game(bool keepSettings = false)
    {
      if (!keepSettings)
        File.Delete(SettingsPath);
      Tilt(null);
      MethodInfo main = typeof(BeerForm).Assembly.GetType("DiamondBeer.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
      thread = new Thread(() =>
      {
        try { main.Invoke(null, null); }
        catch (Exception ex) { failure = ex; }
      });
      thread.IsBackground = true;
      thread.Start();
      for (int i = 0; i < 200 && (Form == null || !Form.IsHandleCreated || !Form.Visible); i++)
      {
        Thread.Sleep(50);
        if (Application.OpenForms.Count > 0)
          Form = (BeerForm)Application.OpenForms[0];
      }
      Assert.True(Form != null && Form.Visible, "BeerForm did not open");
      Do(() =>
      {
        ((System.Windows.Forms.Timer)Read(Form, "updateTimer")).Enabled = false;
        // Away from the screen's origin, so that taps show whether screen and client points differ.
        Form.Location = new Point(300, 200);
      });
    }

    /// <summary>Sets the G-sensor reading, "x,y,z"; null stands the glass upright.</summary>
    public static void Tilt(string vector)
    {
      Environment.SetEnvironmentVariable("GSENSOR", vector);
    }

    public void Do(Action action)
    {
      Form.Invoke(action);
    }

    public T Get<T>(Func<T> read)
    {
      return (T)Form.Invoke(read);
    }

    public static object Read(object target, string field)
    {
      return target.GetType().GetField(field, Private).GetValue(target);
    }

    /// <summary>Reads a field of the form on its own thread.</summary>
    public T Field<T>(string field)
    {
      return Get(() => (T)Read(Form, field));
    }

    public T Control<T>(string name) where T : Control
    {
      return Get(() => (T)Form.Controls.Find(name, true)[0]);
    }

    /// <summary>
    /// One timer tick that finds at least the given seconds gone since the last one: a few
    /// milliseconds more pass before it reads the clock.
    /// </summary>
    public void Tick(float seconds)
    {
      Do(() =>
      {
        Form.GetType().GetField("lastRender", Private).SetValue(Form, Environment.TickCount - (int)(seconds * 1000));
        Form.GetType().GetMethod("updateTimer_Tick", Private).Invoke(Form, new object[] { null, EventArgs.Empty });
      });
    }

    /// <summary>Puts the pointer on a client point and clicks the form there.</summary>
    public void Tap(int x, int y)
    {
      Do(() =>
      {
        Cursor.Position = Form.PointToScreen(new Point(x, y));
        Form.GetType().GetMethod("OnClick", Private).Invoke(Form, new object[] { EventArgs.Empty });
      });
    }

    /// <summary>
    /// Draws a frame and reads the client area back from the screen. Under Mono the X window that
    /// EGL draws into has the size of the form's Bounds, with GL's viewport at its bottom.
    /// </summary>
    public Frame Draw()
    {
      Do(() => Form.Refresh());
      Thread.Sleep(200);
      return Get(() =>
      {
        Bitmap picture = new Bitmap(Form.ClientSize.Width, Form.ClientSize.Height);
        using (Graphics graphics = Graphics.FromImage(picture))
          graphics.CopyFromScreen(Form.PointToScreen(Point.Empty), Point.Empty, picture.Size);
        return new Frame(picture, Field<Point>("screen").X, Form.Height - Form.ClientSize.Height);
      });
    }

    /// <summary>Waits for Program.Main to return, and fails with what it threw.</summary>
    public bool Ended(int milliseconds)
    {
      bool ended = thread.Join(milliseconds);
      if (failure != null)
        throw failure;
      return ended;
    }

    public void Dispose()
    {
      Tilt(null);
      if (thread.IsAlive)
      {
        Form.BeginInvoke((Action)(() => Form.Close()));
        Ended(10000);
      }
    }
  }

  /// <summary>A picture of the client area, read at points given in GL units.</summary>
  sealed class Frame
  {
    private readonly Bitmap picture;
    private readonly int unitsWide, top;

    public Frame(Bitmap picture, int unitsWide, int top)
    {
      this.picture = picture;
      this.unitsWide = unitsWide;
      this.top = top;
    }

    public Color At(float x, float y)
    {
      return picture.GetPixel((int)(x * picture.Width / unitsWide), (int)(top + (512 - y) * picture.Height / 512));
    }

    /// <summary>The flat colour of a placeholder texture.</summary>
    public static Color Art(string file)
    {
      using (Bitmap art = new Bitmap(typeof(BeerForm).Assembly.GetManifestResourceStream("DiamondBeer." + file)))
        return art.GetPixel(0, 0);
    }

    public static bool Near(Color expected, Color seen)
    {
      return Math.Abs(expected.R - seen.R) < 30 && Math.Abs(expected.G - seen.G) < 30 && Math.Abs(expected.B - seen.B) < 30;
    }
  }
}
