using System;
using System.Collections.Generic;
using System.Globalization;

namespace ScriptEngine
{
/// <summary>
/// Settings of one story run, held as a hash: the start parameters the site stores in
/// PermanentMemory under "Story", and later the values the site's APIs answer. Parse and Merge
/// overwrite only the keys they are given.
/// </summary>
public class Config
{
    public enum Tribool { UNKNOWN, TRUE, FALSE }
    public enum DisplayFitCode { WIDTH, HEIGHT, BOTH }

    public static Config Instance { set; get; }

    public readonly string DLAP_UID_PARAM = "dlap_uid";
    public readonly string GSTORY_TYPE_PARAM = "gstory_type_id";
    public const string SCENARIO_ID_PARAM = "scenario_id";

    protected Dictionary<string, object> Values = new Dictionary<string, object>();

    public Config() {
    }

    public virtual void Parse(IDictionary<string, object> d) {
        if (d == null) {
            return;
        }
        foreach (var kv in d) {
            Values[kv.Key] = kv.Value;
        }
    }

    public virtual void Merge(Config other) {
        if (other == null || other == this) {
            return;
        }
        Parse(other.Values);
    }

    public bool Has(string key) {
        return Values.ContainsKey(key) && Values[key] != null;
    }

    public string GetString(string key) {
        return Has(key) ? Convert.ToString(Values[key], CultureInfo.InvariantCulture) : null;
    }

    /// <summary>
    /// The default when the key is missing or not a number.
    /// </summary>
    public int GetInt(string key, int defaultValue = 0) {
        int v;
        string s = GetString(key);
        return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
    }

    /// <summary>
    /// 1/true is TRUE, 0/false is FALSE, anything else UNKNOWN.
    /// </summary>
    public Tribool GetTribool(string key) {
        string s = GetString(key);
        if (s == null) {
            return Tribool.UNKNOWN;
        }
        s = s.ToLower();
        if (s == "1" || s == "true") {
            return Tribool.TRUE;
        }
        if (s == "0" || s == "false") {
            return Tribool.FALSE;
        }
        return Tribool.UNKNOWN;
    }

    public void Set(string key, object value) {
        Values[key] = value;
    }

    public string DlapUid { get { return GetString(DLAP_UID_PARAM); } set { Set(DLAP_UID_PARAM, value); } }
    public string GstoryTypeId { get { return GetString(GSTORY_TYPE_PARAM); } set { Set(GSTORY_TYPE_PARAM, value); } }
    /// <summary>The script to play: its file is TempDir + this + ".bytes".</summary>
    public string GotoScenarioId { get { return GetString(SCENARIO_ID_PARAM); } set { Set(SCENARIO_ID_PARAM, value); } }
    public string TempDir { get { return GetString("temp_dir"); } }
    public string TempAudioDir { get { return GetString("temp_audio_dir"); } }
    public string FirstName { get { return GetString("first_name"); } }
    public string LastName { get { return GetString("last_name"); } }
    public int Score { get { return GetInt("score", int.MinValue); } set { Set("score", value); } }
    public int BranchScore { get { return GetInt("branch_score"); } set { Set("branch_score", value); } }
    public Tribool IsNextFreePlay { get { return GetTribool("is_next_free_play"); } }
    public Tribool IsFreePlayEnd { get { return GetTribool("is_free_play_end"); } }

    public override string ToString() {
        var parts = new List<string>();
        foreach (var kv in Values) {
            parts.Add(kv.Key + "=" + kv.Value);
        }
        return GetType().Name + "{" + string.Join(", ", parts.ToArray()) + "}";
    }
}

public enum OrientationType { VERTICAL, HORIZONTAL }

public enum SelectorStyleType { DEFAULT, PAY, IMAGE }

/// <summary>
/// Where a finished story goes. NEXT is zero: a story that ends with no destination set goes on
/// to its next chapter.
/// </summary>
public enum FinishDestination { NEXT, HOME, STORY_SELECT, SELECT, EXTRA_SELECT, ITEM_VIEW, COMPLETE_PANEL }

public class FinishSetting
{
    public FinishDestination Destination { set; get; }
}

/// <summary>
/// How the text advances: manual at a speed, auto at a speed, skip, or stepping back.
/// </summary>
public class TextProgress
{
    public TextSpeed CurrentSpeed { set; get; }

    public TextProgress() {
        CurrentSpeed = TextSpeed.MANUAL_NORMAL;
    }

    public bool IsAuto {
        get { return CurrentSpeed == TextSpeed.AUTO_LOW || CurrentSpeed == TextSpeed.AUTO_NORMAL || CurrentSpeed == TextSpeed.AUTO_HIGH; }
    }

    public bool IsManual {
        get { return CurrentSpeed == TextSpeed.MANUAL_LOW || CurrentSpeed == TextSpeed.MANUAL_NORMAL || CurrentSpeed == TextSpeed.MANUAL_HIGH; }
    }

    /// <summary>
    /// Manual to auto at the same level, and back again; skip or back becomes normal auto.
    /// </summary>
    public void ChangeManual2Auto() {
        switch (CurrentSpeed) {
            case TextSpeed.MANUAL_LOW: CurrentSpeed = TextSpeed.AUTO_LOW; break;
            case TextSpeed.MANUAL_NORMAL: CurrentSpeed = TextSpeed.AUTO_NORMAL; break;
            case TextSpeed.MANUAL_HIGH: CurrentSpeed = TextSpeed.AUTO_HIGH; break;
            case TextSpeed.AUTO_LOW: CurrentSpeed = TextSpeed.MANUAL_LOW; break;
            case TextSpeed.AUTO_NORMAL: CurrentSpeed = TextSpeed.MANUAL_NORMAL; break;
            case TextSpeed.AUTO_HIGH: CurrentSpeed = TextSpeed.MANUAL_HIGH; break;
            default: CurrentSpeed = TextSpeed.AUTO_NORMAL; break;
        }
    }

    public void Change2Back() {
        CurrentSpeed = TextSpeed.AUTO_BACK;
    }

    /// <summary>
    /// Any auto, skip or back mode returns to manual.
    /// </summary>
    public void Change2Manual() {
        if (!IsManual) {
            CurrentSpeed = TextSpeed.MANUAL_NORMAL;
        }
    }
}
}
