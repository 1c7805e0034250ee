/*
 * Serves per-language text for tutorial hints, an ultimate-skill heading and an "added" popup from
 * in-memory tables through one lookup method. The field maps a language tag to a table of message
 * keys, and TryGet walks it in two steps, tag then key, after rewriting the tag "uk" to "UA". Tags
 * match regardless of case, while message keys must match exactly. A miss at either step yields
 * false with a null value, and nothing here falls back to another language, so any fallback
 * belongs to the caller. The tables are built once, when the class is first used, and the shown
 * code never changes them.
 */
using System;
using System.Collections.Generic;

namespace RENBEVIK.KingDBZFix
{
    /// <summary>
    /// Static and internal, so it has no instances and is not part of any public surface; all of
    /// its state lives in the one read-only field below, and TryGet is the way to read it. The
    /// field is set during the type's static initialization, before it is first read, and that
    /// builds every language table at once rather than only the one asked for. The readonly
    /// modifier stops the field from being reassigned but does not freeze the dictionaries
    /// themselves; they stay unchanged only because no shown code writes to them.
    /// </summary>
    internal static class TutorialTranslations
    {
        /// <summary>
        /// Maps a language tag to that language's message table. The outer comparer ignores case,
        /// so "fr", "FR" and "Fr" all reach the table written "FR". The inner tables compare
        /// ordinally, so "kingmod_tutorial_f1" misses although "KINGMOD_TUTORIAL_F1" exists. Tags
        /// match only as whole strings: "es" reaches neither "es-419" nor "es-ES", and "pt" misses
        /// "pt-BR". Every table holds the same ten keys, so a key added to one must go into all of
        /// them, or lookups elsewhere return false. Entries are set through the indexer, so a key
        /// repeated within one table keeps its last value instead of throwing.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Data =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
            {
                ["en"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "ULTIMATE SKILL",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "With Form Mastery, gain Experience over time or by damaging enemies. Levelling up the form grants the following:\n- An increase to your transformation's stat boost.\n- A reduction to the Ki drain of your transformation\n- An increase to your overall Ki regen.\nIn Base Form, Ki regen & max Ki is gained.",
                    ["KINGMOD_TUTORIAL_F1"] = "Enable/Disable Tutorials by pressing F1",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Once your mastery level is high enough, activate a Main Transformation by tapping the transformation button (Default 'C') and Power Down by pressing (Default 'X'). When more Transformations unlock, press the transformation button again to ascend further beyond!",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "While transformed, you have access to an Ultimate Skill. Activate it by pressing the key binded below.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ki is a resource that your skills use. Gain some back by hitting enemies with your primary skill.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Gain Zenkai's by dying or staying below 20% health for 30 seconds. Grants permanent bonus stats.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Gain Light Charge by hitting enemies with your sword. Once full, activate it by holding the Transformation Button. Grants bonus Damage and Crit Chance while active.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Unlock Kaioken forms by levelling up your Base Form.\nArrows will display above the Kaioken Meter when Kaioken is available.\nTransform into Kaioken by holding the transformation button.\nWhile active, your body begins to Strain and fills the meter.\nIf the meter is full, you have a high chance of being stunned.\nLevelling up your Base Form increases your strain limit.\nHigher strain rates increase stun duration.\nMain Transformations require mastery to handle Kaioken.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "Added {0}!",
                },
                ["de"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "ULTIMATIVE FÄHIGKEIT",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ki ist eine Ressource, die Ihre Fähigkeiten nutzen. Gewinnen Sie etwas zurück, indem Sie Feinde mit Ihrer Primärfähigkeit treffen.",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Mit Formbeherrschung erhältst du mit der Zeit oder durch Schaden an Gegnern Erfahrung. Ein höheres Formlevel gewährt:\n- Einen höheren Attributbonus deiner Transformation.\n- Einen geringeren Ki-Verbrauch deiner Transformation.\n- Eine höhere allgemeine Ki-Regeneration.\nIn der Grundform steigen Ki-Regeneration und maximales Ki.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Erhalte Zenkais, indem du stirbst oder 30 Sekunden lang unter 20 % deiner Gesundheit bleibst. Gewährt dauerhafte Bonusstatistiken.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Erhalte leichte Ladung, indem du Feinde mit deinem Schwert triffst. Sobald es voll ist, aktivieren Sie es, indem Sie die Transformationstaste gedrückt halten. Gewährt zusätzlichen Schaden und kritische Trefferchance, solange es aktiv ist.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Ist dein Meisterschaftslevel hoch genug, tippe auf die Transformationstaste (standardmäßig C), um eine Haupttransformation zu aktivieren; mit X kehrst du zu einer niedrigeren Form zurück. Sind weitere Transformationen freigeschaltet, drücke die Taste erneut, um weiter aufzusteigen!",
                    ["KINGMOD_TUTORIAL_F1"] = "Aktivieren/deaktivieren Sie Tutorials, indem Sie F1 drücken",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Schalte Kaioken-Formen frei, indem du deine Grundform aufwertest.\nIst Kaioken verfügbar, erscheinen Pfeile über der Kaioken-Anzeige.\nHalte die Transformationstaste gedrückt, um Kaioken zu aktivieren.\nWährenddessen wird dein Körper belastet und die Anzeige füllt sich.\nIst sie voll, wirst du mit hoher Wahrscheinlichkeit betäubt.\nEin höheres Level der Grundform erhöht deine Belastungsgrenze.\nEine schnellere Belastung verlängert die Betäubung.\nHaupttransformationen benötigen Meisterschaft, um Kaioken standzuhalten.",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Während du verwandelt bist, hast du Zugang zu einer ultimativen Fähigkeit. Aktivieren Sie es, indem Sie die unten zugeordnete Taste drücken.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} hinzugefügt!",
                },
                ["es-419"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "HABILIDAD DEFINITIVA",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Mientras estás transformado, tienes acceso a una habilidad definitiva. Actívelo presionando la tecla adjunta a continuación.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ki es un recurso que utilizan tus habilidades. Recupera algo golpeando a los enemigos con tu habilidad principal.",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Con Maestría de forma, ganas experiencia con el tiempo o al dañar enemigos. Subir de nivel la forma otorga:\n- Mayor bonificación de atributos de la transformación.\n- Menor consumo de Ki de la transformación.\n- Mayor regeneración general de Ki.\nEn la Forma Base aumentan la regeneración y el Ki máximo.",
                    ["KINGMOD_TUTORIAL_F1"] = "Activar/desactivar tutoriales pulsando F1",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Cuando tu nivel de maestría sea suficiente, pulsa el botón de transformación (C por defecto) para activar una Transformación Principal y X por defecto para reducir tu poder. Al desbloquear más transformaciones, vuelve a pulsar el botón para ascender aún más.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Gana Zenkai muriendo o manteniéndote por debajo del 20% de salud durante 30 segundos. Otorga estadísticas de bonificación permanentes.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Desbloquea formas de Kaioken subiendo de nivel la Forma Base.\nCuando Kaioken esté disponible, aparecerán flechas sobre su medidor.\nMantén pulsado el botón de transformación para activarlo.\nMientras esté activo, tu cuerpo acumula esfuerzo y llena el medidor.\nSi se llena, tienes una alta probabilidad de quedar aturdido.\nSubir de nivel la Forma Base aumenta tu límite de esfuerzo.\nUna mayor acumulación de esfuerzo aumenta la duración del aturdimiento.\nLas Transformaciones Principales necesitan maestría para soportar Kaioken.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Obtén carga ligera golpeando a los enemigos con tu espada. Una vez lleno, actívalo manteniendo presionado el botón de transformación. Otorga daño adicional y probabilidad de crítico mientras está activo.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "¡{0} añadido!",
                },
                ["es-ES"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "HABILIDAD DEFINITIVA",
                    ["KINGMOD_TUTORIAL_F1"] = "Activar/desactivar tutoriales pulsando F1",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Con Maestría de forma, ganas experiencia con el tiempo o al dañar enemigos. Subir de nivel la forma otorga:\n- Mayor bonificación de atributos de la transformación.\n- Menor consumo de Ki de la transformación.\n- Mayor regeneración general de Ki.\nEn la Forma Base aumentan la regeneración y el Ki máximo.",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Mientras estás transformado, tienes acceso a una habilidad definitiva. Actívelo presionando la tecla adjunta a continuación.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ki es un recurso que utilizan tus habilidades. Recupera algo golpeando a los enemigos con tu habilidad principal.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Obtén carga ligera golpeando a los enemigos con tu espada. Una vez lleno, actívalo manteniendo presionado el botón de transformación. Otorga daño adicional y probabilidad de crítico mientras está activo.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Cuando tu nivel de maestría sea suficiente, pulsa el botón de transformación (C por defecto) para activar una Transformación Principal y X por defecto para reducir tu poder. Al desbloquear más transformaciones, vuelve a pulsar el botón para ascender aún más.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Desbloquea formas de Kaioken subiendo de nivel la Forma Base.\nCuando Kaioken esté disponible, aparecerán flechas sobre su medidor.\nMantén pulsado el botón de transformación para activarlo.\nMientras esté activo, tu cuerpo acumula esfuerzo y llena el medidor.\nSi se llena, tienes una alta probabilidad de quedar aturdido.\nSubir de nivel la Forma Base aumenta tu límite de esfuerzo.\nUna mayor acumulación de esfuerzo aumenta la duración del aturdimiento.\nLas Transformaciones Principales necesitan maestría para soportar Kaioken.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Gana Zenkai muriendo o manteniéndote por debajo del 20% de salud durante 30 segundos. Otorga estadísticas de bonificación permanentes.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "¡{0} añadido!",
                },
                ["FR"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "COMPÉTENCE ULTIME",
                    ["KINGMOD_TUTORIAL_F1"] = "Activer/Désactiver les didacticiels en appuyant sur F1",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Avec la maîtrise des formes, gagnez de l'expérience au fil du temps ou en blessant des ennemis. Augmenter le niveau d'une forme donne :\n- Un meilleur bonus de caractéristiques de la transformation.\n- Une réduction de sa consommation de Ki.\n- Une meilleure régénération générale du Ki.\nEn forme de base, la régénération et le Ki maximal augmentent.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Lorsque votre niveau de maîtrise est suffisant, appuyez sur le bouton de transformation (C par défaut) pour activer une transformation principale, et sur X par défaut pour revenir à une forme inférieure. Une fois d'autres transformations débloquées, appuyez à nouveau pour atteindre un niveau supérieur !",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Pendant votre transformation, vous avez accès à une compétence ultime. Activez-le en appuyant sur la touche liée ci-dessous.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Débloquez les formes Kaioken en augmentant le niveau de votre forme de base.\nDes flèches apparaissent au-dessus de la jauge lorsque Kaioken est disponible.\nMaintenez le bouton de transformation pour l'activer.\nPendant son activation, votre corps accumule de la tension et la jauge se remplit.\nSi elle est pleine, vous risquez fortement d'être étourdi.\nAugmenter le niveau de la forme de base élève votre limite de tension.\nUne accumulation plus rapide prolonge l'étourdissement.\nLes transformations principales exigent de la maîtrise pour supporter Kaioken.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Gagnez Zenkai en mourant ou en restant en dessous de 20% de santé pendant 30 secondes. Accorde des statistiques bonus permanentes.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Gagnez une charge légère en frappant les ennemis avec votre épée. Une fois plein, activez-le en maintenant le bouton Transformation enfoncé. Accorde un bonus de dégâts et de chances de coup critique lorsqu'il est actif.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ki est une ressource que vos compétences utilisent. Récupérez-en en frappant les ennemis avec votre compétence principale.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} ajouté !",
                },
                ["IT"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "ABILITÀ SUPREMA",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Ottieni Zenkai morendo o rimanendo al di sotto del 20% di salute per 30 secondi. Concede statistiche bonus permanenti.",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Mentre sei trasformato, hai accesso a un'abilità suprema. Attivalo premendo il tasto associato di seguito.",
                    ["KINGMOD_TUTORIAL_F1"] = "Abilita/Disabilita i tutorial premendo F1",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Il Ki è una risorsa utilizzata dalle tue abilità. Guadagnane un po' colpendo i nemici con la tua abilità principale.",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Con la maestria delle forme, ottieni esperienza nel tempo o danneggiando i nemici. Aumentare il livello della forma concede:\n- Un maggior bonus alle statistiche della trasformazione.\n- Un minor consumo di Ki della trasformazione.\n- Una maggiore rigenerazione complessiva del Ki.\nNella forma base aumentano la rigenerazione e il Ki massimo.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Quando il livello di maestria è sufficiente, premi il pulsante di trasformazione (C per impostazione predefinita) per attivare una Trasformazione Principale e X per tornare a una forma inferiore. Quando sblocchi altre trasformazioni, premi di nuovo il pulsante per ascendere ancora!",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Ottieni Carica leggera colpendo i nemici con la tua spada. Una volta pieno, attivalo tenendo premuto il pulsante di trasformazione. Concede danni bonus e probabilità critica mentre è attivo.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Sblocca le forme Kaioken aumentando il livello della Forma Base.\nQuando Kaioken è disponibile, sopra l'indicatore appaiono delle frecce.\nTieni premuto il pulsante di trasformazione per attivarlo.\nMentre è attivo, il corpo accumula sforzo e l'indicatore si riempie.\nSe è pieno, hai un'alta probabilità di essere stordito.\nAumentare il livello della Forma Base alza il limite di sforzo.\nUn accumulo di sforzo più rapido aumenta la durata dello stordimento.\nLe Trasformazioni Principali richiedono maestria per sostenere Kaioken.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} aggiunto!",
                },
                ["ja"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "究極技",
                    ["KINGMOD_TUTORIAL_F1"] = "F1キーでチュートリアルを表示・非表示にします。",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "形態熟練度により、時間の経過または敵へのダメージで経験値を獲得します。形態のレベルを上げると：\n- 変身による能力値ボーナスが増加します。\n- 変身中の気の消費が減少します。\n- 全体の気の回復量が増加します。\n基本形態では気の回復量と最大気力が増加します。",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "変身中は究極技を使用できます。下に割り当てられたキーを押して発動します。",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "熟練度が十分に上がると、変身ボタン（初期設定 C）を押してメイン変身を発動し、パワーダウン（初期設定 X）で下位の形態に戻れます。さらに変身を解放したら、変身ボタンをもう一度押して上位形態へ！",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "基本形態のレベルを上げると界王拳の形態が解放されます。\n界王拳が使用可能になると、ゲージの上に矢印が表示されます。\n変身ボタンを長押しして界王拳を発動します。\n発動中は体への負担が増え、ゲージが溜まります。\nゲージが満タンになると高確率で気絶します。\n基本形態のレベルを上げると負担の上限が上がります。\n負担の蓄積速度が高いほど気絶時間が長くなります。\nメイン変身で界王拳に耐えるには熟練度が必要です。",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "気はスキルが消費する資源です。メインスキルで敵を攻撃すると一部回復します。",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "剣で敵を攻撃するとライトチャージが蓄積します。満タンになったら変身ボタンを長押しして発動。発動中はダメージとクリティカル率が上昇します。",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "死亡するか、体力が20%未満の状態で30秒間耐えると、ゼンカイを獲得し、能力値が恒久的に上昇します。",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0}を追加！",
                },
                ["ko"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "궁극기",
                    ["KINGMOD_TUTORIAL_F1"] = "F1을 눌러 튜토리얼을 켜거나 끕니다.",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "형태 숙련도를 통해 시간이 지나거나 적에게 피해를 주면 경험치를 얻습니다. 형태의 레벨을 올리면:\n- 변신의 능력치 보너스가 증가합니다.\n- 변신 중 기 소모가 감소합니다.\n- 전체 기 회복량이 증가합니다.\n기본 형태에서는 기 회복과 최대 기가 증가합니다.",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "변신 중에는 궁극기를 사용할 수 있습니다. 아래에 지정된 키를 눌러 발동하세요.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "숙련도 레벨이 충분하면 변신 버튼(기본 C)을 눌러 주 변신을 활성화하고, 단계 하강 버튼(기본 X)을 눌러 낮은 형태로 돌아갑니다. 추가 변신을 해제한 뒤 변신 버튼을 다시 누르면 더 높은 형태로 올라갑니다!",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "검으로 적을 맞혀 빛 충전을 모읍니다. 가득 차면 변신 버튼을 길게 눌러 활성화하세요. 활성화 중에는 피해와 치명타 확률이 증가합니다.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "죽거나 체력이 20% 미만인 상태로 30초를 버티면 Zenkai를 얻어 능력치가 영구적으로 증가합니다.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "기는 스킬에 사용하는 자원입니다. 기본 스킬로 적을 맞히면 일부 회복합니다.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "기본 형태의 레벨을 올려 계왕권 형태를 해제하세요.\n계왕권을 사용할 수 있으면 계량기 위에 화살표가 표시됩니다.\n변신 버튼을 길게 눌러 계왕권을 활성화하세요.\n활성화 중에는 몸에 부담이 쌓이며 계량기가 찹니다.\n계량기가 가득 차면 높은 확률로 기절합니다.\n기본 형태의 레벨을 올리면 부담 한도가 늘어납니다.\n부담이 더 빠르게 쌓일수록 기절 시간이 길어집니다.\n주 변신 상태에서 계왕권을 버티려면 숙련도가 필요합니다.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} 추가!",
                },
                ["RU"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "УЛЬТИМАТИВНЫЙ НАВЫК",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Используя «Мастерство формы», вы получаете опыт с течением времени или нанося урон врагам. Повышение уровня формы дает следующее:\n- Увеличение повышения характеристик вашей трансформации.\n- Уменьшение утечки Ки в вашей трансформации.\n- Увеличение общего восстановления Ки.\nВ базовой форме достигается регенерация Ки и максимальное количество Ки.",
                    ["KINGMOD_TUTORIAL_F1"] = "Включите/отключите учебные пособия, нажав F1.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Когда уровень мастерства достаточен, нажмите кнопку трансформации (по умолчанию C), чтобы активировать основную форму, и кнопку снижения силы (по умолчанию X), чтобы вернуться к более низкой. После открытия новых трансформаций нажмите кнопку ещё раз, чтобы подняться выше!",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Получите легкий заряд, поражая врагов мечом. Когда он заполнится, активируйте его, удерживая кнопку трансформации. Пока активно, дает дополнительный урон и шанс критического удара.",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Во время трансформации у вас есть доступ к Высшему Навыку. Активируйте его, нажав клавишу, указанную ниже.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Получите Зенкай, умерев или оставаясь со здоровьем ниже 20% в течение 30 секунд. Предоставляет постоянный бонус к характеристикам.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ки — это ресурс, который используют ваши навыки. Получите немного обратно, поражая врагов своим основным навыком.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Повышайте уровень базовой формы, чтобы открыть формы Kaioken.\nКогда Kaioken доступен, над его шкалой появляются стрелки.\nУдерживайте кнопку трансформации, чтобы активировать Kaioken.\nПока он действует, тело накапливает нагрузку, заполняя шкалу.\nКогда шкала полна, высока вероятность оглушения.\nПовышение уровня базовой формы увеличивает предел нагрузки.\nБолее быстрое накопление нагрузки продлевает оглушение.\nОсновным трансформациям нужно мастерство, чтобы выдерживать Kaioken.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} добавлено!",
                },
                ["UA"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "УЛЬТИМАТИВНА НАВИЧКА",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Коли рівень майстерності достатній, натисніть кнопку трансформації (типово C), щоб активувати основну форму, а кнопку зниження сили (типово X) — щоб повернутися до нижчої. Розблокувавши інші трансформації, натисніть кнопку знову, щоб піднятися вище!",
                    ["KINGMOD_TUTORIAL_F1"] = "Натисніть F1, щоб увімкнути або вимкнути навчання.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Накопичуйте світловий заряд, влучаючи мечем по ворогах. Коли він заповниться, утримуйте кнопку трансформації для активації. Під час дії зростають шкода й шанс критичного удару.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Кі — ресурс, який використовують ваші навички. Влучайте по ворогах основною навичкою, щоб частково його відновити.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Отримуйте Zenkai після смерті або перебування зі здоров’ям нижче 20% протягом 30 секунд. Він назавжди підвищує характеристики.",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Завдяки майстерності форми здобувайте досвід з часом або завдаючи шкоди ворогам. Підвищення рівня форми дає:\n- Більший бонус характеристик трансформації.\n- Менші витрати Кі під час трансформації.\n- Краще загальне відновлення Кі.\nУ базовій формі зростають відновлення та максимальний запас Кі.",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "У трансформованому стані вам доступна ультимативна навичка. Активуйте її призначеною нижче клавішею.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Підвищуйте рівень базової форми, щоб розблокувати форми Kaioken.\nКоли Kaioken доступний, над його шкалою з’являються стрілки.\nУтримуйте кнопку трансформації, щоб активувати Kaioken.\nПоки він діє, тіло накопичує навантаження, а шкала заповнюється.\nКоли шкала повна, є високий шанс оглушення.\nПідвищення рівня базової форми збільшує межу навантаження.\nШвидше накопичення навантаження збільшує тривалість оглушення.\nОсновним формам потрібна майстерність, щоб витримати Kaioken.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} додано!",
                },
                ["zh-CN"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "终极技能",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "通过形态精通，随时间推移或伤害敌人可获得经验。提升形态等级可获得：\n- 提高变身带来的属性加成。\n- 降低变身时的气消耗。\n- 提高整体气恢复速度。\n在基础形态下，气恢复速度和气上限会提高。",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "用剑击中敌人可积累光之充能。充满后长按变身键激活；激活期间提高伤害和暴击率。",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "精通等级足够高后，轻按变身键（默认 C）激活主要变身，按降阶键（默认 X）降低形态。解锁更多变身后，再次按下变身键即可继续提升！",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "死亡或生命值低于 20% 持续 30 秒可获得Zenkai，永久提高属性。",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "变身后可使用终极技能。按下方绑定的按键即可发动。",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "气是技能使用的资源。用主技能击中敌人可以恢复一部分气。",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "提升基础形态等级可解锁界王拳形态。\n界王拳可用时，计量条上方会显示箭头。\n长按变身键可激活界王拳。\n激活期间身体逐渐承受负担，计量条随之填充。\n计量条满时，你很可能被眩晕。\n提升基础形态等级可提高负担上限。\n负担积累越快，眩晕持续时间越长。\n主要变身需要足够的精通才能承受界王拳。",
                    ["KINGMOD_TUTORIAL_F1"] = "按 F1 启用或关闭教程。",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "已添加 {0}！",
                },
                ["pt-BR"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "HABILIDADE SUPREMA",
                    ["KINGMOD_TUTORIAL_F1"] = "Ativar/Desativar Tutoriais pressionando F1",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Com a Maestria de Forma, ganhe Experiência com o tempo ou causando dano a inimigos. Subir o nível da forma concede o seguinte:\n- Um aumento no bônus de atributos da transformação.\n- Uma redução no dreno de Ki da transformação.\n- Um aumento na regeneração geral de Ki.\nNa Forma Base, regeneração de Ki e Ki máximo são aumentados.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Quando seu nível de maestria for alto o suficiente, ative uma Transformação Principal tocando no botão de transformação (Padrão 'C') e reverta pressionando (Padrão 'X'). Ao desbloquear mais Transformações, pressione o botão novamente para ascender ainda mais além!",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Enquanto transformado, você tem acesso a uma Habilidade Suprema. Ative-a pressionando a tecla vinculada abaixo.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ki é um recurso que suas habilidades utilizam. Recupere Ki atingindo inimigos com sua habilidade primária.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Ganhe Zenkais morrendo ou ficando abaixo de 20% de vida por 30 segundos. Concede atributos bônus permanentes.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Ganhe Carga de Luz atingindo inimigos com sua espada. Quando cheia, ative-a segurando o Botão de Transformação. Concede Dano e Chance Crítica bônus enquanto ativa.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Desbloqueie formas de Kaioken aumentando o nível da Forma Base.\nSetas aparecem acima do medidor de Kaioken quando ele está disponível.\nSegure o botão de transformação para ativá-lo.\nEnquanto estiver ativo, seu corpo acumula esforço e enche o medidor.\nCom o medidor cheio, há grande chance de ficar atordoado.\nAumentar o nível da Forma Base eleva seu limite de esforço.\nTaxas maiores de esforço aumentam a duração do atordoamento.\nAs Transformações Principais exigem maestria para suportar Kaioken.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} adicionado!",
                },
                ["tr"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "NİHAİ YETENEK",
                    ["KINGMOD_TUTORIAL_F1"] = "F1 tuşuna basarak Öğreticileri Aç/Kapat",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Form Ustalığı ile zamanla veya düşmanlara hasar vererek Deneyim kazanın. Form seviyesini yükseltmek şunları sağlar:\n- Dönüşümünüzün özellik takviyesinde artış.\n- Dönüşümünüzün Ki tüketiminde azalma.\n- Genel Ki yenilenmenizde artış.\nTemel Formda Ki yenilenmesi ve maksimum Ki kazanılır.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Ustalık seviyeniz yeterince yükseldiğinde, dönüşüm düğmesine (Varsayılan 'C') dokunarak bir Ana Dönüşümü etkinleştirin ve (Varsayılan 'X') basarak Gücü Azaltın. Daha fazla Dönüşüm açıldığında, daha da öteye yükselmek için dönüşüm düğmesine tekrar basın!",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Dönüşmüş durumdayken bir Nihai Yeteneğe erişiminiz olur. Aşağıda atanan tuşa basarak etkinleştirin.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ki, yeteneklerinizin kullandığı bir kaynaktır. Birincil yeteneğinizle düşmanlara vurarak bir kısmını geri kazanın.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Ölerek veya 30 saniye boyunca %20 canın altında kalarak Zenkai kazanın. Kalıcı bonus özellikler sağlar.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Kılıcınızla düşmanlara vurarak Işık Şarjı kazanın. Dolduğunda, Dönüşüm Düğmesini basılı tutarak etkinleştirin. Aktifken bonus Hasar ve Kritik Şansı sağlar.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Temel Formunun seviyesini yükselterek Kaioken formlarını aç.\nKaioken kullanılabilir olduğunda göstergenin üzerinde oklar görünür.\nDönüşüm düğmesini basılı tutarak Kaioken'i etkinleştir.\nAktifken bedenin zorlanmaya başlar ve gösterge dolar.\nGösterge dolarsa sersemleme olasılığın yüksektir.\nTemel Formunun seviyesini yükseltmek zorlanma sınırını artırır.\nDaha yüksek zorlanma hızı sersemleme süresini uzatır.\nAna Dönüşümlerin Kaioken'i taşıyabilmesi için ustalık gerekir.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} eklendi!",
                },
                ["eo"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "FINFINA KAPABLO",
                    ["KINGMOD_TUTORIAL_F1"] = "Sxaltu/malsxaltu lernilojn per F1",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Kun forma majstreco, akiru sperton dum tempo pasas aux kiam vi damagxas malamikojn. Altigi la nivelon de la formo donas:\n- Pli grandan atributan gratifikon de la transformo.\n- Malpli grandan Ki-elfluon de la transformo.\n- Pli rapidan gxeneralan Ki-regeneradon.\nEn la baza formo, Ki-regenerado kaj maksimuma Ki pligrandigxas.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Kiam via majstreconivelo estas suficxe alta, aktivigu cxefan transformon per la transforma klavo (defauxlte C) kaj revenu al pli malalta formo per la klavo X. Kiam pliaj transformoj malfermigxas, denove premu la transforman klavon por atingi pli altan formon!",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Dum transformiteco vi povas uzi finfinan kapablon. Aktivigu gxin per la klavo indikita sube.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ki estas rimedo uzata de viaj kapabloj. Reakiru gxin trafante malamikojn per via cxefa kapablo.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Akiru Zenkai mortante aux restado sub 20% da sano dum 30 sekundoj. Gxi donas konstantajn atributajn gratifikojn.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Akiru lumsxargon trafante malamikojn per via glavo. Kiam gxi estas plena, aktivigu gxin tenante la transforman klavon. Dum aktivigo gxi donas plian damagxon kaj kritikan sxancon.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Malfermu Kaioken-formojn altigante la nivelon de via baza formo.\nSagoj aperas super la Kaioken-mezurilo kiam Kaioken disponeblas.\nTenu la transforman klavon por aktivigi Kaioken.\nDum gxi aktivas, via korpo strecxigxas kaj la mezurilo plenigxas.\nSe la mezurilo plenigxas, estas granda sxanco ke vi miregigxos.\nAltigi la nivelon de via baza formo pliigas la strecxlimon.\nPli rapida strecxigxo plilongigas la miregigxon.\nCxefaj transformoj bezonas majstrecon por elteni Kaioken.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} aldonita!",
                },
                ["la"] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["KINGMOD_ULTIMATE_SKILL_TITLE"] = "FACULTAS ULTIMA",
                    ["KINGMOD_TUTORIAL_F1"] = "Doctrinam preme F1 ut accendas aut exstinguas",
                    ["KINGMOD_TUTORIAL_FORM_MASTERY"] =
                        "Per peritiam formae experientiam tempore aut hostibus laedendis acquire. Forma ad gradum altiorem promota haec dat:\n- Maius incrementum attributorum transformationis.\n- Minorem consumptionem Ki transformationis.\n- Maiorem regenerationem Ki generalem.\nIn forma fundamentali regeneratio Ki et Ki maximum augentur.",
                    ["KINGMOD_TUTORIAL_TRANSFORM_TRIGGER"] =
                        "Cum gradus peritiae satis altus sit, transformationem principalem tange clavi transformationis (ex praescripto C); ad formam inferiorem redi clavi X. Cum plures formae reserentur, clavem transformationis iterum preme ut altius ascendas!",
                    ["KINGMOD_TUTORIAL_ULTIMATE_SKILL"] =
                        "Dum transformatus es, facultate ultima uti potes. Eam clavi infra indicata activa.",
                    ["KINGMOD_TUTORIAL_KI_RESOURCE"] =
                        "Ki est vis quam facultates tuae consumunt. Aliquid recollige hostes facultate primaria feriendo.",
                    ["KINGMOD_TUTORIAL_ZENKAI"] =
                        "Zenkai acquire moriendo aut per 30 secunda infra 20% salutis manendo. Incrementa perpetua attributorum dat.",
                    ["KINGMOD_TUTORIAL_LIGHT_CHARGE"] =
                        "Lucis cumulum acquire hostes gladio feriendo. Cum plenus sit, eum activa clavem transformationis tenendo. Activus damnum et probabilitatem ictus critici auget.",
                    ["KINGMOD_TUTORIAL_KAIOKEN"] =
                        "Formas Kaioken aperi gradum formae fundamentalis augendo.\nSagittae supra indicem Kaioken apparent cum Kaioken praesto est.\nGlobulum transformationis tene ut Kaioken excites.\nDum valet, corpus tuum fatigatur et index impletur.\nSi index plenus est, magna est probabilitas stuporis.\nGradu formae fundamentalis aucto, finis laboris corporis augetur.\nCelerior fatigatio tempus stuporis auget.\nTransformationes principales peritiam requirunt ut Kaioken sustineant.",
                    ["KINGMOD_POPUP_ADDED_FORMAT"] = "{0} additum!",
                },
            };

        /// <summary>
        /// Looks up the text for key in the given language and reports whether both were found. On
        /// true, value is the stored string; on false, it is null. For example, TryGet("IT",
        /// "KINGMOD_POPUP_ADDED_FORMAT", out v) returns true with "{0} aggiunto!", while
        /// TryGet("en-US", ...) returns false because no table is stored under that tag. language
        /// may be null and then simply misses. key must not be null, since a null key passed to
        /// Dictionary.TryGetValue throws ArgumentNullException once a language table has been
        /// found.
        /// </summary>
        internal static bool TryGet(string language, string key, out string value)
        {
            // "uk" is compared ignoring case, so "UK" and "Uk" also become "UA" and then reach the
            // table stored under that tag; "UA" itself needs no rewrite. Only the parameter's
            // local copy changes, and the caller's variable is untouched. This is the static
            // string.Equals, so a null language compares unequal instead of throwing and falls
            // through to the null check below. Any further alias would need its own step here,
            // because the outer dictionary maps each tag to exactly one table and knows no other
            // names for it.
            if (string.Equals(language, "uk", StringComparison.OrdinalIgnoreCase))
                language = "UA";

            // The null check must come first: Dictionary.TryGetValue throws ArgumentNullException
            // for a null key, and && stops evaluating as soon as one part is false. Traced with
            // "uk" and "KINGMOD_TUTORIAL_F1": language is now "UA", the outer lookup finds that
            // table, the inner lookup finds the key, and value becomes the string stored under it,
            // so the method returns true. With "de" and a key that no table contains, the outer
            // step succeeds, the inner one fails, and control skips to the failure lines below.
            if (language != null
                && Data.TryGetValue(language, out Dictionary<string, string> strings)
                && strings.TryGetValue(key, out value))
            {
                // On this path the inner TryGetValue assigned value, which is returned exactly as
                // stored, with no formatting applied. Several texts contain "\n" line breaks that
                // a display has to show as separate lines. The KINGMOD_POPUP_ADDED_FORMAT texts
                // hold a "{0}" placeholder whose position differs by language, for instance "Added
                // {0}!" against "{0}を追加！", so callers need to substitute the item name into it
                // rather than prepend or append it.
                return true;
            }

            // This assignment is required for the method to compile. After a short-circuited
            // condition comes out false, value is not definitely assigned, because the inner
            // TryGetValue may never have run, as with an unknown tag or a null language. It also
            // gives callers one uniform result on every failure, whether the tag, the key or the
            // language itself was missing.
            value = null;
            // false means only that this tag and key pair has no text. No attempt is made with
            // "en" or with a shorter parent tag, so a caller that wants English text on a miss
            // must call again with "en" itself.
            return false;
        }
    }
}
