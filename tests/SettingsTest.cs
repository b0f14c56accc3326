using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace DiamondBeer.Tests
{
  public class SettingsTest
  {
    [Fact]
    public void PanelOkAppliesTheDrinkAndCancelChangesNothing()
    {
      using (Game game = new Game())
      {
        Panel panel = game.Control<Panel>("settingsPanel");
        ComboBox drinks = game.Control<ComboBox>("drinksComboBox");
        CheckBox showLogo = game.Control<CheckBox>("showLogoCheckBox"), bubbles = game.Control<CheckBox>("bubblesCheckBox");
        // A tap near the bottom-left corner opens the settings panel.
        game.Tap(10, game.Form.ClientSize.Height - 10);
        Assert.True(game.Get(() => panel.Visible && panel.Enabled));
        // Defaults: drink index 1, logo hidden, bubbles shown.
        Assert.Equal(1, game.Get(() => drinks.SelectedIndex));
        Assert.False(game.Get(() => showLogo.Checked));
        Assert.True(game.Get(() => bubbles.Checked));

        game.Do(() =>
        {
          drinks.SelectedIndex = 3;
          bubbles.Checked = false;
          game.Control<Button>("cancelButton").PerformClick();
        });
        Assert.False(game.Get(() => panel.Visible));
        // Cancel discarded both edits, so the drink keeps every default field.
        AssertDrink(game, 1, 1, 1, false, true, 1, false, true);

        game.Tap(10, game.Form.ClientSize.Height - 10);
        Assert.Equal(1, game.Get(() => drinks.SelectedIndex));
        game.Do(() =>
        {
          drinks.SelectedIndex = 0;
          showLogo.Checked = true;
          bubbles.Checked = false;
          game.Control<Button>("okButton").PerformClick();
        });
        Assert.False(game.Get(() => panel.Visible));
        // Drink 0 brings colour, glass and logo 0; the two checkboxes are applied as set.
        AssertDrink(game, 0, 0, 0, false, true, 0, true, false);
        Frame frame = game.Draw();
        Assert.True(Frame.Near(Frame.Art("beercolor.png"), frame.At(20, 256)), "pale beer");
        Assert.True(Frame.Near(Frame.Art("Duvel.png"), frame.At(192, 341)), "its logo");
      }
    }

    [Fact]
    public void TapBottomRightSavesTheDrinkAndEnds()
    {
      using (Game game = new Game())
      {
        // A tap near the bottom-right corner saves the settings and ends the program.
        game.Tap(game.Form.ClientSize.Width - 10, game.Form.ClientSize.Height - 10);
        Assert.True(game.Ended(10000), "Program.Main returns");
        XElement saved = XElement.Load(Game.SettingsPath);
        Assert.Equal("BeerSettings", saved.Name.LocalName);
        // Booleans are saved in lowercase, so the check is "true" and "false".
        Assert.Equal("1", saved.Element("DrinkValue").Value);
        Assert.Equal("1", saved.Element("Glass").Value);
        Assert.Equal("true", saved.Element("NeedsFoam").Value);
        Assert.Equal("false", saved.Element("IceCubes").Value);
      }
    }

    [Fact]
    public void ChosenDrinkIsTheNextStartsAndUnreadableSettingsGiveTheDefaults()
    {
      using (Game game = new Game())
      {
        game.Tap(10, game.Form.ClientSize.Height - 10);
        game.Do(() =>
        {
          game.Control<ComboBox>("drinksComboBox").SelectedIndex = 3;
          game.Control<CheckBox>("showLogoCheckBox").Checked = true;
          game.Control<Button>("okButton").PerformClick();
        });
        game.Tap(game.Form.ClientSize.Width - 10, game.Form.ClientSize.Height - 10);
        Assert.True(game.Ended(10000));
      }
      // keepSettings reads the file saved by the run above, so drink 3 comes back with colour 3,
      // glass 0, ice, no foam and logo -1.
      using (Game game = new Game(keepSettings: true))
        AssertDrink(game, 3, 3, 0, true, false, -1, true, true);

      // Truncated XML that cannot be parsed must give the same defaults as a first start.
      File.WriteAllText(Game.SettingsPath, "<BeerSettings><DrinkValue>");
      using (Game game = new Game(keepSettings: true))
        AssertDrink(game, 1, 1, 1, false, true, 1, false, true);
    }

    /// <summary>
    /// Comparing arrays reports all eight fields at once when one differs.
    /// </summary>
    private static void AssertDrink(Game game, int value, int color, int glass, bool ice, bool foam, int logo, bool showLogo, bool bubbles)
    {
      DrinkType drink = game.Field<DrinkType>("drink");
      Assert.Equal(new object[] { value, color, glass, ice, foam, logo, showLogo, bubbles },
        new object[] { drink.DrinkValue, drink.Color, drink.Glass, drink.ShowIce, drink.Foam, drink.Logo, drink.ShowLogo, drink.ShowBubbles });
    }
  }
}
