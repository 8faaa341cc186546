/*
 * Converts a prefab entry, a uri plus optional child units, between its dictionary form and a
 * typed object. Parse accepts only the "prefab" article kind. ToHash always writes the units key.
 */
using System;
using System.Collections.Generic;

namespace ScriptEngine
{

public class ArticlePrefab: Article
{
    const string CLASS_NAME = "prefab";

    const string URI_KEY = "uri";

    static ArticlePrefab _Instance;
    public ArticlePrefab() {
    }

    public string Uri { set; get; }

    public static ArticlePrefab Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticlePrefab();
            }
            return _Instance;
        }
    }

    public override Article Parse (Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        var a = new ArticlePrefab();
        a.Uri = Unit.StringParse(d, URI_KEY);
        // The units key is optional; when it is missing, only the uri is filled.
        if (d.ContainsKey(UNITS_KEY)) {
            a.RetrieveUnits(d[UNITS_KEY] as List<object>);
        }

        return a;
    }

    public override string ToTitle() {
        return "[prefab] " + Uri;
    }

    public override Dictionary<string, object> ToHash() {
        var hash = new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { URI_KEY, Uri },
        };

        hash.Add(UNITS_KEY, ToChildrenHash());
        return hash;
    }
}

} // namespace
