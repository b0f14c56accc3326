using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using OpenGLES;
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

    /// <summary>Where an ice cube or a bubble stands, in GL units.</summary>
    public static Vector3f Location(object sprite)
    {
      return (Vector3f)Read(sprite, "location");
    }

    public static AirBubble[] Bubbles(BubbleEngine engine)
    {
      return Array.FindAll((AirBubble[])Read(engine, "bubbles"), bubble => bubble != null);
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
    /// One timer tick that finds at least the given seconds gone since the last one. It gives the
    /// seconds back that the tick counted, which may be a few milliseconds more.
    /// </summary>
    public float Tick(float seconds)
    {
      int last = 0;
      Do(() =>
      {
        last = Environment.TickCount - (int)(seconds * 1000);
        Form.GetType().GetField("lastRender", Private).SetValue(Form, last);
        Form.GetType().GetMethod("updateTimer_Tick", Private).Invoke(Form, new object[] { null, EventArgs.Empty });
      });
      return (Field<int>("lastRender") - last) / 1000f;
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

    [DllImport("libGLESv1_CM.so.1")]
    private static extern void glReadPixels(int x, int y, int width, int height, int format, int type, byte[] pixels);

    /// <summary>
    /// Draws a frame with the form's own DrawGLScene and reads back what GL drew, before the swap
    /// and whatever the X server makes of it.
    /// </summary>
    public Frame Draw()
    {
      return Get(() =>
      {
        Form.GetType().GetMethod("DrawGLScene", Private).Invoke(Form, null);
        Size size = Form.ClientSize;
        byte[] pixels = new byte[size.Width * size.Height * 4];
        glReadPixels(0, 0, size.Width, size.Height, 0x1908, 0x1401, pixels); // RGBA, UNSIGNED_BYTE
        return new Frame(pixels, size, Field<Point>("screen").X);
      });
    }

    /// <summary>An X between the two that no bubble's sprite covers, to read what lies under them.</summary>
    public float ClearOfBubbles(float from, float to)
    {
      AirBubble[] bubbles = Bubbles(Field<BubbleEngine>("bubbles"));
      for (float x = from; x < to; x++)
        if (Array.TrueForAll(bubbles, bubble => Math.Abs(bubble.XLoc - x) > 6))
          return x;
      throw new InvalidOperationException("bubbles cover " + from + " to " + to);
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

  /// <summary>What GL drew, bottom row first, read at points given in GL units.</summary>
  sealed class Frame
  {
    private readonly byte[] pixels;
    private readonly Size size;
    private readonly int unitsWide;

    public Frame(byte[] pixels, Size size, int unitsWide)
    {
      this.pixels = pixels;
      this.size = size;
      this.unitsWide = unitsWide;
    }

    public Color At(float x, float y)
    {
      int i = ((int)(y * size.Height / 512) * size.Width + (int)(x * size.Width / unitsWide)) * 4;
      return Color.FromArgb(pixels[i], pixels[i + 1], pixels[i + 2]);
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
