// Stand-in for the localisation package's LanguageCode: the languages by their two-letter codes
// (upper case, as the game shows and lower-cases them). EN first, so it is the default value.
public enum LanguageCode
{
    EN,
    AR,
    CS,
    DA,
    DE,
    EL,
    ES,
    FI,
    FR,
    HE,
    HU,
    ID,
    IT,
    JA,
    KO,
    MS,
    NL,
    NO,
    PL,
    PT,
    RO,
    RU,
    SV,
    TH,
    TR,
    UK,
    VI,
    ZH
}
