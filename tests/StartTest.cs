using System.Drawing;
using System.Linq;
using System.Reflection;
using OpenGLES;
using Xunit;

namespace DiamondBeer.Tests
{
  public class StartTest
  {
    [Fact]
    public void OpensWithAllTexturesAndDrawsTheDefaultDrinkUnderTheGlass()
    {
      using (Game game = new Game())
      {
        Assert.Equal("Diamond Beer", game.Form.Text);
        int textures = typeof(BeerForm).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
          .Select(field => field.GetValue(game.Form))
          .Sum(value => value is Texture ? 1 : value is Texture[] ? ((Texture[])value).Count(texture => texture != null) : 0);
        Assert.Equal(16, textures);

        Frame frame = game.Draw();
        Color beside = frame.At(20, 256), under = frame.At(192, 256);
        Assert.True(Frame.Near(Frame.Art("beercolor2.png"), beside), "white beer beside the glass: " + beside);
        Assert.True(under.B > beside.B + 5, "the glass tints the beer under it: " + under);
        Assert.True(Frame.Near(Frame.Art("foam01.png"), frame.At(20, 495)), "foam on top");

        Vector3f ice = (Vector3f)Game.Read(game.Field<IceCube>("iceCube"), "location");
        Color cube = frame.At(ice.X, ice.Y);
        Assert.True(cube.B > cube.R, "ice cube under the surface: " + cube);

        AirBubble highest = ((AirBubble[])Game.Read(game.Field<BubbleEngine>("bubbles"), "bubbles"))
          .Where(bubble => bubble != null && Y(bubble) < 460).OrderBy(Y).Last();
        Assert.True(Frame.Near(Frame.Art("bubble.png"), frame.At(highest.XLoc, Y(highest))), "a bubble in the beer");
      }
    }

    private static float Y(AirBubble bubble)
    {
      return ((Vector3f)Game.Read(bubble, "location")).Y;
    }
  }
}
