using System.Collections.Generic;
using ScriptEngine.Legacy;

namespace ScriptEngine
{
/// <summary>
/// Steps through a loaded story block by block: each block's images and sounds, then its text
/// lines, then its selector, where it waits for a choice. After a block comes the next block of
/// the sheet, then the first block of the sheet's next sheet; a block marked as the end, or a
/// sheet with no next sheet, ends the story.
/// </summary>
public class Player
{
    public enum StatusType { None, Playing }

    public StatusType Status { get; private set; }
    public int CurrentSheetNumber { get; private set; }
    public string CurrentLabel { get; private set; }
    /// <summary>The selector waiting for a choice, or null.</summary>
    public ArticleSelector CurrentSelector { get; private set; }
    /// <summary>Choices made, by sheet number: the 1-based index of the choice.</summary>
    public Dictionary<string, object> Choiced = new Dictionary<string, object>();

    Dictionary<int, Sheet> _Sheets = new Dictionary<int, Sheet>();
    HashSet<string> _Ends = new HashSet<string>();
    List<Line> _Pending = new List<Line>();
    Sheet _Sheet;
    int _BlockIndex;

    public void Load(VStory story) {
        _Sheets.Clear();
        _Ends.Clear();
        _Pending.Clear();
        Choiced.Clear();
        foreach (Sheet s in StoryFile.ToSheets(story, _Ends)) {
            _Sheets[s.Number] = s;
        }
        _Sheet = null;
        Status = StatusType.None;
    }

    /// <summary>
    /// From the first block of the lowest-numbered sheet.
    /// </summary>
    public void Start() {
        int first = int.MaxValue;
        foreach (int n in _Sheets.Keys) {
            if (n < first) {
                first = n;
            }
        }
        _Pending.Clear();
        CurrentSelector = null;
        Status = StatusType.Playing;
        if (!Enter(first, 0)) {
            Status = StatusType.None;
        }
    }

    bool Enter(int sheetNumber, int blockIndex) {
        Sheet s;
        if (!_Sheets.TryGetValue(sheetNumber, out s) || blockIndex < 0 || blockIndex >= s.Units.Count) {
            return false;
        }
        _Sheet = s;
        _BlockIndex = blockIndex;
        CurrentSheetNumber = s.Number;
        ReadBlock(s.Units[blockIndex] as ArticleBlock);
        return true;
    }

    /// <summary>
    /// Queues the block's lines: the images and sound go with its first line.
    /// </summary>
    void ReadBlock(ArticleBlock block) {
        if (block == null) {
            return;
        }
        CurrentLabel = block.Label;
        var images = new List<ArticleImage>();
        ArticleSound bgm = null;
        ArticleSound voice = null;
        var lines = new List<Line>();
        foreach (Unit u in block.Units) {
            if (u is ArticleImage) {
                images.Add((ArticleImage)u);
            } else if (u is ArticleSound) {
                var s = (ArticleSound)u;
                if (s.Url == "bgm") {
                    bgm = s;
                } else {
                    voice = s;
                }
            } else if (u is ArticleText) {
                lines.Add(new Line { articleText = (ArticleText)u });
            } else if (u is ArticleSelector) {
                lines.Add(new Line { articleSelector = (ArticleSelector)u });
            }
        }
        if (lines.Count == 0) {
            lines.Add(new Line());
        }
        lines[0].articleBgm = bgm;
        lines[0].articleImages = images;
        if (voice != null) {
            lines[0].articleVoice = voice;
        }
        _Pending.AddRange(lines);
    }

    /// <summary>
    /// The next line, or null when the story waits for a choice or has ended. Taking a selector
    /// line makes the story wait for its choice.
    /// </summary>
    public Line NextLine() {
        if (Status != StatusType.Playing || CurrentSelector != null) {
            return null;
        }
        while (_Pending.Count == 0) {
            if (!Advance()) {
                Status = StatusType.None;
                return null;
            }
        }
        Line l = _Pending[0];
        _Pending.RemoveAt(0);
        if (l.articleSelector != null) {
            CurrentSelector = l.articleSelector;
        }
        return l;
    }

    bool HasNextBlock() {
        if (_Sheet == null || _Ends.Contains(CurrentLabel)) {
            return false;
        }
        if (_BlockIndex + 1 < _Sheet.Units.Count) {
            return true;
        }
        Sheet next;
        return _Sheet.NextNumber != 0 && _Sheets.TryGetValue(_Sheet.NextNumber, out next) && next.Units.Count > 0;
    }

    bool Advance() {
        if (!HasNextBlock()) {
            return false;
        }
        if (_BlockIndex + 1 < _Sheet.Units.Count) {
            return Enter(_Sheet.Number, _BlockIndex + 1);
        }
        return Enter(_Sheet.NextNumber, 0);
    }

    /// <summary>
    /// Takes a choice of the waiting selector by its index among the choices; the story goes on
    /// at the choice's label, or after the selector when the label names no block.
    /// </summary>
    public bool Select(int index) {
        if (CurrentSelector == null) {
            return false;
        }
        var choices = new List<ArticleChoice>();
        foreach (Unit u in CurrentSelector.Units) {
            if (u is ArticleChoice) {
                choices.Add((ArticleChoice)u);
            }
        }
        if (index < 0 || index >= choices.Count) {
            return false;
        }
        ArticleChoice c = choices[index];
        Choiced[CurrentSheetNumber.ToString()] = index + 1;
        CurrentSelector = null;
        _Pending.Clear();
        Sheet target;
        if (_Sheets.TryGetValue(c.ToSheet, out target)) {
            int i = target.IndexOfLabel(c.ToLabel);
            if (i >= 0) {
                Enter(target.Number, i);
            }
        }
        return true;
    }

    /// <summary>
    /// True when no selector is waiting or left on the way to the end.
    /// </summary>
    public bool AreAllChoicesFilled() {
        if (CurrentSelector != null) {
            return false;
        }
        foreach (Line l in _Pending) {
            if (l.articleSelector != null) {
                return false;
            }
        }
        Sheet s = _Sheet;
        int i = _BlockIndex + 1;
        var seen = new HashSet<int>();
        while (s != null && !_Ends.Contains(CurrentLabel)) {
            for (; i < s.Units.Count; i++) {
                var b = s.Units[i] as ArticleBlock;
                if (b == null) {
                    continue;
                }
                foreach (Unit u in b.Units) {
                    if (u is ArticleSelector) {
                        return false;
                    }
                }
                if (_Ends.Contains(b.Label)) {
                    return true;
                }
            }
            if (!seen.Add(s.Number) || !_Sheets.TryGetValue(s.NextNumber, out s)) {
                break;
            }
            i = 0;
        }
        return true;
    }
}
}
