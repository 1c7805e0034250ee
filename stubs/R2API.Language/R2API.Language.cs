/*
 * Stand-in for R2API.Language.dll, the language core plug-in (torrenix.renbevik.language.core 2.0.0) that the
 * language support plug-in extends through reflection: the core's assembly, its language creation, its hand-out of
 * the game's language registry and its map of display names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using RoR2;

namespace R2API
{
    public static class LanguageAPI { }

    internal static class CustomLanguageRegistration
    {
        private static Language CreateLanguage(string name) => new Language(name);

        internal static Dictionary<string, Language> GetLanguagesByName() => (Dictionary<string, Language>)typeof(Language)
            .GetField("languagesByName", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    }

    internal static class LanguageNames
    {
        private static readonly Dictionary<string, string> Map = new Dictionary<string, string>();

        // Each code of the registry with its display name, or the code itself when the map has none.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, string> GetAvailableLanguages() => CustomLanguageRegistration.GetLanguagesByName().Keys
            .ToDictionary(code => code, code => Map.TryGetValue(code, out string name) ? name : code);
    }
}
