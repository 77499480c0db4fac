// Stand-in for DOTween: the enums the game names (Ease, LoopType, RotateMode, PathType).
namespace DG.Tweening
{
    // The ease curves the stand-in computes; see Easing for the formulas.
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        OutExpo
    }

    // Restart: each loop runs from the start again; Yoyo: every other loop runs backwards;
    // Incremental: each loop continues from where the previous one ended.
    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    // Fast: the rotation takes the shortest way to the end rotation.
    public enum RotateMode
    {
        Fast
    }

    // Linear: straight lines between the waypoints; CatmullRom: a smooth curve through them.
    public enum PathType
    {
        Linear,
        CatmullRom
    }
}
