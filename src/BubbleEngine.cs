/*
 * Keeps a fixed pool of AirBubble objects spawned in paired columns, then advances and draws them
 * each frame. The constructor picks 1 to 3 pairs of spawn points at random x positions, gives each
 * point a speed factor and fills five bubbles per point. update scales the shared acceleration by
 * elapsed time, passes it to every bubble and clamps x to the width.
 */
using System;
using OpenGLES;

namespace DiamondBeer
{
  /// <summary>
  /// An object responsible for the constant generation and processing
  /// of air bubbles.
  /// 
  /// This is for when the player is drinking.
  /// </summary>
  public class BubbleEngine
  {
    /// <summary>
    /// Only locations.Length*5 slots are filled, at most 30 of 75; two pairs fill indices 0 to 19
    /// and the rest stay null, hence the null checks in update and draw.
    /// </summary>
    private AirBubble[] bubbles = new AirBubble[MAX_BUBBLES];
    private Vector3f[] locations;
    private float[] speedFactor;
    private Random rnd = new Random();
    private const int MAX_BUBBLES = 75;
    private float width;

    public BubbleEngine(int width, Texture defaultTexture)
    {
      // rnd.Next(1, 4) yields 1 to 3, so there are 2, 4 or 6 spawn points, always even for the
      // pairing below.
      locations = new Vector3f[rnd.Next(1, 4) * 2];
      speedFactor = new float[locations.Length];
      this.width = width;

      for (int i = 0; i < locations.Length - 1; i += 2)
      {
        locations[i] = new Vector3f(rnd.Next(10, width - 10), -20, 7.0f);
        // The second point of each pair sits 3 units right of the first and draws its speed factor
        // from 6 to 17 instead of 5 to 15.
        locations[i + 1] = new Vector3f(locations[i].X + 3f, -20, 7.0f);
        speedFactor[i] = (float)(rnd.NextDouble() * 10 + 5);
        speedFactor[i + 1] = (float)(rnd.NextDouble() * 11 + 6);

        for (int j = 0; j < 5; j++)
        {
          // Point i fills slots i*5 to i*5+4, so each pair takes ten consecutive slots; each
          // bubble starts 5 to 479 units above its spawn point with a life of 30 to 89.
          bubbles[i * 5 + j] = new AirBubble(locations[i].X, locations[i].Y + rnd.Next(5, 480), locations[i].Z, defaultTexture, speedFactor[i], rnd.Next(30, 90));
          bubbles[(i + 1) * 5 + j] = new AirBubble(locations[i + 1].X, locations[i + 1].Y + rnd.Next(5, 480), locations[i + 1].Z, defaultTexture, speedFactor[i + 1], rnd.Next(30, 90));
        }
      }
    }	
		
    public void update(float elapsed, Vector3f acceleration, float slope, float yint)
    {
      acceleration *= elapsed;
      float limit = width - 1;
      
      for (int i = 0; i < bubbles.Length; i++)
      {						
        if (bubbles[i] != null)
        {
          bubbles[i].update(acceleration, slope, yint, elapsed);
          
          // Applied after the bubble's own update, so x always ends between 0 and width-1.
          if (bubbles[i].XLoc > limit)
            bubbles[i].XLoc = limit;
          else if (bubbles[i].XLoc < 0)
            bubbles[i].XLoc = 0;
        }				
      }				
    }
    
    public void draw()
    {
      for (int i = 0; i < bubbles.Length; i++)
      {						
        if (bubbles[i] != null)
        {				
          bubbles[i].draw();
        }				
      }				
    }
  }
}
