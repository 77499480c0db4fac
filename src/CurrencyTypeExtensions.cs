/*
 * Maps a currency string from offer data to CurrencyType, ignoring case: "COINS" gives GameMoney,
 * and any unknown string gives RealMoney.
 */
using System.Collections.Generic;

public static class CurrencyTypeExtensions
{
    private static Dictionary<string, CurrencyType> _currencyTypes = new Dictionary<string, CurrencyType>()
    {
        {"$", CurrencyType.RealMoney},
        {"coins", CurrencyType.GameMoney},
        {"group", CurrencyType.Group}
    };

    public static CurrencyType GetCurrencyType(string typeString)
    {
        CurrencyType result;
        // A null string throws at ToLower before the lookup is reached.
        if (!_currencyTypes.TryGetValue(typeString.ToLower(), out result))
        {
            result = CurrencyType.RealMoney;
        }
        return result;
    }
}
