/*
 * Converts a movie entry, holding only a name, between its dictionary form and a typed object.
 * Parse accepts only the "movie" article kind.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
public class ArticleMovie : Article
{
    const string CLASS_NAME = "movie";

    const string NAME_KEY = "name";

    static ArticleMovie _Instance;
    public ArticleMovie() {
    }

    public string Name { set; get; }

    public static ArticleMovie Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleMovie();
            }
            return _Instance;
        }
    }

    public override Article Parse (Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        // No units are read here, and ToHash writes none, so a movie entry never carries children
        // through this class.
        var a = new ArticleMovie();
        a.Name = Unit.StringParse(d, NAME_KEY);

        return a;
    }

    public override string ToTitle() {
        return "[movie] " + Name;
    }

    public override Dictionary<string, object> ToHash() {
        var hash = new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { NAME_KEY, Name }
        };

        return hash;
    }
}

} // namespace
