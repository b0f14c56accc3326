/*
 * Holds the chosen drink, color, glass and logo numbers plus switches for logo, bubbles, foam and
 * ice. XmlSerializer reads and writes it through the public properties.
 */
using System.Xml.Serialization;


namespace DiamondBeer
{
  /// <summary>
  /// Stored as BeerSettings. Renaming any element breaks reading settings already saved. Elements
  /// missing from the XML leave 0 or false.
  /// </summary>
  [XmlRootAttribute("BeerSettings")]
  public class DrinkType
  {
    /// <summary>
    /// Numeric choices kept as plain ints; nothing here limits their range.
    /// </summary>
    private int drink, color, glass, logo;
    private bool foam, ice, showLogo, showBubbles;

    [XmlElementAttribute("DrinkValue")]
    public int DrinkValue
    {
      get { return drink; }
      set { drink = value; }
    }
    [XmlElementAttribute("Color")]
    public int Color
    {
      get { return color; }
      set { color = value; }
    }

    [XmlElementAttribute("Glass")]
    public int Glass
    {
      get { return glass; }
      set { glass = value; }
    }

    [XmlElementAttribute("Logo")]
    public int Logo
    {
      get { return logo; }
      set { logo = value; }
    }

    [XmlElementAttribute("ShowLogo")]
    public bool ShowLogo
    {
      get { return showLogo; }
      set { showLogo = value; }
    }

    [XmlElementAttribute("ShowBubbles")]
    public bool ShowBubbles
    {
      get { return showBubbles; }
      set { showBubbles = value; }
    }

    /// <summary>
    /// Element name NeedsFoam differs from the property name Foam, so the XML uses NeedsFoam.
    /// </summary>
    [XmlElementAttribute("NeedsFoam")]
    public bool Foam
    {
      get { return foam; }
      set { foam = value; }
    }

    /// <summary>
    /// Likewise ShowIce is stored under the element IceCubes.
    /// </summary>
    [XmlElementAttribute("IceCubes")]
    public bool ShowIce
    {
      get { return ice; }
      set { ice = value; }
    }
  }
}
