/*
 * Converts an animation entry, a uri plus optional child units, between its dictionary form and a
 * typed object. Parse rejects any dictionary whose article key is not "animation". ToHash always
 * writes the units key from ToChildrenHash. ArticleLive2D derives from this class and reuses its
 * uri key and property.
 */
using System;
using System.Collections.Generic;

namespace ScriptEngine
{

public class ArticleAnimation : Article
{
    const string CLASS_NAME = "animation";

    /// <summary>
    /// Protected so the ArticleLive2D subclass can read and write the same "uri" key.
    /// </summary>
    protected const string URI_KEY = "uri";

    static ArticleAnimation _Instance;
    public ArticleAnimation() {
    }

    public string Uri { set; get; }

    public static ArticleAnimation Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleAnimation();
            }
            return _Instance;
        }
    }

    public override Article Parse (Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        var a = new ArticleAnimation();
        a.Uri = Unit.StringParse(d, URI_KEY);
        // Child units are optional: a dictionary without the units key still parses, with only the
        // uri set.
        if (d.ContainsKey(UNITS_KEY)) {
            a.RetrieveUnits(d[UNITS_KEY] as List<object>);
        }

        return a;
    }

    public override string ToTitle() {
        return "[animation] " + Uri;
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
