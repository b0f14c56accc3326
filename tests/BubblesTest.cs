using System;
using System.Linq;
using OpenGLES;
using Xunit;

namespace DiamondBeer.Tests
{
  public class BubblesTest
  {
    [Fact]
    public void RiseRestartUnderTheSurfaceAndStopDrawingWhenTheirLifetimeRunsOut()
    {
      using (Game game = new Game())
      {
        AirBubble[] bubbles = Bubbles(game.Field<BubbleEngine>("bubbles"));
        // In ten seconds even the slowest bubble rises past the surface.
        int risen = 0, restarted = 0;
        for (int tick = 0; tick < 20; tick++)
        {
          float[] before = bubbles.Select(Y).ToArray();
          game.Tick(0.5f);
          for (int i = 0; i < bubbles.Length; i++)
          {
            float rise = before[i] + 9.8f * 0.5f * (float)Game.Read(bubbles[i], "speedFactor"), y = Y(bubbles[i]);
            if (y == -15)
            {
              Assert.True(rise > 470, "restarted under the surface at " + rise);
              restarted++;
            }
            else
            {
              Assert.InRange(y, rise, Math.Min(rise + 2, 472));
              risen++;
            }
          }
        }
        Assert.True(restarted >= bubbles.Length && risen > 0);

        game.Tick(2);
        Frame frame = game.Draw();
        Assert.Contains(bubbles.Where(bubble => Y(bubble) > 60 && Y(bubble) < 460), bubble => Frame.Near(Frame.Art("bubble.png"), frame.At(bubble.XLoc, Y(bubble))));

        game.Tick(100);
        game.Tick(2);
        frame = game.Draw();
        Assert.All(bubbles, bubble => Assert.False(bubble.Alive));
        Assert.All(bubbles, bubble => Assert.InRange(Y(bubble), 60, 460));
        Assert.DoesNotContain(bubbles, bubble => Frame.Near(Frame.Art("bubble.png"), frame.At(bubble.XLoc, Y(bubble))));
      }
    }

    [Fact]
    public void StayBetween0AndWidthLess1()
    {
      BubbleEngine engine = new BubbleEngine(384, null);
      engine.update(10, new Vector3f(100, 0, 0), 0, 10000);
      Assert.All(Bubbles(engine), bubble => Assert.Equal(383f, bubble.XLoc));
      engine.update(10, new Vector3f(-100, 0, 0), 0, 10000);
      Assert.All(Bubbles(engine), bubble => Assert.InRange(bubble.XLoc, 0, 1));
    }

    private static AirBubble[] Bubbles(BubbleEngine engine)
    {
      return ((AirBubble[])Game.Read(engine, "bubbles")).Where(bubble => bubble != null).ToArray();
    }

    private static float Y(AirBubble bubble)
    {
      return ((Vector3f)Game.Read(bubble, "location")).Y;
    }
  }
}
