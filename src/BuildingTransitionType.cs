/// <summary>
/// Why a building's skin changes; None switches the skin without a transition animation.
/// </summary>
public enum BuildingTransitionType
{
    None,
    Progress,
    MakeCustomizable,
    FreeCustomization
}
