using System.Drawing;
using System.Windows.Forms;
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
        // Of the drinks, only a Gin Tonic shows the ice cube.
        game.Tap(10, game.Form.ClientSize.Height - 10);
        game.Do(() =>
        {
          game.Control<ComboBox>("drinksComboBox").SelectedIndex = 3;
          game.Control<Button>("okButton").PerformClick();
        });
        Game.Tilt("0.98,9.8,0");
        float x = Game.Location(game.Field<IceCube>("iceCube")).X, elapsed = game.Tick(1);
        Assert.Equal(x + 15.1f * elapsed, UnderTheSurface(game).X, 0.01f);

        game.Tick(30);
        Vector3f slid = UnderTheSurface(game);
        Assert.Equal(384 - 64f, slid.X);
        Frame frame = game.Draw();
        Color cube = frame.At(game.ClearOfBubbles(300, 318), slid.Y), gin = frame.At(game.ClearOfBubbles(100, 200), slid.Y);
        Assert.True(cube.R > gin.R + 20, "the ice cube is drawn where it slid: " + cube + " beside " + gin);

        Game.Tilt("-0.98,9.8,0");
        game.Tick(30);
        Assert.Equal(64f, UnderTheSurface(game).X);
      }
    }

    [Fact]
    public void NeverSinksUnder65()
    {
      // Pinned at 65, X moves to where the cube sits 48 under the surface line again; a jump of
      // more than 32 becomes a step of 20.
      IceCube cube = new IceCube(192, 400, null, 384, 512);
      cube.update(1, 0, 0.5f, -5);
      Assert.Equal(65f, Game.Location(cube).Y);
      Assert.Equal(65f, 0.5f * Game.Location(cube).X - 5 - 48, 0.01f);

      cube = new IceCube(192, 400, null, 384, 512);
      cube.update(1, 0, 0.25f, 0);
      Assert.Equal(65f, Game.Location(cube).Y);
      Assert.Equal(192 + 15.1f + 20, Game.Location(cube).X, 0.01f);
    }

    /// <summary>The cube's location, once it is seen to sit 48 under the surface line.</summary>
    private static Vector3f UnderTheSurface(Game game)
    {
      Vector3f location = Game.Location(game.Field<IceCube>("iceCube"));
      Assert.Equal(game.Field<float>("slope") * location.X + game.Field<float>("offset") - 48, location.Y, 0.01f);
      return location;
    }
  }
}
