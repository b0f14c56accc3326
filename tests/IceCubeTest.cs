using System.Drawing;
using OpenGLES;
using Xunit;

namespace DiamondBeer.Tests
{
  public class IceCubeTest
  {
    [Fact]
    public void SlidesAlongTheTiltedSurfaceWithinTheMargins()
    {
      using (Game game = new Game())
      {
        Game.Tilt("0.98,9.8,0");
        game.Tick(1);
        Assert.InRange(Location(game).X, 192 + 15.1f, 192 + 15.1f * 1.02f);
        AssertUnderTheSurface(game);

        game.Tick(30);
        Assert.Equal(384 - 64f, Location(game).X);
        AssertUnderTheSurface(game);
        Color cube = game.Draw().At(320, Location(game).Y);
        Assert.True(cube.B > cube.R, "the ice cube is drawn where it slid: " + cube);

        Game.Tilt("-0.98,9.8,0");
        game.Tick(30);
        Assert.Equal(64f, Location(game).X);
        AssertUnderTheSurface(game);
      }
    }

    [Fact]
    public void NeverSinksUnder65()
    {
      // Pinned at 65, X is worked out again from the surface line; a jump of more than 32 becomes
      // a step of 20.
      IceCube cube = new IceCube(192, 400, null, 384, 512);
      cube.update(1, 0, 0.5f, 0);
      Assert.Equal(65f, Location(cube).Y);
      Assert.Equal(65 / 0.5f + 48, Location(cube).X, 0.01f);

      cube = new IceCube(192, 400, null, 384, 512);
      cube.update(1, 0, 0.25f, 0);
      Assert.Equal(65f, Location(cube).Y);
      Assert.Equal(192 + 15.1f + 20, Location(cube).X, 0.01f);
    }

    private static void AssertUnderTheSurface(Game game)
    {
      Vector3f location = Location(game);
      Assert.Equal(game.Field<float>("slope") * location.X + game.Field<float>("offset") - 48, location.Y, 0.01f);
    }

    private static Vector3f Location(Game game)
    {
      return Location(game.Field<IceCube>("iceCube"));
    }

    private static Vector3f Location(IceCube cube)
    {
      return (Vector3f)Game.Read(cube, "location");
    }
  }
}
