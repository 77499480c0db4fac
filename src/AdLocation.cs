using System;

/// <summary>
/// Places where a rewarded ad may be offered; an ad unit holds a set of them. Saved as an int in
/// the ads history.
/// </summary>
[Flags]
public enum AdLocation
{
    None = 0,
    Default = 1,
    NoLives = 2
}
