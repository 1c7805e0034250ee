/*
 * Postfixes the ki-cost and damage description builders of KingModUtilities' MainPlugin so their
 * text is rebuilt from a localized format template, with the incoming number placed at {0}. The
 * template comes from KingDBZFixPlugin.SafeGetString, and an empty template leaves the original
 * result in place.
 */
using HarmonyLib;
using RoR2;
using NS_KingModUtilities;

namespace RENBEVIK.KingDBZFix
{
    public static class FormattingPatches
    {
        [HarmonyPatch(typeof(MainPlugin), "CreateKiCostDescription")]
        [HarmonyPostfix]
        public static void Postfix_CreateKiCostDescription(string numValue, ref string __result)
        {
            string template = KingDBZFixPlugin.SafeGetString("KINGMOD_COSTS_KI_FORMAT", null);
            if (!string.IsNullOrEmpty(template))
            {
                try
                {
                    // A template whose braces don't parse makes string.Format throw, and the empty
                    // catch then keeps the original __result.
                    __result = string.Format(template, numValue);
                }
                catch { }
            }
        }

        [HarmonyPatch(typeof(MainPlugin), "CreateDamageDescription")]
        [HarmonyPostfix]
        public static void Postfix_CreateDamageDescription(string numValue, ref string __result)
        {
            string template = KingDBZFixPlugin.SafeGetString("KINGMOD_DAMAGE_FORMAT", null);
            if (!string.IsNullOrEmpty(template))
            {
                try
                {
                    __result = string.Format(template, numValue);
                }
                catch { }
            }
        }
    }
}
