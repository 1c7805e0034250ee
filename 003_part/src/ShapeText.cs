/*
 * Renders tab-separated input lines to PNG images with WPF: Main picks a bundled Noto font per
 * language code, then Draw strips the colour tags from the decoded text, shapes it, colours the
 * tagged spans and saves the rendered bitmap. For Thai, Draw first asks WrapThai for line-break
 * offsets. WrapThai gets word boundaries from ICU, or from AddFallbackThaiBreaks when ICU cannot
 * be loaded or opened, then measures text to pick breaks greedily. The only state shared between
 * calls is the flag that limits the fallback warning to one message per run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

static class ShapeText
{
    [DllImport("icu.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern nint ubrk_open(int type, [MarshalAs(UnmanagedType.LPStr)] string locale,
        nint text, int textLength, ref int status);

    [DllImport("icu.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int ubrk_next(nint iterator);

    [DllImport("icu.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void ubrk_close(nint iterator);

    [STAThread]
    static int Main(string[] args)
    {
        // A UTF-8 encoding without a byte-order mark, so no marker bytes are written at the start
        // of the output.
        Console.OutputEncoding = new UTF8Encoding(false);
        try
        {
            string appDirectory = Path.GetDirectoryName(typeof(ShapeText).Assembly.Location)!;
            // The trailing separator makes the Uri name a folder, so fonts are enumerated inside
            // it.
            string fontDirectory = Path.Combine(appDirectory, "fonts") + Path.DirectorySeparatorChar;
            var fonts = Fonts.GetFontFamilies(new Uri(fontDirectory), "./").ToArray();
            if (args.Length == 1 && args[0] == "--worker")
                return RuntimeShape.Run(fonts);
            foreach (string line in File.ReadAllLines(args[0], Encoding.UTF8))
            {
                if (line.Length == 0)
                    continue;
                // Fields are language code, image width, font size, Base64 of the UTF-8 text, and
                // output path. A line with fewer fields throws, which ends the whole run with exit
                // code 1.
                string[] parts = line.Split('\t');
                // Any code other than "hi" or "ar" gets the Thai font, but Draw wraps only for
                // exactly "th".
                string fontName = parts[0] == "hi" ? "Noto Sans Devanagari"
                    : parts[0] == "ar" ? "Noto Sans Arabic" : "Noto Sans Thai Looped";
                // Single throws unless exactly one family source ends with "#" plus the name.
                var family = fonts.Single(f => f.Source.EndsWith("#" + fontName,
                    StringComparison.Ordinal));
                Draw(new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                    parts[0], int.Parse(parts[1]), int.Parse(parts[2]),
                    Encoding.UTF8.GetString(Convert.FromBase64String(parts[3])), parts[4]);
            }
            return 0;
        }
        catch (Exception exc)
        {
            Console.Error.WriteLine(exc);
            return 1;
        }
    }
    static bool warnedThaiFallback;

    internal static List<int> WrapThai(string plain, Typeface font, CultureInfo culture,
        int size, int width)
    {
        var candidates = new List<int>();
        var protectedBreaks = new HashSet<int>();
        // Marks every offset strictly inside a listed token, or inside a run of digits followed by
        // '%', so no break can split it.
        foreach (Match token in Regex.Matches(plain,
            "ความเสียหาย(?:\\u00A0[0-9]+%)?|เสียหาย|เพิ่มขึ้น|เดสก์ท็อป|Steamworks|VOL-T|[0-9]+%"))
            for (int i = token.Index + 1; i < token.Index + token.Length; i++)
                protectedBreaks.Add(i);
        // ICU reads UTF-16 code units, so plain.Length is the right length. The buffer is freed in
        // finally only after the iterator is closed.
        nint text = Marshal.StringToHGlobalUni(plain);
        nint iterator = IntPtr.Zero;
        try
        {
            int err = 0;
            iterator = ubrk_open(2, "th", text, plain.Length, ref err);
            // ICU reports failures as positive status codes.
            if (err > 0 || iterator == IntPtr.Zero)
            {
                AddFallbackThaiBreaks(plain, candidates, protectedBreaks);
            }
            else
            {
                int boundary = ubrk_next(iterator);
                // ubrk_next returns a negative value once no boundaries remain.
                while (boundary >= 0)
                {
                    // The end of the text is always kept. Inner boundaries are dropped before '%'
                    // and on either side of '-'.
                    if (boundary == 0 || boundary >= plain.Length ||
                        (!protectedBreaks.Contains(boundary) && plain[boundary] != '%' &&
                        plain[boundary] != '-' && plain[boundary - 1] != '-'))
                        candidates.Add(boundary);
                    boundary = ubrk_next(iterator);
                }
            }
        }
        catch (DllNotFoundException)
        {
            AddFallbackThaiBreaks(plain, candidates, protectedBreaks);
        }
        catch (EntryPointNotFoundException)
        {
            AddFallbackThaiBreaks(plain, candidates, protectedBreaks);
        }
        finally
        {
            if (iterator != IntPtr.Zero)
                ubrk_close(iterator);
            Marshal.FreeHGlobal(text);
        }
        var result = new List<int>();
        int start = 0, accepted = 0;
        // Greedy fill: with candidates 4, 9 and 15, if the text from 0 to 9 fits but from 0 to 15
        // is too wide, 9 is emitted and measuring restarts there. A single segment wider than the
        // limit stays whole, because accepted equals start.
        foreach (int boundary in candidates)
        {
            var line = new FormattedText(plain.Substring(start, boundary - start).Trim(), culture,
                FlowDirection.LeftToRight, font, size, Brushes.White, 1);
            if (line.Width > width && accepted > start)
            {
                result.Add(accepted);
                start = accepted;
            }
            accepted = boundary;
        }
        // The final boundary is never emitted, so the result holds only inner break offsets.
        return result;
    }
    static void AddFallbackThaiBreaks(string plain, List<int> candidates, HashSet<int> protectedBreaks)
    {
        if (!warnedThaiFallback)
        {
            Console.Error.WriteLine("ICU indisponivel: usando quebra alternativa para texto tailandes.");
            warnedThaiFallback = true;
        }
        candidates.Clear();
        // Breaks at every text-element start, so combining marks stay with their base letter. The
        // text end is appended afterwards so the last segment is still measured.
        foreach (int boundary in StringInfo.ParseCombiningCharacters(plain))
            if (boundary > 0 && !protectedBreaks.Contains(boundary) && plain[boundary] != '%' &&
                plain[boundary] != '-' && plain[boundary - 1] != '-')
                candidates.Add(boundary);
        candidates.Add(plain.Length);
    }

    static void Draw(Typeface typeface, string lang, int width, int size, string markup, string output)
    {
        // The lazy group stops at the first closing tag, so tags cannot nest.
        var marker = new Regex("<color=(#[0-9A-Fa-f]{6})>(.*?)</color>");
        string plain = marker.Replace(markup, "$2");
        string cultureName = lang == "ar" ? "ar-SA" : lang == "hi" ? "hi-IN" : "th-TH";
        var culture = CultureInfo.GetCultureInfo(cultureName);
        // Wraps 28 pixels inside the width, narrower than MaxTextWidth below, so WPF should not
        // need to wrap the line again.
        var thaiBreaks = lang == "th" ? WrapThai(plain, typeface, culture, size, width - 28)
            : new List<int>();
        var wrapped = new StringBuilder(plain);
        // Inserting from the last offset back keeps the earlier offsets valid.
        for (int i = thaiBreaks.Count - 1; i >= 0; i--)
            wrapped.Insert(thaiBreaks[i], '\n');
        if (lang == "th")
            Console.WriteLine("Thai line boundaries: " + wrapped.ToString().Replace("\n", " | "));
        var text = new FormattedText(wrapped.ToString(), culture,
            lang == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
            typeface, size, Brushes.White, 1)
        {
            MaxTextWidth = width - 20,
            Trimming = TextTrimming.None
        };
        if (output.EndsWith("-0.png") || output.EndsWith("-1.png") || output.EndsWith("-2.png"))
            text.TextAlignment = TextAlignment.Center;
        int oldTags = 0;
        foreach (Match match in marker.Matches(markup))
        {
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(match.Groups[1].Value));
            // oldTags holds the tag characters removed before this match, which turns a markup
            // index into a plain-text index.
            int first = match.Index - oldTags;
            int last = first + match.Groups[2].Length;
            // Each inserted newline at or before a position shifts it right. With a break at 5 and
            // a span from 5 to 8, the start becomes 6 and the count becomes 8 + 1 − 6 = 3.
            int shiftedFirst = first + thaiBreaks.Count(x => x <= first);
            int shiftedCount = last + thaiBreaks.Count(x => x < last) - shiftedFirst;
            text.SetForegroundBrush(brush, shiftedFirst, shiftedCount);
            oldTags += match.Length - match.Groups[2].Length;
        }
        // Twelve pixels cover the 4-pixel top offset used in DrawText plus a bottom margin.
        int height = (int)Math.Ceiling(text.Height) + 12;
        var visual = new DrawingVisual();
        // Right-to-left text is laid out leftward from its origin, so Arabic starts 10 pixels
        // from the right edge.
        using (DrawingContext context = visual.RenderOpen())
            context.DrawText(text, new Point(lang == "ar" ? width - 10 : 10, 4));
        var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using (var stream = File.Create(output))
            encoder.Save(stream);
        Console.WriteLine("{0} {1}x{2} {3}", lang, width, height, typeface.FontFamily.Source);
    }
}
