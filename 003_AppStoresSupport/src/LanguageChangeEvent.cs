/// <summary>
/// Raised through Events each time Language loads a language; no members, Language.Zone holds the
/// new zone.
/// </summary>
public class LanguageChangeEvent
{
}
