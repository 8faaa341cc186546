using System.Collections.Generic;

namespace ScriptEngine
{
/// <summary>
/// One scenario sheet of a story: its number, the sheet that follows it, and its blocks in text
/// order. A block's label is "s{sheet}.t{text}".
/// </summary>
public class Sheet : Article
{
    const string CLASS_NAME = "sheet";
    const string NUMBER_KEY = "number";
    const string NEXT_KEY = "next_number";

    static Sheet _Instance;
    public static Sheet Instance {
        get {
            if (_Instance == null) {
                _Instance = new Sheet();
            }
            return _Instance;
        }
    }

    public int Number { set; get; }
    public int NextNumber { set; get; }

    public override Article Parse(Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }
        var a = new Sheet();
        a.Number = Unit.IntParse(d, NUMBER_KEY);
        a.NextNumber = Unit.IntParse(d, NEXT_KEY);
        a.RetrieveUnits(d, UNITS_KEY);
        return a;
    }

    public override string ToTitle() {
        return "[sheet] " + Number;
    }

    public override Dictionary<string, object> ToHash() {
        return new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { NUMBER_KEY, Number },
            { NEXT_KEY, NextNumber },
            { UNITS_KEY, ToChildrenHash() },
        };
    }

    /// <summary>
    /// Index of the block with that label, or -1.
    /// </summary>
    public int IndexOfLabel(string label) {
        for (int i = 0; i < Units.Count; i++) {
            var b = Units[i] as ArticleBlock;
            if (b != null && b.Label == label) {
                return i;
            }
        }
        return -1;
    }
}
}
