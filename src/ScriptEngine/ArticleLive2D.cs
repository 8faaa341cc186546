/*
 * Extends the animation entry with a texture and face and body motion names, under its own article
 * kind "live2d". Parse fills the inherited Uri through the base's protected key. ToHash writes
 * each optional field only when it is non-null. IsEquals compares the four strings and ignores
 * child units.
 */
using System;
using System.Collections.Generic;

namespace ScriptEngine
{

public class ArticleLive2D: ArticleAnimation
{
    /// <summary>
    /// Shadows the base constant, so this Parse accepts "live2d" only and never "animation", and
    /// ToHash writes "live2d".
    /// </summary>
    const string CLASS_NAME = "live2d";

    const string TEXTURE_KEY = "texture";
    const string FACE_MOTION_KEY = "face_motion";
    const string BODY_MOTION_KEY = "body_motion";

    static ArticleLive2D _Instance;
    public ArticleLive2D() {
    }

    public string Texture { set; get; }
    public string FaceMotion { set; get; }
    public string BodyMotion { set; get; }

    /// <summary>
    /// The new modifier hides the base Instance, and the static field is separate, so
    /// ArticleLive2D.Instance and ArticleAnimation.Instance are different objects.
    /// </summary>
    public static new ArticleLive2D Instance {
        get {
            if (_Instance == null) {
                _Instance = new ArticleLive2D();
            }
            return _Instance;
        }
    }

    public override Article Parse (Dictionary<string, object> d) {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != CLASS_NAME) {
            return null;
        }

        var a = new ArticleLive2D();
        a.Uri    = Unit.StringParse(d, URI_KEY);
        a.Texture = Unit.StringParse(d, TEXTURE_KEY);
        a.FaceMotion = Unit.StringParse(d, FACE_MOTION_KEY);
        a.BodyMotion = Unit.StringParse(d, BODY_MOTION_KEY);
        if (d.ContainsKey(UNITS_KEY)) {
            a.RetrieveUnits(d[UNITS_KEY] as List<object>);
        }

        return a;
    }

    public override string ToTitle() {
        return "[live2d] " + Uri;
    }
    public override Dictionary<string, object> ToHash() {
        var hash = new Dictionary<string, object> {
            { ARTICLE_KEY, CLASS_NAME },
            { URI_KEY, Uri },
        };

        // Null fields are left out of the hash instead of being stored as null. For example, an
        // object with only Uri set yields just the article, uri and units keys.
        if (Texture != null) {
            hash[TEXTURE_KEY] = Texture;
        }
        if (FaceMotion != null) {
            hash[FACE_MOTION_KEY] = FaceMotion;
        }
        if (BodyMotion != null) {
            hash[BODY_MOTION_KEY] = BodyMotion;
        }

        hash.Add(UNITS_KEY, ToChildrenHash());
        return hash;
    }

    /// <summary>
    /// Compares Uri, Texture, FaceMotion and BodyMotion with string equality. Units are not
    /// compared. The argument must be non-null.
    /// </summary>
    public bool IsEquals(ArticleLive2D a) {
        return Uri == a.Uri
        && Texture == a.Texture
        && FaceMotion == a.FaceMotion
        && BodyMotion == a.BodyMotion;
    }
}

} // namespace
