/// <summary>
/// What an offer is paid with. A store offer is priced in real money ("$"), so Store is the same
/// value as RealMoney.
/// </summary>
public enum CurrencyType
{
    RealMoney,
    GameMoney,
    Group,
    Store = RealMoney
}
