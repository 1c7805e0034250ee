/*
 * The start: does what BepInEx's preloader and chainloader, the Unity engine, the game and KingModUtilities would
 * do around the patcher and the two plug-ins, and prints what a player would see. None of the plug-ins' own work is
 * done here.
 *   Example.exe GAME_FOLDER LANGUAGE [LABEL TEXT ...]
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BepInEx;
using BepInEx.Bootstrap;
using NS_KingModUtilities;
using RENBEVIK.KingDBZFix;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("Usage: Example.exe GAME_FOLDER LANGUAGE [LABEL TEXT ...]");
            return 2;
        }
        // The preloader.
        Paths.BepInExRootPath = Path.Combine(args[0], "BepInEx");
        LanguageGuard.Initialize();
        // The chainloader, with each plug-in in the folder that its build lays out.
        Load<MainPlugin>(typeof(MainPlugin).Assembly.Location);
        Load<LanguagePreview>(typeof(LanguagePreview).Assembly.Location);
        Load<KingDBZFixPlugin>(typeof(KingDBZFixPlugin).Assembly.Location);
        // The game.
        RoR2Application.onLoadFinished?.Invoke();
        foreach (RoR2.Language language in RoR2.Language.GetAllLanguages())
            Console.WriteLine("Language " + language.name + ": " + language.selfName +
                (language.iconSprite == null ? "" : " (flag " + language.iconSprite.texture.width + "x" + language.iconSprite.texture.height + ")"));
        RoR2.Language.SetCurrentLanguage(args[1]);
        Console.WriteLine("Current language: " + RoR2.Language.currentLanguageName);
        HUD hud = new GameObject("HUD", typeof(RectTransform), typeof(HUD)).GetComponent<HUD>();
        HGTextMeshProUGUI[] labels = args.Skip(2).Select(text => AddLabel(hud.transform, text)).ToArray();
        for (int frame = 0; frame < 5; frame++) Frame();
        foreach (HGTextMeshProUGUI label in labels)
        {
            RawImage overlay = label.GetComponentInChildren<RawImage>();
            Console.WriteLine("Label \"" + label.text + "\": alpha " + label.canvasRenderer.GetAlpha() + ", " +
                (overlay == null ? "no overlay" : "overlay " + overlay.rectTransform.sizeDelta.x + "x" + overlay.rectTransform.sizeDelta.y));
        }
        ShowKingModUtilities(hud);
        return 0;
    }

    // KingModUtilities' own calls, each printed as the player sees it after the patches.
    private static void ShowKingModUtilities(HUD hud)
    {
        Console.WriteLine("Ki cost: " + MainPlugin.CreateKiCostDescription("200"));
        Console.WriteLine("Damage: " + MainPlugin.CreateDamageDescription("35"));
        TrainingMenuUI training = TrainingMenu();
        training.OnCharacterSelected();
        Console.WriteLine("Overview tab: " + training.m_overviewButtonText.text);
        UI_TransformationDisplay display = TransformationDisplay(9000);
        display.DrawElement();
        foreach (Text text in display.GetComponentsInChildren<Text>(true)) Console.WriteLine("HUD: " + text.text);
        UI_TransformationsMenu menu = TransformationsMenu("Kaioken", "Kaioken Attack",
            "Costs <color=#03bcff>200 Ki</color>\nRush the enemy.", "Ki Drain: 5 Per Second\nDamage: 20%");
        menu.UpdateTooltip();
        foreach (Text text in menu.GetComponentsInChildren<Text>(true)) Console.WriteLine("Menu: " + text.text.Replace("\n", " | "));
        DynamicArray<GameObject> cards = new DynamicArray<GameObject>();
        menu.CreateTransformationElement(cards, new GameObject("TransformationCard"), menu.transform, new MainTransformationState("Kaioken"));
        Console.WriteLine("Card: " + cards.AccessElement(0).GetComponentsInChildren<Text>(true)[0].text);
        PopUpTextHandler.AddNewPopUpText("Added Kaioken!");
        PopUpTextHandler.AddNewPopUpText("Tutorials Enabled");
        foreach (string popUp in PopUpTextHandler.m_popUpTexts) Console.WriteLine("Popup: " + popUp);
        UIManager.SetupHUD(hud.transform);
        new GameObject("UIManager", typeof(UIManager)).GetComponent<UIManager>().RefreshAllTutorialUI();
        foreach (UI_Element element in hud.GetComponentsInChildren<UI_Element>(true))
            Console.WriteLine("Tutorial: " + element.m_tutorial.GetComponent<Text>().text.Replace("\n", " | "));
    }

    // The chainloader's part for one plug-in: its PluginInfo, then AddComponent, which runs Awake.
    public static T Load<T>(string location) where T : BaseUnityPlugin
    {
        Chainloader.PluginInfos[typeof(T).GetCustomAttribute<BepInPlugin>().GUID] = new PluginInfo { Location = location };
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    // The engine's part: 0.3 s later, Update then LateUpdate on every active behaviour.
    public static void Frame()
    {
        Thread.Sleep(300);
        foreach (string message in new[] { "Update", "LateUpdate" })
            foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
                if (behaviour.isActiveAndEnabled)
                    behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
    }

    // What the game and KingModUtilities build: labels, menus and their English texts.
    public static HGTextMeshProUGUI AddLabel(Transform parent, string text)
    {
        HGTextMeshProUGUI label = Add<HGTextMeshProUGUI>(parent, "Label");
        label.rectTransform.sizeDelta = new Vector2(300f, 50f);
        label.text = text;
        return label;
    }

    public static T Add<T>(Transform parent, string name) where T : Component
    {
        T text = new GameObject(name, typeof(RectTransform), typeof(T)).GetComponent<T>();
        if (parent != null) text.transform.SetParent(parent, false);
        return text;
    }

    public static Text AddText(Transform parent, string name, string text)
    {
        Text label = Add<Text>(parent, name);
        label.text = text;
        return label;
    }

    public static TrainingMenuUI TrainingMenu()
    {
        TrainingMenuUI menu = new GameObject("TrainingMenu", typeof(RectTransform), typeof(TrainingMenuUI)).GetComponent<TrainingMenuUI>();
        menu.m_overviewButtonText = Add<HGTextMeshProUGUI>(menu.transform, "OverviewButtonText");
        return menu;
    }

    public static UI_TransformationDisplay TransformationDisplay(int powerLevel)
    {
        UI_TransformationDisplay display = new GameObject("TransformationDisplay", typeof(RectTransform), typeof(UI_TransformationDisplay))
            .GetComponent<UI_TransformationDisplay>();
        display.m_powerLevel = powerLevel;
        display.m_transformationText = AddText(display.transform, "TransformationText", "Base Form");
        display.m_powerLevelText = AddText(display.transform, "PowerLevelText", "");
        display.m_masteryLevelSection = Add<RectTransform>(display.transform, "MasteryLevel");
        AddText(display.m_masteryLevelSection, "MasteryLevel_TitleText", "Level");
        return display;
    }

    public static UI_TransformationsMenu TransformationsMenu(string name, string skillName, string skillText, string statsText)
    {
        UI_TransformationsMenu menu = new GameObject("TransformationsMenu", typeof(RectTransform), typeof(UI_TransformationsMenu))
            .GetComponent<UI_TransformationsMenu>();
        menu.m_selectedTransformation = new MainTransformationState(name);
        AddText(menu.transform, "Tooltip_main_skill_title_text", "ULTIMATE SKILL");
        AddText(menu.transform, "Tooltip_main_transformation_title_text", "TRANSFORMATION");
        menu.m_mainToolTipTransformationNameText = AddText(menu.transform, "TransformationName", "");
        menu.m_mainToolTipSkillNameText = AddText(menu.transform, "SkillName", skillName);
        menu.m_mainToolTipSkillText = AddText(menu.transform, "SkillText", skillText);
        menu.m_mainTooltipText = AddText(menu.transform, "TooltipText", statsText);
        menu.m_removeTransformationButton = Add<Button>(menu.transform, "RemoveButton");
        AddText(menu.m_removeTransformationButton.transform, "Text", "REMOVE");
        menu.m_showExtraTransformationButton = Add<Button>(menu.transform, "ShowExtraButton");
        AddText(menu.m_showExtraTransformationButton.transform, "Text", "TOGGLE EXTRA");
        return menu;
    }
}
