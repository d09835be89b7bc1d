// Stand-in for I2 Localization (I2.Loc): the current language code, and OS language names mapped to codes.
using System.Globalization;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguageCode { get; set; } = "";
    }

    public static class GoogleLanguages
    {
        /// <summary>A language's English name, as Unity's SystemLanguage gives it, to its code; "" if unknown.</summary>
        public static string GetLanguageCode(string Filter, bool ShowWarnings = false) => Filter switch
        {
            "Chinese" or "ChineseSimplified" => "zh-Hans",
            "ChineseTraditional" => "zh-Hant",
            _ => CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.EnglishName == Filter)?.TwoLetterISOLanguageName ?? "",
        };
    }
}
