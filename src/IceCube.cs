/*
 * Moves a rotated ice cube sprite along a sloped line and keeps it within horizontal margins.
 * update slides x at a fixed speed in the direction of the slope's sign and sets y 48 below the
 * line y = slope*x + yint. If that y falls under 65, update pins y there and recomputes x from the
 * line. draw rotates the sprite about its center by the angle given in the last update.
 */
using System;
using OpenGLES;

namespace DiamondBeer
{
  public class IceCube
  {
    private static readonly float[] textureCoords = new float[] { 0, 0, 0, 1, 1, 1, 1, 0 };
    private Vector3f location;
    private float speed, angle, width, height;
    private Texture tex;

    public IceCube(float x, float y, Texture texture, float screenX, float screenY)
    {
      location = new Vector3f(x, y, 0);
      speed = 15.1f;
      tex = texture;
      width = screenX;
      height = screenY;
    }

    public void update(float elapsed, float angle, float slope, float yint)
    {
      // A slope of zero counts as positive, so the cube then moves right.
      float direction = (slope < 0) ? -1 : 1; //works like lunar lander vector thrust

      this.angle = angle;
      location.X += speed * elapsed * direction;
      // Keeps x at least 64 units from each edge of the width passed in as screenX.
      if (location.X < 64)
      {
        location.X = 64;
      }
      else if (location.X > width - 64)
      {
        location.X = width - 64;
      }

      location.Y = slope * location.X + yint - 48;

      float oldX = location.X;
      if (location.Y < 65)
      {
        location.Y = 65;
        // Solves the line for the x where y is 65; slope 0.5, yint 0 and x 100 give y 2, so x
        // would become 226, but that jump exceeds 32 and x becomes 120 instead.
        location.X = (location.Y - yint + 48) / slope;
        if (Math.Abs(location.X - oldX) > 32)
          location.X = oldX + 20*direction;//20 pixels from center
      }

      // Clamped again because the recomputed x can leave the margins.
      if (location.X < 64)
      {
        location.X = 64;
      }
      else if (location.X > width - 64)
      {
        location.X = width - 64;
      }
    }

    public void draw()
    {
      gl.LoadIdentity();
      gl.Translatef(location.X, location.Y, 6);
      // Rotating before DrawCenteredSprite shifts by half the size makes the cube turn about its
      // own center.
      gl.Rotatef(angle, 0, 0, 1);
            
      DrawCenteredSprite(tex);
    }
    
    private void DrawCenteredSprite(Texture texture)
    {
      float[] vertices = new float[12];
      {
        int i = 0;
        vertices[i++] = 0; vertices[i++] = texture.Height; vertices[i++] = 0;
        vertices[i++] = 0; vertices[i++] = 0; vertices[i++] = 0;
        vertices[i++] = texture.Width; vertices[i++] = 0; vertices[i++] = 0;
        vertices[i++] = texture.Width; vertices[i++] = texture.Height; vertices[i++] = 0;
      }

      gl.BindTexture(gl.TEXTURE_2D, texture.Name);
      gl.Translatef(-texture.Width / 2, -texture.Height / 2, 0);

      gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, gl.REPEAT);
      gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, gl.REPEAT);

      gl.EnableClientState(gl.VERTEX_ARRAY);
      gl.EnableClientState(gl.TEXTURE_COORD_ARRAY);
      unsafe
      {
        fixed (float* texLocation = textureCoords, posLocation = vertices)
        {
          gl.VertexPointer(3, gl.FLOAT, 0, (IntPtr)posLocation);
          gl.TexCoordPointer(2, gl.FLOAT, 0, (IntPtr)texLocation);
          gl.DrawArrays(gl.TRIANGLE_FAN, 0, 4);
        }
      }
      gl.DisableClientState(gl.VERTEX_ARRAY);
      gl.DisableClientState(gl.TEXTURE_COORD_ARRAY);
      gl.Flush();
    }
  }
}
