/*
 * Tests for the language overlay, run in the Game collection and sharing its fixture. The scene
 * tests switch the game language, add labels to the HUD and step frames until a RawImage child
 * appears, then check the child's size, anchoring and the label's alpha. The rest wrap a
 * LanguageRenderWorker around a renderer installed in a temp folder. They feed it labels through
 * TryGet, pump Update to take replies in, and read the tab-separated request log, whose ninth
 * field is base64 UTF-8 markup. Tests destroy the labels they add so later tests start from a bare
 * HUD.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.TextCore;
using UnityEngine.UI;
using Xunit;

// Overlays laid over labels in the new scripts, and the render requests behind them. The pictures come from
// tests/renderer.py, put where the plug-in starts renderer/ShapeText.exe.
[Collection(nameof(Game))]
public sealed class RenderTests
{
    /// <summary>
    /// Shared fixture for the collection, giving the HUD, the request log and whether the renderer
    /// started before load.
    /// </summary>
    private readonly Game game;

    public RenderTests(Game game) => this.game = game;

    /// <summary>
    /// Searches inactive children too; null means the label has no overlay.
    /// </summary>
    private static RawImage Overlay(TextMeshProUGUI label) => label.GetComponentsInChildren<RawImage>(true).FirstOrDefault();

    // The fields of each request line whose markup holds the text.
    private static string[][] Requests(string log, string text) => File.ReadAllLines(log).Select(line => line.Split('\t'))
        .Where(job => Encoding.UTF8.GetString(Convert.FromBase64String(job[8])).Contains(text)).ToArray();

    [Fact]
    public void AThaiLabelIsCoveredByTheRenderedPicture()
    {
        // Checked before this test switches language, so the renderer must not have been started
        // during load.
        Assert.False(game.RendererStartedBeforeLoad);
        Game.Switch("th");
        HGTextMeshProUGUI label = Program.AddLabel(game.Hud.transform, "ภาษาไทย");
        // Right and bottom alignment are what the anchor and pivot checks below expect to see
        // mirrored.
        label.horizontalAlignment = HorizontalAlignmentOptions.Right;
        label.verticalAlignment = VerticalAlignmentOptions.Bottom;

        Game.FramesUntil(() => Overlay(label) != null);
        RawImage overlay = Overlay(label);
        Assert.Equal("RENBEVIK language glyphs", overlay.gameObject.name);
        Assert.Equal(new[] { 600, 100 }, new[] { overlay.texture.width, overlay.texture.height });
        // Half the picture's pixel size, anchored at the bottom right.
        Assert.Equal(new[] { 300f, 50f }, new[] { overlay.rectTransform.sizeDelta.x, overlay.rectTransform.sizeDelta.y });
        // Anchor and pivot both at (1, 0) keep the overlay pinned to the label's bottom-right
        // corner.
        Assert.Equal(new[] { 1f, 0f, 1f, 0f }, new[] { overlay.rectTransform.anchorMin.x, overlay.rectTransform.anchorMin.y,
            overlay.rectTransform.pivot.x, overlay.rectTransform.pivot.y });
        // Zero alpha hides the label's own glyphs while the picture shows the text.
        Assert.Equal(0f, label.canvasRenderer.GetAlpha());
        UnityEngine.Object.Destroy(label.gameObject);
    }

    [Fact]
    public void OverlaysGoWhenTheLabelEmptiesHidesOrIsDestroyedOnASwitchAndOnDestroy()
    {
        Game.Switch("th");
        HGTextMeshProUGUI[] labels = new[] { "ไทย หนึ่ง", "ไทย สอง", "ไทย สาม", "ไทย สี่", "Hello" }
            .Select(text => Program.AddLabel(game.Hud.transform, text)).ToArray();
        Game.FramesUntil(() => labels.Take(4).All(label => Overlay(label) != null));
        Assert.Null(Overlay(labels[4]));

        // A single space counts as empty.
        labels[0].text = " ";
        labels[1].gameObject.SetActive(false);
        UnityEngine.Object.Destroy(labels[2].gameObject);
        Program.Frame();
        // The emptied and the hidden label both lose the overlay and get alpha 1 back; the
        // destroyed one has nothing left to check.
        Assert.All(labels.Take(2), label => Assert.Null(Overlay(label)));
        Assert.All(labels.Take(2), label => Assert.Equal(1f, label.canvasRenderer.GetAlpha()));
        // The untouched label keeps its overlay, so its alpha stays at 0.
        Assert.Equal(0f, labels[3].canvasRenderer.GetAlpha());

        Game.Switch("en");
        Assert.Null(Overlay(labels[3]));
        Assert.Equal(1f, labels[3].canvasRenderer.GetAlpha());

        // The plug-in unloaded with an overlay up gives the label its alpha back; the chainloader loads it again.
        Game.Switch("th");
        Game.FramesUntil(() => Overlay(labels[3]) != null);
        // Single also asserts there is exactly one plug-in instance.
        LanguagePreview plugin = UnityEngine.Object.FindObjectsOfType<LanguagePreview>().Single();
        UnityEngine.Object.Destroy(plugin);
        Assert.Null(Overlay(labels[3]));
        Assert.Equal(1f, labels[3].canvasRenderer.GetAlpha());
        // Reloading from the same assembly and raising onLoadFinished restores the fixture for the
        // tests that follow.
        Program.Load<LanguagePreview>(plugin.Info.Location);
        RoR2.RoR2Application.onLoadFinished();
        foreach (HGTextMeshProUGUI label in labels) UnityEngine.Object.Destroy(label.gameObject);
    }

    // The start, run as a person runs it with the stand-in renderer beside it, ends once it has printed the overlay.
    [Fact]
    public void TheStartWithARendererAnsweringExits()
    {
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        // The folder gets the test's libraries and Program's assembly, so mono can run the start
        // from there.
        foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll").Append(typeof(Program).Assembly.Location))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        Game.InstallRenderer(folder);
        using (Process start = Process.Start(new ProcessStartInfo("mono", "Example.exe \"" + folder + "\" th ไทย")
            { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true }))
        {
            // Waits at most 20 seconds; a hung process is killed before the assertion fails, so it
            // does not outlive the test.
            bool exited = start.WaitForExit(20000);
            if (!exited) start.Kill();
            Assert.True(exited);
            Assert.Contains("Label \"ไทย\": alpha 0, overlay 300x50", start.StandardOutput.ReadToEnd());
        }
    }

    [Fact]
    public void ALabelBecomesOneRequestLineWithItsStylesAndSettings()
    {
        Game.Switch("th");
        TMP_StyleSheet sheet = new TMP_StyleSheet();
        sheet.styles.Add(new TMP_Style("Title", "<size=120%>", "</size>"));
        HGTextMeshProUGUI[] twins = Enumerable.Range(0, 2).Select(_ =>
        {
            HGTextMeshProUGUI label = Program.AddLabel(game.Hud.transform, "<style=Title>หัวข้อ</style> ไทย");
            // The request carries 400 by 120 and font size 40, twice these values, as the overlay
            // in the first test is half its picture.
            label.rectTransform.sizeDelta = new Vector2(200f, 60f);
            label.styleSheet = sheet;
            label.fontSize = 20f;
            // (1, .5, 0, 1) becomes #FF8000FF: 0.5 × 255 = 127.5 rounds to 128, which is 0x80.
            label.color = new Color(1f, .5f, 0f, 1f);
            label.fontStyle = FontStyles.Bold | FontStyles.Italic;
            label.enableWordWrapping = false;
            label.horizontalAlignment = HorizontalAlignmentOptions.Center;
            return label;
        }).ToArray();

        Game.FramesUntil(() => twins.All(label => Overlay(label) != null));
        foreach (HGTextMeshProUGUI label in twins) UnityEngine.Object.Destroy(label.gameObject);
        string[] job = Requests(game.RequestLog, "หัวข้อ").Single();
        Assert.Equal(new[] { "th", "400", "120", "40", "0", "1", "#FF8000FF" }, job.Skip(1).Take(7));
        // The style is expanded in place, and bold and italic wrap the whole markup with italic
        // outermost.
        Assert.Equal("<i><b><size=120%>หัวข้อ</size> ไทย</b></i>", Encoding.UTF8.GetString(Convert.FromBase64String(job[8])));
    }

    // A render worker of its own, on the stand-in renderer in a folder of its own.
    private sealed class Worker : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Receives each warning the worker reports, in order.
        /// </summary>
        internal readonly List<string> Warnings = new List<string>();
        internal readonly LanguageRenderWorker Render;
        /// <summary>
        /// Parentless label reused for every text; tests change its size, colour or sheets
        /// directly.
        /// </summary>
        internal readonly TextMeshProUGUI Label = Program.AddLabel(null, "");

        internal Worker() => Render = new LanguageRenderWorker(Game.InstallRenderer(folder), _ => { }, Warnings.Add);

        internal string RequestLog => Path.Combine(folder, "renderer", "requests.log");

        internal bool TryGet(string text, float now)
        {
            Label.text = text;
            // False until a picture for this text is cached; an uncached text also queues a
            // request, as the log checks show.
            return Render.TryGet(Label, "th", 0, now, out Texture2D _);
        }

        // Hands replies to the worker until the text's picture is cached (false when it never is).
        internal bool Rendered(string text, float now = 0f)
        {
            // 250 tries 20 ms apart, about five seconds in all.
            for (int wait = 0; wait < 250; wait++, Thread.Sleep(20))
            {
                // Update runs first so replies that arrived are taken in before the cache is
                // asked.
                Render.Update(now);
                if (TryGet(text, now)) return true;
            }
            return false;
        }

        public void Dispose()
        {
            Render.Dispose();
            UnityEngine.Object.Destroy(Label.gameObject);
        }
    }

    [Fact]
    public void PastFiveHundredTwelveEntriesTheOldestGoDownToThreeHundredEightyFour()
    {
        using (Worker worker = new Worker())
        {
            // A tiny label keeps each picture small, so only the entry count can trigger eviction.
            worker.Label.rectTransform.sizeDelta = new Vector2(8f, 4f);
            HashSet<int> waiting = new HashSet<int>(Enumerable.Range(0, 520));
            for (int round = 0; round < 500 && waiting.Count > 0; round++, Thread.Sleep(20))
            {
                worker.Render.Update(0f);
                // Each text leaves the set the first time it is found cached, so the loop ends
                // once all 520 have been seen.
                waiting.RemoveWhere(i => worker.TryGet("ไทย " + i, 0f));
            }
            Assert.Empty(waiting);

            // Entries used in the last two seconds are never taken.
            worker.Render.Update(1f);
            Assert.True(worker.TryGet("ไทย 0", 1f));
            // At 10 seconds every entry is outside the two-second window, so eviction may pick any
            // of them.
            worker.Render.Update(10f);
            bool[] kept = Enumerable.Range(0, 520).Select(i => worker.TryGet("ไทย " + i, 10f)).ToArray();
            // 520 exceeds 512, so 136 oldest go: entries 1 to 136 are dropped, leaving 0 plus 137
            // to 519, which is 1 + 383 = 384.
            Assert.Equal(384, kept.Count(k => k));
            Assert.True(kept[0]);
            Assert.False(kept[1]);
            Assert.True(kept[519]);
        }
    }

    [Fact]
    public void PastFortyEightMebibytesTheOldestPicturesGo()
    {
        using (Worker worker = new Worker())
        {
            // 2048x4096 pixels, 32 MiB each.
            worker.Label.rectTransform.sizeDelta = new Vector2(1024f, 2048f);
            // Each picture takes 32 MiB, so the second one brings the total to 64 MiB, over the 48
            // MiB limit.
            Assert.True(worker.Rendered("ไทย 1"));
            Assert.True(worker.Rendered("ไทย 2", 1f));
            worker.Render.Update(10f);
            // The one used at time 0 is older and goes; 32 MiB left is under the limit, so the
            // other stays.
            Assert.False(worker.TryGet("ไทย 1", 10f));
            Assert.True(worker.TryGet("ไทย 2", 10f));
        }
    }

    [Fact]
    public void SpriteTagsBecomeEmbeddedPicturesInTheOrderTheyWereLaidOut()
    {
        using (Worker worker = new Worker())
        {
            Texture2D sheet = new Texture2D(8, 8, TextureFormat.RGBA32, false);
            // Every pixel differs by index, so pictures cut from different regions differ.
            sheet.SetPixels32(Enumerable.Range(0, 64).Select(i => new Color32((byte)(i * 4), 200, 100, 255)).ToArray());
            TMP_SpriteAsset icons = new TMP_SpriteAsset { spriteSheet = sheet };
            // Sprite 0 is defined by a glyph rect of 4x4; sprite 1 by a Sprite over a 4x2 region
            // at (4, 4).
            icons.spriteCharacterTable.Add(new TMP_SpriteCharacter { glyph = new TMP_SpriteGlyph { glyphRect = new GlyphRect(0, 0, 4, 4) } });
            icons.spriteCharacterTable.Add(new TMP_SpriteCharacter
            {
                glyph = new TMP_SpriteGlyph { sprite = Sprite.Create(sheet, new Rect(4, 4, 4, 2), new Vector2(.5f, .5f), 100f) }
            });
            worker.Label.spriteAsset = icons;
            // A grey label colour makes the tinted copy of sprite 1 differ from the plain one.
            worker.Label.color = new Color(.5f, .5f, .5f, 1f);

            // Index 7 is outside the two-entry table.
            Assert.True(worker.Rendered("ไทย <sprite=0> <sprite=1> <sprite=1 tint=1> <sprite=7>"));
            string markup = Encoding.UTF8.GetString(Convert.FromBase64String(Requests(worker.RequestLog, "ไทย").Single()[8]));
            string[] images = Regex.Matches(markup, "<renbevik-sprite=([^>]+)>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            // The unknown sprite becomes a ◆ character rather than an embedded picture.
            Assert.EndsWith("> ◆", markup);
            Assert.Equal(3, images.Length);
            Texture2D[] pictures = images.Select(image =>
            {
                Texture2D picture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                Assert.True(picture.LoadImage(Convert.FromBase64String(image), false));
                return picture;
            }).ToArray();
            // Widths and heights in tag order: 4x4 for sprite 0, then 4x2 for both uses of sprite
            // 1.
            Assert.Equal(new[] { 4, 4, 4, 2, 4, 2 }, pictures.SelectMany(p => new[] { p.width, p.height }));
            Assert.NotEqual(images[0], images[1]);
            // tint=1 multiplies the icon by the label's colour.
            Assert.NotEqual(images[1], images[2]);
        }
    }

    [Fact]
    public void StylesPairWithTheirClosingTagsAndUnknownOnesStayAsWritten()
    {
        using (Worker worker = new Worker())
        {
            worker.Label.styleSheet = new TMP_StyleSheet();
            worker.Label.styleSheet.styles.Add(new TMP_Style("Title", "<b>", "</b>"));
            // A global default sheet; reset in finally so other tests do not see it.
            TMP_Settings.defaultStyleSheet = new TMP_StyleSheet();
            TMP_Settings.defaultStyleSheet.styles.Add(new TMP_Style("Link", "<u>", "</u>"));
            try
            {
                // The quoted name resolves from the default sheet and the unknown Nope stays as
                // text. Of the three closing tags, the first closes Nope, the second Title, and
                // the third has no match and stays.
                Assert.True(worker.Rendered("<style=Title>ไทย <style=\"Link\">ก</style> <style=Nope>ข</style></style></style>"));
                // With rich text off the markup is sent exactly as written.
                worker.Label.richText = false;
                Assert.True(worker.Rendered("<style=Title>ไทย</style>"));
            }
            finally { TMP_Settings.defaultStyleSheet = null; }
            string[] markups = File.ReadAllLines(worker.RequestLog)
                .Select(line => Encoding.UTF8.GetString(Convert.FromBase64String(line.Split('\t')[8]))).ToArray();
            Assert.Equal(new[] { "<b>ไทย <u>ก</u> <style=Nope>ข</style></b></style>", "<style=Title>ไทย</style>" }, markups);
        }
    }

    [Fact]
    public void AFailedRenderIsCachedAndARendererThatStopsEndsTheRequests()
    {
        using (Worker worker = new Worker())
        {
            // Not yet cached, so this call queues the one request that will fail.
            Assert.False(worker.TryGet("ไทย FAIL", 0f));
            for (int wait = 0; wait < 50; wait++, Thread.Sleep(20)) worker.Render.Update(0f);
            // About a second of updates later the failure is still answered from the cache, and
            // the log shows no retry.
            Assert.False(worker.TryGet("ไทย FAIL", 0f));
            Assert.Single(File.ReadAllLines(worker.RequestLog));

            worker.TryGet("ไทย QUIT", 0f);
            // Pumps until the worker reports a warning, up to about five seconds.
            for (int wait = 0; wait < 250 && worker.Warnings.Count == 0; wait++, Thread.Sleep(20)) worker.Render.Update(0f);
            worker.Render.Update(0f);
            // Exactly one warning, even across the extra update.
            Assert.Equal(new[] { "O renderizador dos novos idiomas parou." }, worker.Warnings);
            Assert.False(worker.TryGet("ไทย", 0f));
            Assert.Equal(2, File.ReadAllLines(worker.RequestLog).Length);
        }
    }
}
