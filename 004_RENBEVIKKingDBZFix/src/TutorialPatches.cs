/*
 * Translates tutorial and pop-up texts into the active game language through Harmony patches.
 * Pop-up lines are rewritten before the game receives them. Tutorial texts already in the UI are
 * swept in place when a HUD is set up, when a tutorial refresh runs, or when a HUD's update passes
 * its once-per-second check. Each sweep walks every Text and TextMeshProUGUI under a root and
 * passes it through TranslateComponent. That method keeps a per-component snapshot of the English
 * source and the last written value, so repeated sweeps and language changes translate from the
 * English text rather than from an earlier translation.
 */
using HarmonyLib;
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace RENBEVIK.KingDBZFix
{
    public static class TutorialPatches
    {
        private sealed class TutorialSnapshot
        {
            internal string Source;
            internal string Last;
        }

        /// <summary>
        /// Weak keys let snapshots disappear with their components. The key type is
        /// UnityEngine.Object, so legacy Text and TMP components share one table.
        /// </summary>
        private static readonly ConditionalWeakTable<UnityEngine.Object, TutorialSnapshot>
            Sources = new ConditionalWeakTable<UnityEngine.Object, TutorialSnapshot>();

        /// <summary>
        /// Returns the text a component should show, or current unchanged when there is nothing to
        /// translate.
        /// </summary>
        private static string TranslateComponent(UnityEngine.Object component, string current)
        {
            if (component == null || string.IsNullOrEmpty(current))
            {
                return current;
            }

            TutorialSnapshot previous;
            Sources.TryGetValue(component, out previous);

            // A component showing either the last output or the English it came from is treated as
            // the same text. If "Y" was written for the English "X", both "X" and "Y" resolve to
            // the source "X". Any other text counts as new and becomes the source.
            string source = previous != null && (current == previous.Last || current == previous.Source)
                ? previous.Source
                : current;

            // A null token means the text is not a known tutorial string. It is returned as it is,
            // and no snapshot is recorded.
            string token = TutorialMatcher.FindToken(source);
            if (token == null)
            {
                return current;
            }

            string language = Language.currentLanguageName;
            bool english = string.Equals(language, "en", StringComparison.OrdinalIgnoreCase);

            // With English selected, the stored source is written back, which restores a label
            // that was translated earlier under another language.
            string value = english
                ? source
                : KingDBZFixPlugin.SafeGetString(token, source);

            // Highlighting is applied only to a value that actually differs from the English
            // source.
            if (!english && value != source)
            {
                value = TutorialHighlight.Apply(language, token, value);
            }

            // The snapshot is created only once a text is recognized, and it is updated on every
            // later pass so that Last always matches what the caller is about to show.
            if (previous == null)
            {
                previous = Sources.GetValue(component, _ => new TutorialSnapshot());
            }

            previous.Source = source;
            previous.Last = value;
            return value;
        }

        // 1. Intercepta a linha base do texto do tutorial antes de ir para a interface
        [HarmonyPatch(typeof(PopUpTextHandler), nameof(PopUpTextHandler.AddNewPopUpText))]
        [HarmonyPrefix]
        public static void Prefix_AddNewPopUpText(ref string newText)
        {
            // The parameter is ref in a prefix, so the reassignments below replace the text the
            // original method receives.
            if (String.IsNullOrEmpty(newText)) return;

            const string addedPrefix = "Added ";
            const string addedSuffix = "!";

            // Confere se a string base segue o formato "Added NomeDoModulo!"
            if (newText.StartsWith(addedPrefix, System.StringComparison.Ordinal) &&
                newText.EndsWith(addedSuffix, System.StringComparison.Ordinal) &&
                newText.Length > (addedPrefix.Length + addedSuffix.Length))
            {
                // Extrai exata e unicamente o nome do módulo, que sempre fica isolado no meio do texto
                string nomeDoModulo = newText.Substring(addedPrefix.Length, newText.Length - addedPrefix.Length - addedSuffix.Length);
                // For "Added Ki Blast!" the extracted name is "Ki Blast", which goes into the {0}
                // of the localized format. The length check rejects a bare "Added !", so the name
                // is never empty.
                string formato = KingDBZFixPlugin.SafeGetString("KINGMOD_POPUP_ADDED_FORMAT", "Added {0}!");

                try
                {
                    // If the format string is malformed, String.Format throws and newText keeps
                    // its English value.
                    newText = String.Format(formato, nomeDoModulo);
                }
                catch (FormatException)
                {
                    // Proteção para caso o usuário remova a tag {0} do .cfg de tradução acidentalmente
                }
            }
            else if (newText == "Tutorials Enabled")
            {
                newText = KingDBZFixPlugin.SafeGetString("KINGMOD_TUTORIALS_ENABLED", "Tutorials Enabled");
            }
            else if (newText == "Tutorials Disabled")
            {
                newText = KingDBZFixPlugin.SafeGetString("KINGMOD_TUTORIALS_DISABLED", "Tutorials Disabled");
            }
            else
            {
                // Any other line uses its own English text as the lookup key.
                newText = KingDBZFixPlugin.SafeGetString(newText, newText);
            }
        }

        // 2. Intercepta a HUD do jogo, campos de texto direto no UI_Element
        [HarmonyPatch(typeof(UI_Element), nameof(UI_Element.RefreshTutorialUI))]
        [HarmonyPostfix]
        public static void Postfix_RefreshTutorialUI(UI_Element __instance)
        {
            if (__instance == null) return;
            try
            {
                // Traverse reads the private fields by name. A missing field or any other error
                // ends in the empty catch below and leaves the texts as they were.
                var traverse = Traverse.Create(__instance);
                var tutorialGo = traverse.Field("m_tutorial").GetValue() as GameObject;
                if (tutorialGo != null) LocalizeTutorialUI(tutorialGo);

                var uiGo = traverse.Field("m_uiGO").GetValue() as GameObject;
                if (uiGo != null) LocalizeTutorialUI(uiGo);
            }
            catch { }
        }

        // Localiza tutoriais quando o HUD é recriado
        [HarmonyPatch(typeof(UIManager), nameof(UIManager.SetupHUD))]
        [HarmonyPostfix]
        public static void Postfix_SetupHUD(Transform selfTransform)
        {
            // Harmony fills selfTransform by matching the original method's parameter name.
            if (selfTransform != null)
            {
                try { LocalizeTutorialUI(selfTransform.gameObject); }
                catch { }
            }
        }

        // Localiza tutoriais em todos os HUDs existentes quando o refresh é forçado
        [HarmonyPatch(typeof(UIManager), nameof(UIManager.RefreshAllTutorialUI))]
        [HarmonyPostfix]
        public static void Postfix_RefreshAllTutorialUI(UIManager __instance)
        {
            try
            {
                // Every HUD currently in the list is swept, not only the one tied to this
                // UIManager.
                if (HUD.readOnlyInstanceList != null)
                {
                    foreach (var hud in HUD.readOnlyInstanceList)
                    {
                        if (hud != null) LocalizeTutorialUI(hud.gameObject);
                    }
                }
            }
            catch { }
        }

        // Garante localizacao em todo HUD existente (verificacao no maximo uma vez por segundo por HUD).
        private static readonly ConditionalWeakTable<HUD, StrongBox<float>>
            _nextHudCheckTime = new ConditionalWeakTable<HUD, StrongBox<float>>();
        /// <summary>
        /// Update is a private Unity message, so it is patched by its name as a string.
        /// </summary>
        [HarmonyPatch(typeof(HUD), "Update")]
        [HarmonyPostfix]
        public static void Postfix_HUD_Update(HUD __instance)
        {
            if (__instance == null) return;
            // Each HUD gets its own next-check time, boxed so it can be changed in place. It
            // starts at 0, so the first update runs a sweep.
            var nextHudCheckTime = _nextHudCheckTime.GetValue(__instance, _ => new StrongBox<float>(0f));
            if (UnityEngine.Time.unscaledTime > nextHudCheckTime.Value)
            {
                // Unscaled time keeps the one-second spacing even when the game's time scale is
                // paused or slowed. For example, a sweep at 12.3 s sets the next one to run after
                // 13.3 s.
                nextHudCheckTime.Value = UnityEngine.Time.unscaledTime + 1f;
                try { LocalizeTutorialUI(__instance.gameObject); } catch { }
            }
        }

        /// <summary>
        /// Can be called repeatedly on the same root. Snapshots make a second pass give the same
        /// result, and a text is assigned only when the result differs from what it shows.
        /// </summary>
        public static void LocalizeTutorialUI(GameObject root)
        {
            if (root == null) return;

            // Busca textos de tutorial na árvore (Text e TMP) e traduz do inglês para o idioma ativo
            var uiTexts = root.GetComponentsInChildren<UnityEngine.UI.Text>(true);
            if (uiTexts != null)
            {
                foreach (var t in uiTexts)
                {
                    if (t == null || string.IsNullOrEmpty(t.text))
                    {
                        continue;
                    }

                    // Texts that are not tutorial strings come back unchanged from
                    // TranslateComponent, so sweeping a whole HUD leaves them alone.
                    string translated = TranslateComponent(t, t.text);
                    if (translated != t.text)
                    {
                        t.text = translated;
                    }
                }
            }

            // TextMeshProUGUI components are swept in a second pass under the same rules, and
            // inactive children are included in both passes.
            var tmpTexts = root.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
            if (tmpTexts != null)
            {
                foreach (var t in tmpTexts)
                {
                    if (t == null || string.IsNullOrEmpty(t.text))
                    {
                        continue;
                    }

                    string translated = TranslateComponent(t, t.text);
                    if (translated != t.text)
                    {
                        t.text = translated;
                    }
                }
            }
        }



        /// <summary>
        /// A stateless lookup for a bare string. Unlike TranslateComponent, it keeps no snapshot,
        /// adds no highlighting and does not skip the lookup when English is selected.
        /// </summary>
        public static string LocalizeTutorialString(string text)
        {
            if (String.IsNullOrEmpty(text)) return text;

            // Traduz diretamente do inglês canônico (en) para o idioma ativo via mapa de chaves
            string token = TutorialMatcher.FindToken(text);
            if (token != null)
                return KingDBZFixPlugin.SafeGetString(token, text);

            return text;
        }
    }
}
