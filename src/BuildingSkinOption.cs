/// <summary>
/// One skin entry read from XML, with its price and purchase flags.
/// </summary>
public class BuildingSkinOption
{
  public string BuildingId;
  public string Name;
  public int Price;
  public bool Purchased;
  public bool NotPurchasable;

  public string UISprite;
  public string GameworldSprite;
}
