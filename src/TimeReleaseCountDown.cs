/*
 * Counts a remaining time down once per second and writes it into a UILabel through a format
 * string. StartCountDown parses the time from one element of the argument array, rewrites that
 * element as HH:MM:SS and fills the label. Update then subtracts a second each time a second of
 * frame time has built up, refreshing the label until zero. Reset only stops counting and leaves
 * the label text as it is.
 */
using UnityEngine;
using System;

public class TimeReleaseCountDown : MonoBehaviour {

    // カウントダウンが始まっているかどうか
    bool _isStart = false;
    //残り時間
    TimeSpan _Span;
    //表示 ラベル
    UILabel _targetLabel;

    //カウントの更新タイミング
    float _Timer = 0f;
    float _interval = 1f;
    string _formatStr;
    string[] _formartArgs;
    int _timeStrIndex = 0;

    // Use this for initialization
    void Start()
    {
    }

    public void Reset()
    {
        this._isStart = false;
        this._Timer = 0;
    }
    /// <summary>
    /// カウントダウンを開始
    /// </summary>
    public void StartCountDown(UILabel target_label, string format_str, string[] args, int time_str_index)
    {
        StartCountDown_core(target_label, format_str, args, time_str_index);
    }

    void StartCountDown_core(UILabel target_label, string format_str, string[] args, int time_str_index)
    {
        // Resetting first means a new countdown drops any partial second left over from the
        // previous one.
        this.Reset();


        this._formatStr = format_str;
        this._targetLabel = target_label;
        this._formartArgs = args;
        this._timeStrIndex = time_str_index;
        // The element at time_str_index must hold a TimeSpan string such as 01:30:00. That same
        // array element is overwritten later, so the caller's array changes.
        ConvertToTime(this._formartArgs[this._timeStrIndex]);

        //tSpanがすでにいっぱい
        if (_Span.Hours == 0 && _Span.Minutes == 0 && _Span.Seconds == 0)
        {
            // Only hours, minutes and seconds are tested, so zero or an unparsable string leaves
            // the countdown stopped and the label untouched.
            Reset();
        }
        //残り時間を設定
        else
        {
            _Span = _Span.Subtract(System.TimeSpan.FromSeconds(0));
            // Each part is padded to two digits and days are dropped, so a span of 1 h 5 min 9 s
            // becomes 01:05:09.
            this._formartArgs[this._timeStrIndex] = string.Format("{0:D2}", _Span.Hours) + ":" + string.Format("{0:D2}", _Span.Minutes) + ":" + string.Format("{0:D2}", _Span.Seconds);
            this._targetLabel.text = string.Format(this._formatStr, _formartArgs);
            _isStart = true;
        }
    }

    /// <summary>
    /// 文字列を時間に変換して、tSpanに代入する
    /// </summary>
    void ConvertToTime(string time_str)
    {
        DateTime dt = DateTime.Now;
        _Span = new TimeSpan();
        // If TryParse fails, _Span is TimeSpan.Zero, which StartCountDown_core treats as nothing
        // to count.
        if (System.TimeSpan.TryParse(time_str, out _Span))
        {
        }
    }
	// Update is called once per frame
	void Update () {
        if( !_isStart )
        {
            return;
        }
        //表示先が存在しない
        if (_targetLabel == null)
        {
            return;
        }
        // Frame time builds up in _Timer. Once it reaches one second it is set back to 0, so any
        // time beyond the second is dropped rather than carried over.
        this._Timer += Time.deltaTime;
        if (this._Timer >= this._interval)
        {
            this._Timer = 0f;
            _Span = _Span.Subtract(System.TimeSpan.FromSeconds(1));
            // Reaching or passing zero clamps the span to 00:00:00 and stops Update; the label is
            // still rewritten once, so it shows zero.
            if (_Span <= TimeSpan.Zero)
            {
                _Span = TimeSpan.Zero;
                _isStart = false;
            }
            this._formartArgs[this._timeStrIndex] = string.Format("{0:D2}", _Span.Hours) + ":" + string.Format("{0:D2}", _Span.Minutes) + ":" + string.Format("{0:D2}", _Span.Seconds);
            this._targetLabel.text = string.Format(this._formatStr, _formartArgs);

        }
	}
}
