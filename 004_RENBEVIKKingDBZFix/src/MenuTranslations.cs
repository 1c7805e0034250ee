/*
 * Holds built-in texts for the transformation menu in fifteen languages and looks one up by
 * language name and string key. Each language maps to a row of strings read by position, and Keys
 * gives the position of each key. A lookup is therefore a linear search in Keys followed by an
 * index into the language's row. TryGet is the only entry point, and it reports failure through
 * its bool result instead of a fallback text, which leaves the choice of default to its caller.
 */
using System;
using System.Collections.Generic;

namespace RENBEVIK.KingDBZFix
{
    internal static class MenuTranslations
    {
        /// <summary>
        /// Rows are positional: the string at index i translates Keys[i]. The en row serves as the
        /// reference; for example, "Base Form" at index 2 pairs with KINGMOD_BASE_FORM. A new key
        /// must be added at the same position in every row and in Keys. Fragments keep their
        /// leading or trailing spaces, as in " Per Second" or "Ki Drain: ", because they are joined
        /// to numbers or names. The last two entries carry a {0} placeholder and color tags for
        /// String.Format. Language names are compared ignoring case, so "fr", "ru" or "pt-br" find
        /// the rows written as "FR", "RU" and "pt-BR".
        /// </summary>
        private static readonly Dictionary<string, string[]> Data = new Dictionary<
            string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
        ["de"] = new[] {
        "Transformationen","Transformation","Grundform","Stufe","ENTFERNEN","EXTRAS UMSCHALTEN","Benötigte Meisterschaftsstufen insgesamt: ","Meisterschaftsstufen insgesamt","Ki-Verbrauch: "," pro Sekunde","Ladeleistung: ","Schaden: ","Rüstung: ","Gesundheitsregeneration: ","Angriffsgeschwindigkeit: ","Bewegungsgeschwindigkeit: ","Maximale Gesundheit: ","Gemeistert ","Kampfkraft: "," hat keine Attributsboni...","Alle Formen freigeschaltet?"," Meisterschaftsstufen bis zur nächsten Freischaltung","Kostet ","Kostet <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% Schaden</color>"},
        ["es-ES"] = new[] {
        "Transformaciones","Transformación","Forma base","Nivel","QUITAR","ALTERNAR EXTRAS","Niveles de dominio totales requeridos: ","Niveles de dominio total","Consumo de Ki: "," Por segundo","Potencia de carga: ","Daño: ","armadura: ","regeneración de salud: ","Velocidad de ataque: ","Velocidad de movimiento: ","Salud máxima: ","dominado ","Nivel de poder: "," no tiene aumentos de estadísticas...","¿Todas las formas desbloqueadas?"," Niveles de dominio hasta el próximo desbloqueo.","Cuesta ","Cuesta <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% de daño</color>"},
        ["es-419"] = new[] {
        "Transformaciones","Transformación","Forma base","Nivel","QUITAR","ALTERNAR EXTRAS","Niveles de dominio totales requeridos: ","Niveles de dominio total","Consumo de Ki: "," Por segundo","Potencia de carga: ","Daño: ","armadura: ","regeneración de salud: ","Velocidad de ataque: ","Velocidad de movimiento: ","Salud máxima: ","dominado ","Nivel de poder: "," no tiene aumentos de estadísticas...","¿Todas las formas desbloqueadas?"," Niveles de dominio hasta el próximo desbloqueo.","Cuesta ","Cuesta <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% de daño</color>"},
        ["FR"] = new[] {
        "Transformations","Transformation","Forme de base","Niveau","RETIRER","BASCULER EXTRAS","Niveaux de maîtrise totaux requis: ","Niveaux de maîtrise totaux","Consommation de Ki: "," Par seconde","Puissance de charge: ","Dégâts: ","Armure: ","Régénération de la santé: ","Vitesse d'attaque: ","Vitesse de déplacement: ","Santé maximale: ","Maîtrisé ","Niveau de puissance: "," n'a pas d'amélioration de statistiques...","Toutes les formes débloquées ?"," Niveaux de maîtrise jusqu'au prochain déverrouillage","Coûte ","Coûte <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% de dégâts</color>"},
        ["ja"] = new[] {
        "変身","変身","基本形態","レベル","解除","追加形態を切替","必要な合計マスタリーレベル: ","合計マスタリーレベル","気の消費: "," 毎秒","チャージ力: ","ダメージ: ","防御力: ","体力再生: ","攻撃速度: ","移動速度: ","最大体力: ","マスター済み ","戦闘力: "," ステータスブーストはありません...","全形態を解放済み？"," 次のロックが解除されるまでのマスタリーレベル","消費: ","消費: <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% ダメージ</color>"},
        ["IT"] = new[] {
        "Trasformazioni","Trasformazione","Forma base","Livello","RIMUOVI","MOSTRA/NASCONDI EXTRA","Livelli di padronanza totali richiesti: ","Livelli di padronanza totali","Consumo di Ki: "," Al secondo","Potenza di carica: ","Danno: ","Armatura: ","Rigenerazione della salute: ","Velocità d'attacco: ","Velocità di movimento: ","Salute massima: ","Padroneggiato ","Livello di potenza: "," non ha aumenti delle statistiche...","Tutte le forme sbloccate?"," Livelli di maestria fino al prossimo sblocco","Costa ","Costa <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% di danno</color>"},
        ["ko"] = new[] {
        "변신","변신","기본 형태","레벨","제거","추가 형태 전환","필요한 총 숙련도 레벨: ","총 숙련도 레벨","기 소모: "," 초당","충전력: ","피해: ","방어력: ","체력 재생: ","공격 속도: ","이동 속도: ","최대 체력: ","마스터 ","전투력: "," 스텟 부스트가 없습니다...","모든 형태를 해제했습니까?"," 다음 잠금 해제까지의 마스터리 레벨","소모: ","소모: <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% 피해</color>"},
        ["RU"] = new[] {
        "Превращения","Превращение","Базовая форма","Уровень","УБРАТЬ","ДОПОЛНИТЕЛЬНЫЕ ФОРМЫ","Общее количество требуемых уровней мастерства: ","Всего уровней мастерства","Расход Ки: "," в секунду","Мощность заряда: ","Урон: ","Броня: ","Регенерация здоровья: ","Скорость атаки: ","Скорость движения: ","Максимальное здоровье: ","Освоен ","Уровень силы: "," не имеет повышения характеристик...","Все формы разблокированы?"," Уровни мастерства до следующей разблокировки","Стоимость: ","Стоимость: <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% урона</color>"},
        ["zh-CN"] = new[] {
        "变身","变身","基础形态","等级","移除","切换额外形态","所需总精通等级: ","总精通等级","气消耗: "," 每秒","蓄力强度: ","伤害: ","护甲: ","生命回复: ","攻击速度: ","移动速度: ","最大生命值: ","已精通 ","战斗力: "," 没有属性加成...","所有形态均已解锁？"," 距离下次解锁所需精通等级","消耗：","消耗：<color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% 伤害</color>"},
        ["UA"] = new[] {
        "Перетворення","Перетворення","Базова форма","Рівень","ПРИБРАТИ","ДОДАТКОВІ ФОРМИ","Необхідні загальні рівні майстерності: ","Загальні рівні майстерності","Витрата Кі: "," За секунду","Потужність заряду: ","Шкода: ","Броня: ","Регенерація здоров'я: ","Швидкість атаки: ","Швидкість руху: ","Максимальне здоров'я: ","Опанував ","Рівень сили: "," не має підвищення характеристик...","Усі форми розблоковано?"," Рівні майстерності до наступного розблокування","Вартість: ","Вартість: <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% шкоди</color>"},
        ["tr"] = new[] {
        "Dönüşümler","Dönüşüm","Temel Form","Seviye","KALDIR","EKSTRALARI AÇ/KAPAT","Gerekli Toplam Ustalık Seviyesi: ","Toplam Ustalık Seviyesi","Ki Tüketimi: "," Saniyede","Şarj Gücü: ","Hasar: ","Zırh: ","Sağlık Yenilenmesi: ","Saldırı Hızı: ","Hareket Hızı: ","Maksimum Sağlık: ","Ustalaşmış ","Güç Seviyesi: "," istatistik artışı yok...","Tüm Formların kilidi açıldı mı?"," Bir sonraki kilidi açana kadar ustalık seviyeleri","Bedel: ","Bedel: <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% hasar</color>"},
        ["eo"] = new[] {
        "Transformoj","Transformo","Baza Formo","Nivelo","FORIGI","SXALTI EKSTRAJN","Bezonataj totalaj majstraj niveloj: ","Totalaj majstraj niveloj","Ki-konsumo: "," sekunde","Sxargxa potenco: ","Damagxo: ","Kiraso: ","Sanregenerado: ","Atakrapido: ","Movrapido: ","Maksimuma sano: ","Majstrita ","Potenca nivelo: "," ne havas atributajn gratifikojn...","Cxu cxiuj formoj estas malxsxlositaj?"," Majstraj niveloj gxis la sekva malxsxloso","Kostas ","Kostas <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% da damagxo</color>"},
        ["la"] = new[] {
        "Transformationes","Transformatio","Forma fundamentalis","Gradus","REMOVE","EXTRA MUTA","Gradus peritiae totales necessarii: ","Gradus peritiae totales","Consumptio Ki: "," per secundum","Potentia onerandi: ","Damnum: ","Lorica: ","Regeneratio salutis: ","Celeritas impetus: ","Celeritas motus: ","Salus maxima: ","Perfecta ","Gradus potentiae: "," nulla incrementa attributorum habet...","Omnes formae reseratae?"," Gradus peritiae usque ad proximam reserationem","Constat ","Constat <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% damni</color>"},
        ["en"] = new[] {
        "Transformations","Transformation","Base Form","Level","REMOVE","TOGGLE EXTRA","Total Mastery Levels Required: ","Total Mastery Levels","Ki Drain: "," Per Second","Charge Power: ","Damage: ","Armor: ","Health Regen: ","Attack Speed: ","Movement Speed: ","Max Health: ","Mastered ","Power Level: "," has no stat boosts...","All Forms unlocked?"," Mastery levels until next unlock","Costs ","Costs <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% Damage</color>"},
        ["pt-BR"] = new[] {
        "Transformações","Transformação","Forma Base","Nível","REMOVER","ALTERNAR EXTRAS","Níveis de Maestria Totais Necessários: ","Níveis de Maestria Totais","Dreno de Ki: "," Por Segundo","Poder de Carga: ","Dano: ","Armadura: ","Regeneração de Vida: ","Velocidade de Ataque: ","Velocidade de Movimento: ","Vida Máxima: ","Dominado ","Nível de Poder: "," não possui bônus de atributos...","Todas as formas desbloqueadas?"," Níveis de maestria até o próximo desbloqueio","Custa ","Custa <color=#03bcff>{0} Ki</color>","<color=#E5C962>{0}% de dano</color>"}
        };

        /// <summary>
        /// The order here sets each string's index in every Data row, and reordering this list
        /// without the rows shifts every translation after the moved key. Keys holds twenty-five
        /// entries, matching the twenty-five strings of the en row.
        /// </summary>
        private static readonly string[] Keys = new[] {
            "KINGMOD_TRANSFORMATIONS",
            "KINGMOD_TRANSFORMATION",
            "KINGMOD_BASE_FORM",
            "KINGMOD_LEVEL",
            "KINGMOD_REMOVE",
            "KINGMOD_TOGGLE_EXTRA",
            "KINGMOD_TOTAL_MASTERY_REQUIRED",
            "KINGMOD_TOTAL_MASTERY_LEVELS",
            "KINGMOD_KI_DRAIN",
            "KINGMOD_PER_SECOND",
            "KINGMOD_CHARGE_POWER",
            "KINGMOD_STAT_DAMAGE",
            "KINGMOD_STAT_ARMOR",
            "KINGMOD_STAT_HEALTH_REGEN",
            "KINGMOD_STAT_ATTACK_SPEED",
            "KINGMOD_STAT_MOVE_SPEED",
            "KINGMOD_STAT_MAX_HEALTH",
            "KINGMOD_MASTERED",
            "KINGMOD_POWER_LEVEL",
            "KINGMOD_NO_STAT_BOOSTS",
            "KINGMOD_ALL_FORMS_UNLOCKED",
            "KINGMOD_UNTIL_NEXT_UNLOCK",
            "KINGMOD_COSTS_PREFIX",
            "KINGMOD_COSTS_KI_FORMAT",
            "KINGMOD_DAMAGE_FORMAT"
        };

        /// <summary>
        /// The lookup succeeds only when the key is one of Keys and the language, after the uk
        /// alias, has a row. Otherwise value is null and the result is false. For example, ("uk",
        /// "KINGMOD_LEVEL") is redirected to "UA", finds index 3 and returns "Рівень".
        /// </summary>
        internal static bool TryGet(string language, string key, out string value)
        {
            // No row is keyed "uk", so that name is redirected to the row stored under UA. The
            // comparison ignores case, so "UK" is redirected too.
            if (string.Equals(language, "uk", StringComparison.OrdinalIgnoreCase)) language = "UA";
            // Array.IndexOf compares keys exactly and case-sensitively and returns -1 for an
            // unknown key, which fails the check below.
            int index = Array.IndexOf(Keys, key);
            string[] values;
            // The null check on language is needed because Dictionary.TryGetValue throws on a null
            // key. The key index is tested first, so an unknown key never reaches the dictionary.
            if (index >= 0 && language != null && Data.TryGetValue(language, out values))
            {
                value = values[index];
                return true;
            }
            // An out parameter must be assigned on every path, so failure sets null. Callers
            // should rely on the bool result, not on the value.
            value = null;
            return false;
        }
    }
}
