/// <summary>
/// Store details of one transaction: localized price and currency, and the game's and the store's
/// transaction ids.
/// </summary>
public class MetaData
{
    public string localizedPrice;

    public string currencyCode;

    public string internalTxnId;

    public string externalTxnId;
}
