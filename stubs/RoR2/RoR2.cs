/*
 * Stand-in for RoR2.dll, the game (not the game itself): its language registry and strings, the load event, and
 * the HUD parts that the plug-ins refresh or patch. The registry starts with the game's own languages, without
 * strings; the game's text files are not here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

namespace RoR2
{
    public class Language
    {
        private static readonly Dictionary<string, Language> languagesByName =
            new[] { "en", "de", "es-419", "FR", "IT", "ja", "ko", "pt-BR", "RU", "tr", "zh-CN" }.ToDictionary(code => code, code => new Language(code));
        private readonly Dictionary<string, string> stringsByToken = new Dictionary<string, string>();
        public readonly string name;

        public Language(string name) => this.name = name;

        public string selfName { get; private set; }
        public Sprite iconSprite { get; private set; }

        public static Language currentLanguage { get; private set; }
        public static string currentLanguageName => currentLanguage != null ? currentLanguage.name : "";

        public static event Action onCurrentLanguageChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Language> GetAllLanguages() => languagesByName.Values;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Language FindLanguageByName(string language) => languagesByName.TryGetValue(language, out Language found) ? found : null;

        // An unknown name leaves the current language as it is.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCurrentLanguage(string language)
        {
            Language found = FindLanguageByName(language);
            if (found == null) return;
            currentLanguage = found;
            onCurrentLanguageChanged?.Invoke();
        }

        // The current language's string, else English's, else the token.
        public static string GetString(string token) =>
            currentLanguage != null && currentLanguage.TokenIsRegistered(token)
                ? currentLanguage.GetLocalizedStringByToken(token) : languagesByName["en"].GetLocalizedStringByToken(token);

        public bool TokenIsRegistered(string token) => stringsByToken.ContainsKey(token);

        public string GetLocalizedStringByToken(string token) => stringsByToken.TryGetValue(token, out string value) ? value : token;

        public void SetStringByToken(string token, string localizedString) => stringsByToken[token] = localizedString;
    }

    public static class RoR2Application
    {
        public static Action onLoadFinished;
    }
}

namespace RoR2.UI
{
    public class HUD : MonoBehaviour
    {
        private static readonly List<HUD> instancesList = new List<HUD>();
        public static readonly ReadOnlyCollection<HUD> readOnlyInstanceList = instancesList.AsReadOnly();

        private void Awake() => instancesList.Add(this);

        private void OnDestroy() => instancesList.Remove(this);

        // The game's per-frame HUD work is not here; KingDBZFix patches this call.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update() { }
    }

    public class HGTextMeshProUGUI : TextMeshProUGUI { }

    public class StageCountDisplay : MonoBehaviour
    {
        public int lastStage;
    }

    public class AmbientLevelDisplay : MonoBehaviour
    {
        public int lastLevel;
    }

    public class ObjectivePanelController : MonoBehaviour
    {
        public List<ObjectiveTracker> objectiveTrackers = new List<ObjectiveTracker>();

        public class ObjectiveTracker
        {
            public string baseToken;
            public string cachedString;

            private string GenerateString() => Language.GetString(baseToken);
        }
    }
}
