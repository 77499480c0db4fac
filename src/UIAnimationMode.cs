/// <summary>
/// How a UI element is shown or hidden: Default tweens from where the element is, Force first
/// snaps to the opposite end so the whole tween plays, Immediate jumps with no tween.
/// </summary>
public enum UIAnimationMode
{
    Default,
    Animated,
    Force,
    Immediate
}
