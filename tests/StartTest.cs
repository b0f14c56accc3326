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
        // Counts private instance fields holding a Texture, plus the non-null entries of Texture
        // arrays.
        int textures = typeof(BeerForm).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
          .Select(field => field.GetValue(game.Form))
          .Sum(value => value is Texture ? 1 : value is Texture[] ? ((Texture[])value).Count(texture => texture != null) : 0);
        Assert.Equal(16, textures);

        Frame frame = game.Draw();
        // x 0–64 lies beside the glass and x 64–320 under it.
        Color beside = frame.At(game.ClearOfBubbles(0, 64), 256), under = frame.At(game.ClearOfBubbles(64, 320), 256);
        Assert.True(Frame.Near(Frame.Art("beercolor2.png"), beside), "white beer beside the glass: " + beside);
        Assert.True(under.B > beside.B + 5, "the glass tints the beer under it: " + under);
        Assert.True(Frame.Near(Frame.Art("foam01.png"), frame.At(20, 495)), "foam on top");

        Vector3f ice = Game.Location(game.Field<IceCube>("iceCube"));
        Color cube = frame.At(game.ClearOfBubbles(ice.X - 20, ice.X + 20), ice.Y);
        // Red above blue where the ice cube sits means beer shows there; the default drink has
        // ShowIce false.
        Assert.True(cube.R > cube.B, "no ice cube in a Hoegaarden: " + cube);

        // The highest bubble below 460 is the one with the largest Y in the sorted list.
        Vector3f highest = Game.Bubbles(game.Field<BubbleEngine>("bubbles")).Select(Game.Location)
          .Where(bubble => bubble.Y < 460).OrderBy(bubble => bubble.Y).Last();
        Assert.True(Frame.Near(Frame.Art("bubble.png"), frame.At(highest.X, highest.Y)), "a bubble in the beer");
      }
    }
  }
}
