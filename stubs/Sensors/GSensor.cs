// Stand-in for the phone's G-sensor API (namespace Sensors). A desktop has no G-sensor, so the
// vector is read on every call from the environment variable GSENSOR, written "x,y,z" in the
// invariant culture; unset, the glass stands upright at 0,9.8,0.
using System;
using System.Globalization;

namespace Sensors
{
  public struct GVector
  {
    public double X, Y, Z;
  }

  public interface IGSensor : IDisposable
  {
    GVector GetGVector();
  }

  public static class GSensorFactory
  {
    public static IGSensor CreateGSensor()
    {
      return new EnvironmentGSensor();
    }
  }

  internal class EnvironmentGSensor : IGSensor
  {
    public GVector GetGVector()
    {
      string[] parts = (Environment.GetEnvironmentVariable("GSENSOR") ?? "0,9.8,0").Split(',');
      GVector vector = new GVector();
      vector.X = double.Parse(parts[0], CultureInfo.InvariantCulture);
      vector.Y = double.Parse(parts[1], CultureInfo.InvariantCulture);
      vector.Z = double.Parse(parts[2], CultureInfo.InvariantCulture);
      return vector;
    }

    public void Dispose()
    {
    }
  }
}
