/*
 * Adds three extra languages to the core language registry through reflection and patches the
 * game's language lookups so those entries exist whenever the list is read or a switch is
 * requested. Text in their scripts is drawn as image overlays. Awake installs the patches, loads
 * the flag sprites and sets the component ready. The static EnsureRegistered reaches the component
 * through the shared instance field. LateUpdate polls four times a second: on a language change it
 * drops every overlay and refreshes the HUD texts, then asks the render worker for a texture for
 * each visible label in the active script. It lays that texture over the label as a RawImage and
 * hides the label by zeroing its alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using RoR2;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[BepInPlugin("torrenix.renbevik.language.support", "RENBEVIK Language Support", "1.0.1")]
[BepInDependency("torrenix.renbevik.language.core", "2.0.0")]
public sealed class LanguagePreview : BaseUnityPlugin
{
    /// <summary>
    /// Only the keys are read: LateUpdate stops before touching labels unless the active language
    /// name is one of these codes, so the inner maps act as the set of handled languages.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, Texture2D>> pictures = new Dictionary<string, Dictionary<string, Texture2D>>();
    /// <summary>
    /// One overlay per label; RemoveOverlay keeps this map and originalAlpha holding the same keys.
    /// </summary>
    private readonly Dictionary<TextMeshProUGUI, RawImage> rendered = new Dictionary<TextMeshProUGUI, RawImage>();
    private readonly Dictionary<TextMeshProUGUI, float> originalAlpha = new Dictionary<TextMeshProUGUI, float>();
    private readonly Dictionary<string, Sprite> flags = new Dictionary<string, Sprite>();
    /// <summary>
    /// Parallel to DisplayNames: index i pairs a code with its name, so both arrays must keep the
    /// same order.
    /// </summary>
    private static readonly string[] Codes = { "th", "hi", "ar" };
    private static readonly string[] DisplayNames = { "Thai", "Hindi", "Arabic" };
    private const BindingFlags PrivateStatic = BindingFlags.Static | BindingFlags.NonPublic;
    private static MethodInfo create;
    private static MethodInfo getLanguages;
    private static FieldInfo selfName;
    private static FieldInfo iconSprite;
    private static LanguagePreview instance;
    /// <summary>
    /// ready is set only after Awake completes. gameLoaded turns true once the game has
    /// finished loading. renderAttempted makes the renderer start a one-time try.
    /// </summary>
    private bool ready, gameLoaded, renderAttempted;
    /// <summary>
    /// Unscaled time of the next LateUpdate poll.
    /// </summary>
    private float next;
    private string lastLanguage, renderer;
    private LanguageRenderWorker worker;

    private void Awake()
    {
        try
        {
            Assembly core = typeof(R2API.LanguageAPI).Assembly;
            Type registration = core.GetType("R2API.CustomLanguageRegistration", true);
            Type names = core.GetType("R2API.LanguageNames", true);
            // Writing into the core's private name map lets it show the display names for these
            // codes.
            Dictionary<string, string> map = (Dictionary<string, string>)names
                .GetField("Map", PrivateStatic)
                .GetValue(null);
            for (int i = 0; i < Codes.Length; i++) map[Codes[i]] = DisplayNames[i];
            // The Language properties expose no setter, so their backing fields are written
            // directly; if a field is missing, only a warning is logged and EnsureRegistered skips
            // that step.
            selfName = typeof(Language).GetField("<selfName>k__BackingField",
                BindingFlags.Instance | BindingFlags.NonPublic);
            if (selfName == null) Logger.LogWarning("Campo de nome do seletor principal indisponivel.");
            iconSprite = typeof(Language).GetField("<iconSprite>k__BackingField",
                BindingFlags.Instance | BindingFlags.NonPublic);
            if (iconSprite == null) Logger.LogWarning("Campo de bandeira do seletor principal indisponivel.");
            create = registration.GetMethod("CreateLanguage", PrivateStatic);
            getLanguages = registration.GetMethod("GetLanguagesByName", PrivateStatic);
            // Throwing here lands in the catch below before any patch is applied and before ready
            // is set, so LateUpdate does nothing.
            if (create == null || getLanguages == null) throw new MissingMethodException("RENBEVIK language registration");
            MethodInfo availableLanguages = names.GetMethod("GetAvailableLanguages", PrivateStatic);
            if (availableLanguages == null) throw new MissingMethodException("RENBEVIK language list");
            // Must be set before patching, because the static prefixes read the instance for
            // logging and flags.
            instance = this;
            Harmony harmony = new Harmony("torrenix.renbevik.language.preview");
            // Prefixes on both list methods create the entries before any caller reads the
            // language list.
            harmony.Patch(availableLanguages,
                prefix: new HarmonyMethod(typeof(LanguagePreview), nameof(EnsureRegistered)));
            harmony.Patch(AccessTools.Method(typeof(Language), nameof(Language.GetAllLanguages)),
                prefix: new HarmonyMethod(typeof(LanguagePreview), nameof(EnsureRegistered)));
            harmony.Patch(AccessTools.Method(typeof(Language), nameof(Language.FindLanguageByName), new[] { typeof(string) }),
                prefix: new HarmonyMethod(typeof(LanguagePreview), nameof(BeforeSwitch)));
            // Scans the overloads for the first one taking a string first. Priority.First runs
            // registration before other prefixes; if no such overload exists, the patch is
            // skipped.
            MethodInfo setLanguage = typeof(Language).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "SetCurrentLanguage" && m.GetParameters().Length > 0
                    && m.GetParameters()[0].ParameterType == typeof(string));
            if (setLanguage != null)
                harmony.Patch(setLanguage, prefix: new HarmonyMethod(typeof(LanguagePreview), nameof(BeforeSwitch)) { priority = Priority.First });
            // Assets and the renderer executable are looked up next to the plugin assembly.
            string assets = Path.Combine(Path.GetDirectoryName(Info.Location), "assets");
            renderer = Path.Combine(Path.GetDirectoryName(Info.Location), "renderer", "ShapeText.exe");
            // A pictures key is added even when the flag is missing, so rendering still works
            // without a flag.
            foreach (string code in Codes)
            {
                pictures.Add(code, new Dictionary<string, Texture2D>());
                LoadFlag(assets, code);
            }
            RoR2Application.onLoadFinished += OnGameLoaded;
            ready = true;
            Logger.LogInfo("Idiomas registrados: Thai, Hindi, Arabic.");
        }
        catch (Exception exception) { Logger.LogError(exception); }
    }

    /// <summary>
    /// renderAttempted is set before the existence check, so a missing executable or a failing
    /// constructor is never retried; worker then stays null and no overlay appears.
    /// </summary>
    private void StartRenderer()
    {
        if (renderAttempted) return;
        renderAttempted = true;
        if (!File.Exists(renderer)) return;
        try
        {
            worker = new LanguageRenderWorker(renderer, message => Logger.LogInfo(message),
                message => Logger.LogWarning(message));
        }
        catch (Exception exception) { Logger.LogError("Falha ao iniciar o renderizador: " + exception.Message); }
    }

    private void OnGameLoaded()
    {
        gameLoaded = true;
    }

    /// <summary>
    /// Labels get their alpha back before the worker is disposed.
    /// </summary>
    private void OnDestroy()
    {
        RoR2Application.onLoadFinished -= OnGameLoaded;
        foreach (TextMeshProUGUI label in rendered.Keys.ToArray()) RemoveOverlay(label);
        if (worker != null) worker.Dispose();
    }

    /// <summary>
    /// A destroyed label still works as a key, so its entry is removed from both maps, but alpha is
    /// restored only on a live label.
    /// </summary>
    private void RemoveOverlay(TextMeshProUGUI label)
    {
        RawImage overlay;
        if (!rendered.TryGetValue(label, out overlay)) return;
        rendered.Remove(label);
        if (overlay != null) Destroy(overlay.gameObject);
        if (label != null) label.canvasRenderer.SetAlpha(originalAlpha[label]);
        originalAlpha.Remove(label);
    }

    private void LoadFlag(string assets, string lang)
    {
        string source = Path.Combine(assets, "flag-" + lang + ".png");
        if (!File.Exists(source))
        {
            Logger.LogWarning("Bandeira ausente: " + lang);
            return;
        }
        // The 2x2 size is replaced by LoadImage; its true argument marks the texture non-readable
        // after upload.
        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        if (!ImageConversion.LoadImage(texture, File.ReadAllBytes(source), true))
        {
            Logger.LogWarning("Bandeira invalida: " + lang);
            // A texture that failed to decode is destroyed so it does not stay in memory.
            Destroy(texture);
            return;
        }
        texture.wrapMode = TextureWrapMode.Clamp;
        // Centered pivot at 100 pixels per unit, so a 300x200 flag becomes 3x2 units.
        flags.Add(lang, Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
            new Vector2(.5f, .5f), 100f));
    }

    /// <summary>
    /// Harmony binds __0 to the first argument by position; only the three codes trigger
    /// registration work.
    /// </summary>
    public static void BeforeSwitch(string __0)
    {
        if (Array.IndexOf(Codes, __0) >= 0) EnsureRegistered();
    }

    /// <summary>
    /// Reads the core's live dictionary, adds any missing code, then fills the name and flag only
    /// where they are empty, so values set elsewhere are kept. Repeated calls change nothing
    /// further. Exceptions are logged, not rethrown, so the patched original still runs.
    /// </summary>
    public static void EnsureRegistered()
    {
        try
        {
            Dictionary<string, Language> languages = getLanguages.Invoke(null, null) as Dictionary<string, Language>;
            if (languages == null) return;
            for (int i = 0; i < Codes.Length; i++)
            {
                string code = Codes[i];
                Language language;
                if (!languages.TryGetValue(code, out language))
                {
                    language = create.Invoke(null, new object[] { code }) as Language;
                    // Caught below, which stops the codes that follow in that call.
                    if (language == null) throw new InvalidOperationException(code);
                    languages[code] = language;
                    instance.Logger.LogInfo("Idioma registrado no seletor: " + code);
                }
                if (selfName != null && string.IsNullOrEmpty(language.selfName)) selfName.SetValue(language, DisplayNames[i]);
                if (iconSprite != null && language.iconSprite == null && instance.flags.TryGetValue(code, out Sprite flag))
                {
                    iconSprite.SetValue(language, flag);
                    instance.Logger.LogInfo("Bandeira registrada no seletor: " + code);
                }
            }
        }
        catch (Exception exception) { instance.Logger.LogError(exception); }
    }

    void LateUpdate()
    {
        // Unscaled time keeps polling while the game is paused; at most one pass per 0.25 seconds.
        if (!ready || Time.unscaledTime < next || Language.currentLanguage == null) return;
        next = Time.unscaledTime + .25f;
        string key = Language.currentLanguage.name;
        if (worker != null) worker.Update(Time.unscaledTime);
        if (lastLanguage != key)
        {
            Logger.LogInfo("Idioma ativo: " + key);
            // The first detection, when lastLanguage is still null, does not refresh the HUD; only
            // a real switch does.
            bool refreshHud = lastLanguage != null;
            lastLanguage = key;
            EnsureRegistered();
            // Every overlay is dropped on a switch, so images of text in the old language are not
            // left on screen.
            foreach (TextMeshProUGUI label in rendered.Keys.ToArray()) RemoveOverlay(label);
            if (refreshHud) RefreshHudLanguage();
        }
        Dictionary<string, Texture2D> map;
        // For languages outside Codes, the pass ends here, after the cleanup above.
        if (!pictures.TryGetValue(key, out map)) return;
        // ToArray is needed because RemoveOverlay edits the map while this loop runs.
        foreach (TextMeshProUGUI label in rendered.Keys.ToArray())
            if (label == null || !label.isActiveAndEnabled) RemoveOverlay(label);
        foreach (TextMeshProUGUI label in FindObjectsOfType<TextMeshProUGUI>())
        {
            if (!label.isActiveAndEnabled || string.IsNullOrWhiteSpace(label.text) ||
                label.rectTransform.rect.width <= 0 || label.rectTransform.rect.height <= 0)
            {
                RemoveOverlay(label);
                continue;
            }

            // 0 is left, 1 is center and 2 is right; any other alignment counts as left. Scaled by
            // 0.5 later, this gives anchors of 0, 0.5 and 1.
            int direction = label.horizontalAlignment == HorizontalAlignmentOptions.Right ? 2 :
                label.horizontalAlignment == HorizontalAlignmentOptions.Center ? 1 : 0;
            // True when the text holds a character of the active script; the renderer starts only
            // then and only after the game has loaded.
            bool newScript = HasNewScript(label.text, key);
            if (newScript && gameLoaded) StartRenderer();
            // When no texture is available yet, any overlay is removed and the label shows its own
            // text.
            if (!newScript || worker == null || !worker.TryGet(label, key, direction, Time.unscaledTime, out Texture2D texture))
            {
                RemoveOverlay(label);
                continue;
            }
            RawImage overlay;
            if (!rendered.TryGetValue(label, out overlay))
            {
                // Created once per label as its child, so it follows the label. raycastTarget is
                // false so clicks still reach the UI beneath. The alpha is captured before it is
                // first zeroed.
                overlay = new GameObject("RENBEVIK language glyphs", typeof(RectTransform), typeof(RawImage))
                    .GetComponent<RawImage>();
                overlay.raycastTarget = false;
                RectTransform rect = overlay.rectTransform;
                rect.SetParent(label.rectTransform, false);
                rect.anchorMin = rect.anchorMax = new Vector2(.5f, .5f);
                rect.anchoredPosition = Vector2.zero;
                rendered.Add(label, overlay);
                originalAlpha.Add(label, label.canvasRenderer.GetAlpha());
            }

            overlay.texture = texture;
            float horizontal = direction * .5f;
            float vertical = label.verticalAlignment == VerticalAlignmentOptions.Top ? 1f :
                label.verticalAlignment == VerticalAlignmentOptions.Bottom ? 0f : .5f;
            overlay.rectTransform.anchorMin = overlay.rectTransform.anchorMax = new Vector2(horizontal, vertical);
            overlay.rectTransform.pivot = new Vector2(horizontal, vertical);
            overlay.color = Color.white;
            // Shows the image at half its pixel height, capped by the label's height and its width
            // at the same aspect. Example: a 400x80 texture in a 300x50 label gives source 40, a
            // width limit of 300*80/400 = 60, target 40, size 160x40.
            float source = texture.height * .5f;
            float target = Mathf.Min(label.rectTransform.rect.height,
                Mathf.Min(source, label.rectTransform.rect.width * texture.height / texture.width));
            overlay.rectTransform.sizeDelta = new Vector2(target * texture.width / texture.height, target);
            // Applied on every poll, so a label that resets its own alpha is hidden again.
            label.canvasRenderer.SetAlpha(0f);
        }
    }

    private void RefreshHudLanguage()
    {
        try
        {
            // Setting the cached last stage and level to int.MinValue makes the cache differ from
            // any real value.
            FieldInfo lastStage = AccessTools.Field(typeof(RoR2.UI.StageCountDisplay), "lastStage");
            foreach (RoR2.UI.StageCountDisplay display in FindObjectsOfType<RoR2.UI.StageCountDisplay>())
                lastStage?.SetValue(display, int.MinValue);

            FieldInfo lastLevel = AccessTools.Field(typeof(RoR2.UI.AmbientLevelDisplay), "lastLevel");
            foreach (RoR2.UI.AmbientLevelDisplay display in FindObjectsOfType<RoR2.UI.AmbientLevelDisplay>())
                lastLevel?.SetValue(display, int.MinValue);

            FieldInfo objectiveTrackers = AccessTools.Field(typeof(RoR2.UI.ObjectivePanelController), "objectiveTrackers");
            FieldInfo objectiveText = AccessTools.Field(
                typeof(RoR2.UI.ObjectivePanelController.ObjectiveTracker), "cachedString");
            MethodInfo refresh = AccessTools.Method(
                typeof(RoR2.UI.ObjectivePanelController.ObjectiveTracker), "GenerateString");
            // The stage and level caches are already reset at this point; only the objectives are
            // skipped.
            if (objectiveTrackers == null || objectiveText == null || refresh == null)
            {
                Logger.LogWarning("Nao foi possivel atualizar os textos dos objetivos do HUD.");
                return;
            }

            foreach (RoR2.UI.ObjectivePanelController panel in FindObjectsOfType<RoR2.UI.ObjectivePanelController>())
            {
                List<RoR2.UI.ObjectivePanelController.ObjectiveTracker> trackers =
                    objectiveTrackers.GetValue(panel) as List<RoR2.UI.ObjectivePanelController.ObjectiveTracker>;
                if (trackers == null) continue;
                foreach (RoR2.UI.ObjectivePanelController.ObjectiveTracker tracker in trackers)
                {
                    // Each tracker has its own try, so one failure does not stop the rest.
                    // InnerException unwraps the exception that Invoke wraps around the real
                    // error.
                    try
                    {
                        objectiveText.SetValue(tracker, refresh.Invoke(tracker, null));
                    }
                    catch (Exception exception)
                    {
                        Logger.LogWarning("Falha ao atualizar um objetivo do HUD: " +
                            (exception.InnerException ?? exception).Message);
                    }
                }
            }
            Logger.LogInfo("Textos de fase, nivel e objetivos do HUD atualizados apos a troca de idioma.");
        }
        catch (Exception exception) { Logger.LogWarning("Falha ao atualizar o HUD apos a troca de idioma: " + exception.Message); }
    }

    /// <summary>
    /// Tests for characters in the Unicode block of each script. Any other code falls through to
    /// the Thai block; LateUpdate only passes codes that passed the pictures check.
    /// </summary>
    private static bool HasNewScript(string value, string language)
    {
        if (language == "ar") return value.Any(c => c >= 0x0600 && c <= 0x06FF);
        if (language == "hi") return value.Any(c => c >= 0x0900 && c <= 0x097F);
        return value.Any(c => c >= 0x0E00 && c <= 0x0E7F);
    }
}
