/*
 * Animates and draws one textured bubble. The bubble drifts with a shared velocity, scaled by its
 * own factor, until its lifetime runs out. Each update call moves it, sends it back below the
 * screen once it rises past a sloped surface line, and counts down its life. draw then places a
 * texture-sized quad centered on the current position, skipping dead bubbles.
 */
using System;
using OpenGLES;

namespace DiamondBeer
{
	public class AirBubble
	{
    /// <summary>
    /// Corners of the texture listed in the same order as the quad vertices built in
    /// DrawCenteredSprite, so the texture sits upright.
    /// </summary>
    private static readonly float[] textureCoords = new float[] { 0, 0, 0, 1, 1, 1, 1, 0 }; 
    private Vector3f location;
    private Texture texture;
    private float speedFactor, originalX, liveTime;
    private bool alive;
	
		public AirBubble(float x, float y, float z, Texture tex, float speedFactor, float liveTime)
		{
			location = new Vector3f(x, y, z);
			originalX = x;
			texture = tex;
			this.speedFactor = speedFactor;
			alive = true;
      this.liveTime = liveTime;
		}
		
		/// <summary>
		/// The surface is the line y = slope*x + yint; with slope 0.2 and yint 300, a bubble at x
		/// 100 resets once its y passes 320.
		/// </summary>
		public void update(Vector3f speed, float slope, float yint, float elapsed)
		{
			location += speed*speedFactor;
			if (location.X < 1)
        location.X = 1;
			float surface = slope * location.X + yint;
			if (location.Y > surface)
      {
        // Returning to y -15 and the spawn x recycles the bubble rather than removing it, so it
        // rises again.
        location.Y = -15;
        location.X = originalX;
			}
      // The countdown is the only place alive becomes false here; a dead bubble is still moved by
      // update but no longer drawn.
      liveTime -= elapsed;
      if (liveTime < 0)
      {
        liveTime = 0;
        alive = false;
      }
		}
		
		public void draw()
		{
			if (!alive) return;
			gl.LoadIdentity();
			gl.Translatef(location.X, location.Y, location.Z);
			
			DrawCenteredSprite();
		}	
    
    private void DrawCenteredSprite()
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
      // Shifting back by half the size, after draw has translated to location, makes location the
      // quad's center instead of its lower-left corner.
      gl.Translatef(-texture.Width / 2, -texture.Height / 2, 0);

      gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, gl.REPEAT);
      gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, gl.REPEAT);

      gl.EnableClientState(gl.VERTEX_ARRAY);
      gl.EnableClientState(gl.TEXTURE_COORD_ARRAY);
      unsafe
      {
        // fixed pins both arrays so the pointers handed to OpenGL stay valid until DrawArrays has
        // read them.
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
		
    public bool Alive
    {
      get {	return alive;	}
      set	{	alive = value;	}
    }
    
    public float XLoc
    {
      get {	return location.X;	}
      set {	location.X = value;	}
    }
	}
}
