/*
 * Converts a labelled block, a label plus child units, between its dictionary form and a typed
 * object. Parse accepts only the "block" article kind. ToHash always emits the units key.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
public class ArticleBlock : Article
{
    const string CLASS_NAME = "block";
    protected const string LABEL_KEY = "label";

    static ArticleBlock _Instance;
    public ArticleBlock() {
    }

    public string Label { set; get; }

    public static ArticleBlock Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleBlock();
            }
            return _Instance;
        }
    }

    public override Article Parse (Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        var a = new ArticleBlock();
        a.Label = Unit.StringParse(d, LABEL_KEY);
        // Passes the whole dictionary and the key to the base overload, so the handling of a
        // missing units key is left to that method rather than checked here.
        a.RetrieveUnits(d, UNITS_KEY);

        return a;
    }

    public override string ToTitle() {
        return "[block] " + Label;
    }

    public override Dictionary<string, object> ToHash() {
        var hash = new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { LABEL_KEY, Label },
        };

        hash.Add(UNITS_KEY, ToChildrenHash());

        return hash;
    }
}

} // namespace
