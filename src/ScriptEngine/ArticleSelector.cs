/*
 * Converts a selector entry between its dictionary form and a typed object. A selector has a style
 * enum, a begin label, a prefab name and child units that are expected to be choices. Parse
 * accepts only the "selector" article kind. GetChoice looks up a child by position and returns it
 * as an ArticleChoice.
 */
using System;
using System.Collections.Generic;

namespace ScriptEngine
{

public class ArticleSelector : Article
{
    const string CLASS_NAME = "selector";

    const string STYLE_KEY = "style";
    const string BEGIN_KEY = "begin";
    const string PREFAB_KEY = "prefab";

    static ArticleSelector _Instance;
    public ArticleSelector() {
    }

    public SelectorStyleType Style { set; get; }
    public string BeginLabel { set; get; }
    public string Prefab { set; get; }

    public static ArticleSelector Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleSelector();
            }
            return _Instance;
        }
    }

    public override Article Parse (Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        var a = new ArticleSelector();
        a.Style = Unit.EnumParse<SelectorStyleType>(d, STYLE_KEY);
        a.BeginLabel = Unit.StringParse(d, BEGIN_KEY);
        a.Prefab = Unit.StringParse(d, PREFAB_KEY);
        // The units key must be present, because the indexer is read without a ContainsKey check
        // and a missing key throws KeyNotFoundException.
        a.RetrieveUnits(d[UNITS_KEY] as List<object>);

        return a;
    }

    public override string ToTitle() {
        return "[selector]";
    }

    public override Dictionary<string, object> ToHash() {
        // Style is stored as the enum value itself, not as its name or number.
        var hash = new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { STYLE_KEY, Style },
            { BEGIN_KEY, BeginLabel },
            { PREFAB_KEY, Prefab },
            { UNITS_KEY, ToChildrenHash() }
        };

        return hash;
    }

    /// <summary>
    /// Returns null for an index out of range and for a unit that is not an ArticleChoice. With 3
    /// units, indexes 0 to 2 are looked up, while -1 and 3 give null.
    /// </summary>
    public ArticleChoice GetChoice(int index) {
        if (index < 0 || Units.Count <= index) {
            return null;
        }

        return Units[index] as ArticleChoice;
    }
}

} // namespace
