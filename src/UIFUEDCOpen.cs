/*
 * Tutorial step that points a mask at the button text of the first item in the daily challenges
 * popup. The mask is placed in OnOpen and kept there by Update while the popup is opening or open.
 * Clicking the icon closes the tutorial, records the first-match-3 step and forwards the click to
 * that item.
 */
using System.Linq;
using UnityEngine;

public class UIFUEDCOpen : UIFUEObject
{
    public Transform circleMask;
    private UIDailyChallengeItem _chItem;
    bool updatePosition;
    private UIDailyChallengesPopup DCHPopup;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);

        DCHPopup = UIMainController.Instance.GetWindow<UIDailyChallengesPopup>("DailyChallengesPopup");
        var items = DCHPopup.ChallengesContainer.GetAllItems();

        // With no items, nothing is tracked and the mask stays where it was.
        if (items.Values.Count > 0)
        {
            _chItem = items.Values.First();
            if (_chItem != null)
            {
                updatePosition = true;
            }
            circleMask.position = _chItem.ButtonText.transform.position;
        }

    }

    public void Update()
    {
        if (updatePosition && _chItem != null)
        {
            if (DCHPopup.CurrentState == UIBaseWindow.WindowState.OpenAnimation ||
                DCHPopup.CurrentState == UIBaseWindow.WindowState.Opened)
            {
                circleMask.position = _chItem.ButtonText.transform.position;
            }
        }
    }

    public void OnIconClick()
    {
        _fueWindow.CloseWindow();

        GameController.Instance.DailyChallenges.ChangeFUEStep(DailyChallengeSystem.FUEsStep.FirstDCMatch3);

        if (_chItem != null)
        {
            _chItem.OnButtonClick();
        }
    }
}
