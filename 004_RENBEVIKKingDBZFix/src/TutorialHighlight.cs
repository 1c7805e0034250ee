/*
 * Colors game terms inside a localized tutorial string with rich-text color tags, then greys out
 * the closing lines of two specific tutorials. Apply picks the term table for the language code
 * from Terms and builds one alternation regex from that table's keys. The regex is built once per
 * language and cached in Patterns under PatternLock. Each match is replaced with the matched text
 * wrapped in that term's color tag. Line greying runs after term coloring, so it wraps lines that
 * may already contain color tags. It is chosen by comparing the token with two of the identifiers
 * that TutorialMatcher.FindToken can return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RENBEVIK.KingDBZFix
{
    /// <summary>
    /// Stateless apart from the lazily filled regex cache, so Apply can be called from any thread
    /// once the static fields are initialized.
    /// </summary>
    internal static class TutorialHighlight
    {
        /// <summary>
        /// Maps a language code to a table of term to hex color string; the color is pasted
        /// verbatim into the tag. Both levels compare keys with OrdinalIgnoreCase, so "fr" finds
        /// the "FR" table and "KI" finds the "Ki" entry. Terms of one category share a color across
        /// all languages, e.g. every Ki phrase uses #03bcff. These are index initializers, so a key
        /// repeated within one table, even one differing only in case, silently overwrites the
        /// earlier entry instead of throwing. Entry order inside a table does not matter, because
        /// Apply re-sorts the keys by length.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Terms = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["en"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Form Mastery"] = "#FF5400",
                ["Main Transformations"] = "#FF5400",
                ["Main Transformation"] = "#FF5400",
                ["Transformations"] = "#FF5400",
                ["transformation"] = "#FF5400",
                ["transformed"] = "#FF5400",
                ["Base Form"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["Ki regen"] = "#03bcff",
                ["Ki drain"] = "#03bcff",
                ["max Ki"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["Experience"] = "#E5C962",
                ["Damage"] = "#E5C962",
                ["Crit Chance"] = "#E5C962",
                ["stunned"] = "#E5C962",
                ["20% health"] = "#00FF00",
                ["Strain"] = "#FF0000",
                ["Light Charge"] = "#097CFF",
            },
            ["pt-BR"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Maestria de Forma"] = "#FF5400",
                ["Transformações Principais"] = "#FF5400",
                ["Transformação Principal"] = "#FF5400",
                ["Transformações"] = "#FF5400",
                ["transformação"] = "#FF5400",
                ["transformado"] = "#FF5400",
                ["Forma Base"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkais"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["regeneração geral de Ki"] = "#03bcff",
                ["regeneração de Ki"] = "#03bcff",
                ["dreno de Ki"] = "#03bcff",
                ["Ki máximo"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["Experiência"] = "#E5C962",
                ["Dano"] = "#E5C962",
                ["Chance Crítica"] = "#E5C962",
                ["atordoado"] = "#E5C962",
                ["20% de vida"] = "#00FF00",
                ["esforço"] = "#FF0000",
                ["Carga de Luz"] = "#097CFF"
            },
            ["de"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Formbeherrschung"] = "#FF5400",
                ["Haupttransformationen"] = "#FF5400",
                ["Haupttransformation"] = "#FF5400",
                ["Transformationen"] = "#FF5400",
                ["Transformation"] = "#FF5400",
                ["verwandelt"] = "#FF5400",
                ["Grundform"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkais"] = "#FF5400",
                ["Ki-Regeneration"] = "#03bcff",
                ["Ki-Verbrauch"] = "#03bcff",
                ["maximales Ki"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["Erfahrung"] = "#E5C962",
                ["Schaden"] = "#E5C962",
                ["kritische Trefferchance"] = "#E5C962",
                ["betäubt"] = "#E5C962",
                ["20 % deiner Gesundheit"] = "#00FF00",
                ["belastet"] = "#FF0000",
                ["Belastung"] = "#FF0000",
                ["leichte Ladung"] = "#097CFF"
            },
            ["es-419"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Maestría de forma"] = "#FF5400",
                ["Transformaciones Principales"] = "#FF5400",
                ["Transformación Principal"] = "#FF5400",
                ["transformaciones"] = "#FF5400",
                ["transformación"] = "#FF5400",
                ["transformado"] = "#FF5400",
                ["Forma Base"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["regeneración general de Ki"] = "#03bcff",
                ["consumo de Ki"] = "#03bcff",
                ["Ki máximo"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["experiencia"] = "#E5C962",
                ["daño"] = "#E5C962",
                ["probabilidad de crítico"] = "#E5C962",
                ["aturdido"] = "#E5C962",
                ["20% de salud"] = "#00FF00",
                ["esfuerzo"] = "#FF0000",
                ["carga ligera"] = "#097CFF"
            },
            ["es-ES"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Maestría de forma"] = "#FF5400",
                ["Transformaciones Principales"] = "#FF5400",
                ["Transformación Principal"] = "#FF5400",
                ["transformaciones"] = "#FF5400",
                ["transformación"] = "#FF5400",
                ["transformado"] = "#FF5400",
                ["Forma Base"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["regeneración general de Ki"] = "#03bcff",
                ["consumo de Ki"] = "#03bcff",
                ["Ki máximo"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["experiencia"] = "#E5C962",
                ["daño"] = "#E5C962",
                ["probabilidad de crítico"] = "#E5C962",
                ["aturdido"] = "#E5C962",
                ["20% de salud"] = "#00FF00",
                ["esfuerzo"] = "#FF0000",
                ["carga ligera"] = "#097CFF"
            },
            ["FR"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["maîtrise des formes"] = "#FF5400",
                ["transformations principales"] = "#FF5400",
                ["transformation principale"] = "#FF5400",
                ["transformations"] = "#FF5400",
                ["transformation"] = "#FF5400",
                ["forme de base"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["consommation de Ki"] = "#03bcff",
                ["régénération générale du Ki"] = "#03bcff",
                ["Ki maximal"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["expérience"] = "#E5C962",
                ["dégâts"] = "#E5C962",
                ["chances de coup critique"] = "#E5C962",
                ["étourdi"] = "#E5C962",
                ["20% de santé"] = "#00FF00",
                ["tension"] = "#FF0000",
                ["charge légère"] = "#097CFF"
            },
            ["IT"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["maestria delle forme"] = "#FF5400",
                ["Trasformazioni Principali"] = "#FF5400",
                ["Trasformazione Principale"] = "#FF5400",
                ["trasformazioni"] = "#FF5400",
                ["trasformazione"] = "#FF5400",
                ["trasformato"] = "#FF5400",
                ["forma base"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["consumo di Ki"] = "#03bcff",
                ["rigenerazione complessiva del Ki"] = "#03bcff",
                ["Ki massimo"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["esperienza"] = "#E5C962",
                ["danni"] = "#E5C962",
                ["probabilità critica"] = "#E5C962",
                ["stordito"] = "#E5C962",
                ["20% di salute"] = "#00FF00",
                ["sforzo"] = "#FF0000",
                ["Carica leggera"] = "#097CFF"
            },
            ["ja"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["形態熟練度"] = "#FF5400",
                ["メイン変身"] = "#FF5400",
                ["基本形態"] = "#FF5400",
                ["変身"] = "#FF5400",
                ["界王拳"] = "#FF5400",
                ["ゼンカイ"] = "#FF5400",
                ["気の回復量"] = "#03bcff",
                ["気の消費"] = "#03bcff",
                ["最大気力"] = "#03bcff",
                ["気"] = "#03bcff",
                ["経験値"] = "#E5C962",
                ["ダメージ"] = "#E5C962",
                ["クリティカル率"] = "#E5C962",
                ["気絶"] = "#E5C962",
                ["20%未満"] = "#00FF00",
                ["負担"] = "#FF0000",
                ["ライトチャージ"] = "#097CFF"
            },
            ["ko"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["형태 숙련도"] = "#FF5400",
                ["주 변신"] = "#FF5400",
                ["기본 형태"] = "#FF5400",
                ["변신"] = "#FF5400",
                ["계왕권"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["기 회복량"] = "#03bcff",
                ["기 회복"] = "#03bcff",
                ["기 소모"] = "#03bcff",
                ["최대 기"] = "#03bcff",
                ["기"] = "#03bcff",
                ["경험치"] = "#E5C962",
                ["피해"] = "#E5C962",
                ["치명타 확률"] = "#E5C962",
                ["기절"] = "#E5C962",
                ["20% 미만"] = "#00FF00",
                ["부담"] = "#FF0000",
                ["빛 충전"] = "#097CFF"
            },
            ["RU"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Мастерство формы"] = "#FF5400",
                ["основным трансформациям"] = "#FF5400",
                ["основную форму"] = "#FF5400",
                ["трансформации"] = "#FF5400",
                ["трансформаций"] = "#FF5400",
                ["трансформация"] = "#FF5400",
                ["базовой форме"] = "#FF5400",
                ["базовой формы"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Зенкай"] = "#FF5400",
                ["восстановления Ки"] = "#03bcff",
                ["утечки Ки"] = "#03bcff",
                ["количество Ки"] = "#03bcff",
                ["Ки"] = "#03bcff",
                ["опыт"] = "#E5C962",
                ["урон"] = "#E5C962",
                ["шанс критического удара"] = "#E5C962",
                ["оглушения"] = "#E5C962",
                ["здоровьем ниже 20%"] = "#00FF00",
                ["нагрузку"] = "#FF0000",
                ["нагрузки"] = "#FF0000",
                ["легкий заряд"] = "#097CFF"
            },
            ["UA"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["майстерності форми"] = "#FF5400",
                ["основним формам"] = "#FF5400",
                ["основну форму"] = "#FF5400",
                ["трансформації"] = "#FF5400",
                ["трансформація"] = "#FF5400",
                ["трансформованому"] = "#FF5400",
                ["базовій формі"] = "#FF5400",
                ["базової форми"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["витрати Кі"] = "#03bcff",
                ["відновлення Кі"] = "#03bcff",
                ["запас Кі"] = "#03bcff",
                ["Кі"] = "#03bcff",
                ["досвід"] = "#E5C962",
                ["шкода"] = "#E5C962",
                ["шкоди"] = "#E5C962",
                ["шанс критичного удару"] = "#E5C962",
                ["оглушення"] = "#E5C962",
                ["здоров’ям нижче 20%"] = "#00FF00",
                ["навантаження"] = "#FF0000",
                ["світловий заряд"] = "#097CFF"
            },
            ["zh-CN"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["形态精通"] = "#FF5400",
                ["主要变身"] = "#FF5400",
                ["基础形态"] = "#FF5400",
                ["变身"] = "#FF5400",
                ["界王拳"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["气恢复速度"] = "#03bcff",
                ["气消耗"] = "#03bcff",
                ["气上限"] = "#03bcff",
                ["气"] = "#03bcff",
                ["经验"] = "#E5C962",
                ["伤害"] = "#E5C962",
                ["暴击率"] = "#E5C962",
                ["眩晕"] = "#E5C962",
                ["生命值低于 20%"] = "#00FF00",
                ["负担"] = "#FF0000",
                ["光之充能"] = "#097CFF"
            },
            ["tr"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Form Ustalığı"] = "#FF5400",
                ["Ana Dönüşümlerin"] = "#FF5400",
                ["Ana Dönüşümü"] = "#FF5400",
                ["Dönüşümler"] = "#FF5400",
                ["Dönüşüm"] = "#FF5400",
                ["Dönüşmüş"] = "#FF5400",
                ["Temel Formunun"] = "#FF5400",
                ["Temel Formda"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["Ki yenilenmesi"] = "#03bcff",
                ["Ki tüketimi"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["Deneyim"] = "#E5C962",
                ["Hasar"] = "#E5C962",
                ["Kritik Şansı"] = "#E5C962",
                ["sersemleme"] = "#E5C962",
                ["%20 canın"] = "#00FF00",
                ["zorlanma"] = "#FF0000",
                ["zorlanmaya"] = "#FF0000",
                ["Işık Şarjı"] = "#097CFF"
            },
            ["eo"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["forma majstreco"] = "#FF5400",
                ["Cxefaj transformoj"] = "#FF5400",
                ["cxefan transformon"] = "#FF5400",
                ["transformoj"] = "#FF5400",
                ["transformon"] = "#FF5400",
                ["transformo"] = "#FF5400",
                ["transformiteco"] = "#FF5400",
                ["baza formo"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["Ki-regenerado"] = "#03bcff",
                ["Ki-regeneradon"] = "#03bcff",
                ["Ki-elfluon"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["sperton"] = "#E5C962",
                ["damagxon"] = "#E5C962",
                ["kritikan sxancon"] = "#E5C962",
                ["miregigxos"] = "#E5C962",
                ["20% da sano"] = "#00FF00",
                ["strecxigxas"] = "#FF0000",
                ["strecxigxo"] = "#FF0000",
                ["lumsxargon"] = "#097CFF"
            },
            ["la"] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["peritiam formae"] = "#FF5400",
                ["Transformationes principales"] = "#FF5400",
                ["transformationem principalem"] = "#FF5400",
                ["transformationis"] = "#FF5400",
                ["transformationem"] = "#FF5400",
                ["transformatus"] = "#FF5400",
                ["forma fundamentali"] = "#FF5400",
                ["formae fundamentalis"] = "#FF5400",
                ["Kaioken"] = "#FF5400",
                ["Zenkai"] = "#FF5400",
                ["regenerationem Ki"] = "#03bcff",
                ["consumptionem Ki"] = "#03bcff",
                ["Ki maximum"] = "#03bcff",
                ["Ki"] = "#03bcff",
                ["experientiam"] = "#E5C962",
                ["damnum"] = "#E5C962",
                ["probabilitatem ictus critici"] = "#E5C962",
                ["stuporis"] = "#E5C962",
                ["20% salutis"] = "#00FF00",
                ["fatigatur"] = "#FF0000",
                ["fatigatio"] = "#FF0000",
                ["Lucis cumulum"] = "#097CFF"
            }
        };

        /// <summary>
        /// One regex per language string as passed to Apply, filled on first use. It is keyed
        /// case-insensitively like Terms, so "fr" and "FR" share one cached pattern.
        /// </summary>
        private static readonly Dictionary<string, Regex> Patterns = new Dictionary<string, Regex>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Patterns is a plain Dictionary, which does not support concurrent writes. Holding this
        /// lock across both the lookup and the build means each language's regex is created and
        /// stored at most once.
        /// </summary>
        private static readonly object PatternLock = new object();

        /// <summary>
        /// Returns text with the terms of the given language colored; token only selects the extra
        /// line greying and may be null, since it is compared with ==.
        /// </summary>
        internal static string Apply(string language, string token, string text)
        {
            // Null or empty text or language returns the input as is, so a null text stays null
            // and nothing is cached.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(language)) return text;
            // "uk" (in any casing) is an alias for the "UA" table, and the cache entry is then
            // stored under "UA".
            if (string.Equals(language, "uk", StringComparison.OrdinalIgnoreCase)) language = "UA";
            // For a language with no table the text comes back untouched, including no line
            // greying, because this return comes before the token checks.
            if (!Terms.TryGetValue(language, out Dictionary<string, string> terms)) return text;
            Regex pattern;
            lock (PatternLock)
            {
                // Only the first call for a language builds the pattern; later calls reuse the
                // cached Regex outside the lock, which is fine because Regex matching is
                // thread-safe.
                if (!Patterns.TryGetValue(language, out pattern))
                {
                    // Longest keys come first because regex alternation takes the first
                    // alternative that matches at a position, not the longest one. With "Ki regen"
                    // listed ahead of "Ki", the text "Ki regen" becomes one colored span rather
                    // than a colored "Ki" followed by plain " regen". Keys of equal length keep
                    // their table order, since OrderByDescending is a stable sort.
                    IEnumerable<string> escaped = terms.Keys.OrderByDescending(x => x.Length)
                        .Select(x =>
                        {
                            // Escaping makes each term match literally, so spaces are kept and any
                            // term containing characters such as '.', '(' or '+' is not read as
                            // regex syntax.
                            string escapedTerm = Regex.Escape(x);
                            // Only terms of one or two letters drawn from Latin or Cyrillic,
                            // including Ukrainian І, Ї and Є, get lookarounds forbidding an
                            // adjacent letter or digit. So "Ki" matches in "Ki drain" but not
                            // inside "Kick". Longer terms, and short CJK or Hangul ones such as
                            // "気" or "기", have no guard and also match inside larger words, e.g.
                            // "Damage" inside "Damaged".
                            return x.Length <= 2 && Regex.IsMatch(x, "^[A-Za-zА-Яа-яІіЇїЄє]+$")
                                ? @"(?<![\p{L}\p{N}])" + escapedTerm + @"(?![\p{L}\p{N}])"
                                : escapedTerm;
                        });
                    // IgnoreCase lets "ki" or "DAMAGE" in the text match the table's spelling.
                    // CultureInvariant keeps that case folding independent of the current thread
                    // culture, such as the Turkish dotted and dotless i.
                    pattern = new Regex(string.Join("|", escaped), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                    // Stored under the language string used for lookup, so each distinct spelling
                    // of a code is looked up case-insensitively against the same entry.
                    Patterns[language] = pattern;
                }
            }
            // The callback looks up the exact matched text in terms. A match in different casing
            // still finds its color because the table's comparer ignores case, and the output
            // keeps the text's own casing, e.g. "max ki" becomes "<color=#03bcff>max ki</color>".
            // Replace scans the original text in one pass with non-overlapping matches, so the
            // inserted tags are never themselves rescanned.
            string highlighted = pattern.Replace(text,
                match => "<color=" + terms[match.Value] + ">" + match.Value + "</color>");
            // The line count is the number of '\n' characters plus one. A text ending in a newline
            // therefore has an empty last line, and that empty line is what the greying below
            // wraps.
            string[] lines = highlighted.Split('\n');
            // The Form Mastery text gets only its last line greyed, and only when there are at
            // least two lines; a single-line text keeps just its term colors.
            if (token == "KINGMOD_TUTORIAL_FORM_MASTERY" && lines.Length > 1)
                lines[lines.Length - 1] = "<color=#aaaaaa>" + lines[lines.Length - 1] + "</color>";
            // The Kaioken text needs at least eight lines before anything is greyed; a shorter
            // text is left with term colors only.
            if (token == "KINGMOD_TUTORIAL_KAIOKEN" && lines.Length >= 8)
            {
                // Wraps exactly the last three lines, e.g. with 10 lines indices 7, 8 and 9. Any
                // term color tags already in those lines end up nested inside the grey tag.
                for (int i = lines.Length - 3; i < lines.Length; i++)
                    lines[i] = "<color=#aaaaaa>" + lines[i] + "</color>";
            }
            // Rejoins with single '\n' separators, so the line structure is restored exactly as
            // split.
            return string.Join("\n", lines);
        }
    }
}
