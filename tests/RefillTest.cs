using Xunit;

namespace DiamondBeer.Tests
{
  public class RefillTest
  {
    [Fact]
    public void TapRefillsOnlyUnder100()
    {
      using (Game game = new Game())
      {
        BubbleEngine bubbles = game.Field<BubbleEngine>("bubbles");
        // A tap on a full glass keeps the same bubble engine.
        game.Tap(120, 150);
        Assert.Same(bubbles, game.Field<BubbleEngine>("bubbles"));

        Game.Tilt("9.8,-0.2,0");
        game.Tick(0.04f);
        Assert.Equal(0f, game.Field<float>("level"));
        Game.Tilt(null);
        game.Tap(120, 150);
        // Once the glass is empty, a tap refills it to 472 and replaces the bubble engine.
        Assert.Equal(472f, game.Field<float>("level"));
        Assert.NotSame(bubbles, game.Field<BubbleEngine>("bubbles"));
      }
    }
  }
}
