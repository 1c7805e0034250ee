using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using NS_KingModUtilities;
using RENBEVIK.KingDBZFix;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using Xunit;

// The game, started once as the hosts start it (example/Program.cs): KingModUtilities, the language support
// plug-in in a folder with a Thai flag, no Hindi flag, a broken Arabic flag and the stand-in renderer, and the
// KingModUtilities fix. The first frame runs in Thai before the game has loaded.
[CollectionDefinition(nameof(Game))]
public sealed class Game : ICollectionFixture<Game>
{
    public readonly string PluginFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    public readonly string StartLog;
    public readonly HUD Hud;
    public readonly StageCountDisplay Stage;
    public readonly AmbientLevelDisplay Level;
    public readonly ObjectivePanelController Objectives;
    public readonly ObjectivePanelController.ObjectiveTracker Objective = new ObjectivePanelController.ObjectiveTracker { baseToken = "OBJECTIVE_FIND_TELEPORTER" };
    public readonly string HudAfterFirstFrame;
    public readonly bool RendererStartedBeforeLoad;
    public KingDBZFixPlugin Fix;

    public Game()
    {
        Directory.CreateDirectory(Path.Combine(PluginFolder, "assets"));
        File.WriteAllBytes(Path.Combine(PluginFolder, "assets", "flag-th.png"), new Texture2D(30, 20, TextureFormat.RGBA32, false).EncodeToPNG());
        File.WriteAllText(Path.Combine(PluginFolder, "assets", "flag-ar.png"), "not a picture");
        InstallRenderer(PluginFolder);
        StartLog = Output.Of(() =>
        {
            Program.Load<MainPlugin>(typeof(MainPlugin).Assembly.Location);
            Program.Load<LanguagePreview>(Path.Combine(PluginFolder, "RENBEVIK.LanguageSupport.dll"));
            Fix = Program.Load<KingDBZFixPlugin>(typeof(KingDBZFixPlugin).Assembly.Location);
        });
        RoR2.Language.SetCurrentLanguage("th");
        Hud = new GameObject("HUD", typeof(RectTransform), typeof(HUD)).GetComponent<HUD>();
        Stage = Program.Add<StageCountDisplay>(Hud.transform, "StageCount");
        Level = Program.Add<AmbientLevelDisplay>(Hud.transform, "AmbientLevel");
        Objectives = Program.Add<ObjectivePanelController>(Hud.transform, "Objectives");
        Objectives.objectiveTrackers.Add(Objective);
        Stage.lastStage = 3;
        Level.lastLevel = 7;
        Objective.cachedString = "Find the Teleporter";
        HGTextMeshProUGUI thai = Program.AddLabel(Hud.transform, "สวัสดี");
        RendererStartedBeforeLoad = Output.Of(Program.Frame).Contains("Renderização das traduções ativada.");
        HudAfterFirstFrame = Stage.lastStage + " " + Level.lastLevel + " " + Objective.cachedString;
        UnityEngine.Object.Destroy(thai.gameObject);
        RoR2Application.onLoadFinished();
    }

    public string RequestLog => Path.Combine(PluginFolder, "renderer", "requests.log");

    // Puts the tests' stand-in renderer where the plug-in looks for ShapeText.exe.
    public static string InstallRenderer(string pluginFolder)
    {
        string renderer = Path.Combine(pluginFolder, "renderer", "ShapeText.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(renderer));
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "renderer.py"), renderer, true);
        Process.Start("chmod", "+x \"" + renderer + "\"").WaitForExit();
        return renderer;
    }

    // A class of the language core, whose members the plug-in reaches by reflection.
    public static Type Core(string name) => typeof(R2API.LanguageAPI).Assembly.GetType("R2API." + name);

    // The game's language registry, as the core hands it out.
    public static Dictionary<string, RoR2.Language> Languages() => (Dictionary<string, RoR2.Language>)Core("CustomLanguageRegistration")
        .GetMethod("GetLanguagesByName", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

    // Switches the language as the game does and lets a frame see it.
    public static void Switch(string language)
    {
        RoR2.Language.SetCurrentLanguage(language);
        Program.Frame();
    }

    // Runs frames, 0.3 s apart, until the condition holds (at most 20).
    public static void FramesUntil(Func<bool> condition)
    {
        for (int frame = 0; frame < 20 && !condition(); frame++) Program.Frame();
    }
}
