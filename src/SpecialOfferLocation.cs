using System;

/// <summary>
/// Places where a special offer may be shown. An offer's "location" names one or more of these
/// (comma separated); Bank covers both bank pages.
/// </summary>
[Flags]
public enum SpecialOfferLocation
{
    Default = 1,
    BankCoins = 2,
    BankBoosters = 4,
    NoLives = 8,
    Bank = BankCoins | BankBoosters
}
