/*
 * Loads a story file and plays it inside a Unity scene. Start wakes the site controller, reads the
 * config from the "Story" entry of PermanentMemory, loads the play setting, then runs LoadScript.
 * LoadScript waits for the script file, reads it with StoryFile and hands it to the Player. Update
 * starts a new load once the player is idle and the config names a different script; otherwise, in
 * normal mode, it calls StepNormal every frame. In novel mode SendBlock hands the site batches of
 * lines and resumes through the choice callback. In normal mode Next, ShowLine and StepNormal
 * share _Line, _FullShown, _StreamCount, _WaitCount and _HistoryIndex to stream text, wait in
 * auto, skip and step back.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ScriptEngine.Legacy;
using ScriptEngine.Site;

namespace ScriptEngine
{
/// <summary>
/// The engine at run time. It wakes the site's controller, reads the start parameters, loads the
/// story file named by the config (waiting for its download), and plays it: in novel mode it hands
/// the site blocks of lines up to each selector; in normal mode it shows the lines one by one in
/// its own text box, manual, auto, skip or back. Engine2Site holds the site's handlers, Site2Engine
/// takes the site's requests.
/// </summary>
public class StoryHandler : MonoBehaviour
{
    /// <summary>Handlers the site sets; each may be null.</summary>
    public class Engine2SiteHandlers
    {
        /// <summary>
        /// Every handler this class calls is null-checked before the call, so a site may leave any
        /// of them unset.
        /// </summary>
        public ConfigHandler OnBeforeLoadScript;
        public ConfigHandler OnAfterLoadScript;
        public ConfigHandler OnEndScript;
        public ConfigHandler OnGotoAnotherScene;
        public FinishSettingHandler OnDispatchFinishSetting;
        public PressAnywhereHandler OnPressAnywhere;
        public PlayMovieHandler OnPlayMovie;
        public ShowFullTextHandler OnShowFullText;
        public IsFullTextShownHandler IsFullTextShown;
        public SetTextOptionHandler OnSetTextOption;
        public ShowDialogHandler OnShowLoading;
        public ShowNovelLinesHandler OnShowNovelBlock;
        public ShowChatLinesHandler OnShowChatBlock;
    }

    /// <summary>Requests from the site to the engine.</summary>
    public class Site2EngineHandlers
    {
        StoryHandler _H;
        public Site2EngineHandlers(StoryHandler h) { _H = h; }

        /// <summary>
        /// Once the line counts as fully shown, StepNormal stops streaming it and, in auto speed,
        /// starts counting wait frames before the next line.
        /// </summary>
        public void OnShownFullText() { _H._FullShown = true; }
        public void OnAudioChanged(ArticleSound[] sounds) { _H.PlaySounds(sounds); }
        /// <summary>
        /// SetBgm saves the flag in Setting and either stops the BGM source or restarts the last
        /// BGM that was asked for.
        /// </summary>
        public void OnSetNovelBgm(bool on) { _H.SetBgm(on); }
        public void OnReceiveTextProgress(TextProgress p) { _H.OnReceiveTextProgress(p); }

        /// <summary>
        /// The site is told the destination; a story still playing then finishes.
        /// </summary>
        public void OnReceiveFinishSetting(FinishSetting fs) {
            if (_H.Engine2Site.OnDispatchFinishSetting != null) {
                _H.Engine2Site.OnDispatchFinishSetting(fs);
            }
            // Finish runs only while a story is playing; otherwise the site is only told the
            // destination.
            if (_H.Player.Status == Player.StatusType.Playing) {
                _H.Finish();
            }
        }
    }

    /// <summary>Frames the engine waits for a script file that is still downloading.</summary>
    const int LOAD_WAIT_FRAMES = 30 * 60;

    /// <summary>
    /// Set by Awake and cleared by OnDestroy only when it still points to this component.
    /// </summary>
    static StoryHandler _Instance;

    public Engine2SiteHandlers Engine2Site = new Engine2SiteHandlers();
    public Site2EngineHandlers Site2Engine;
    public Player Player = new Player();
    public PlaySetting Setting = new PlaySetting();
    public TextProgress Progress = new TextProgress();
    /// <summary>
    /// Each text line shown, in order. Back walks this list, and every load clears it.
    /// </summary>
    public List<ArticleText> PlayerTextHistory = new List<ArticleText>();

    public Dictionary<string, object> PlayerChoiced { get { return Player.Choiced; } }

    /// <summary>
    /// Set when a load begins, even one that fails, so Update does not retry the same id until the
    /// config names another.
    /// </summary>
    string _LoadedScriptId;
    bool _Loading;
    bool _Started;
    /// <summary>
    /// Stays false while the current text is still streaming in normal mode.
    /// </summary>
    bool _FullShown = true;
    /// <summary>
    /// Number of characters of the current text shown so far, kept as a fraction because it grows
    /// by CharsPerSecond times the frame time.
    /// </summary>
    float _StreamCount;
    /// <summary>
    /// Frames counted during an auto or back wait; ShowLine and OnReceiveTextProgress reset it.
    /// </summary>
    float _WaitCount;
    /// <summary>
    /// -1 while the current line is on screen; otherwise the PlayerTextHistory index that Back is
    /// showing.
    /// </summary>
    int _HistoryIndex = -1;
    Line _Line;
    /// <summary>
    /// Kept even while BGM is off, so SetBgm(true) can start it again.
    /// </summary>
    ArticleSound _Bgm;
    AudioSource _BgmSource;
    AudioSource _VoiceSource;
    AudioResource _Audio = new AudioResource();

    public static StoryHandler Singleton() {
        if (_Instance == null) {
            // Falls back to a scene search when no StoryHandler has run Awake yet.
            _Instance = FindObjectOfType<StoryHandler>();
        }
        return _Instance;
    }

    public Config GetConfig() {
        return Config.Instance;
    }

    void Awake() {
        _Instance = this;
        Site2Engine = new Site2EngineHandlers(this);
        // Both sources are children of this object. BGM loops; voices play once.
        _BgmSource = new GameObject("Bgm").AddComponent<AudioSource>();
        _BgmSource.transform.parent = transform;
        _BgmSource.loop = true;
        _VoiceSource = new GameObject("Voice").AddComponent<AudioSource>();
        _VoiceSource.transform.parent = transform;
    }

    void OnDestroy() {
        if (_Instance == this) {
            _Instance = null;
        }
    }

    IEnumerator Start() {
        IController site = HierarchyBuilder.MainController;
        if (site != null) {
            site.OnEngineAwake();
        }
        if (Config.Instance == null) {
            Config.Instance = new Config();
        }
        Config config = Config.Instance;
        // The as-cast passes null when the entry is missing or is not a dictionary.
        config.Parse(PermanentMemory.Singleton().Get("Story") as IDictionary<string, object>);
        _Audio.SetConfig(config);
        Setting = PlaySetting.Load();
        if (site != null) {
            site.OnEngineStart(config);
        }
        // LoadScript sets _Loading before its first yield, so Update cannot start a second load
        // after this point.
        _Started = true;
        yield return StartCoroutine(LoadScript());
    }

    /// <summary>
    /// A new script named by the config (the next chapter) is loaded once the story has ended.
    /// </summary>
    void Update() {
        Config config = Config.Instance;
        // A reload needs an idle player (Status None), no load in progress, and a config id that
        // differs from the last one loaded.
        if (_Started && !_Loading && config != null && config.GotoScenarioId != _LoadedScriptId
            && Player.Status == Player.StatusType.None) {
            StartCoroutine(LoadScript());
            return;
        }
        // Normal-mode stepping runs only while a story is playing and no load is running.
        if (_Loading || Setting.PlayMode != PlaySetting.E_PlayMode.normal || Player.Status != Player.StatusType.Playing) {
            return;
        }
        StepNormal();
    }

    IEnumerator LoadScript() {
        _Loading = true;
        Config config = Config.Instance;
        _LoadedScriptId = config.GotoScenarioId;
        if (Engine2Site.OnShowLoading != null) {
            Engine2Site.OnShowLoading(true);
        }
        if (Engine2Site.OnBeforeLoadScript != null) {
            Engine2Site.OnBeforeLoadScript(config);
        }
        // No separator is added, so TempDir must end with one. For example, TempDir "cache/" and
        // id "ch1" give "cache/ch1.bytes".
        string path = (config.TempDir ?? string.Empty) + config.GotoScenarioId + ".bytes";
        // Polls once a frame for up to 1800 frames (30 s at 60 fps) while the file may still be
        // downloading.
        for (int i = 0; i < LOAD_WAIT_FRAMES && !File.Exists(path); i++) {
            yield return null;
        }
        VStory story = File.Exists(path) ? StoryFile.Read(File.ReadAllBytes(path)) : null;
        if (Engine2Site.OnShowLoading != null) {
            Engine2Site.OnShowLoading(false);
        }
        // On failure the id stays recorded and _Loading is cleared, so the engine waits for a
        // different id.
        if (story == null) {
            Log.Singleton().Error = "StoryHandler.LoadScript(): cannot read " + path;
            HierarchyBuilder.ShowError("Story " + config.GotoScenarioId + " could not be loaded.");
            _Loading = false;
            yield break;
        }
        if (StoryResource.Instance == null) {
            StoryResource.Instance = new StoryResource();
        }
        // Resources are saved before Player.Load so their files exist before lines that use them
        // are shown.
        StoryResource.Instance.SetResources(config.GotoScenarioId, story.Resources);
        Player.Load(story);
        Player.Start();
        PlayerTextHistory.Clear();
        _Line = null;
        _Loading = false;
        if (Engine2Site.OnAfterLoadScript != null) {
            Engine2Site.OnAfterLoadScript(config);
        }
        // The play mode is chosen once per load: novel hides the text box and hands the site
        // blocks; normal streams lines here.
        if (Setting.PlayMode == PlaySetting.E_PlayMode.novel) {
            HierarchyBuilder.ShowTextBox(false);
            SendBlock();
        } else {
            HierarchyBuilder.ShowTextBox(true);
            Next();
        }
    }

    /// <summary>
    /// Hands the site the lines up to the next selector (or the end) as one block, with the
    /// block's pictures drawn in the (shown) graphics root.
    /// </summary>
    void SendBlock() {
        HierarchyBuilder.ShowGraphics();
        var lines = new List<Line>();
        Line l;
        // Takes lines until Player.NextLine returns null, drawing each line's images and recording
        // its text in history along the way.
        while ((l = Player.NextLine()) != null) {
            lines.Add(l);
            ShowImages(l);
            if (l.articleText != null) {
                PlayerTextHistory.Add(l.articleText);
            }
        }
        // Player.Select returns true when it accepts the choice; the next block is then sent, so
        // novel play continues through this callback.
        SelectChoiceHandler callback = index => {
            if (Player.Select(index)) {
                SendBlock();
            }
        };
        // The chat handler takes priority over the novel one. Its Images list runs parallel to
        // Lines, one set of names per line.
        if (Engine2Site.OnShowChatBlock != null) {
            var d = new ChatBlockData { Lines = lines, CallBack_SelectChoice = callback };
            foreach (Line line in lines) {
                var names = new ChatBlockData.ImageNames();
                foreach (ArticleImage img in line.articleImages) {
                    names.imageName.Add(img.Name);
                }
                d.Images.Add(names);
            }
            Engine2Site.OnShowChatBlock(d);
        } else if (Engine2Site.OnShowNovelBlock != null) {
            Engine2Site.OnShowNovelBlock(new NovelBlockData { Lines = lines, CallBack_SelectChoice = callback });
        }
    }

    #region normal mode
    /// <summary>
    /// The number of frames to wait, for example 30 at AUTO_HIGH. AUTO_NORMAL and every other speed
    /// use WaitAutoNormal.
    /// </summary>
    float WaitFrames {
        get {
            TextBoxConfig c = TextBoxConfig.Instance;
            switch (Progress.CurrentSpeed) {
                case TextSpeed.AUTO_LOW: return c.WaitAutoLow;
                case TextSpeed.AUTO_HIGH: return c.WaitAutoHigh;
                case TextSpeed.AUTO_BACK: return c.WaitBack;
                default: return c.WaitAutoNormal;
            }
        }
    }

    /// <summary>
    /// At the default 25 characters a second and 60 fps, each frame adds about 0.42 characters.
    /// </summary>
    float CharsPerSecond {
        get {
            TextBoxConfig c = TextBoxConfig.Instance;
            switch (Progress.CurrentSpeed) {
                case TextSpeed.MANUAL_LOW:
                case TextSpeed.AUTO_LOW: return c.SpeedLow;
                case TextSpeed.MANUAL_HIGH:
                case TextSpeed.AUTO_HIGH: return c.SpeedHigh;
                default: return c.SpeedNormal;
            }
        }
    }

    void StepNormal() {
        // Skip moves one line per frame; ShowLine shows each skipped text in full, and the first
        // selector drops back to manual.
        if (Progress.CurrentSpeed == TextSpeed.SKIP) {
            if (Player.CurrentSelector == null) {
                Next();
            } else {
                Progress.Change2Manual();
            }
            return;
        }
        // Back steps one history entry every WaitFrames frames (10 by default) until Back reaches
        // the first entry.
        if (Progress.CurrentSpeed == TextSpeed.AUTO_BACK) {
            if (++_WaitCount >= WaitFrames) {
                _WaitCount = 0;
                Back();
            }
            return;
        }
        // For a 10-character message at 25 characters a second, the count reaches 10 after 0.4 s
        // and is clamped there. The int cast hides a partly counted character.
        if (!_FullShown && _Line != null && _Line.articleText != null) {
            string msg = _Line.articleText.Message ?? string.Empty;
            _StreamCount += CharsPerSecond * Time.deltaTime;
            if (_StreamCount >= msg.Length) {
                _StreamCount = msg.Length;
                _FullShown = true;
            }
            HierarchyBuilder.SetText(_Line.articleText.Speaker, msg.Substring(0, (int)_StreamCount));
            return;
        }
        // The auto wait starts only after the text is fully shown and never runs at a selector.
        // The increment is skipped when either earlier test fails.
        if (Progress.IsAuto && Player.CurrentSelector == null && ++_WaitCount >= WaitFrames) {
            Next();
        }
    }

    /// <summary>
    /// A tap: the site may take it; else it stops auto/skip/back, shows the whole text, or goes on.
    /// </summary>
    public void OnPressAnywhere() {
        // A site handler that returns true consumes the tap.
        if (Engine2Site.OnPressAnywhere != null && Engine2Site.OnPressAnywhere()) {
            return;
        }
        if (Setting.PlayMode != PlaySetting.E_PlayMode.normal || _Loading || Player.Status != Player.StatusType.Playing) {
            return;
        }
        // The first tap in auto, skip or back only switches to manual.
        if (!Progress.IsManual) {
            Progress.Change2Manual();
            return;
        }
        // A tap while browsing history returns to the current line, which streams again from
        // empty.
        if (_HistoryIndex >= 0) {
            _HistoryIndex = -1;
            ShowLine(_Line);
            return;
        }
        if (!_FullShown) {
            ShowFullText();
            return;
        }
        Next();
    }

    void ShowFullText() {
        _FullShown = true;
        if (_Line != null && _Line.articleText != null) {
            // Setting the count to the full length keeps a later StepNormal from streaming the
            // text again.
            _StreamCount = (_Line.articleText.Message ?? string.Empty).Length;
            HierarchyBuilder.SetText(_Line.articleText.Speaker, _Line.articleText.Message);
        }
    }

    void Next() {
        // While a selector is pending, only Select can move the story on.
        if (Player.CurrentSelector != null) {
            return;
        }
        Line l = Player.NextLine();
        if (l == null) {
            // A null line with status None means the story ended; any other null line leaves the
            // story where it is.
            if (Player.Status == Player.StatusType.None) {
                EndScript();
            }
            return;
        }
        _Line = l;
        _HistoryIndex = -1;
        if (l.articleText != null) {
            PlayerTextHistory.Add(l.articleText);
        }
        ShowLine(l);
        // Null BGM or voice entries are skipped by PlaySounds.
        PlaySounds(new ArticleSound[] { l.articleBgm, l.articleVoice });
    }

    void ShowLine(Line l) {
        _WaitCount = 0;
        ShowImages(l);
        if (l.articleText != null) {
            _FullShown = false;
            _StreamCount = 0;
            HierarchyBuilder.SetText(l.articleText.Speaker, string.Empty);
            if (Progress.CurrentSpeed == TextSpeed.SKIP) {
                ShowFullText();
            }
        } else {
            _FullShown = true;
        }
        if (l.articleSelector != null) {
            // The selector calls Select, which hides it and moves on in normal mode.
            HierarchyBuilder.ShowSelector(l.articleSelector, Select);
        }
    }

    /// <summary>
    /// One text back in the history; at the first one, back stops.
    /// </summary>
    void Back() {
        // With 5 history entries and _HistoryIndex -1, the first step shows entry 3 (entry 4 is
        // the current line). After entry 0 is shown, the next step switches to manual.
        int last = PlayerTextHistory.Count - 1;
        int i = (_HistoryIndex < 0 ? last : _HistoryIndex) - 1;
        if (i < 0) {
            Progress.Change2Manual();
            return;
        }
        _HistoryIndex = i;
        ArticleText t = PlayerTextHistory[i];
        HierarchyBuilder.SetText(t.Speaker, t.Message);
    }

    public void Select(int index) {
        // A rejected index changes nothing; novel mode moves on through SendBlock's callback
        // instead.
        if (!Player.Select(index)) {
            return;
        }
        HierarchyBuilder.HideSelector();
        if (Setting.PlayMode == PlaySetting.E_PlayMode.normal) {
            Next();
        }
    }

    void EndScript() {
        if (Engine2Site.OnEndScript != null) {
            Engine2Site.OnEndScript(GetConfig());
        }
    }
    #endregion

    void ShowImages(Line l) {
        // Url holds the place name StoryFile gives each image (back, left, right, accessory_1,
        // accessory_2).
        foreach (ArticleImage img in l.articleImages) {
            string path = DownloadClient.Singleton().GetPath(img.Name);
            HierarchyBuilder.SetImage(img.Url, img.Name, FileUtility.Texture2DFromFile(path, 0, 0));
        }
    }

    void PlaySounds(ArticleSound[] sounds) {
        if (sounds == null) {
            return;
        }
        foreach (ArticleSound s in sounds) {
            if (s == null) {
                continue;
            }
            // StoryFile marks BGM sounds with Url "bgm"; every other sound plays once on the voice
            // source.
            if (s.Url == "bgm") {
                // Repeating the playing track does not restart it, so the music carries on across
                // lines.
                if (_Bgm != null && _Bgm.Name == s.Name && _BgmSource.isPlaying) {
                    continue;
                }
                _Bgm = s;
                if (Setting.BgmOnOFf) {
                    Play(_BgmSource, s, Setting.BgmVolume);
                }
            } else {
                Play(_VoiceSource, s, Setting.VoiceVolume);
            }
        }
    }

    void Play(AudioSource source, ArticleSound s, float volume) {
        // When the clip is missing, the error is logged and the source keeps its current clip.
        AudioClip clip = _Audio.Load(s.Name);
        if (clip == null) {
            Log.Singleton().Error = "StoryHandler: no sound " + s.Name;
            return;
        }
        source.clip = clip;
        source.volume = volume;
        source.Play();
    }

    void SetBgm(bool on) {
        Setting.BgmOnOFf = on;
        if (!on) {
            _BgmSource.Stop();
        } else if (_Bgm != null) {
            Play(_BgmSource, _Bgm, Setting.BgmVolume);
        }
    }

    public void OnReceiveTextProgress(TextProgress p) {
        // A null progress is replaced by a default one. The wait counter restarts so the new
        // speed's wait begins from zero.
        Progress = p ?? new TextProgress();
        _WaitCount = 0;
    }

    public void OnReceivePlaySetting(PlaySetting s) {
        Setting = s ?? new PlaySetting();
        // The new volumes apply to the sources at once. The site is told the speed and wait for
        // the current Progress speed.
        _BgmSource.volume = Setting.BgmVolume;
        _VoiceSource.volume = Setting.VoiceVolume;
        if (Engine2Site.OnSetTextOption != null) {
            Engine2Site.OnSetTextOption(CharsPerSecond, WaitFrames, TextBoxConfig.Instance.TextColor);
        }
    }

    /// <summary>
    /// The story is over: the BGM stops and the site moves on to another scene.
    /// </summary>
    public void Finish() {
        // BGM stops even when no site handler is set.
        _BgmSource.Stop();
        if (Engine2Site.OnGotoAnotherScene != null) {
            Engine2Site.OnGotoAnotherScene(GetConfig());
        }
    }

    public void PlayMovieDefault(ArticleMovie movie) {
        if (movie == null) {
            return;
        }
        // Plays full screen on a black background; any input cancels it.
        Handheld.PlayFullScreenMovie(DownloadClient.Singleton().GetPath(movie.Name), Color.black, FullScreenMovieControlMode.CancelOnInput);
    }

    /// <summary>
    /// Back from a web view over the story: the text goes on in manual mode.
    /// </summary>
    public void WebviewClose() {
        // Leaving auto, skip or back keeps lines from advancing under the closed view.
        Progress.Change2Manual();
    }
}
}
