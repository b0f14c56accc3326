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
        AirBubble[] bubbles = Game.Bubbles(game.Field<BubbleEngine>("bubbles"));
        // In ten seconds even the slowest bubble rises past the surface.
        int risen = 0, restarted = 0;
        for (int tick = 0; tick < 20; tick++)
        {
          float[] before = bubbles.Select(bubble => Game.Location(bubble).Y).ToArray();
          // The expected rise uses the elapsed time that Tick returns, not the 0.5 asked for.
          float elapsed = game.Tick(0.5f);
          for (int i = 0; i < bubbles.Length; i++)
          {
            // From Y 100 with speedFactor 2 and 0.5 s elapsed this gives 100 + 9.8 × 0.5 × 2 =
            // 109.8.
            float rise = before[i] + 9.8f * elapsed * (float)Game.Read(bubbles[i], "speedFactor");
            // A bubble whose rise would pass 472 is expected back at -15 instead.
            if (rise > 472)
            {
              Assert.Equal(-15f, Game.Location(bubbles[i]).Y);
              restarted++;
            }
            else
            {
              Assert.Equal(rise, Game.Location(bubbles[i]).Y, 0.01f);
              risen++;
            }
          }
        }
        // Restarts are counted over all bubbles, so this needs as many restarts as bubbles, not
        // one each.
        Assert.True(restarted >= bubbles.Length && risen > 0);

        game.Tick(2);
        Frame frame = game.Draw();
        Assert.Contains(bubbles.Where(bubble => Game.Location(bubble).Y > 60 && Game.Location(bubble).Y < 460), bubble => Frame.Near(Frame.Art("bubble.png"), frame.At(bubble.XLoc, Game.Location(bubble).Y)));

        game.Tick(100);
        game.Tick(2);
        frame = game.Draw();
        Assert.All(bubbles, bubble => Assert.False(bubble.Alive));
        Assert.All(bubbles, bubble => Assert.InRange(Game.Location(bubble).Y, 60, 460));
        // All bubbles were just shown to sit in the 60–460 band, so missing art means they are no
        // longer drawn.
        Assert.DoesNotContain(bubbles, bubble => Frame.Near(Frame.Art("bubble.png"), frame.At(bubble.XLoc, Game.Location(bubble).Y)));
      }
    }

    [Fact]
    public void StayBetween0AndWidthLess1()
    {
      BubbleEngine engine = new BubbleEngine(384, null);
      engine.update(10, new Vector3f(100, 0, 0), 0, 10000);
      // 383 is width 384 less one, the right bound.
      Assert.All(Game.Bubbles(engine), bubble => Assert.Equal(383f, bubble.XLoc));
      engine.update(10, new Vector3f(-100, 0, 0), 0, 10000);
      Assert.All(Game.Bubbles(engine), bubble => Assert.InRange(bubble.XLoc, 0, 1));
    }
  }
}
