/*
 * FragmentType folds size into one number, the same for either orientation: 2x3 or 3x2 gives 100*5
 * + 1 = 501.
 */
using UnityEngine;

public struct FragmentSize
{
    public int Width { get; set; }
    public int Height { get; set; }

    public int FragmentType
    {
        get { return 100 * (Width + Height) + Mathf.Abs(Width - Height); }
    }
}
