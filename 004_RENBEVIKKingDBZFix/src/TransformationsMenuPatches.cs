/*
 * Patches the KingModUtilities transformations menu so its tooltip, buttons and transformation
 * cards show translated text. After the menu's own UpdateTooltip and CreateTransformationElement
 * run, the postfixes read private UI fields of UI_TransformationsMenu through reflection and pass
 * the text of each Text back through KingDBZFixPlugin.SafeGetString. Composite strings get
 * helpers: LocalizeSkillDescription splits a cost line from its description, and LocalizeStatsText
 * swaps fixed English phrases inside stat text for translated ones. Each postfix catches its own
 * exceptions so they don't propagate into the patched menu code.
 */
using System;
using System.Reflection;
using HarmonyLib;
using RoR2;
using UnityEngine;
using UnityEngine.UI;
using NS_KingModUtilities;
using System.Text.RegularExpressions;

namespace RENBEVIK.KingDBZFix
{
    /// <summary>
    /// The cached FieldInfo values below are resolved once, when the class is first used. A field
    /// that can't be found stays null, and the ?. calls in the postfix then skip that step instead
    /// of failing.
    /// </summary>
    public static class TransformationsMenuPatches
    {
        // Campos para cache
        private static readonly FieldInfo _fTransName = typeof(UI_TransformationsMenu).GetField("m_mainToolTipTransformationNameText", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        private static readonly FieldInfo _fSkillName = typeof(UI_TransformationsMenu).GetField("m_mainToolTipSkillNameText", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        private static readonly FieldInfo _fSkillText = typeof(UI_TransformationsMenu).GetField("m_mainToolTipSkillText", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        private static readonly FieldInfo _fMainTooltipText = typeof(UI_TransformationsMenu).GetField("m_mainTooltipText", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        private static readonly FieldInfo _fRemoveBtn = typeof(UI_TransformationsMenu).GetField("m_removeTransformationButton", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        private static readonly FieldInfo _fShowExtraBtn = typeof(UI_TransformationsMenu).GetField("m_showExtraTransformationButton", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

        // ─── UpdateTooltip Postfix ─────────────────────────────────────────

        [HarmonyPatch(typeof(UI_TransformationsMenu), "UpdateTooltip")]
        [HarmonyPostfix]
        public static void Postfix_UpdateTooltip(UI_TransformationsMenu __instance)
        {
            try
            {
                if (__instance == null) return;

                // 1. Atualiza todos os Text no Tooltip (título ULTIMATE SKILL / TRANSFORMATION)
                var skillNameText = _fSkillName?.GetValue(__instance) as Text;
                // The title Texts are not among the reflected fields, so they are found by
                // GameObject name across the whole root hierarchy of the skill-name Text, inactive
                // objects included.
                var canvasRoot = skillNameText != null ? skillNameText.transform.root : null;

                if (canvasRoot != null)
                {
                    var texts = canvasRoot.GetComponentsInChildren<Text>(true);
                    foreach (var txt in texts)
                    {
                        if (txt == null) continue;
                        string goName = txt.gameObject.name;
                        string localizedTitle = null;

                        if (goName == "Tooltip_main_skill_title_text")
                        {
                            // This key takes the tutorial branch of SafeGetString, so only
                            // TutorialTranslations or the English fallback given here can supply
                            // it.
                            localizedTitle = KingDBZFixPlugin.SafeGetString("KINGMOD_ULTIMATE_SKILL_TITLE", "ULTIMATE SKILL");
                        }
                        else if (goName == "Tooltip_main_transformation_title_text")
                        {
                            // This key goes through the general chain, and a complete miss shows
                            // the English fallback.
                            localizedTitle = KingDBZFixPlugin.SafeGetString("KINGMOD_TRANSFORMATION", "TRANSFORMATION");
                        }

                        if (localizedTitle != null && txt.text != localizedTitle)
                        {
                            txt.text = localizedTitle;
                        }
                    }
                }

                // 2. Transformation Name
                var transNameText = _fTransName?.GetValue(__instance) as Text;
                if (transNameText != null && !string.IsNullOrEmpty(transNameText.text))
                {
                    // The displayed name serves as both the lookup key and the fallback, so a name
                    // with no translation is left as it is.
                    transNameText.text = KingDBZFixPlugin.SafeGetString(transNameText.text, transNameText.text);
                }

                // 3. Skill Name & Skill Text
                var skillName = _fSkillName?.GetValue(__instance) as Text;
                if (skillName != null && !string.IsNullOrEmpty(skillName.text))
                {
                    skillName.text = KingDBZFixPlugin.SafeGetString(skillName.text, skillName.text);
                }

                var skillText = _fSkillText?.GetValue(__instance) as Text;
                if (skillText != null && !string.IsNullOrEmpty(skillText.text))
                {
                    // The description is tried as one key first, and only then split into a cost
                    // line and a body.
                    skillText.text = LocalizeSkillDescription(skillText.text);
                }
                    
                // 4. Radar stats tooltip text no popup
                var mainTooltipText = _fMainTooltipText?.GetValue(__instance) as Text;
                if (mainTooltipText != null && !string.IsNullOrEmpty(mainTooltipText.text))
                {
                    // Stat text is rewritten phrase by phrase, because its numbers change and the
                    // whole string can't serve as a key.
                    mainTooltipText.text = LocalizeStatsText(mainTooltipText.text);
                }

                // 5. Botões Remove & Toggle Extra
                var removeBtn = _fRemoveBtn?.GetValue(__instance) as Button;
                if (removeBtn != null)
                {
                    // The label is the first Text found under the button; the same approach is
                    // used for the toggle button below.
                    var labelText = removeBtn.GetComponentInChildren<Text>();
                    if (labelText != null)
                    {
                        string target = KingDBZFixPlugin.SafeGetString("KINGMOD_REMOVE", "REMOVE");
                        if (labelText.text != target) labelText.text = target;
                    }
                }

                var showExtraBtn = _fShowExtraBtn?.GetValue(__instance) as Button;
                if (showExtraBtn != null)
                {
                    var labelText = showExtraBtn.GetComponentInChildren<Text>();
                    if (labelText != null)
                    {
                        string target = KingDBZFixPlugin.SafeGetString("KINGMOD_TOGGLE_EXTRA", "TOGGLE EXTRA");
                        if (labelText.text != target) labelText.text = target;
                    }
                }
            }
            catch (Exception ex)
            {
                KingDBZFixPlugin.Log?.LogWarning("Erro em Postfix_UpdateTooltip: " + ex.Message);
            }
        }

        // ─── Forma/Transformação na Seleção Radar (Lateral Cards) ───────────

        [HarmonyPatch(typeof(UI_TransformationsMenu), "CreateTransformationElement")]
        [HarmonyPostfix]
        public static void Postfix_CreateTransformationElement(ref DynamicArray<GameObject> __0, MainTransformationState __3)
        {
            try
            {
                // __0 and __3 are the patched method's first and fourth arguments, taken by
                // position: the element list and the transformation state. Only the last element
                // in the list is treated as the card just created.
                if (__3 == null) return;
                int count = __0.GetCount();
                if (count > 0)
                {
                    GameObject lastElement = __0.AccessElement(count - 1);
                    if (lastElement != null)
                    {
                        var texts = lastElement.GetComponentsInChildren<Text>(true);
                        foreach (var t in texts)
                        {
                            if (t != null && !string.IsNullOrEmpty(t.text))
                            {
                                // Only Text whose content equals the state's display name is
                                // translated, which leaves numbers and other labels on the card
                                // untouched.
                                if (t.text == __3.GetDisplayName()) // Transformation Display Name
                                {
                                    t.text = KingDBZFixPlugin.SafeGetString(t.text, t.text);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        // ─── Helpers de Regex e Tradução de Texto ──────────────────────────

        public static string LocalizeSkillDescription(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;

            // Primeiro tenta traduzir o texto completo
            string full = KingDBZFixPlugin.SafeGetString(text, null);
            // With a null fallback, SafeGetString returns the input itself on a miss, so a
            // whole-text hit must differ from the input to count.
            if (!string.IsNullOrEmpty(full) && full != text)
            {
                return full;
            }

            // Se falhou, tenta o match com prefixo "Costs "
            var m = Regex.Match(text, @"^Costs\s+(<color=[^>]+>\d+\s*Ki</color>)\s*\n([\s\S]*)$", RegexOptions.IgnoreCase);
            // The pattern accepts only a "Costs" line whose colored amount is digits followed by
            // Ki, then a newline and a body that may span several lines; any other layout falls
            // through unchanged.
            if (m.Success)
            {
                // Example: "Costs <color=#03bcff>200 Ki</color>\nFires a blast" gives costPart
                // "<color=#03bcff>200 Ki</color>" and descPart "Fires a blast". Under pt-BR the
                // result is "Custa " + costPart + "\n" + the description's translation, or the
                // English description when it has none.
                string costPart = m.Groups[1].Value; // <color=#03bcff>200 Ki</color>
                string descPart = m.Groups[2].Value.Trim();
                
                string costPrefix = KingDBZFixPlugin.SafeGetString("KINGMOD_COSTS_PREFIX", "Costs ");
                string localizedDesc = KingDBZFixPlugin.SafeGetString(descPart, descPart);
                
                return costPrefix + costPart + "\n" + localizedDesc;
            }

            return text;
        }

        /// <summary>
        /// Each known English phrase is replaced everywhere it occurs. Contains and Replace compare
        /// ordinally and case-sensitively here, so "Total Mastery levels" and "Total Mastery Levels
        /// Required: " are separate targets. Under English, each replacement writes the same text
        /// back.
        /// </summary>
        public static string LocalizeStatsText(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;

            text = SafeReplace(text, "Total Mastery Levels Required: ", "KINGMOD_TOTAL_MASTERY_REQUIRED", "Total Mastery Levels Required: ");
            text = SafeReplace(text, "Total Mastery levels", "KINGMOD_TOTAL_MASTERY_LEVELS", "Total Mastery levels");
            text = SafeReplace(text, "Ki Drain: ", "KINGMOD_KI_DRAIN", "Ki Drain: ");
            text = SafeReplace(text, " Per Second", "KINGMOD_PER_SECOND", " Per Second");
            text = SafeReplace(text, "Charge Power: ", "KINGMOD_CHARGE_POWER", "Charge Power: ");

            // Stats Radar
            text = SafeReplace(text, "Damage: ", "KINGMOD_STAT_DAMAGE", "Damage: ");
            text = SafeReplace(text, "Armor: ", "KINGMOD_STAT_ARMOR", "Armor: ");
            text = SafeReplace(text, "Health Regen: ", "KINGMOD_STAT_HEALTH_REGEN", "Health Regen: ");
            text = SafeReplace(text, "Attack Speed: ", "KINGMOD_STAT_ATTACK_SPEED", "Attack Speed: ");
            text = SafeReplace(text, "Movement Speed: ", "KINGMOD_STAT_MOVE_SPEED", "Movement Speed: ");
            text = SafeReplace(text, "Max Health: ", "KINGMOD_STAT_MAX_HEALTH", "Max Health: ");

            text = SafeReplace(text, "Mastered ", "KINGMOD_MASTERED", "Mastered ");
            text = SafeReplace(text, "Power Level: ", "KINGMOD_POWER_LEVEL", "Power Level: ");
            text = SafeReplace(text, " has no stat boosts...", "KINGMOD_NO_STAT_BOOSTS", " has no stat boosts...");
            text = SafeReplace(text, "All Forms unlocked?", "KINGMOD_ALL_FORMS_UNLOCKED", "All Forms unlocked?");
            text = SafeReplace(text, " Mastery level(s) until next unlock", "KINGMOD_UNTIL_NEXT_UNLOCK", " Mastery level(s) until next unlock");

            return text;
        }

        /// <summary>
        /// Replaces every occurrence of one English phrase with its translation, adding back a
        /// leading or trailing space that the target has but the translation lacks, so the phrase
        /// still joins the numbers and names around it. Example: target " Per Second" with
        /// translation "Por Segundo" becomes " Por Segundo".
        /// </summary>
        private static string SafeReplace(string text, string target, string token, string fallback)
        {
            // When the phrase is absent, no lookup is made and the text is returned as it is.
            if (!text.Contains(target)) return text;

            string localized = KingDBZFixPlugin.SafeGetString(token, fallback);

            if (target.EndsWith(" ") && !localized.EndsWith(" "))
            {
                localized += " ";
            }
            if (target.StartsWith(" ") && !localized.StartsWith(" "))
            {
                localized = " " + localized;
            }

            return text.Replace(target, localized);
        }
    }
}
