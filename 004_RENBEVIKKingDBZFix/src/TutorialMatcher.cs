/*
 * Identifies which tutorial a text shows by matching fixed English phrases after stripping
 * rich-text tags and collapsing whitespace. Returns a tutorial token, or null for empty input or
 * no match.
 */
using System.Text.RegularExpressions;

namespace RENBEVIK.KingDBZFix
{
    internal static class TutorialMatcher
    {
        internal static string FindToken(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            string plain = Regex.Replace(text, "<[^>]*>", "");
            plain = Regex.Replace(plain, @"\s+", " ").Trim();
            // Checks run in order and the first hit wins, so a text containing both "Gain Zenkai"
            // and "Kaioken Meter" yields the Zenkai token. Contains here is case-sensitive.
            if (plain.Contains("Enable/Disable Tutorials")) return "KINGMOD_TUTORIAL_F1";
            if (plain.Contains("With Form Mastery")) return "KINGMOD_TUTORIAL_FORM_MASTERY";
            if (plain.Contains("Once your mastery level is high enough")) return "KINGMOD_TUTORIAL_TRANSFORM_TRIGGER";
            if (plain.Contains("While transformed") && plain.Contains("Ultimate Skill")) return "KINGMOD_TUTORIAL_ULTIMATE_SKILL";
            if (plain.Contains("Ki is a resource that your skills use")) return "KINGMOD_TUTORIAL_KI_RESOURCE";
            if (plain.Contains("Gain Zenkai")) return "KINGMOD_TUTORIAL_ZENKAI";
            if (plain.Contains("Gain Light Charge")) return "KINGMOD_TUTORIAL_LIGHT_CHARGE";
            if (plain.Contains("Unlock Kaioken forms") || plain.Contains("Kaioken Meter")) return "KINGMOD_TUTORIAL_KAIOKEN";
            return null;
        }
    }
}
