/*
 * Holds scene references to three eat-state icons and to reward and feed buttons, with no behavior
 * of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGardenPlantation : MonoBehaviour
{
    public GameObject NeedEatIcon;
    public GameObject GetRewardIcon;
    public GameObject BetweenEatIcon;
    public Button GetRewardButton;
    public Button FeedPetButton;
}
