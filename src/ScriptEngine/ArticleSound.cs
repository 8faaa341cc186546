/*
 * Converts a sound entry, a url, a name and optional child units, between its dictionary form and
 * a typed object. Parse accepts only the "sound" article kind. ToHash always writes the units key,
 * which comes from ToChildrenHash.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
public class ArticleSound : Article
{
    const string CLASS_NAME = "sound";

    const string URL_KEY = "url";
    const string NAME_KEY = "name";

    static ArticleSound _Instance;
    public ArticleSound() {
    }

    public string Url { set; get; }
    public string Name { set; get; }

    public static ArticleSound Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleSound();
            }
            return _Instance;
        }
    }

    public override Article Parse(Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        var a = new ArticleSound();
        a.Url = Unit.StringParse(d, URL_KEY);
        a.Name = Unit.StringParse(d, NAME_KEY);
        // Units are read only when the key exists, so a sound dictionary without children still
        // parses.
        if (d.ContainsKey(UNITS_KEY)) {
            a.RetrieveUnits(d[UNITS_KEY] as List<object>);
        }

        return a;
    }

    public override string ToTitle() {
        return "[sound] " + Name;
    }

    public override Dictionary<string, object> ToHash() {
        var hash = new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { URL_KEY, Url },
            { NAME_KEY, Name }
        };

        hash.Add(UNITS_KEY, ToChildrenHash());

        return hash;
    }
}

} // namespace
