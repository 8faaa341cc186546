/*
 * Converts a choice entry between its dictionary form and a typed object. A choice carries display
 * text, an image, a particle, a point value, and jump targets given as a sheet number, a
 * next-sheet number and a label. Parse needs both the "choice" article kind and a text key. ToHash
 * writes all eight keys, including any null strings. ArticleSelector reads these objects back from
 * its units by index.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
public class ArticleChoice : Article
{
    const string CLASS_NAME = "choice";

    const string TEXT_KEY    = "text";
    const string IMAGE_KEY   = "image";
    const string PARTICLE_KEY = "particle";
    const string POINT_KEY   = "point";
    const string SHEET_KEY   = "to_sheet";
    const string NEXT_SHEET_KEY   = "to_next_sheet";
    const string LABEL_KEY   = "to_label";

    static ArticleChoice _Instance;
    public ArticleChoice() {
    }

    public string Text { set; get; }
    public string Image { set; get; }
    public string Particle { set; get; }
    public int Point { set; get; }
    public int ToSheet { set; get; }
    public int ToNextSheet { set; get; }
    public string ToLabel { set; get; }

    public static ArticleChoice Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleChoice();
            }
            return _Instance;
        }
    }

    public override Article Parse(Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }
        // A choice with no text key is rejected outright, and null is returned just as it is for a
        // wrong article kind.
        if (!d.ContainsKey(TEXT_KEY)) {
            return null;
        }

        // Every field other than the text may be absent. How an absent key becomes a value is
        // decided by Unit's parse helpers. No child units are read.
        return new ArticleChoice() {
            Text     = Unit.StringParse(d, TEXT_KEY),
            Image    = Unit.StringParse(d, IMAGE_KEY),
            Particle = Unit.StringParse(d, PARTICLE_KEY),
            Point    = Unit.IntParse(d, POINT_KEY),
            ToSheet  = Unit.IntParse(d, SHEET_KEY),
            ToLabel  = Unit.StringParse(d, LABEL_KEY),
            ToNextSheet = Unit.IntParse(d, NEXT_SHEET_KEY),
        };
    }

    public override string ToTitle() {
        return "[choice] " + Text;
    }

    public override Dictionary<string, object> ToHash() {
        // All keys are written even when a string is null, so a parse followed by ToHash keeps the
        // full key set.
        var hash = new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { TEXT_KEY, Text },
            { IMAGE_KEY, Image },
            { PARTICLE_KEY, Particle },
            { POINT_KEY, Point },
            { SHEET_KEY, ToSheet },
            { NEXT_SHEET_KEY, ToNextSheet },
            { LABEL_KEY, ToLabel }
        };

        return hash;
    }
}

} // namespace
