/*
 * Converts an image entry, a url, a name and child units, between its dictionary form and a typed
 * object. Parse accepts only the "image" article kind. ToHash always writes the units key.
 * CloneShallow copies the two strings without the children.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
public class ArticleImage : Article
{
    const string CLASS_NAME = "image";

    const string URL_KEY = "url";
    const string NAME_KEY = "name";

    static ArticleImage _Instance;
    public ArticleImage() {
    }

    public string Url { set; get; }
    public string Name { set; get; }

    public static ArticleImage Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleImage();
            }
            return _Instance;
        }
    }

    public override Article Parse (Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        var a = new ArticleImage();
        a.Url = Unit.StringParse(d, URL_KEY);
        a.Name = Unit.StringParse(d, NAME_KEY);
        // Unlike ArticleAnimation, this reads the units key through the indexer with no
        // ContainsKey check, so the dictionary must contain it or a KeyNotFoundException is
        // thrown.
        a.RetrieveUnits(d[UNITS_KEY] as List<object>);

        return a;
    }

    public override string ToTitle() {
        return "[image] " + Name;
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

    /// <summary>
    /// Copies only Url and Name; the copy starts with no units taken from this object.
    /// </summary>
    public ArticleImage CloneShallow() {
        return new ArticleImage() {
            Url = this.Url,
            Name = this.Name
        };
    }
}

} // namespace
