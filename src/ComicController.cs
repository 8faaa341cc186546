/*
 * Displays a story block as a vertical stack of comic page images and connects to the script
 * engine by assigning its own methods to the engine's Engine2Site delegates in SetStoryDelegates,
 * which must run before any block arrives. When the engine passes in a block, OnShowComicPage
 * makes one ComicPage for each line that has article text and stacks the pages downward. Update
 * watches the scroll bar once every page is placed and offers a yes/no popup when the reader pulls
 * past the end. Yes starts LoadNext, which locks scrolling and runs the engine's end-of-script
 * coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using ScriptEngine;

public class ComicController : MonoBehaviour
{
	private string _FullText;
	
	// StreamWait (idle time in stream text)
	private float _StreamWait = 5.0f;
	
	// StreamSpeed (text shown interval in stream text display)
	private float _StreamSpeed = 25.0f;
	// Streamed char count (count of how many characters have been shown)
	private float _StreamCount = 0;
	
	private enum E_STATuS
	{
		playing,
		loading_api,
		finish
	}

	[SerializeField]
	private Transform _ChildRoot;

	[SerializeField]
	private UIScrollBar _ScrollBar;

	[SerializeField]
	private GameObject _Guide;

	[SerializeField]
	private GameObject _Header;


	/// <summary>
	/// Cached by Singleton on first lookup.
	/// </summary>
	private static ComicController _Instance = null;

	private E_STATuS _Status;
	
	private ChatBlockData _CurrentBlock = null;

	private int _LINE_INDEX = 0;

	/// <summary>
	/// Local Y of the next page's top edge under _ChildRoot. It is reset to -85 for each new block
	/// and again when the popup's Yes is chosen, and each placed page lowers it by that page's
	/// height.
	/// </summary>
	private  static float _Y;

	/// <summary>
	/// Set once a block's pages are laid out and cleared on Yes, so Update offers the popup only
	/// for a finished layout.
	/// </summary>
	private bool isAllPage;

	/// <summary>
	/// Stops the popup from opening again while it is showing. It is cleared when the popup opens
	/// and set again on No.
	/// </summary>
	private bool isPossiblePopup;

	private bool isActiveHeader;

	private bool isScrollReturn;

	/// <summary>
	/// Bar size recorded while no return is pending, used as the baseline for detecting the pull
	/// past the end.
	/// </summary>
	private float barSize;

	/// <summary>
	/// If no instance is cached, searches the scene. A null result is not cached, so the search
	/// runs again on the next call.
	/// </summary>
	public static ComicController Singleton()
	{
		if (_Instance == null) {
			_Instance = FindObjectOfType<ComicController> ();
		}
		return _Instance;
	}
	
	// Methods defined by the Site2Engine interface
	public void SetStoryDelegates()
	{
		// Every handler except OnAfterLoadScript is assigned with '=' and replaces whatever was
		// set before. OnAfterLoadScript is added with '+=', so a second call registers it twice.
		ScriptEngine.StoryHandler storyHandler = ScriptEngine.StoryHandler.Singleton();
		
		storyHandler.Engine2Site.OnShowFullText = new ScriptEngine.ShowFullTextHandler(this.ShowFullText);
		storyHandler.Engine2Site.IsFullTextShown = new ScriptEngine.IsFullTextShownHandler(this.IsFullTextShown);
		storyHandler.Engine2Site.OnSetTextOption = new ScriptEngine.SetTextOptionHandler(this.SetTextOption);
		storyHandler.Engine2Site.OnShowLoading = new ScriptEngine.ShowDialogHandler(this.OnShowLoading);
		storyHandler.Engine2Site.OnEndScript = new ScriptEngine.ConfigHandler(this.OnEndScript);
		storyHandler.Engine2Site.OnShowChatBlock = new ScriptEngine.ShowChatLinesHandler (OnShowComicPage);
		storyHandler.Engine2Site.OnAfterLoadScript += new ConfigHandler(this.OnAfterLoadScript);
		
		this.OnShownFullText = new System.Action (storyHandler.Site2Engine.OnShownFullText);
	}

	/// <summary>
	/// 最後のスクリプトが終了したときの処理.
	/// </summary>
	private void OnEndScript(Config config){
	}

	/// <param name="isShow">Is show.</param>
	private void OnShowLoading(bool isShow) {
	}

	private void OnDisable(){
	}

	void Start()
	{
		// The guide appears only once. After the first showing the stored flag is "checked".
		if(VCPermanentData.GetData ("COMIC_STORY_TUTORIAL") != "checked"){
			_Guide.SetActive(true);
			VCPermanentData.SetData("COMIC_STORY_TUTORIAL", "checked");
		}

		isActiveHeader = true;

		// For title 12 and scenario 3 this gives root + "12/chatfiction_header_3.png".
		string path = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int> (SessionDataKey.TITLE_ID) + "/";
		string text_path;
		text_path = path + string.Format("chatfiction_header_{0}.png", SessionData.Get<int> (SessionDataKey.SCENARIO_ID));
		ChatDialog.Singleton().SetBackgroundImg(text_path);
	}

	void Update()
	{
		// A return is pending when the bar is at the end, a layout is done, the popup is allowed,
		// and the bar has shrunk below its recorded size.
		if (_ScrollBar.value >= 1 && isAllPage && isPossiblePopup && barSize > _ScrollBar.barSize) {
			isScrollReturn = true;
		}

		if (!isScrollReturn) {
			// Recording stops while a return is pending, so the baseline stays at the size from
			// before the shrink.
			barSize = _ScrollBar.barSize;
		}
		
		// The popup fires once the bar grows back to at least its baseline size.
		if (isScrollReturn && barSize <= _ScrollBar.barSize) {
			isScrollReturn = false;
			isPossiblePopup = false;
			nextPopup ();
		}
	}
	
	private void OnAfterLoadScript(Config config) {
		_Status = E_STATuS.playing;
		// ネタバレ表示解除
		ChatDialog.Singleton().EnableScroll();
	}
	/// <summary>
	/// api通信をあらかじめ行っておいてしまう。
	/// </summary>
	IEnumerator LoadNext(){
		// The status stops being finish here, so ReadNextChapter ignores calls while the API load
		// runs.
		_Status = E_STATuS.loading_api;
		
		Config conf = ScriptEngine.StoryHandler.Singleton().GetConfig();
		
		// ネタバレ表示抑止
		ChatDialog.Singleton().DisableScroll();
		
		// Waits until the engine's end-script coroutine has completed.
		yield return StartCoroutine( ScriptEngineChatController.Singleton ().OnEndScript (conf));
	}
	/// <summary>
	/// Sets the text options.
	/// </summary>
	/// <param name="speed">Speed.</param>
	/// <param name="wait">Wait.</param>
	/// <param name="color">Color.</param>
	private void SetTextOption(float speed, float wait, Color color) {
		_StreamSpeed = speed;
		_StreamWait = wait;
	}

	/// <summary>
	/// 次のシナリオへ移行する
	/// </summary>
	public void ReadNextChapter(){
		// シナリオが終了していなければnextは読み込まない
		if ( _Status != E_STATuS.finish ){return;}

		ClearDialog ();
		StartCoroutine( ScriptEngineChatController.Singleton ().GoingToOtherScene (_currentConfig));
	}

	public void ClearDialog(){
		ChatDialog.Singleton().Clear();
	}

	private PersonalConfig _currentConfig;
	
	private void OnShowComicPage(ChatBlockData d){
		// The reset and the status, scroll and header updates happen even when the block is null.
		_Y = -85f;

		_Status = E_STATuS.playing;
		ChatDialog.Singleton().EnableScroll();
		_Header.SetActive (true);
		if (d == null) {return;}
		
		_CurrentBlock = d;
		
		// 新しいBlockの時は一行目から
		_LINE_INDEX = 0;
		// _LINE_INDEX counts every line, including lines without article text that get no page, so
		// it ends equal to Lines.Count.
		for(int i = 0; i < d.Lines.Count; i++){
			Line line = d.Lines[i];
			// テキストデータをセットする
			if(line.articleText != null) {
				AddPage (line);
			}

			// 次の行へ
			_LINE_INDEX++;
		}

		isAllPage = true;
		isPossiblePopup = true;
		// Looked up by name after every block and hidden until the popup's Yes or
		// enableGraphicsRoot shows it again.
		graphicsRoot = GameObject.Find("ScriptEngineGraphicsRoot");
		graphicsRoot.SetActive(false);
	}

	public event System.Action OnShownFullText;

	/// <summary>
	/// Determines whether this instance is full text shown.
	/// </summary>
	public bool IsFullTextShown()
	{
		// With a text length of 40 and a wait of 5, this returns true once the count reaches 45.
		return string.IsNullOrEmpty (_FullText) || (_StreamCount >= _FullText.Length + _StreamWait);
	}
	
	/// <summary>
	/// Shows the full text.
	/// </summary>
	public bool ShowFullText()
	{
		if (string.IsNullOrEmpty (_FullText))
			return true;
		
		// The result is taken before the count jumps. A call in mid-stream returns false and moves
		// the count to the end of the text, and the wait still has to pass after that.
		bool res = (_StreamCount >= _FullText.Length + _StreamWait);
		
		if (_StreamCount < _FullText.Length)
			_StreamCount = _FullText.Length;
		
		return res;
	}

	/// <summary>
	/// ページを生成し位置を設定する.
	/// </summary>
	private void AddPage(Line line_data) {
		// The speaker string is used as the page identifier. ComicPage.Set builds
		// "<speaker>_page.png" from it.
		string speaker = line_data.articleText.Speaker;


		GameObject go = Instantiate (Resources.Load <GameObject> ("Prefabs/Scene/ComicPlay/ComicPage"));
		// Parenting comes before positioning, so the position is in _ChildRoot's local space, and
		// the scale is then reset to one.
		go.transform.parent = _ChildRoot;

		ComicPage page = go.GetComponent <ComicPage> ();

		go.transform.localPosition = new Vector3 (0f, _Y, 0);
		go.transform.localScale = Vector3.one;
		page.Set (speaker);

		// A first page at -85 with a height of 600 puts the next page at -685.
		_Y -=  page._Height;
	}

	private static GameObject graphicsRoot;
	/// <summary>
	/// Yes restores the graphics, resets the layout state and loads the next script. No only allows
	/// the popup again for the next pull past the end.
	/// </summary>
	private	void nextPopup(){

		string message = Message.ComicStoryPopup;
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.Yes,
		                 () => {
			graphicsRoot.SetActive(true);
			CommonPopupManager.ClosePopup();	
			_Y = -85f;
			isAllPage = false;

			StartCoroutine(LoadNext ());
		},
		                 Message.No,
		                 () => {
			isPossiblePopup = true;
			CommonPopupManager.ClosePopup();
		}
		                 );
		
		CommonPopupManager.ShowSmallPopupMessage (message, null,20, format, false, false, "[0e1438]");
	}

	/// <summary>
	/// graphicsRoot is set only inside OnShowComicPage, so this needs a block to have been shown
	/// first.
	/// </summary>
	public static void enableGraphicsRoot(){
		graphicsRoot.SetActive(true);
	}

	#region Script Event Delegates

	/// <summary>
	/// Each tap hides the guide and toggles the header between shown and hidden.
	/// </summary>
	public void onTap() {
		_Guide.SetActive (false);

		if (isActiveHeader) {
			_Header.SetActive (false);
			isActiveHeader = false;
		} else {
			_Header.SetActive (true);
			isActiveHeader = true;
		}

	}
	#endregion

	/// <summary>
	/// Dragging always hides the header, so the next tap shows it again.
	/// </summary>
	public void onDragScroll() {
		_Guide.SetActive (false);
		
		_Header.SetActive (false);
		isActiveHeader = false;
	}

}
