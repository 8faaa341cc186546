/*
 * Converts a text entry, a speaker, a message and child units, between its dictionary form and a
 * typed object. Parse accepts only the "text" article kind. ToTitle shows the message rather than
 * the speaker. CloneShallow copies the two strings without the children.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
public class ArticleText : Article
{
    const string CLASS_NAME = "text";

    const string SPEAKER_KEY = "speaker";
    const string MESSAGE_KEY = "message";

    static ArticleText _Instance;
    public ArticleText() {
    }

    public string Speaker { set; get; }
    public string Message { set; get; }

    public static ArticleText Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleText();
            }
            return _Instance;
        }
    }

    public override Article Parse (Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        var a = new ArticleText();
        a.Speaker = Unit.StringParse(d, SPEAKER_KEY);
        a.Message = Unit.StringParse(d, MESSAGE_KEY);
        // The units key must be present, since it is read through the indexer without a
        // ContainsKey check.
        a.RetrieveUnits(d[UNITS_KEY] as List<object>);

        return a;
    }

    public override string ToTitle() {
        return "[text] " + this.Message;
    }

    public override Dictionary<string, object> ToHash() {
        var hash = new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { SPEAKER_KEY, Speaker },
            { MESSAGE_KEY, Message },
        };

        hash.Add(UNITS_KEY, ToChildrenHash());

        return hash;
    }

    /// <summary>
    /// Copies Speaker and Message only; the new object gets no units from this one.
    /// </summary>
    public ArticleText CloneShallow() {
        return new ArticleText() {
            Speaker = this.Speaker,
            Message = this.Message
        };
    }
}

} // namespace
