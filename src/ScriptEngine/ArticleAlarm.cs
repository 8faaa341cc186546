/*
 * Converts an alarm entry between its dictionary form and a typed object. Parse accepts only a
 * dictionary whose article key reads "alarm" and copies the service and uri values. ToHash writes
 * those three keys back, and ToTitle builds a display label. Unlike several sibling kinds, no
 * child units are read or written.
 */
using System;
using System.Collections.Generic;

namespace ScriptEngine
{

public class ArticleAlarm : Article
{
    const string CLASS_NAME = "alarm";

    const string SERVICEE_KEY = "service";
    const string URI_KEY = "uri";

    static ArticleAlarm _Instance;
    public ArticleAlarm() {
    }

    public string Service { set; get; }
    public string Uri { set; get; }

    /// <summary>
    /// Created on first access and reused after that; Parse builds a new object each time, so this
    /// shared instance serves only as a parser.
    /// </summary>
    public static ArticleAlarm Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleAlarm();
            }
            return _Instance;
        }
    }

    public override Article Parse (Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        return new ArticleAlarm() {
            Service   = Unit.StringParse(d, SERVICEE_KEY),
            Uri      = Unit.StringParse(d, URI_KEY),
        };
    }

    public override string ToTitle() {
        return "[alarm] " + Service;
    }

    public override Dictionary<string, object> ToHash() {
        var hash = new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { SERVICEE_KEY, Service },
            { URI_KEY, Uri },
        };

        return hash;
    }
}

} // namespace
