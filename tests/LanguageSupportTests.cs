/*
 * Checks the language support plug-in through the shared Game fixture. Its start put three names
 * into the core's private LanguageNames map and logged warnings about flags. Reading the language
 * list or switching languages recreates registry entries removed through Game.Languages, while
 * values set elsewhere survive. A switch also clears the HUD caches and regenerates the objective
 * strings on the components the fixture built, and an objective that fails only adds a log
 * warning.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RoR2;
using UnityEngine;
using Xunit;

// The language support plug-in's start, selector entries and language switch.
[Collection(nameof(Game))]
public sealed class LanguageSupportTests
{
    private const BindingFlags PrivateStatic = BindingFlags.Static | BindingFlags.NonPublic;
    private readonly Game game;

    public LanguageSupportTests(Game game) => this.game = game;

    [Fact]
    public void StartPutsTheThreeNamesInTheCoreAndWarnsOfMissingOrBrokenFlags()
    {
        // Map is a private static field, read by reflection. The plug-in writes its log lines in
        // Portuguese, so the asserts match that text.
        Dictionary<string, string> map = (Dictionary<string, string>)Game.Core("LanguageNames").GetField("Map", PrivateStatic).GetValue(null);
        Assert.Equal(new[] { "Thai", "Hindi", "Arabic" }, new[] { map["th"], map["hi"], map["ar"] });
        Assert.Contains("Idiomas registrados: Thai, Hindi, Arabic.", game.StartLog);
        Assert.Contains("Bandeira ausente: hi", game.StartLog);
        Assert.Contains("Bandeira invalida: ar", game.StartLog);
    }

    [Fact]
    public void ReadingTheListOrSwitchingCreatesTheMissingEntries()
    {
        // Removing all three entries makes GetAllLanguages recreate them. th gets the 30-pixel
        // flag the fixture wrote; hi (no file) and ar (unreadable file) get no sprite.
        foreach (string code in new[] { "th", "hi", "ar" }) Game.Languages().Remove(code);
        Language[] all = Language.GetAllLanguages().ToArray();
        Language thai = all.Single(language => language.name == "th");
        Assert.Equal("Thai", thai.selfName);
        Assert.Equal(30, thai.iconSprite.texture.width);
        Assert.Null(all.Single(language => language.name == "hi").iconSprite);
        Assert.Null(all.Single(language => language.name == "ar").iconSprite);

        // Each of the other entry points recreates a single missing entry: FindLanguageByName,
        // SetCurrentLanguage and the core's GetAvailableLanguages.
        Game.Languages().Remove("ar");
        Assert.Equal("Arabic", Language.FindLanguageByName("ar").selfName);
        Game.Languages().Remove("hi");
        Language.SetCurrentLanguage("hi");
        Assert.Equal("Hindi", Language.currentLanguage.selfName);
        Game.Languages().Remove("th");
        Assert.Equal("Thai", ((Dictionary<string, string>)Game.Core("LanguageNames").GetMethod("GetAvailableLanguages", PrivateStatic).Invoke(null, null))["th"]);
    }

    [Fact]
    public void ValuesSetElsewhereAreKeptAndARepeatedReadAddsNothing()
    {
        Language thai = Language.FindLanguageByName("th");
        Sprite flag = Sprite.Create(new Texture2D(4, 4, TextureFormat.RGBA32, false), new Rect(0, 0, 4, 4), new Vector2(.5f, .5f), 100f);
        // The backing fields are set directly, as another source would set them. A later read must
        // keep these values and add no duplicate entry.
        typeof(Language).GetField("<selfName>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(thai, "ภาษาไทย");
        typeof(Language).GetField("<iconSprite>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(thai, flag);
        int count = Language.GetAllLanguages().Count();

        Assert.Equal(count, Language.GetAllLanguages().Count());
        Assert.Same(thai, Language.FindLanguageByName("th"));
        Assert.Equal("ภาษาไทย", thai.selfName);
        Assert.Same(flag, thai.iconSprite);
    }

    [Fact]
    public void ASwitchResetsTheHudCachesAndRegeneratesTheObjectives()
    {
        // The game's first frame saw its first language, which refreshes nothing.
        Assert.Equal("3 7 Find the Teleporter", game.HudAfterFirstFrame);
        // Switching to en and putting 3 and 7 back makes the switch to pt-BR a real change. That
        // change must reset both counters to int.MinValue and rebuild the objective from the pt-BR
        // token.
        Language.FindLanguageByName("pt-BR").SetStringByToken("OBJECTIVE_FIND_TELEPORTER", "Encontre o Teletransportador");
        Game.Switch("en");
        game.Stage.lastStage = 3;
        game.Level.lastLevel = 7;

        Game.Switch("pt-BR");
        Assert.Equal(int.MinValue, game.Stage.lastStage);
        Assert.Equal(int.MinValue, game.Level.lastLevel);
        Assert.Equal("Encontre o Teletransportador", game.Objective.cachedString);
    }

    [Fact]
    public void AnObjectiveThatFailsOnlyWarnsAndTheOthersStillRefresh()
    {
        // An empty tracker placed first fails during the refresh. The log shows only a warning,
        // and the tracker after it is still rebuilt in German. The empty tracker is removed right
        // after, so later switches do not hit it.
        RoR2.UI.ObjectivePanelController.ObjectiveTracker broken = new RoR2.UI.ObjectivePanelController.ObjectiveTracker();
        game.Objectives.objectiveTrackers.Insert(0, broken);
        Language.FindLanguageByName("de").SetStringByToken("OBJECTIVE_FIND_TELEPORTER", "Finde den Teleporter");
        Game.Switch("en");

        string log = Output.Of(() => Game.Switch("de"));
        game.Objectives.objectiveTrackers.Remove(broken);
        Assert.Contains("Falha ao atualizar um objetivo do HUD", log);
        Assert.Equal("Finde den Teleporter", game.Objective.cachedString);
    }
}
