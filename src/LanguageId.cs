/// <summary>
/// Languages; the save file stores them as ints (0 English, 1 Japanese).
/// </summary>
public enum LanguageId
{
    English,
    Japanese
}
