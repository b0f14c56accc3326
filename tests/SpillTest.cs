using System.Drawing;
using Xunit;

namespace DiamondBeer.Tests
{
  public class SpillTest
  {
    [Fact]
    public void TiltDrainsUntilTheSurfaceFitsAndPast89DegreesEmpties()
    {
      using (Game game = new Game())
      {
        // Upright nothing spills, and the foam thins by half a unit a second down to 2.
        float foam = game.Field<float>("foamDepth"), elapsed = game.Tick(10);
        Assert.Equal(472f, game.Field<float>("level"));
        // Ten seconds upright thins the foam by 10 / 2 = 5.
        Assert.Equal(foam - elapsed / 2, game.Field<float>("foamDepth"), 0.01f);
        game.Tick(130);
        Assert.Equal(2f, game.Field<float>("foamDepth"));

        // Tilted 30 degrees the right edge of the surface passes the top: volume/7.5 a second.
        Game.Tilt("4.9,8.48705,0");
        float volume = game.Field<float>("volume");
        elapsed = game.Tick(1);
        // Tilted 30 degrees because 4.9 = 9.8 × sin 30° and 8.487 = 9.8 × cos 30°.
        Assert.Equal(volume - volume / 7.5f * elapsed, game.Field<float>("volume"), 1f);
        for (int i = 0; i < 100; i++)
          game.Tick(0.1f);
        // delta is tan 30° × half the width: 0.57735 × 192 ≈ 110.85 above the level at the edge.
        float level = game.Field<float>("level"), delta = 0.57735f * 384 / 2;
        Assert.InRange(level + delta, 500, 512);
        Assert.Equal(level + delta, game.Field<float>("y2"), 0.1f);

        // A negative y part tilts the glass past 90 degrees.
        Game.Tilt("9.8,-0.2,0");
        game.Tick(0.04f);
        Assert.Equal(0f, game.Field<float>("level"));
        Assert.Equal(-10f, game.Field<float>("y1"));
        Color empty = game.Draw().At(20, 256);
        Assert.True(empty.R < 40 && empty.G < 40 && empty.B < 40, "an empty glass shows the black background: " + empty);
      }
    }

    [Fact]
    public void LowLevelStillDrainsAt5000ASecond()
    {
      using (Game game = new Game())
      {
        // 9.651 = 9.8 × sin 80° and 1.702 = 9.8 × cos 80°, an 80 degree tilt.
        Game.Tilt("9.651,1.702,0");
        game.Tick(6);
        float volume = game.Field<float>("volume");
        Assert.InRange(volume, 20000, 37500);
        float elapsed = game.Tick(1);
        // Under 37500 the rate volume/7.5 would fall below 5000 (37500 / 7.5 = 5000), so this
        // proves a floor.
        Assert.Equal(volume - 5000 * elapsed, game.Field<float>("volume"), 1f);
      }
    }
  }
}
