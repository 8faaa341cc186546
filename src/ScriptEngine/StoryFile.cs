using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ScriptEngine.Legacy;

namespace ScriptEngine
{
/// <summary>
/// A story file: the VStoryLoader layout (version byte, binary XML, resources), stored either
/// plain or in CipherLoader's VS4C cipher. Read reads one; ToSheets turns it into the sheets of
/// blocks the Player steps through.
/// </summary>
public static class StoryFile
{
    /// <summary>
    /// A line "【name】message" has a speaker; any other line is narration.
    /// </summary>
    const string SPEAKER_OPEN = "【";
    const string SPEAKER_CLOSE = "】";
    /// <summary>A sound whose name starts with this plays as BGM; others once, as a voice.</summary>
    public const string BGM_PREFIX = "bgm";

    public static VStory Read(byte[] bytes) {
        if (bytes == null || bytes.Length < CipherLoader.HEADER.Length) {
            return null;
        }
        if (Encoding.UTF8.GetString(bytes, 0, CipherLoader.HEADER.Length) == CipherLoader.HEADER) {
            bytes = new CipherLoader().Decode(new MemoryStream(bytes));
            if (bytes == null) {
                return null;
            }
        }
        var loader = new VStoryLoader();
        loader.SetVersion30();
        return loader.Load(bytes);
    }

    public static string Label(int sheet, int text) {
        return "s" + sheet + ".t" + text;
    }

    /// <summary>
    /// Each sheet becomes a Sheet, each text a block labelled "s{sheet}.t{text}" holding its
    /// images, its sound, one ArticleText a line and, after the selector's begin text, the
    /// selector. The labels of texts marked as the end are added to ends.
    /// </summary>
    public static List<Sheet> ToSheets(VStory story, HashSet<string> ends) {
        var sheets = new List<Sheet>();
        foreach (VStory.Sheet vs in story.Sheets.Values) {
            var sheet = new Sheet { Number = vs.No, NextNumber = vs.NextNo };
            foreach (VStory.Text t in vs.Texts.Values) {
                var block = new ArticleBlock { Label = Label(vs.No, t.No) };
                AddImage(block, t.BackImg, "back");
                AddImage(block, t.CharImgLeft, "left");
                AddImage(block, t.CharImgRight, "right");
                AddImage(block, t.AccessoryImg1, "accessory_1");
                AddImage(block, t.AccessoryImg2, "accessory_2");
                if (!string.IsNullOrEmpty(t.Voice)) {
                    bool bgm = t.Voice.StartsWith(BGM_PREFIX, StringComparison.OrdinalIgnoreCase);
                    block.UnitsAdd(new ArticleSound { Name = t.Voice, Url = bgm ? "bgm" : "voice" });
                }
                foreach (string l in t.Lines) {
                    block.UnitsAdd(ToText(l));
                }
                if (vs.Selector != null && vs.Selector.BeginNo == t.No) {
                    var selector = new ArticleSelector { Style = SelectorStyleType.DEFAULT };
                    foreach (VStory.Choice c in vs.Selector.Choices) {
                        selector.UnitsAdd(new ArticleChoice {
                            Text = c.Text,
                            Point = c.Point,
                            ToSheet = c.NextSheetNo,
                            ToNextSheet = c.NextSheetNo,
                            ToLabel = Label(c.NextSheetNo, c.NextTextNo),
                        });
                    }
                    block.UnitsAdd(selector);
                }
                if (t.IsEnd && ends != null) {
                    ends.Add(block.Label);
                }
                sheet.UnitsAdd(block);
            }
            sheets.Add(sheet);
        }
        return sheets;
    }

    static void AddImage(ArticleBlock block, string name, string place) {
        if (!string.IsNullOrEmpty(name)) {
            block.UnitsAdd(new ArticleImage { Name = name, Url = place });
        }
    }

    public static ArticleText ToText(string line) {
        var a = new ArticleText { Message = line };
        if (line.StartsWith(SPEAKER_OPEN)) {
            int close = line.IndexOf(SPEAKER_CLOSE, StringComparison.Ordinal);
            if (close > 0) {
                a.Speaker = line.Substring(SPEAKER_OPEN.Length, close - SPEAKER_OPEN.Length);
                a.Message = line.Substring(close + SPEAKER_CLOSE.Length);
            }
        }
        return a;
    }
}
}
