/// <summary>
/// The Muji app's languages, one value each: the language dialog shows one button per value and the
/// parents area steps through the values by int, so the order sets the int values and there are no
/// aliases here. The other spellings (enGB, it) are in LanguageTypeExtensions.
/// </summary>
public enum LanguageType
{
    English,
    German,
    Spanish,
    Italian
}
