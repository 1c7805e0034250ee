/*
 * Harmony postfixes localize the transformation menu and HUD after the game has drawn them. The
 * training menu's overview button gets a localized "Transformations" title. The transformation
 * display gets its base-form label, power-level stats text and mastery title localized. Private
 * label fields are read through reflection handles that are resolved once, when the type loads. A
 * per-label snapshot keeps the English source and the last text written, so a redraw that still
 * shows a translation is mapped back to its source and translated again, not treated as new
 * English text.
 */
using HarmonyLib;
using NS_KingModUtilities;
using RoR2;
using RoR2.UI;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RENBEVIK.KingDBZFix
{
    internal static class MenuHudPatches
    {
        /// <summary>
        /// Source holds the English text a label was translated from, and Last holds what this
        /// class last wrote into it. Comparing a label's current text with Last shows whether the
        /// game has replaced it since.
        /// </summary>
        private sealed class LabelSnapshot
        {
            internal string Source;
            internal string Last;
        }

        /// <summary>
        /// A lookup that finds no field yields null. Every use goes through ?., so a missing field
        /// makes the patch do nothing instead of throwing.
        /// </summary>
        private static readonly FieldInfo OverviewField = typeof(TrainingMenuUI).GetField(
            "m_overviewButtonText",
            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        private static readonly FieldInfo TransformationField = typeof(UI_TransformationDisplay).GetField(
            "m_transformationText",
            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        private static readonly FieldInfo PowerField = typeof(UI_TransformationDisplay).GetField(
            "m_powerLevelText",
            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        private static readonly FieldInfo MasteryField = typeof(UI_TransformationDisplay).GetField(
            "m_masteryLevelSection",
            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        /// <summary>
        /// Snapshots are keyed weakly by label component, so each one lives only as long as its
        /// label and destroyed UI does not pile up here.
        /// </summary>
        private static readonly ConditionalWeakTable<UnityEngine.UI.Text, LabelSnapshot>
            Sources = new ConditionalWeakTable<UnityEngine.UI.Text, LabelSnapshot>();

        [HarmonyPatch(typeof(TrainingMenuUI), nameof(TrainingMenuUI.OnCharacterSelected))]
        [HarmonyPostfix]
        private static void OnCharacterSelected(TrainingMenuUI __instance)
        {
            try
            {
                // The as cast yields null when the field holds anything other than an
                // HGTextMeshProUGUI, and that also ends the method.
                var label = OverviewField?.GetValue(__instance) as HGTextMeshProUGUI;
                if (label == null) return;

                string localized = KingDBZFixPlugin.SafeGetString(
                    "KINGMOD_TRANSFORMATIONS",
                    "Transformations");
                if (label.text != localized)
                {
                    label.text = localized;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed relabel never escapes into the
                // game's own selection handler.
                KingDBZFixPlugin.Log?.LogWarning("Erro ao localizar aba de transformacoes: " + ex.Message);
            }
        }

        [HarmonyPatch(typeof(UI_TransformationDisplay), nameof(UI_TransformationDisplay.DrawElement))]
        [HarmonyPostfix]
        private static void DrawElement(UI_TransformationDisplay __instance)
        {
            try
            {
                var transformation = TransformationField?.GetValue(__instance) as UnityEngine.UI.Text;
                if (transformation != null)
                {
                    LabelSnapshot previous;
                    Sources.TryGetValue(transformation, out previous);
                    // This matches both the raw English label and this patch's earlier output. If
                    // a pt-BR pass wrote "Forma Base", a redraw still showing "Forma Base" equals
                    // Last and is localized again, so a language change also reaches this label.
                    if (transformation.text == "Base Form" || (previous != null && transformation.text == previous.Last))
                    {
                        string localized = KingDBZFixPlugin.SafeGetString("KINGMOD_BASE_FORM", "Base Form");
                        if (previous == null)
                        {
                            // GetValue creates a snapshot only on the first write, so labels that
                            // never match get no entry.
                            previous = Sources.GetValue(transformation, _ => new LabelSnapshot());
                        }

                        previous.Source = "Base Form";
                        previous.Last = localized;
                        if (transformation.text != localized)
                        {
                            transformation.text = localized;
                        }
                    }
                }

                var power = PowerField?.GetValue(__instance) as UnityEngine.UI.Text;
                if (power != null && !string.IsNullOrEmpty(power.text))
                {
                    LabelSnapshot previous;
                    Sources.TryGetValue(power, out previous);
                    // When the label still holds the last output, the stored English source is
                    // localized again instead of the translated text. The stats localizer would
                    // not recognize the translated text as English.
                    string source = previous != null && power.text == previous.Last
                        ? previous.Source
                        : power.text;

                    string localized = TransformationsMenuPatches.LocalizeStatsText(source);
                    // The label is written when the localizer changed something, or when it still
                    // holds this patch's output. The second case lets it follow a switch back to a
                    // language where source and output are equal.
                    if (localized != source || (previous != null && power.text == previous.Last))
                    {
                        if (previous == null)
                        {
                            previous = Sources.GetValue(power, _ => new LabelSnapshot());
                        }

                        previous.Source = source;
                        previous.Last = localized;
                        if (power.text != localized)
                        {
                            power.text = localized;
                        }
                    }
                }

                var mastery = MasteryField?.GetValue(__instance) as Transform;
                if (mastery != null)
                {
                    // Passing true includes inactive children, so the title is set even while its
                    // section is hidden. Only objects named MasteryLevel_TitleText are changed.
                    foreach (var text in mastery.GetComponentsInChildren<UnityEngine.UI.Text>(true))
                    {
                        if (text == null || text.gameObject.name != "MasteryLevel_TitleText") continue;
                        string level = KingDBZFixPlugin.SafeGetString("KINGMOD_LEVEL", "Level");
                        if (text.text != level)
                        {
                            text.text = level;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                KingDBZFixPlugin.Log?.LogWarning("Erro ao localizar HUD de transformacoes: " + ex.Message);
            }
        }
    }
}
