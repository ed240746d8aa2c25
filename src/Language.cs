/// <summary>
/// Supported languages, in the column order of the string table
/// </summary>
public enum Language
{
    English,
    French,
    Italian,
    German,
    Spanish,
    Russia,
    Japanese,
    Chinese,
    Chinese_Traditional,
    Korean,
    Thai,
    Arabic
}
