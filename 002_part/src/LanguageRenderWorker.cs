/*
 * Converts TextMeshPro labels into pictures drawn by a separate worker process, so they can be
 * shown in place of the label's own text. TryGet builds a request from the label's size,
 * alignment, colour and markup, with styles expanded and inline sprites embedded as base64 PNGs,
 * and queues it. A background thread writes each request to the process's standard input. Reply
 * lines come back on standard output and are decoded into textures by Update, which also evicts
 * old textures and shuts everything down once the process stops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Update, TryGet and Dispose create or destroy Unity textures, so they belong on Unity's main
/// thread; the other threads only touch the two concurrent collections and the volatile flags.
/// </summary>
internal sealed class LanguageRenderWorker : IDisposable
{
    /// <summary>
    /// Bounds the outstanding requests, both in the pending map and in the blocking queue.
    /// </summary>
    private const int MaxPending = 64;
    /// <summary>
    /// 48 MiB of decoded RGBA pixels across all cached textures.
    /// </summary>
    private const int MaxTextureBytes = 48 * 1024 * 1024;
    private readonly Action<string> log;
    private readonly Action<string> warn;
    private readonly Dictionary<string, string> spriteImages = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by the full request key; an entry with a null Texture marks a render that failed, so
    /// TryGet keeps returning false for it until it is evicted.
    /// </summary>
    private readonly Dictionary<string, Cached> cache = new Dictionary<string, Cached>();
    /// <summary>
    /// Maps each request id to its key, so a reply line carrying that id can be matched back.
    /// </summary>
    private readonly Dictionary<string, string> pending = new Dictionary<string, string>();
    /// <summary>
    /// Keys already sent and still waiting, so the same label is not requested twice.
    /// </summary>
    private readonly HashSet<string> queued = new HashSet<string>();
    private readonly BlockingCollection<string> requests = new BlockingCollection<string>(MaxPending);
    private readonly ConcurrentQueue<string> results = new ConcurrentQueue<string>();
    private Process process;
    private int nextId;
    private int textureBytes;
    /// <summary>
    /// Static, so each diagnostic text is logged only once per run, whichever instance sees it.
    /// </summary>
    private static readonly HashSet<string> measured = new HashSet<string>();
    private volatile bool closed;
    private volatile bool failed;
    private sealed class Cached
    {
        internal Texture2D Texture;
        internal int Bytes;
        internal float LastUsed;
    }
    internal LanguageRenderWorker(string path, Action<string> log, Action<string> warn)
    {
        this.log = log;
        this.warn = warn;
        process = new Process
        {
            StartInfo = new ProcessStartInfo(path, "--worker")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            }
        };
        // A null line means standard output has closed; the flag is acted on in the next Update.
        process.OutputDataReceived += (_, e) =>
        {
            if (e.Data == null) failed = true;
            else results.Enqueue(e.Data);
        };
        process.ErrorDataReceived += (_, e) =>
        {
            // Stderr lines are forwarded as warnings until Dispose sets closed.
            if (e.Data != null && !closed) warn(e.Data);
        };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // A background thread, so it never keeps the game running on exit.
        new Thread(WriteRequests) { IsBackground = true, Name = "RENBEVIK text rendering" }.Start();
    }
    private void WriteRequests()
    {
        try
        {
            using (StreamWriter input = process.StandardInput)
            {
                input.AutoFlush = true;
                // Blocks until a request arrives, and ends once Dispose calls CompleteAdding;
                // disposing the writer then closes the worker's input.
                foreach (string request in requests.GetConsumingEnumerable()) input.WriteLine(request);
            }
        }
        catch (IOException)
        {
            failed = true;
        }
        catch (ObjectDisposedException)
        {
            failed = true;
        }
        // With its input closed the worker exits; the process is released only after its
        // output has ended, so no read of it is still pending. Not in a finally: when the
        // runtime ends this thread at exit, the end of the output is never read.
        process.WaitForExit();
        process.Dispose();
    }
    internal void Update(float now)
    {
        string result;
        // The counter is checked before dequeuing, so at most 12 replies are handled per call and
        // the rest wait for later frames.
        for (int completed = 0; completed++ < 12 && results.TryDequeue(out result);)
        {
            int split = result.IndexOf('\t');
            // Replies have the form "id<TAB>base64 PNG", or "id<TAB>-" when rendering failed;
            // malformed lines and unknown ids are ignored.
            if (split < 0) continue;
            string id = result.Substring(0, split);
            if (!pending.TryGetValue(id, out string key)) continue;
            pending.Remove(id);
            queued.Remove(key);
            Texture2D texture = null;
            string image = result.Substring(split + 1);
            if (image != "-")
            {
                try
                {
                    texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    byte[] bytes = Convert.FromBase64String(image);
                    // LoadImage resizes the 2x2 placeholder to the PNG's size; passing true frees
                    // the CPU-side copy.
                    if (!texture.LoadImage(bytes, true))
                    {
                        UnityEngine.Object.Destroy(texture);
                        texture = null;
                    }
                    if (texture != null) texture.wrapMode = TextureWrapMode.Clamp;
                }
                catch (FormatException)
                {
                    if (texture != null) UnityEngine.Object.Destroy(texture);
                    texture = null;
                }
            }
            // Failed renders are cached too, with zero bytes; a 600x80 texture counts 600*80*4 =
            // 192,000 bytes.
            Cached cached = new Cached
            {
                Texture = texture,
                LastUsed = now,
                Bytes = texture == null ? 0 : texture.width * texture.height * 4
            };
            cache.Add(key, cached);
            textureBytes += cached.Bytes;
        }
        // Past 512 entries or the byte limit, the oldest entries are evicted until there are at
        // most 384 and the bytes fit again. Entries used within the last 2 seconds are never
        // taken, so both limits can stay exceeded.
        if (cache.Count > 512 || textureBytes > MaxTextureBytes)
        {
            foreach (KeyValuePair<string, Cached> item in cache.Where(p => now - p.Value.LastUsed > 2f).OrderBy(p => p.Value.LastUsed).ToArray())
            {
                if (cache.Count <= 384 && textureBytes <= MaxTextureBytes) break;
                if (item.Value.Texture != null) UnityEngine.Object.Destroy(item.Value.Texture);
                textureBytes -= item.Value.Bytes;
                cache.Remove(item.Key);
            }
        }
        // Runs only once, because Dispose sets closed.
        if (failed && !closed)
        {
            warn("O renderizador dos novos idiomas parou.");
            Dispose();
        }
    }
    /// <summary>
    /// Returns true only when a finished texture is cached. Otherwise it may queue a request and
    /// returns false, so callers ask again on later frames until the reply has been handled by
    /// Update.
    /// </summary>
    internal bool TryGet(TextMeshProUGUI label, string lang, int alignment, float now, out Texture2D texture)
    {
        texture = null;
        if (closed) return false;
        // Requests are drawn at twice the rect size, rounded to a multiple of 4: a 120-wide rect
        // gives 60*4 = 240 pixels, clamped to 16–2048.
        int width = Mathf.Clamp(Mathf.RoundToInt(label.rectTransform.rect.width / 2f) * 4, 16, 2048);
        int height = Mathf.Clamp(Mathf.RoundToInt(label.rectTransform.rect.height / 2f) * 4, 8, Mathf.Min(8192, SystemInfo.maxTextureSize));
        int size = Mathf.Clamp(Mathf.RoundToInt(label.fontSize * 2f), 8, 220);
        string markup = label.richText ? ExpandStyles(label) : label.text;
        // One-off size diagnostic for two specific Arabic texts, logged once per text.
        if (lang == "ar" && (label.text.Contains("الصاعقة الغلفانية") || label.text.Contains("Commando مقاتل")) && measured.Add(label.text))
            log("RENBEVIK SIZE DIAGNOSTIC: text=" + label.text.Substring(0, Math.Min(60, label.text.Length)) +
                " rect=" + label.rectTransform.rect +
                " font=" + label.fontSize +
                " min=" + label.fontSizeMin +
                " max=" + label.fontSizeMax +
                " auto=" + label.enableAutoSizing +
                " wrap=" + label.enableWordWrapping +
                " request=" + width + "x" + height + "/" + size + " alignment=" + alignment +
                " markup=" + markup.Replace("\r", "[CR]").Replace("\n", "[LF]"));
        // Checked before sprite embedding; the later 262144 limit allows for the base64 images
        // that embedding adds.
        if (markup.Length > 32768) return false;
        // Labels whose sprites cannot all be matched are left unrendered rather than drawn with
        // icons missing.
        if (SpriteTags.IsMatch(markup) && !TryEmbedSprites(label, markup, out markup)) return false;
        if ((label.fontStyle & FontStyles.Bold) != 0) markup = "<b>" + markup + "</b>";
        if ((label.fontStyle & FontStyles.Italic) != 0) markup = "<i>" + markup + "</i>";
        // Every parameter that affects the picture is part of the key, so changing any of them,
        // such as colour or width, leads to a new render and a new cache entry.
        string key = string.Join("\t", lang,
            width.ToString(CultureInfo.InvariantCulture),
            height.ToString(CultureInfo.InvariantCulture),
            size.ToString(CultureInfo.InvariantCulture),
            label.enableWordWrapping ? "1" : "0",
            alignment.ToString(CultureInfo.InvariantCulture),
            "#" + ColorUtility.ToHtmlStringRGBA(label.color),
            markup);
        if (cache.TryGetValue(key, out Cached cached))
        {
            cached.LastUsed = now;
            texture = cached.Texture;
            return texture != null;
        }
        if (pending.Count >= MaxPending || queued.Contains(key) || markup.Length > 262144) return false;
        string id = (++nextId).ToString(CultureInfo.InvariantCulture);
        // Reuses the key up to and including the tab before the markup, then sends the markup as
        // base64 UTF-8, so tabs and newlines in the text cannot break the line-based protocol.
        string request = id + "\t" + key.Substring(0, key.Length - markup.Length) +
            Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(markup));
        // TryAdd does not block; when the queue is full the request is simply tried again later.
        if (!requests.TryAdd(request)) return false;
        if (nextId == 1) log("Renderização das traduções ativada.");
        queued.Add(key);
        pending.Add(id, key);
        return false;
    }
    /// <summary>
    /// Pairs the sprite tags in the markup, in order, with the sprite characters TextMeshPro laid
    /// out, and replaces each tag with an embedded PNG or a diamond placeholder.
    /// </summary>
    private bool TryEmbedSprites(TextMeshProUGUI label, string markup, out string result)
    {
        result = null;
        try
        {
            // Forces layout so textInfo reflects the current text before the sprite characters are
            // read.
            label.ForceMeshUpdate();
            List<TMP_CharacterInfo> sprites = new List<TMP_CharacterInfo>();
            for (int i = 0; i < label.textInfo.characterCount; i++)
                if (label.textInfo.characterInfo[i].elementType == TMP_TextElementType.Sprite)
                    sprites.Add(label.textInfo.characterInfo[i]);
            int index = 0;
            result = SpriteTags.Replace(markup, match =>
            {
                if (index >= sprites.Count) return "◆";
                TMP_CharacterInfo info = sprites[index++];
                if (info.spriteAsset == null || info.spriteIndex < 0
                    || info.spriteIndex >= info.spriteAsset.spriteCharacterTable.Count) return "◆";
                TMP_SpriteCharacter character = info.spriteAsset.spriteCharacterTable[info.spriteIndex];
                TMP_SpriteGlyph spriteGlyph = character.glyph as TMP_SpriteGlyph;
                Sprite sprite = spriteGlyph == null ? null : spriteGlyph.sprite;
                if (spriteGlyph == null) return "◆";
                Texture texture = sprite != null ? sprite.texture : info.spriteAsset.spriteSheet;
                Rect rect = sprite != null ? sprite.textureRect : new Rect(
                    spriteGlyph.glyphRect.x, spriteGlyph.glyphRect.y,
                    spriteGlyph.glyphRect.width, spriteGlyph.glyphRect.height);
                string image = EncodeSprite(texture, rect,
                    match.Value.IndexOf("tint=1", StringComparison.OrdinalIgnoreCase) < 0
                        ? (Color32)Color.white : info.color);
                return image == null ? "◆" : "<renbevik-sprite=" + image + ">";
            });
            // False when fewer tags than laid-out sprites were found; extra tags are covered by
            // placeholders.
            return index == sprites.Count;
        }
        catch (Exception error)
        {
            warn("Falha ao preparar ícone de texto: " + error.Message);
            return false;
        }
    }
    /// <summary>
    /// Returns the sprite region as a base64 PNG, or null when the region is out of range or too
    /// large.
    /// </summary>
    private string EncodeSprite(Texture source, Rect rect, Color32 tint)
    {
        if (source == null) return null;
        // Keyed by texture instance, region and tint, so each icon variant is encoded once.
        string cacheKey = source.GetInstanceID().ToString(CultureInfo.InvariantCulture) + ":" +
            rect.ToString() + ":" + ColorUtility.ToHtmlStringRGBA(tint);
        if (spriteImages.TryGetValue(cacheKey, out string cached)) return cached;
        if (rect.width < 1 || rect.height < 1 || rect.width > 512 || rect.height > 512
            || rect.x < 0 || rect.y < 0 || rect.xMax > source.width || rect.yMax > source.height) return null;
        RenderTexture previous = RenderTexture.active;
        RenderTexture temporary = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.ARGB32);
        Texture2D copy = null;
        try
        {
            // Copying through a render texture lets ReadPixels work even when the source texture
            // is not CPU-readable.
            Graphics.Blit(source, temporary);
            RenderTexture.active = temporary;
            copy = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);
            // ReadPixels reads from RenderTexture.active, which is why the temporary texture is
            // made active first.
            copy.ReadPixels(rect, 0, 0);
            if (tint.r != 255 || tint.g != 255 || tint.b != 255 || tint.a != 255)
            {
                Color32[] pixels = copy.GetPixels32();
                for (int i = 0; i < pixels.Length; i++)
                {
                    Color32 pixel = pixels[i];
                    // Integer multiply: red 200 with tint 128 gives 200*128/255 = 100.
                    pixel.r = (byte)(pixel.r * tint.r / 255);
                    pixel.g = (byte)(pixel.g * tint.g / 255);
                    pixel.b = (byte)(pixel.b * tint.b / 255);
                    pixel.a = (byte)(pixel.a * tint.a / 255);
                    pixels[i] = pixel;
                }
                copy.SetPixels32(pixels);
            }
            copy.Apply();
            cached = Convert.ToBase64String(copy.EncodeToPNG());
            // Oversized encodings are not cached, so such a sprite is encoded again on each call.
            if (cached.Length > 65536) return null;
            spriteImages[cacheKey] = cached;
            log("Ícone de texto extraído para renderização: " + (int)rect.width + "x" + (int)rect.height + ".");
            return cached;
        }
        finally
        {
            // Restores the caller's active render texture and releases the temporaries even when
            // an exception is thrown.
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(temporary);
            if (copy != null) UnityEngine.Object.Destroy(copy);
        }
    }
    private static readonly Regex StyleTags = new Regex(@"<style=([^>]+)>|</style>", RegexOptions.IgnoreCase);
    private static readonly Regex SpriteTags = new Regex(@"<sprite(?:\s|=)[^>]*>", RegexOptions.IgnoreCase);
    /// <summary>
    /// Replaces style tags with their opening and closing definitions, looked up in the label's
    /// style sheet first and then in the default one.
    /// </summary>
    private static string ExpandStyles(TextMeshProUGUI label)
    {
        TMP_StyleSheet sheet = label.styleSheet;
        TMP_StyleSheet defaultSheet = TMP_Settings.defaultStyleSheet;
        if (sheet == null && defaultSheet == null) return label.text;
        Stack<TMP_Style> definitions = new Stack<TMP_Style>();
        // A stack pairs each closing tag with the nearest open style; unknown styles are pushed as
        // null so their closing tags stay as written, and a closing tag with nothing open is also
        // kept.
        return StyleTags.Replace(label.text, (Match tag) =>
        {
            if (!tag.Groups[1].Success)
            {
                TMP_Style definition = definitions.Count == 0 ? null : definitions.Pop();
                return definition == null ? tag.Value : definition.styleClosingDefinition;
            }
            string name = tag.Groups[1].Value.Trim('"', '\'');
            TMP_Style style = sheet == null ? null : sheet.GetStyle(name);
            if (style == null && defaultSheet != null) style = defaultSheet.GetStyle(name);
            definitions.Push(style);
            return style == null ? tag.Value : style.styleOpeningDefinition;
        });
    }
    /// <summary>
    /// Can be called more than once; stops the writer thread, which then releases the process, and
    /// destroys every cached texture.
    /// </summary>
    public void Dispose()
    {
        if (closed) return;
        closed = true;
        requests.CompleteAdding();
        foreach (Cached cached in cache.Values)
            if (cached.Texture != null) UnityEngine.Object.Destroy(cached.Texture);
        cache.Clear();
    }
}
