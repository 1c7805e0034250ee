/*
 * Reads one render job per line from standard input and answers each with its id and either a
 * base64 PNG or a dash. Run splits the tab-separated fields and passes them to Render. Render
 * removes the markup tags and records them as character spans, inserts Thai line breaks and
 * applies the spans to a FormattedText. It then shrinks the text to fit and draws highlights, text
 * and sprites into a padded bitmap. Any exception inside one job is reported on standard error,
 * and the loop goes on to the next line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

internal static class RuntimeShape
{
    /// <summary>
    /// Marks a formatted range of the tag-free text: Start is inclusive, End is exclusive, and both
    /// are offsets into that text before any breaks are inserted.
    /// </summary>
    private struct Span
    {
        internal string Name;
        internal string Value;
        internal int Start;
        internal int End;
    }
    /// <summary>
    /// These are the tags Render understands; anything else that still looks like a tag after these
    /// are removed rejects the whole job.
    /// </summary>
    private static readonly Regex Tags = new Regex(@"</?(?:color|b|i|u|s|nobr|size|link|mark|mspace)(?:=[^>]+)?>|<renbevik-sprite=[A-Za-z0-9+/=]+>|<#[0-9a-fA-F]{6,8}>|<br\s*/?>", RegexOptions.IgnoreCase);
    private static readonly Regex Unsupported = new Regex(@"</?[a-zA-Z][\w-]*(?:[=\s>])");

    internal static int Run(FontFamily[] available)
    {
        // Single throws if a font matches zero or several times, so a missing font stops Run
        // before any line is read.
        var families = new Dictionary<string, FontFamily>
        {
            { "ar", available.Single(f => f.Source.EndsWith("#Noto Sans Arabic", StringComparison.Ordinal)) },
            { "hi", available.Single(f => f.Source.EndsWith("#Noto Sans Devanagari", StringComparison.Ordinal)) },
            { "th", available.Single(f => f.Source.EndsWith("#Noto Sans Thai Looped", StringComparison.Ordinal)) }
        };
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The fields are id, language, width, max height, font size, wrap flag, alignment,
            // colour and base64 UTF-8 markup; a short line throws an index error, which the catch
            // turns into a dash.
            var f = line.Split('\t');
            string id = f[0];
            try
            {
                string markup = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(f[8]));
                byte[] png = Render(
                    families[f[1]],
                    f[1],
                    int.Parse(f[2], CultureInfo.InvariantCulture),
                    int.Parse(f[3], CultureInfo.InvariantCulture),
                    int.Parse(f[4], CultureInfo.InvariantCulture),
                    f[5] == "1",
                    int.Parse(f[6], CultureInfo.InvariantCulture),
                    f[7],
                    markup);
                // A null result from Render means rejected or empty input and is answered with a
                // dash, just like a failure.
                Console.WriteLine(id + "\t" + (png == null ? "-" : Convert.ToBase64String(png)));
            }
            catch (Exception ex)
            {
                Console.WriteLine(id + "\t-");
                Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
            }
        }
        return 0;
    }

    private static byte[] Render(FontFamily family, string lang, int width, int maxHeight, int size, bool wrap, int alignment, string color, string markup)
    {
        // Out-of-range sizes, oversized markup or unknown tags reject the job without throwing.
        if (width < 16 || width > 2048 || maxHeight < 8 || maxHeight > 8192 || size < 8 || size > 220 || markup.Length > 262144 ||
            Unsupported.IsMatch(Tags.Replace(markup, ""))) return null;
        var clean = new System.Text.StringBuilder();
        var open = new List<Span>();
        var spans = new List<Span>();
        int at = 0;
        foreach (Match m in Tags.Matches(markup))
        {
            clean.Append(markup, at, m.Index - at);
            string raw = m.Value.Trim('<', '>'), body = raw.TrimEnd('/');
            string lower = body.ToLowerInvariant();
            if (lower.StartsWith("renbevik-sprite=", StringComparison.Ordinal))
            {
                // A sprite becomes one placeholder character, which later gives it a glyph box to
                // paint into; raw is used instead of lower or body because base64 is case-sensitive
                // and may end with a slash.
                spans.Add(new Span { Name = "renbevik-sprite", Value = raw.Substring("renbevik-sprite=".Length), Start = clean.Length, End = clean.Length + 1 });
                clean.Append('\u25A1');
            }
            else if (lower.Trim() == "br") clean.Append('\n');
            else if (lower.StartsWith("/", StringComparison.Ordinal))
            {
                string name = lower.Substring(1);
                // A closing tag ends the most recently opened span of the same name; a closing tag
                // with no match is dropped.
                int idx = open.FindLastIndex(s => s.Name == name);
                if (idx >= 0)
                {
                    var s = open[idx];
                    s.End = clean.Length;
                    spans.Add(s);
                    open.RemoveAt(idx);
                }
            }
            else
            {
                string[] parts = lower.Split(new[]{'='}, 2);
                // A shorthand such as "#ff0000" opens a color span whose value is the hex itself;
                // for "size=50%" the value becomes "50%" with any quotes stripped.
                string tag = lower[0] == '#' ? "color" : parts[0];
                string value = lower[0] == '#' ? lower : (parts.Length == 2 ? parts[1].Trim('\'', '"') : "");
                open.Add(new Span { Name = tag, Value = value, Start = clean.Length });
            }
            at = m.Index + m.Length;
        }
        clean.Append(markup, at, markup.Length - at);
        // Tags that are never closed run to the end of the text.
        foreach (var s in open)
        {
            var closed = s;
            closed.End = clean.Length;
            spans.Add(closed);
        }
        string text = clean.ToString();
        if (string.IsNullOrWhiteSpace(text)) return null;
        var culture = CultureInfo.GetCultureInfo(lang == "ar" ? "ar-SA" : (lang == "hi" ? "hi-IN" : "th-TH"));
        var typeface = new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        var breaks = wrap && lang == "th" ? ShapeText.WrapThai(text, typeface, culture, size, width - 8) : new List<int>();
        // Breaks strictly inside a nobr span are dropped; a break at the span's edge stays.
        breaks.RemoveAll(c => spans.Any(s => s.Name == "nobr" && s.Start < c && c < s.End));
        var measured = new System.Text.StringBuilder(text);
        // Inserting from the last offset backwards keeps the earlier offsets valid.
        for (int i = breaks.Count - 1; i >= 0; i--) measured.Insert(breaks[i], '\n');
        var ft = new FormattedText(measured.ToString(), culture, lang == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
            typeface, size, MakeBrush(color, Brushes.White), 1.0);
        // Alignment 0, 1 and 2 choose start, centre and end; Left and Right are swapped for
        // Arabic.
        ft.TextAlignment = alignment == 2 ? (lang == "ar" ? TextAlignment.Left : TextAlignment.Right) :
            alignment == 1 ? TextAlignment.Center : (lang == "ar" ? TextAlignment.Right : TextAlignment.Left);
        ft.MaxTextWidth = wrap ? width - 8 : 2040;
        // Spans are sorted by start, with longer ones first, so a nested span is applied after its
        // outer span and overrides it.
        foreach (var s in spans.OrderBy(s => s.Start).ThenByDescending(s => s.End))
        {
            // Each inserted newline shifts the offsets. For breaks [5,10] and a span from 5 to 12,
            // start is 5+1=6 and the length is 12+2-6=8, which covers the seven characters plus
            // the newline at 10; a break at Start falls before the span.
            int start = s.Start + breaks.Count(c => c <= s.Start), length = s.End + breaks.Count(c => c < s.End) - start;
            if (length <= 0) continue;
            // mark is drawn later, nobr only affects breaks, and link and mspace have no case
            // here.
            switch (s.Name)
            {
                case "color": ft.SetForegroundBrush(MakeBrush(s.Value, Brushes.White), start, length); break;
                case "b": ft.SetFontWeight(FontWeights.Bold, start, length); break;
                case "i": ft.SetFontStyle(FontStyles.Italic, start, length); break;
                case "u": ft.SetTextDecorations(TextDecorations.Underline, start, length); break;
                case "s": ft.SetTextDecorations(TextDecorations.Strikethrough, start, length); break;
                // Keep the generic advance, then paint the sprite over it.
                case "renbevik-sprite": ft.SetForegroundBrush(Brushes.Transparent, start, length); break;
                // Only percentages above 0 and up to 400 apply; other values leave the size
                // unchanged.
                case "size": if (s.Value.EndsWith("%") && double.TryParse(s.Value.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out double pct) && pct > 0 && pct <= 400) ft.SetFontSize(size * pct / 100, start, length); break;
            }
        }
        // The recursive call ends because the collapsed markup no longer contains two or more line
        // breaks in a row, so a second replace changes nothing.
        if (wrap && maxHeight <= 1000 && ft.Height > maxHeight - 6)
        {
            // Collapse runs of blank lines and try again.
            string collapsed = Regex.Replace(markup, @"(?:\r\n|\r|\n){2,}", "\n");
            if (collapsed != markup) return Render(family, lang, width, maxHeight, size, wrap, alignment, color, collapsed);
        }
        if (wrap && lang != "th")
        {
            // Shrink the whole text until it fits, scaling relative sizes along with it.
            double fitted = size;
            for (int i = 0; i < 8; i++)
            {
                // With width 200 (192 usable) and text 240 wide, the ratio is 0.8, so a size of 24
                // becomes 19.2; each step shrinks by at most 0.65.
                double ratio = Math.Min(1.0, Math.Min((width - 8) / Math.Max(1.0, ft.Width), (maxHeight - 6) / Math.Max(1.0, ft.Height)));
                if (ratio >= 0.995) break;
                fitted = Math.Max(4.0, fitted * Math.Max(0.65, ratio));
                // Setting the size on the whole text overwrites the per-span sizes, so the size
                // spans are applied again at the new base.
                ft.SetFontSize(fitted);
                foreach (var s in spans.Where(s => s.Name == "size"))
                {
                    int start = s.Start + breaks.Count(c => c <= s.Start), length = s.End + breaks.Count(c => c < s.End) - start;
                    if (length > 0 && s.Value.EndsWith("%") &&
                        double.TryParse(s.Value.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out double pct) && pct > 0 && pct <= 400)
                        ft.SetFontSize(fitted * pct / 100, start, length);
                }
                if (fitted <= 4) break;
            }
        }
        // Whatever overflow is still left, for Thai, unwrapped text or after the loop gives up, is
        // handled by scaling the drawing with this ratio.
        double actualRatio = Math.Min(1.0, Math.Min((width - 8.0) / Math.Max(1.0, ft.Width), (maxHeight - 6.0) / Math.Max(1.0, ft.Height)));
        double canvasTextWidth = wrap ? width - 8.0 : Math.Ceiling(ft.WidthIncludingTrailingWhitespace);
        // Without wrapping, the width is set to the measured text width so that alignment works
        // inside the canvas.
        if (!wrap) ft.MaxTextWidth = Math.Max(1.0, canvasTextWidth);
        // The padding is 4 pixels on each side and 3 on top and bottom, and the scaled text fits
        // between them.
        int imageHeight = (int)Math.Ceiling(ft.Height * actualRatio) + 6;
        int imageWidth = Math.Min(width, (int)Math.Ceiling(canvasTextWidth * actualRatio) + 8);
        // Right-to-left text is laid out leftward from its origin, so Arabic starts at the right
        // edge of the text box.
        var origin = new Point(lang == "ar" ? canvasTextWidth : 0, 0);
        var visual = new DrawingVisual();
        using (var dc = visual.RenderOpen())
        {
            // The translation is pushed first, so the padding is not scaled.
            dc.PushTransform(new TranslateTransform(4, 3));
            dc.PushTransform(new ScaleTransform(actualRatio, actualRatio));
            // Highlights are drawn before the text so they sit behind the glyphs; an unparsable
            // colour gives a transparent brush.
            foreach (var s in spans.Where(s => s.Name == "mark"))
            {
                int start = s.Start + breaks.Count(c => c <= s.Start), length = s.End + breaks.Count(c => c < s.End) - start;
                if (length <= 0) continue;
                Geometry geom = ft.BuildHighlightGeometry(origin, start, length);
                if (geom != null) dc.DrawGeometry(MakeBrush(s.Value, Brushes.Transparent), null, geom);
            }
            dc.DrawText(ft, origin);
            // Sprites are drawn over their transparent placeholders, in a square centred in the
            // placeholder's glyph box; bad base64 or image data throws and fails the job.
            foreach (var s in spans.Where(s => s.Name == "renbevik-sprite"))
            {
                int start = s.Start + breaks.Count(c => c <= s.Start);
                Geometry geom = ft.BuildHighlightGeometry(origin, start, 1);
                if (geom == null) continue;
                var image = new BitmapImage();
                using (var sprite = new MemoryStream(Convert.FromBase64String(s.Value)))
                {
                    image.BeginInit();
                    // OnLoad decodes the image before the stream is disposed.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = sprite;
                    image.EndInit();
                    image.Freeze();
                }
                Rect b = geom.Bounds;
                double fitIcon = Math.Min(b.Width, b.Height);
                dc.DrawImage(image, new Rect(b.X + (b.Width - fitIcon) / 2, b.Y + (b.Height - fitIcon) / 2, fitIcon, fitIcon));
            }
        }
        // At 96 DPI, one device-independent unit equals one pixel.
        var bmp = new RenderTargetBitmap(imageWidth, imageHeight, 96, 96, PixelFormats.Pbgra32);
        bmp.Render(visual);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bmp));
        using (var ms = new MemoryStream()) { encoder.Save(ms); return ms.ToArray(); }
    }

    private static Brush MakeBrush(string value, Brush fallback)
    {
        // An 8-digit hex is moved from RRGGBBAA to the AARRGGBB order that ColorConverter reads,
        // so "#ff000080" becomes "#80ff0000".
        if (Regex.IsMatch(value, "^#[0-9a-fA-F]{8}$")) value = "#" + value.Substring(7, 2) + value.Substring(1, 6);
        try { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(value)); }
        catch (FormatException) { return fallback; }
        catch (NotSupportedException) { return fallback; }
    }
}
