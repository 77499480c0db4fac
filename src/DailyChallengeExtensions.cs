/*
 * Turns a type string from challenge data into DailyChallengeType through a lowercased lookup in a
 * fixed table, so "Loss" becomes ToFirstLoss. Any other string yields Unknown.
 */
using System;
using System.Collections.Generic;

public static class DailyChallengeExtensions
{
    static Dictionary<string, DailyChallengeType> _currencyTypes = new Dictionary<string, DailyChallengeType> {
        {"row", DailyChallengeType.Row},
        {"normal", DailyChallengeType.Normal},
        {"loss", DailyChallengeType.ToFirstLoss},
    };

    public static DailyChallengeType GetCurrencyType(string typeString)
    {
        DailyChallengeType result;
        if (!_currencyTypes.TryGetValue(typeString.ToLower(), out result))
        {
            result = DailyChallengeType.Unknown; 
        }
        return result;
    }
}
