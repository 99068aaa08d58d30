/// <summary>
/// The hub's languages, for Language.Load. Each language answers to the three spellings its callers
/// use.
/// </summary>
public enum LanguageZone
{
    English_UK,
    Portuguese_PT,
    German_DE,

    EnglishUnitedKingdom = English_UK,
    PortugueseDefault = Portuguese_PT,
    GermanDefault = German_DE,

    EN_GB = English_UK,
    PT_PT = Portuguese_PT,
    DE_DE = German_DE
}
