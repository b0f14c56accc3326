// Stand-in for the phone's OpenGL ES binding (namespace OpenGLES): a 3D vector of floats.
using System;

namespace OpenGLES
{
  public struct Vector3f
  {
    public float X, Y, Z;

    public Vector3f(float x, float y, float z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    public static Vector3f operator +(Vector3f a, Vector3f b)
    {
      return new Vector3f(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    }

    public static Vector3f operator -(Vector3f a, Vector3f b)
    {
      return new Vector3f(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public static Vector3f operator *(Vector3f v, float factor)
    {
      return new Vector3f(v.X * factor, v.Y * factor, v.Z * factor);
    }

    public Vector3f CrossProduct(Vector3f v)
    {
      return new Vector3f(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
    }

    public Vector3f Normalize()
    {
      float length = (float)Math.Sqrt(X * X + Y * Y + Z * Z);
      return new Vector3f(X / length, Y / length, Z / length);
    }
  }
}
