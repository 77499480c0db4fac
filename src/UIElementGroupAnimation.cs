/*
 * Composite animation that forwards show and hide, with the same mode, to every child in list
 * order.
 */
using System.Collections.Generic;
using System.Linq;

public class UIElementGroupAnimation : UIElementBaseAnimation
{
    public List<UIElementBaseAnimation> childs;

    public override void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        childs.ForEach(x => x.HideElement(mode));
    }

    public override void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
    {
        childs.ForEach(x => x.ShowElement(mode));
    }

    public override bool IsAnimationPlaying()
    {
        // Playing while any child plays. An empty list reports not playing.
        return childs.Any(x => x.IsAnimationPlaying());
    }
}
