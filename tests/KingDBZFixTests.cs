/*
 * Drives the fix plug-in through the shared Game fixture: each test makes a language current,
 * adding a registry entry when the code is missing, then calls the mod's own methods or builds its
 * UI and asserts the text that comes out. Lookups go through KingDBZFixPlugin.SafeGetString,
 * MenuTranslations and DBZLocalizationDictionary, and the Harmony patches installed at load
 * rewrite descriptions, menus, popups and tutorials. The fixture, the language registry and
 * game.Fix are shared by every test, so a test that unloads the fix must load it back into
 * game.Fix before it ends, or later tests run unpatched.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using NS_KingModUtilities;
using RENBEVIK.KingDBZFix;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Language = RoR2.Language;

// The KingModUtilities fix, with KingModUtilities' own methods called as that mod calls them.
[Collection(nameof(Game))]
public sealed class KingDBZFixTests
{
    /// <summary>
    /// The shared fixture; its Fix field is replaced whenever a test reloads the plug-in.
    /// </summary>
    private readonly Game game;

    public KingDBZFixTests(Game game) => this.game = game;

    /// <summary>
    /// Makes the code current and returns its Language. A code not yet in the registry is added as
    /// a new, empty Language first, so it holds no game strings and its lookups fall through to the
    /// fix's own tables.
    /// </summary>
    private static Language Switch(string code)
    {
        if (!Game.Languages().ContainsKey(code)) Game.Languages()[code] = new Language(code);
        Language.SetCurrentLanguage(code);
        return Language.currentLanguage;
    }

    [Fact]
    public void WithoutKingModUtilitiesNothingIsPatchedAndOnDestroyUnpatches()
    {
        // With pt-BR current, each description shows which patch is live: the English text means
        // no postfix ran, the Portuguese text means the fix's postfix did.
        Switch("pt-BR");
        MethodInfo kiCost = typeof(MainPlugin).GetMethod(nameof(MainPlugin.CreateKiCostDescription));
        PluginInfo king = Chainloader.PluginInfos["com.Kingpinush.KingModUtilities"];
        // Removing the mod's entry from Chainloader.PluginInfos makes the second copy of the fix
        // see the mod as absent. The entry is put back right after the load so later tests still
        // find it.
        Chainloader.PluginInfos.Remove("com.Kingpinush.KingModUtilities");
        KingDBZFixPlugin alone = null;
        string log = Output.Of(() => alone = Program.Load<KingDBZFixPlugin>(game.Fix.Info.Location));
        Chainloader.PluginInfos["com.Kingpinush.KingModUtilities"] = king;
        Assert.Contains("KingModUtilities não detectado. Patch de localização DBZ ignorado.", log);
        // Only the postfix from the already loaded game.Fix sits on CreateKiCostDescription; the
        // copy loaded without the mod added none.
        Assert.Single(Harmony.GetPatchInfo(kiCost).Postfixes);

        // Destroying both instances removes their patches, so the description falls back to
        // English. A new instance is then loaded into game.Fix so the later tests are patched
        // again.
        UnityEngine.Object.Destroy(game.Fix);
        UnityEngine.Object.Destroy(alone);
        Assert.Equal("Costs <color=#03bcff>200 Ki</color>", MainPlugin.CreateKiCostDescription("200"));
        game.Fix = Program.Load<KingDBZFixPlugin>(game.Fix.Info.Location);
        Assert.Equal("Custa <color=#03bcff>200 Ki</color>", MainPlugin.CreateKiCostDescription("200"));
    }

    [Fact]
    public void EachLanguageGetsTheDictionaryStringsItLacks()
    {
        // pt-BR and tr get their own dictionary strings, and pt-PT gets the same word as pt-BR.
        Assert.Equal("REMOVER", Switch("pt-BR").GetLocalizedStringByToken("KINGMOD_REMOVE"));
        Assert.Equal("KALDIR", Switch("tr").GetLocalizedStringByToken("KINGMOD_REMOVE"));
        Assert.Equal("REMOVER", Switch("pt-PT").GetLocalizedStringByToken("KINGMOD_REMOVE"));
        Language german = Language.FindLanguageByName("de");
        // A value the language already holds is kept through the switch. KINGMOD_REMOVE, which
        // German lacks, comes back as the English "REMOVE".
        german.SetStringByToken("KINGMOD_TOGGLE_EXTRA", "EXTRAS UMSCHALTEN");
        Switch("de");
        Assert.Equal("REMOVE", german.GetLocalizedStringByToken("KINGMOD_REMOVE"));
        Assert.Equal("EXTRAS UMSCHALTEN", german.GetLocalizedStringByToken("KINGMOD_TOGGLE_EXTRA"));
    }

    [Fact]
    public void LookupsGoMenuTableTutorialTableGameDictionaryFallback()
    {
        // The asserts trace the lookup order: the menu table, then the tutorial table, then the
        // current game language, then English, and finally the token itself.
        Language english = Language.FindLanguageByName("en");
        english.SetStringByToken("ONLY_IN_ENGLISH", "Only in English");
        Language portuguese = Switch("pt-BR");
        // This game string is ignored. An unknown tutorial token goes from the tutorial table
        // straight to the caller's fallback, which is why "fallback" is returned.
        portuguese.SetStringByToken("KINGMOD_TUTORIAL_UNKNOWN", "do jogo");
        portuguese.SetStringByToken("GAME_TOKEN", "Do jogo");
        // A game value equal to its own token counts as missing, so the lookup goes on to the
        // dictionary and returns "Dano".
        portuguese.SetStringByToken("KINGMOD_STAT_NAME_DAMAGE", "KINGMOD_STAT_NAME_DAMAGE");

        Assert.Equal("Custa <color=#03bcff>{0} Ki</color>", KingDBZFixPlugin.SafeGetString("KINGMOD_COSTS_KI_FORMAT"));
        Assert.Equal("Transformações", KingDBZFixPlugin.SafeGetString("Transformations"));
        Assert.Equal("HABILIDADE SUPREMA", KingDBZFixPlugin.SafeGetString("KINGMOD_ULTIMATE_SKILL_TITLE"));
        Assert.Equal("fallback", KingDBZFixPlugin.SafeGetString("KINGMOD_TUTORIAL_UNKNOWN", "fallback"));
        Assert.Equal("Do jogo", KingDBZFixPlugin.SafeGetString("GAME_TOKEN"));
        // A token only English defines is taken from English once the current language misses it.
        Assert.Equal("Only in English", KingDBZFixPlugin.SafeGetString("ONLY_IN_ENGLISH"));
        Assert.Equal("Dano", KingDBZFixPlugin.SafeGetString("KINGMOD_STAT_NAME_DAMAGE"));
        // A token found nowhere comes back unchanged; null gives an empty string.
        Assert.Equal("UNKNOWN", KingDBZFixPlugin.SafeGetString("UNKNOWN"));
        Assert.Equal("", KingDBZFixPlugin.SafeGetString(null));

        // uk has menu-table entries for both the remove button and the ultimate title.
        Switch("uk");
        Assert.Equal("ПРИБРАТИ", KingDBZFixPlugin.SafeGetString("KINGMOD_REMOVE"));
        Assert.Equal("УЛЬТИМАТИВНА НАВИЧКА", KingDBZFixPlugin.SafeGetString("KINGMOD_ULTIMATE_SKILL_TITLE"));
    }

    [Fact]
    public void KiCostAndDamageDescriptionsAreLocalized()
    {
        // The patched descriptions read the current language at call time. The same call gives
        // Portuguese under pt-BR and Japanese under ja, inside the mod's own colour tags.
        Switch("pt-BR");
        Assert.Equal("Custa <color=#03bcff>200 Ki</color>", MainPlugin.CreateKiCostDescription("200"));
        Switch("ja");
        Assert.Equal("<color=#E5C962>35% ダメージ</color>", MainPlugin.CreateDamageDescription("35"));
    }

    [Fact]
    public void TheOverviewTabAndTheTransformationHudAreTranslatedOnce()
    {
        // DrawElement runs twice, yet the power label holds a single translated prefix ("Nível de
        // Poder: 9000"), so a redraw does not translate twice. The later switch to ja and one more
        // draw replace the Portuguese, so the labels follow the current language rather than the
        // first one seen.
        Switch("pt-BR");
        TrainingMenuUI training = Program.TrainingMenu();
        training.OnCharacterSelected();
        UI_TransformationDisplay display = Program.TransformationDisplay(9000);
        display.DrawElement();
        display.DrawElement();
        Assert.Equal("Transformações", training.m_overviewButtonText.text);
        Assert.Equal(new[] { "Forma Base", "Nível de Poder: 9000", "Nível" }, display.GetComponentsInChildren<Text>(true).Select(text => text.text));

        Switch("ja");
        display.DrawElement();
        Assert.Equal(new[] { "基本形態", "戦闘力: 9000", "レベル" }, display.GetComponentsInChildren<Text>(true).Select(text => text.text));
        // The fixture outlives each test, so the UI built here is destroyed before the test ends.
        UnityEngine.Object.Destroy(training.gameObject);
        UnityEngine.Object.Destroy(display.gameObject);
    }

    [Fact]
    public void TheTooltipButtonsAndNewCardsAreTranslated()
    {
        // Titles, skill names and descriptions come from game strings set here for pt-BR. The
        // fixed labels, the "Costs" line and the drain and damage lines come from the fix's
        // tables. Each description line is translated on its own and rejoined at the newline.
        Language portuguese = Switch("pt-BR");
        portuguese.SetStringByToken("Super Saiyan", "Super Sayajin");
        portuguese.SetStringByToken("Kamehameha", "Kamehameha!");
        portuguese.SetStringByToken("Fire a beam.", "Dispare um raio.");
        UI_TransformationsMenu menu = Program.TransformationsMenu("Super Saiyan", "Kamehameha",
            "Costs <color=#03bcff>200 Ki</color>\nFire a beam.", "Ki Drain: 5 Per Second\nDamage: 20%");
        menu.UpdateTooltip();
        DynamicArray<GameObject> cards = new DynamicArray<GameObject>();
        // A card created after the tooltip is translated too; it is the last "Super Sayajin" in
        // the expected list.
        menu.CreateTransformationElement(cards, new GameObject("Card"), menu.transform, new MainTransformationState("Super Saiyan"));

        Assert.Equal(new[] { "HABILIDADE SUPREMA", "Transformação", "Super Sayajin", "Kamehameha!", "Custa <color=#03bcff>200 Ki</color>\nDispare um raio.",
            "Dreno de Ki: 5 Por Segundo\nDano: 20%", "REMOVER", "ALTERNAR EXTRAS", "Super Sayajin" }, menu.GetComponentsInChildren<Text>(true).Select(text => text.text));
        UnityEngine.Object.Destroy(menu.gameObject);
    }

    [Fact]
    public void PopupsAreTranslated()
    {
        // Popups are translated as they are added: the fixed texts come from the fix's tables, and
        // "Level Up!" from the game string set here. The count taken first lets the assert skip
        // popups that earlier tests left in the static list.
        Switch("pt-BR").SetStringByToken("Level Up!", "Subiu de nível!");
        int before = PopUpTextHandler.m_popUpTexts.Count;
        foreach (string text in new[] { "Added Kaioken!", "Tutorials Enabled", "Tutorials Disabled", "Level Up!" }) PopUpTextHandler.AddNewPopUpText(text);
        Assert.Equal(new[] { "Kaioken adicionado!", "Tutoriais Ativados", "Tutoriais Desativados", "Subiu de nível!" }, PopUpTextHandler.m_popUpTexts.Skip(before));
    }

    [Fact]
    public void TutorialsAreTranslatedAndHighlightedFromTheirEnglishSource()
    {
        // SetupHUD builds the mod's tutorial elements while pt-BR is current, so they are
        // translated and highlighted at creation, with the last line of the second tutorial
        // greyed.
        Switch("pt-BR");
        HUD hud = new GameObject("HUD", typeof(RectTransform), typeof(HUD)).GetComponent<HUD>();
        UIManager.SetupHUD(hud.transform);
        UI_Element[] elements = hud.GetComponentsInChildren<UI_Element>(true);
        Text[] tutorials = elements.Select(element => element.m_tutorial.GetComponent<Text>()).ToArray();
        Assert.Equal("Ativar/Desativar Tutoriais pressionando F1", tutorials[0].text);
        Assert.StartsWith("Com a <color=#FF5400>Maestria de Forma</color>, ganhe <color=#E5C962>Experiência</color>", tutorials[1].text);
        Assert.StartsWith("<color=#aaaaaa>Na <color=#FF5400>Forma Base</color>", tutorials[1].text.Split('\n').Last());

        // RefreshAllTutorialUI translates every element again from its English source, and
        // RefreshTutorialUI does the same for one element. That is how text already in Portuguese
        // can turn into English and then into Turkish.
        UIManager manager = Program.Add<UIManager>(null, "UIManager");
        Switch("en");
        manager.RefreshAllTutorialUI();
        Assert.Equal("Enable/Disable Tutorials by pressing F1", tutorials[0].text);
        Switch("tr");
        elements[0].RefreshTutorialUI();
        Assert.Equal("F1 tuşuna basarak Öğreticileri Aç/Kapat", tutorials[0].text);

        // HUD.Update translates at most once a second.
        MethodInfo update = typeof(HUD).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic);
        // Sleeping past one second lets the next Update translate the first text. The second text,
        // added after that, stays English because the Update that follows at once falls inside the
        // same one-second window.
        Text zenkai = Program.AddText(hud.transform, "Tutorial", "Gain Zenkai's by dying or staying below 20% health for 30 seconds. Grants permanent bonus stats.");
        Thread.Sleep(1100);
        update.Invoke(hud, null);
        Text ki = Program.AddText(hud.transform, "Tutorial", "Ki is a resource that your skills use. Gain some back by hitting enemies with your primary skill.");
        update.Invoke(hud, null);
        Assert.StartsWith("Ölerek veya 30 saniye boyunca <color=#00FF00>%20 canın</color>", zenkai.text);
        Assert.StartsWith("Ki is a resource", ki.text);
        UnityEngine.Object.Destroy(hud.gameObject);
        UnityEngine.Object.Destroy(manager.gameObject);
    }

    [Fact]
    public void TheMatcherFindsTutorialsUnderMarkupAndSpacing()
    {
        // Colour tags, line breaks and extra spaces do not stop a tutorial from matching, and a
        // line from inside the Kaioken tutorial also yields its token. An opening that matches no
        // tutorial gives null, and so does an empty string.
        Assert.Equal("KINGMOD_TUTORIAL_ULTIMATE_SKILL", TutorialMatcher.FindToken("While <color=#FF5400>transformed</color>,\n  you have an Ultimate Skill."));
        Assert.Null(TutorialMatcher.FindToken("While transformed, nothing else."));
        Assert.Equal("KINGMOD_TUTORIAL_KAIOKEN", TutorialMatcher.FindToken("Arrows will display above the Kaioken Meter"));
        Assert.Null(TutorialMatcher.FindToken(""));
    }

    [Fact]
    public void HighlightsTakeTheLongestTermsWholeShortWordsAndGreyTheLastLines()
    {
        // The longest term wins, and short words match only as whole words: "Ki regen" is coloured
        // as one term while "Kite" is untouched. uk has its own terms, and under th the Latin "Ki"
        // is left plain.
        Assert.Equal("<color=#03bcff>Ki regen</color> and Kite", TutorialHighlight.Apply("en", "", "Ki regen and Kite"));
        Assert.Equal("<color=#03bcff>Кі</color>", TutorialHighlight.Apply("uk", "", "Кі"));
        Assert.Equal("ไทย Ki", TutorialHighlight.Apply("th", "", "ไทย Ki"));
        // Greying depends on the token. Form mastery greys its last line. Kaioken greys the last
        // three of eight lines, but leaves a three-line text as it is, so its rule depends on the
        // line count.
        Assert.Equal("a\n<color=#aaaaaa>b</color>", TutorialHighlight.Apply("en", "KINGMOD_TUTORIAL_FORM_MASTERY", "a\nb"));
        Assert.Equal("1\n2\n3\n4\n5\n<color=#aaaaaa>6</color>\n<color=#aaaaaa>7</color>\n<color=#aaaaaa>8</color>",
            TutorialHighlight.Apply("en", "KINGMOD_TUTORIAL_KAIOKEN", "1\n2\n3\n4\n5\n6\n7\n8"));
        Assert.Equal("1\n2\n3", TutorialHighlight.Apply("en", "KINGMOD_TUTORIAL_KAIOKEN", "1\n2\n3"));
    }

    [Fact]
    public void MenuTablesAndDictionariesFallBackByLanguageVariant()
    {
        // uk and fr have their own menu entries. pt-BR has no stat name in the menu table, since
        // that comes from the dictionary, and th has no level label there. Dictionaries fall back
        // by variant: tr-TR reads tr, and null reads English.
        Assert.True(MenuTranslations.TryGet("uk", "KINGMOD_REMOVE", out string remove));
        Assert.Equal("ПРИБРАТИ", remove);
        Assert.True(MenuTranslations.TryGet("fr", "KINGMOD_LEVEL", out string level));
        Assert.Equal("Niveau", level);
        Assert.False(MenuTranslations.TryGet("pt-BR", "KINGMOD_STAT_NAME_DAMAGE", out _));
        Assert.False(MenuTranslations.TryGet("th", "KINGMOD_LEVEL", out _));
        Assert.Equal("KALDIR", DBZLocalizationDictionary.GetDictionaryForLanguage("tr-TR")["KINGMOD_REMOVE"]);
        Assert.Equal("REMOVE", DBZLocalizationDictionary.GetDictionaryForLanguage(null)["KINGMOD_REMOVE"]);
    }
}
