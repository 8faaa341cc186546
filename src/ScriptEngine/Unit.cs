using System;
using System.Collections.Generic;

namespace ScriptEngine
{
/// <summary>
/// One node of a story script: an article (text, image, sound, selector...) or an act applied to
/// its parent. Units nest under the units key; the class key names the kind.
/// </summary>
public abstract class Unit
{
    protected const string ARTICLE_KEY = "class";
    protected const string UNITS_KEY = "units";

    List<Unit> _Units = new List<Unit>();
    public List<Unit> Units { get { return _Units; } }

    public abstract string ToTitle();
    public abstract Dictionary<string, object> ToHash();

    public void UnitsAdd(Unit u) {
        if (u != null) {
            _Units.Add(u);
        }
    }

    /// <summary>
    /// Child units from a list of hashes. An entry no known kind accepts is skipped.
    /// </summary>
    public void RetrieveUnits(List<object> list) {
        _Units.Clear();
        if (list == null) {
            return;
        }
        foreach (object o in list) {
            var d = o as Dictionary<string, object>;
            if (d == null) {
                continue;
            }
            UnitsAdd(ParseUnit(d));
        }
    }

    public void RetrieveUnits(Dictionary<string, object> d, string key) {
        RetrieveUnits(d.ContainsKey(key) ? d[key] as List<object> : null);
    }

    protected List<object> ToChildrenHash() {
        var l = new List<object>();
        foreach (Unit u in _Units) {
            l.Add(u.ToHash());
        }
        return l;
    }

    /// <summary>
    /// Every kind of unit a script may hold; each one's Parse accepts only its own class name.
    /// </summary>
    static readonly Func<Dictionary<string, object>, Unit>[] Parsers = {
        d => ArticleText.Instance.Parse(d),
        d => ArticleImage.Instance.Parse(d),
        d => ArticleSound.Instance.Parse(d),
        d => ArticleSelector.Instance.Parse(d),
        d => ArticleChoice.Instance.Parse(d),
        d => ArticlePiece.Instance.Parse(d),
        d => ArticleBlock.Instance.Parse(d),
        d => ArticleLive2D.Instance.Parse(d),
        d => ArticleAnimation.Instance.Parse(d),
        d => ArticleAlarm.Instance.Parse(d),
        d => ArticleCamera.Instance.Parse(d),
        d => ArticleMovie.Instance.Parse(d),
        d => ArticlePlayer.Instance.Parse(d),
        d => ArticlePrefab.Instance.Parse(d),
        d => Sheet.Instance.Parse(d),
        d => ActMoveSequence.Instance.Parse(d),
        d => ActMoveBezier.Instance.Parse(d),
        d => ActColorSequence.Instance.Parse(d),
        d => ActRotationSequence.Instance.Parse(d),
        d => ActScaleSequence.Instance.Parse(d),
    };

    public static Unit ParseUnit(Dictionary<string, object> d) {
        foreach (var p in Parsers) {
            Unit u = p(d);
            if (u != null) {
                return u;
            }
        }
        return null;
    }

    public static string StringParse(Dictionary<string, object> d, string key) {
        if (!d.ContainsKey(key) || d[key] == null) {
            return null;
        }
        return d[key].ToString();
    }

    /// <summary>
    /// 0 when the key is missing or not a number.
    /// </summary>
    public static int IntParse(Dictionary<string, object> d, string key) {
        int v;
        string s = StringParse(d, key);
        return int.TryParse(s, out v) ? v : 0;
    }

    /// <summary>
    /// By name (any case) or by number; the default value when neither matches.
    /// </summary>
    public static T EnumParse<T>(Dictionary<string, object> d, string key) where T : struct {
        string s = StringParse(d, key);
        T v;
        if (s != null && Enum.TryParse<T>(s, true, out v)) {
            return v;
        }
        return default(T);
    }
}

/// <summary>
/// A unit that shows or plays something; each kind parses and writes its own hash.
/// </summary>
public abstract class Article : Unit
{
    public abstract Article Parse(Dictionary<string, object> d);
}

/// <summary>
/// An action on the parent article (move, colour, rotation, scale).
/// </summary>
public abstract class Act : Unit
{
    public abstract Act Parse(Dictionary<string, object> d);
}

/// <summary>
/// An act that runs through key points over time; the subclass gives the class name.
/// </summary>
public abstract class ActSequence : Act
{
    const string POINTS_KEY = "points";
    const string LOOP_KEY = "loop";

    protected abstract string _ClassName { get; }

    /// <summary>Each point's t is its time in seconds from the start.</summary>
    public Point[] Points { set; get; }
    public bool Loop { set; get; }

    protected T Parse<T>(Dictionary<string, object> d) where T : ActSequence, new() {
        if (!d.ContainsKey(ARTICLE_KEY) || d[ARTICLE_KEY].ToString() != _ClassName) {
            return null;
        }
        return new T() {
            Points = Point.Parse(d, POINTS_KEY),
            Loop = IntParse(d, LOOP_KEY) != 0,
        };
    }

    public override string ToTitle() {
        return "[" + _ClassName + "]";
    }

    public override Dictionary<string, object> ToHash() {
        return new Dictionary<string, object> {
            { ARTICLE_KEY, _ClassName },
            { POINTS_KEY, Point.ToHash(Points) },
            { LOOP_KEY, Loop ? 1 : 0 },
        };
    }
}
}
