/*
 * Culture name strings for Turkish and US English, in CultureInfo format.
 */
namespace Core.Shared.Constants;

public class LanguageCultureNames
{
    public const string TR = "tr-TR";
    public const string EN = "en-US";
}
