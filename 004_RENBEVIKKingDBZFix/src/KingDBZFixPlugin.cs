/*
 * Supplies translations for KingModUtilities UI text and provides the single lookup that every
 * patch in this mod calls. On Awake the plugin confirms KingModUtilities is loaded and applies
 * each Harmony patch class separately. It then writes the built-in translations into RoR2's
 * current Language for tokens that are missing or unresolved, and repeats this each time the
 * language changes. SafeGetString resolves a key or literal UI text through a fixed chain:
 * MenuTranslations, then TutorialTranslations for tutorial keys, then RoR2's Language, then the
 * built-in dictionary, and last the caller's fallback or the token. The injection path and the
 * lookup path share the same static dictionary.
 */
using BepInEx;
using System;
using System.Collections.Generic;
using RoR2;

namespace RENBEVIK.KingDBZFix
{
    /// <summary>
    /// Holds three built-in tables, keyed pt-BR, tr and en, that all map the same set of keys;
    /// English serves any language code that matches none of them.
    /// </summary>
    public static class DBZLocalizationDictionary
    {
        /// <summary>
        /// The outer table ignores case, so "PT-BR" or "EN" still find their tables, but the inner
        /// tables use the default case-sensitive comparer, so keys must match exactly. Values with
        /// a leading or trailing space keep that space because LocalizeStatsText drops them into
        /// running text. The {0} in the *_FORMAT values is filled by string.Format in
        /// FormattingPatches.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _languages = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "pt-BR", new Dictionary<string, string> {
                {"Transformations", "Transformações"},
                {"KINGMOD_REMOVE", "REMOVER"},
                {"KINGMOD_TOGGLE_EXTRA", "ALTERNAR EXTRAS"},
                {"KINGMOD_COSTS_PREFIX", "Custa "},
                {"KINGMOD_TOTAL_MASTERY_REQUIRED", "Níveis de Maestria Totais Necessários: "},
                {"KINGMOD_TOTAL_MASTERY_LEVELS", "Níveis de Maestria Totais"},
                {"KINGMOD_KI_DRAIN", "Dreno de Ki: "},
                {"KINGMOD_PER_SECOND", " Por Segundo"},
                {"KINGMOD_CHARGE_POWER", "Poder de Carga: "},
                {"KINGMOD_STAT_DAMAGE", "Dano: "},
                {"KINGMOD_STAT_ARMOR", "Armadura: "},
                {"KINGMOD_STAT_HEALTH_REGEN", "Regeneração de Vida: "},
                {"KINGMOD_STAT_ATTACK_SPEED", "Velocidade de Ataque: "},
                {"KINGMOD_STAT_MOVE_SPEED", "Velocidade de Movimento: "},
                {"KINGMOD_STAT_MAX_HEALTH", "Vida Máxima: "},
                {"KINGMOD_MASTERED", "Dominado "},
                {"KINGMOD_POWER_LEVEL", "Nível de Poder: "},
                {"KINGMOD_NO_STAT_BOOSTS", " não possui bônus de atributos..."},
                {"KINGMOD_ALL_FORMS_UNLOCKED", "Todas as Formas desbloqueadas?"},
                {"KINGMOD_UNTIL_NEXT_UNLOCK", " nível(is) de Maestria até o próximo desbloqueio"},
                {"KINGMOD_COSTS_KI_FORMAT", "Custa <color=#03bcff>{0} de Ki</color>"},
                {"KINGMOD_DAMAGE_FORMAT", "<color=#E5C962>{0}% de Dano</color>"},
                {"KINGMOD_STAT_NAME_DAMAGE", "Dano"},
                {"KINGMOD_STAT_NAME_ARMOR", "Armadura"},
                {"KINGMOD_STAT_NAME_ATTACKSPEED", "Velocidade de Ataque"},
                {"KINGMOD_STAT_NAME_MOVESPEED", "Velocidade de Movimento"},
                {"KINGMOD_STAT_NAME_REGEN", "Regeneração de Vida"},
                {"KINGMOD_STAT_NAME_MAXHEALTH", "Vida Máxima"},
                {"KINGMOD_TUTORIAL_F1", "Ativar/Desativar Tutoriais pressionando F1"},
                {"KINGMOD_TUTORIAL_FORM_MASTERY", "Com a Maestria de Forma, ganhe Experiência com o tempo ou causando dano a inimigos. Subir o nível da forma concede o seguinte:\n- Um aumento no bônus de atributos da transformação.\n- Uma redução no dreno de Ki da transformação.\n- Um aumento na regeneração geral de Ki.\nNa Forma Base, regeneração de Ki e Ki máximo são aumentados."},
                {"KINGMOD_TUTORIAL_TRANSFORM_TRIGGER", "Quando seu nível de maestria for alto o suficiente, ative uma Transformação Principal tocando no botão de transformação (Padrão 'C') e reverta pressionando (Padrão 'X'). Ao desbloquear mais Transformações, pressione o botão novamente para ascender ainda mais além!"},
                {"KINGMOD_TUTORIAL_ULTIMATE_SKILL", "Enquanto transformado, você tem acesso a uma Habilidade Suprema. Ative-a pressionando a tecla vinculada abaixo."},
                {"KINGMOD_TUTORIAL_KI_RESOURCE", "Ki é um recurso que suas habilidades utilizam. Recupere Ki atingindo inimigos com sua habilidade primária."},
                {"KINGMOD_TUTORIAL_ZENKAI", "Ganhe Zenkais morrendo ou ficando abaixo de 20% de vida por 30 segundos. Concede atributos bônus permanentes."},
                {"KINGMOD_TUTORIAL_LIGHT_CHARGE", "Ganhe Carga de Luz atingindo inimigos com sua espada. Quando cheia, ative-a segurando o Botão de Transformação. Concede Dano e Chance Crítica bônus enquanto ativa."},
                {"KINGMOD_TUTORIALS_ENABLED", "Tutoriais Ativados"},
                {"KINGMOD_TUTORIALS_DISABLED", "Tutoriais Desativados"}
            } },
            { "tr", new Dictionary<string, string> {
                {"Transformations", "Dönüşümler"},
                {"KINGMOD_REMOVE", "KALDIR"},
                {"KINGMOD_TOGGLE_EXTRA", "EKSTRALARI AÇ/KAPAT"},
                {"KINGMOD_COSTS_PREFIX", "Gereken: "},
                {"KINGMOD_TOTAL_MASTERY_REQUIRED", "Gereken Toplam Ustalık Seviyesi: "},
                {"KINGMOD_TOTAL_MASTERY_LEVELS", "Toplam Ustalık Seviyeleri"},
                {"KINGMOD_KI_DRAIN", "Ki Tüketimi: "},
                {"KINGMOD_PER_SECOND", " Saniye Başına"},
                {"KINGMOD_CHARGE_POWER", "Şarj Gücü: "},
                {"KINGMOD_STAT_DAMAGE", "Hasar: "},
                {"KINGMOD_STAT_ARMOR", "Zırh: "},
                {"KINGMOD_STAT_HEALTH_REGEN", "Can Yenilenmesi: "},
                {"KINGMOD_STAT_ATTACK_SPEED", "Saldırı Hızı: "},
                {"KINGMOD_STAT_MOVE_SPEED", "Hareket Hızı: "},
                {"KINGMOD_STAT_MAX_HEALTH", "Maksimum Can: "},
                {"KINGMOD_MASTERED", "Ustalık Kazanıldı "},
                {"KINGMOD_POWER_LEVEL", "Güç Seviyesi: "},
                {"KINGMOD_NO_STAT_BOOSTS", " özellik takviyesi yok..."},
                {"KINGMOD_ALL_FORMS_UNLOCKED", "Tüm Formlar açıldı mı?"},
                {"KINGMOD_UNTIL_NEXT_UNLOCK", " Ustalık seviyesi sonraki açılışa kadar"},
                {"KINGMOD_COSTS_KI_FORMAT", "<color=#03bcff>{0} Ki</color> Harcar"},
                {"KINGMOD_DAMAGE_FORMAT", "<color=#E5C962>%{0} Hasar</color>"},
                {"KINGMOD_STAT_NAME_DAMAGE", "Hasar"},
                {"KINGMOD_STAT_NAME_ARMOR", "Zırh"},
                {"KINGMOD_STAT_NAME_ATTACKSPEED", "Saldırı Hızı"},
                {"KINGMOD_STAT_NAME_MOVESPEED", "Hareket Hızı"},
                {"KINGMOD_STAT_NAME_REGEN", "Can Yenilenmesi"},
                {"KINGMOD_STAT_NAME_MAXHEALTH", "Maksimum Can"},
                {"KINGMOD_TUTORIAL_F1", "F1 tuşuna basarak Öğreticileri Aç/Kapat"},
                {"KINGMOD_TUTORIAL_FORM_MASTERY", "Form Ustalığı ile zamanla veya düşmanlara hasar vererek Deneyim kazanın. Form seviyesini yükseltmek şunları sağlar:\n- Dönüşümünüzün özellik takviyesinde artış.\n- Dönüşümünüzün Ki tüketiminde azalma.\n- Genel Ki yenilenmenizde artış.\nTemel Formda Ki yenilenmesi ve maksimum Ki kazanılır."},
                {"KINGMOD_TUTORIAL_TRANSFORM_TRIGGER", "Ustalık seviyeniz yeterince yükseldiğinde, dönüşüm düğmesine (Varsayılan 'C') dokunarak bir Ana Dönüşümü etkinleştirin ve (Varsayılan 'X') basarak Gücü Azaltın. Daha fazla Dönüşüm açıldığında, daha da öteye yükselmek için dönüşüm düğmesine tekrar basın!"},
                {"KINGMOD_TUTORIAL_ULTIMATE_SKILL", "Dönüşmüş durumdayken bir Nihai Yeteneğe erişiminiz olur. Aşağıda atanan tuşa basarak etkinleştirin."},
                {"KINGMOD_TUTORIAL_KI_RESOURCE", "Ki, yeteneklerinizin kullandığı bir kaynaktır. Birincil yeteneğinizle düşmanlara vurarak bir kısmını geri kazanın."},
                {"KINGMOD_TUTORIAL_ZENKAI", "Ölerek veya 30 saniye boyunca %20 canın altında kalarak Zenkai kazanın. Kalıcı bonus özellikler sağlar."},
                {"KINGMOD_TUTORIAL_LIGHT_CHARGE", "Kılıcınızla düşmanlara vurarak Işık Şarjı kazanın. Dolduğunda, Dönüşüm Düğmesini basılı tutarak etkinleştirin. Aktifken bonus Hasar ve Kritik Şansı sağlar."},
                {"KINGMOD_TUTORIALS_ENABLED", "Öğreticiler Etkinleştirildi"},
                {"KINGMOD_TUTORIALS_DISABLED", "Öğreticiler Devre Dışı"}
            } },
            { "en", new Dictionary<string, string> {
                {"Transformations", "Transformations"},
                {"KINGMOD_REMOVE", "REMOVE"},
                {"KINGMOD_TOGGLE_EXTRA", "TOGGLE EXTRA"},
                {"KINGMOD_COSTS_PREFIX", "Costs "},
                {"KINGMOD_TOTAL_MASTERY_REQUIRED", "Total Mastery Levels Required: "},
                {"KINGMOD_TOTAL_MASTERY_LEVELS", "Total Mastery levels"},
                {"KINGMOD_KI_DRAIN", "Ki Drain: "},
                {"KINGMOD_PER_SECOND", " Per Second"},
                {"KINGMOD_CHARGE_POWER", "Charge Power: "},
                {"KINGMOD_STAT_DAMAGE", "Damage: "},
                {"KINGMOD_STAT_ARMOR", "Armor: "},
                {"KINGMOD_STAT_HEALTH_REGEN", "Health Regen: "},
                {"KINGMOD_STAT_ATTACK_SPEED", "Attack Speed: "},
                {"KINGMOD_STAT_MOVE_SPEED", "Movement Speed: "},
                {"KINGMOD_STAT_MAX_HEALTH", "Max Health: "},
                {"KINGMOD_MASTERED", "Mastered "},
                {"KINGMOD_POWER_LEVEL", "Power Level: "},
                {"KINGMOD_NO_STAT_BOOSTS", " has no stat boosts..."},
                {"KINGMOD_ALL_FORMS_UNLOCKED", "All Forms unlocked?"},
                {"KINGMOD_UNTIL_NEXT_UNLOCK", " Mastery level(s) until next unlock"},
                {"KINGMOD_COSTS_KI_FORMAT", "Costs <color=#03bcff>{0} Ki</color>"},
                {"KINGMOD_DAMAGE_FORMAT", "<color=#E5C962>{0}% Damage</color>"},
                {"KINGMOD_STAT_NAME_DAMAGE", "Damage"},
                {"KINGMOD_STAT_NAME_ARMOR", "Armor"},
                {"KINGMOD_STAT_NAME_ATTACKSPEED", "Attack Speed"},
                {"KINGMOD_STAT_NAME_MOVESPEED", "Movement Speed"},
                {"KINGMOD_STAT_NAME_REGEN", "Health Regen"},
                {"KINGMOD_STAT_NAME_MAXHEALTH", "Max Health"},
                {"KINGMOD_TUTORIAL_F1", "Enable/Disable Tutorials by pressing F1"},
                {"KINGMOD_TUTORIAL_FORM_MASTERY", "With Form Mastery, gain Experience over time or by damaging enemies. Levelling up the form grants the following:\n- An increase to your transformation's stat boost.\n- A reduction to the Ki drain of your transformation\n- An increase to your overall Ki regen.\nIn Base Form, Ki regen & max Ki is gained."},
                {"KINGMOD_TUTORIAL_TRANSFORM_TRIGGER", "Once your mastery level is high enough, activate a Main Transformation by tapping the transformation button (Default 'C') and Power Down by pressing (Default 'X'). When more Transformations unlock, press the transformation button again to ascend further beyond!"},
                {"KINGMOD_TUTORIAL_ULTIMATE_SKILL", "While transformed, you have access to an Ultimate Skill. Activate it by pressing the key binded below."},
                {"KINGMOD_TUTORIAL_KI_RESOURCE", "Ki is a resource that your skills use. Gain some back by hitting enemies with your primary skill."},
                {"KINGMOD_TUTORIAL_ZENKAI", "Gain Zenkai's by dying or staying below 20% health for 30 seconds. Grants permanent bonus stats."},
                {"KINGMOD_TUTORIAL_LIGHT_CHARGE", "Gain Light Charge by hitting enemies with your sword. Once full, activate it by holding the Transformation Button. Grants bonus Damage and Crit Chance while active."},
                {"KINGMOD_TUTORIALS_ENABLED", "Tutorials Enabled"},
                {"KINGMOD_TUTORIALS_DISABLED", "Tutorials Disabled"}
            } }
        };

        /// <summary>Returns a Dictionary with English fallback if not found.</summary>
        public static Dictionary<string, string> GetDictionaryForLanguage(string lang)
        {
            // Both callers already turn an empty code into "en", but this guard still matters for
            // direct calls, because TryGetValue throws on a null key.
            if (string.IsNullOrEmpty(lang)) return _languages["en"];

            // An exact match wins before any prefix check, and it ignores case, so "Pt-Br" returns
            // the pt-BR table here.
            if (_languages.TryGetValue(lang, out var dict))
                return dict;

            // Handle region variations (e.g., pt-PT -> pt-BR)
            if (lang.StartsWith("pt", StringComparison.OrdinalIgnoreCase))
                return _languages["pt-BR"];
            // Prefix matching sends region variants such as "tr-TR" to the Turkish table, the same
            // way every "pt" code above gets pt-BR.
            if (lang.StartsWith("tr", StringComparison.OrdinalIgnoreCase))
                return _languages["tr"];

            // Fallback para inglês
            return _languages["en"];
        }
    }

    /// <summary>
    /// The GUID here is reused as the Harmony ID, so UnpatchSelf in OnDestroy removes only the
    /// patches this plugin applied. With the hard dependency declared below, BepInEx does not load
    /// this plugin at all unless KingModUtilities is present.
    /// </summary>
    [BepInPlugin("torrenix.renbevik.kingdbzfix", "RENBEVIK - KingModUtilities Localization Fix", "1.0.0")]
    [BepInDependency("com.Kingpinush.KingModUtilities", BepInDependency.DependencyFlags.HardDependency)]
    public class KingDBZFixPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Assigned in Awake and static so the patch classes and static helpers can log; they call
        /// it with ?. because it may still be null.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource Log;

        /// <summary>
        /// Created only after the dependency check passes, so it stays null when KingModUtilities
        /// is absent, which is why OnDestroy uses ?. on it.
        /// </summary>
        private HarmonyLib.Harmony _harmony;

        private void Awake()
        {
            Log = Logger;
            
            // This runtime check works alongside the attribute: if KingModUtilities is not among
            // the loaded plugins, nothing is patched, no language event is hooked and no tokens
            // are injected.
            if (!BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.Kingpinush.KingModUtilities"))
            {
                Log.LogInfo("KingModUtilities não detectado. Patch de localização DBZ ignorado.");
                return;
            }

            // An exception that escapes here, for example from the event hookup or the first
            // injection, is logged once, and any patch groups already applied stay in place.
            try
            {
                _harmony = new HarmonyLib.Harmony("torrenix.renbevik.kingdbzfix");

                // Each class is patched on its own, so a patch target that can't be found in one
                // group does not keep the remaining groups from applying.
                PatchGroup(typeof(TransformationsMenuPatches));
                PatchGroup(typeof(FormattingPatches));
                PatchGroup(typeof(MenuHudPatches));
                PatchGroup(typeof(TutorialPatches));

                // The subscription makes every later language switch re-run the injection, and the
                // direct call right after it covers the language already active at load.
                RoR2.Language.onCurrentLanguageChanged += OnLanguageChanged;
                InjectFallbackTokens();
                
                Log.LogInfo("RENBEVIK - KingModUtilities Localization Fix (Goku, Vegeta, Trunks) carregado com sucesso!");
            }
            catch (Exception ex)
            {
                Log.LogError("Erro ao aplicar patch no KingModUtilities: " + ex.ToString());
            }
        }

        /// <summary>
        /// Applies the Harmony attributes of a single class and logs any failure instead of
        /// rethrowing it, which leaves Awake free to go on to the next group.
        /// </summary>
        private void PatchGroup(Type patchType)
        {
            try
            {
                _harmony.PatchAll(patchType);
            }
            catch (Exception ex)
            {
                Log?.LogError($"Falha ao aplicar {patchType.Name}: {ex}");
            }
        }

        /// <summary>
        /// Unhooks the static language event first so a destroyed plugin no longer injects tokens,
        /// then removes the patches registered under this plugin's Harmony ID.
        /// </summary>
        private void OnDestroy()
        {
            RoR2.Language.onCurrentLanguageChanged -= OnLanguageChanged;
            _harmony?.UnpatchSelf();
        }

        private static void OnLanguageChanged()
        {
            InjectFallbackTokens();
        }

        /// <summary>
        /// Writes the built-in translations into the active RoR2 Language, but only to fill gaps: a
        /// key is written when it is not registered, or when looking it up gives back the key
        /// itself, which is how an unresolved token appears. A value that already resolves to other
        /// text is never overwritten. This runs at load and on every language change, and it logs
        /// errors as warnings so nothing is thrown into the game's event.
        /// </summary>
        public static void InjectFallbackTokens()
        {
            try
            {
                var lang = RoR2.Language.currentLanguage;
                if (lang == null) return;

                string code = lang.name;
                // A Language object with no name is treated as English.
                if (string.IsNullOrEmpty(code)) code = "en";

                var dict = DBZLocalizationDictionary.GetDictionaryForLanguage(code);
                if (dict != null)
                {
                    foreach (var kvp in dict)
                    {
                        // Example: with pt-BR active, if KINGMOD_REMOVE resolves to
                        // "KINGMOD_REMOVE" it is set to "REMOVER"; if it already resolves to any
                        // other text, it is left alone.
                        if (!lang.TokenIsRegistered(kvp.Key) || lang.GetLocalizedStringByToken(kvp.Key) == kvp.Key)
                        {
                            lang.SetStringByToken(kvp.Key, kvp.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log?.LogWarning("Erro ao injetar tokens de fallback: " + ex.Message);
            }
        }

        /// <summary>
        /// Central lookup used by every patch; the token may be a KINGMOD_ key or literal UI text
        /// such as a transformation name. It returns the first hit from its sources in order, and
        /// otherwise the fallback, or the token itself when the fallback is null. An empty or null
        /// token returns the fallback or an empty string. Errors from RoR2's Language and from the
        /// dictionary are swallowed so UI patches never get an exception from here.
        /// </summary>
        public static string SafeGetString(string token, string fallback = null)
        {
            if (string.IsNullOrEmpty(token)) return fallback ?? "";

            // The literal text "Transformations" is renamed before any lookup, so every later step
            // searches for KINGMOD_TRANSFORMATIONS instead.
            if (token == "Transformations") token = "KINGMOD_TRANSFORMATIONS";

            // 1. Check in MenuTranslations for translation
            if (MenuTranslations.TryGet(RoR2.Language.currentLanguageName, token, out var mtTranslation))
            {
                // A hit in MenuTranslations takes priority over every other source, including
                // RoR2's own Language, and is returned without further checks.
                return mtTranslation;
            }

            // 2. Check in TutorialTranslations for translation
            if (token.StartsWith("KINGMOD_TUTORIAL_", StringComparison.Ordinal)
                || token == "KINGMOD_POPUP_ADDED_FORMAT"
                || token == "KINGMOD_ULTIMATE_SKILL_TITLE")
            {
                if (TutorialTranslations.TryGet(RoR2.Language.currentLanguageName, token, out var ttTranslation))
                {
                    return ttTranslation;
                }
                // Tutorial keys and the two listed popup and title keys stop here: they never
                // reach RoR2's Language or the built-in dictionary, so a miss in
                // TutorialTranslations ends at the fallback or the token.
                return fallback ?? token;
            }

            // 3. Check if the token is registered in Language
            try
            {
                var lang = RoR2.Language.currentLanguage;
                // For a registered token, a value that is empty or equal to the token counts as
                // untranslated, and the lookup moves on to the built-in dictionary.
                if (lang != null && lang.TokenIsRegistered(token))
                {
                    string val = lang.GetLocalizedStringByToken(token);
                    if (!string.IsNullOrEmpty(val) && val != token)
                    {
                        return val;
                    }
                }
                else
                {
                    // Tokens not registered in the current language still get one try through the
                    // static Language.GetString, and an empty or unchanged result counts as a
                    // miss.
                    string fallbackVal = RoR2.Language.GetString(token);
                    if (!string.IsNullOrEmpty(fallbackVal) && fallbackVal != token)
                    {
                        return fallbackVal;
                    }
                }
            }
            catch
            {
                // RoR2 Language error, continue to local dictionary fallback
            }

            // 4. Local Dictionary sync Fallback
            try
            {
                // The code mapping matches InjectFallbackTokens: empty and unknown codes go to
                // English, and pt and tr prefixes go to their tables. Example: "pt-PT" with token
                // "KINGMOD_MASTERED" yields "Dominado ".
                string code = RoR2.Language.currentLanguageName;
                if (string.IsNullOrEmpty(code)) code = "en";

                var dict = DBZLocalizationDictionary.GetDictionaryForLanguage(code);
                if (dict != null && dict.TryGetValue(token, out string val))
                {
                    return val;
                }
            }
            catch { }

            // Retorna o fallback original ou o próprio token como último recurso
            return fallback ?? token;
        }
    }
}
