/*
 * A story held as plain public fields, with no load or save logic of its own. Sheets are keyed by
 * number and resources by name. Each sheet keeps its texts in a SortedDictionary keyed by text
 * number, so they enumerate in ascending number order. Text turns its four enum settings into
 * upper-case strings and reads them back without regard to case, using a default when a value is
 * missing or unknown.
 */
using System;
using System.Collections.Generic;

namespace ScriptEngine.Legacy
{
    /// <summary>
    /// A story as VStoryLoader reads and writes it: game information, sheets of numbered texts
    /// with an optional selector each, and named resource files.
    /// </summary>
    public class VStory
    {
        public int GameId;
        public string GameName;
        public int AppName;
        public int PlayMax;
        public List<string> ViewNames = new List<string>();
        public string TextImage;
        public Dictionary<int, Sheet> Sheets = new Dictionary<int, Sheet>();
        public Dictionary<string, Resource> Resources = new Dictionary<string, Resource>();

        public class Resource
        {
            public string Name;
            public string Ext;
            public byte[] Data;
        }

        public class Sheet
        {
            public int No;
            public int NextNo;
            public Selector Selector;
            public SortedDictionary<int, Text> Texts = new SortedDictionary<int, Text>();
        }

        public class Selector
        {
            /// <summary>The text number after which the choices show.</summary>
            public int BeginNo;
            public List<Choice> Choices = new List<Choice>();
        }

        public class Choice
        {
            public string Text;
            public int Point;
            public int NextTextNo;
            public int NextSheetNo;
        }

        public class Text
        {
            public enum ModeType { Add, Clear }
            public enum EffectType { None, FadeIn, FadeOut }
            public enum FontType { Normal, Small, Large }

            public int No;
            public string BackImg;
            public string CharImgLeft;
            public string CharImgRight;
            public string AccessoryImg1;
            public string AccessoryImg2;
            public string Voice;
            /// <summary>
            /// Starts as an empty array rather than null.
            /// </summary>
            public string[] Lines = new string[0];
            public bool IsEnd;
            /// <summary>
            /// These defaults match the ones the Parse methods fall back on, so a new Text and one
            /// parsed from missing values read the same.
            /// </summary>
            public ModeType Mode = ModeType.Add;
            public EffectType Blind = EffectType.None;
            public EffectType Scroll = EffectType.None;
            public FontType FontSize = FontType.Normal;
            public bool IsDeviceVibrating;
            public bool IsCharacterVibrating;
            public bool IsTextVibrating;
            public bool IsFlash;

            /// <summary>
            /// For example, EffectType.FadeIn gives "FADEIN", and ParseBlind("FADEIN") reads it
            /// back because parsing ignores case.
            /// </summary>
            public string ToModeString() { return Mode.ToString().ToUpper(); }
            public string ToBlindString() { return Blind.ToString().ToUpper(); }
            public string ToScrollString() { return Scroll.ToString().ToUpper(); }
            public string ToFontSizeString() { return FontSize.ToString().ToUpper(); }

            public void ParseMode(string s) { Mode = ParseEnum(s, ModeType.Add); }
            public void ParseBlind(string s) { Blind = ParseEnum(s, EffectType.None); }
            public void ParseScroll(string s) { Scroll = ParseEnum(s, EffectType.None); }
            public void ParseFontSize(string s) { FontSize = ParseEnum(s, FontType.Normal); }

            /// <summary>
            /// A missing or unknown name gives the default.
            /// </summary>
            static T ParseEnum<T>(string s, T defaultValue) where T : struct
            {
                T v;
                // Enum.TryParse also accepts numbers: "1" gives FadeIn for EffectType, and "7"
                // gives a value that names no member. Null or empty skips parsing and returns the
                // default.
                if (!string.IsNullOrEmpty(s) && Enum.TryParse<T>(s, true, out v))
                {
                    return v;
                }
                return defaultValue;
            }
        }
    }
}
