/*
 * Stand-in for TextMeshPro (namespace TMPro), the engine's text component, inside the UnityEngine stand-in: the
 * label's settings and a layout that ForceMeshUpdate fills with one element per letter and one sprite element per
 * <sprite=N> tag. Nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.TextCore;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        private static readonly Regex Tags = new Regex(@"<sprite=""?(\d+)""?[^>]*>|<[^>]+>", RegexOptions.IgnoreCase);

        public string text { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public bool richText { get; set; } = true;
        public FontStyles fontStyle { get; set; }
        public TMP_StyleSheet styleSheet { get; set; }
        public TMP_SpriteAsset spriteAsset { get; set; }
        public HorizontalAlignmentOptions horizontalAlignment { get; set; } = HorizontalAlignmentOptions.Left;
        public VerticalAlignmentOptions verticalAlignment { get; set; } = VerticalAlignmentOptions.Top;
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        public void ForceMeshUpdate()
        {
            string value = text ?? "";
            List<TMP_CharacterInfo> elements = new List<TMP_CharacterInfo>();
            int at = 0;
            foreach (Match tag in richText ? Tags.Matches(value) : Tags.Matches(""))
            {
                for (; at < tag.Index; at++) elements.Add(new TMP_CharacterInfo { elementType = TMP_TextElementType.Character, color = color });
                if (tag.Groups[1].Success)
                    elements.Add(new TMP_CharacterInfo
                    {
                        elementType = TMP_TextElementType.Sprite,
                        spriteAsset = spriteAsset,
                        spriteIndex = int.Parse(tag.Groups[1].Value),
                        color = color
                    });
                at = tag.Index + tag.Length;
            }
            for (; at < value.Length; at++) elements.Add(new TMP_CharacterInfo { elementType = TMP_TextElementType.Character, color = color });
            textInfo.characterInfo = elements.ToArray();
            textInfo.characterCount = elements.Count;
        }
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    public struct TMP_CharacterInfo
    {
        public TMP_TextElementType elementType;
        public TMP_SpriteAsset spriteAsset;
        public int spriteIndex;
        public Color32 color;
    }

    public enum TMP_TextElementType { Character, Sprite }

    public class TMP_SpriteAsset
    {
        public Texture spriteSheet { get; set; }
        public List<TMP_SpriteCharacter> spriteCharacterTable { get; } = new List<TMP_SpriteCharacter>();
    }

    public class TMP_SpriteCharacter
    {
        public Glyph glyph { get; set; }
    }

    public class TMP_SpriteGlyph : Glyph
    {
        public Sprite sprite { get; set; }
    }

    public class TMP_StyleSheet
    {
        public List<TMP_Style> styles { get; } = new List<TMP_Style>();

        public TMP_Style GetStyle(string name) => styles.Find(style => string.Equals(style.name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class TMP_Style
    {
        public TMP_Style(string name, string styleOpeningDefinition, string styleClosingDefinition)
        {
            this.name = name;
            this.styleOpeningDefinition = styleOpeningDefinition;
            this.styleClosingDefinition = styleClosingDefinition;
        }

        public string name { get; }
        public string styleOpeningDefinition { get; }
        public string styleClosingDefinition { get; }
    }

    public static class TMP_Settings
    {
        public static TMP_StyleSheet defaultStyleSheet { get; set; }
    }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2 }

    public enum HorizontalAlignmentOptions { Left = 1, Center = 2, Right = 4 }

    public enum VerticalAlignmentOptions { Top = 256, Middle = 512, Bottom = 1024 }
}
