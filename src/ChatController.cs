/*
 * Runs a chat-style story view. SetStoryDelegates must run first: it wires this class's handlers
 * into StoryHandler's Engine2Site callbacks. OnShowChatBlock then receives a block of lines, and
 * they are revealed into ChatDialog as speech, cloud, stamp or plain text items, chosen by the
 * bracket characters in each message. Taps go through OnTapAnyWhere to ViewTextMove and ViewText,
 * which share _CurrentBlock, _LINE_INDEX and the _isBusy flag. Progress is saved in
 * VCPermanentData as a scenario id and a line count, so that when the session's restart flag is
 * set the block is rebuilt at once up to the saved line. _Status moves from playing to loading_api
 * or finish and controls which handlers still act.
 */
using UnityEngine;
using System.Collections;
using ScriptEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class ChatController : MonoBehaviour
{
	enum E_STATUS
	{
		playing,
		loading_api,
		finish,
	}
	private static ChatController _Instance;
	/// <summary>
	/// Counts lines shown since the last ClearDialog. While it is 0, the first line shown also
	/// triggers the BGM check through ChatController_OnCenterChanged.
	/// </summary>
	public int _showCount = 0;

	/// <summary>
	/// Finds the instance on first call and caches it, so later calls skip the scene search.
	/// </summary>
	public static ChatController Singleton ()
	{
		if ( _Instance == null )
			_Instance = GameObject.FindObjectOfType<ChatController> ();
		
		return _Instance;
	}

	private string _FullText;
	private float _StreamCount;
	/// <summary>
	/// Index of the line in the restart replay whose item is passed to the center-change handler,
	/// so background music is picked there.
	/// </summary>
	public int _BGM_LINE = 1;
	public event System.Action OnShowFullText;
	/// <summary>
	/// Holds the last item built during the restart replay. ChatDialog.onStoppedMoving hands this
	/// object to OnCenterChanged.
	/// </summary>
	public static GameObject mainChatObject;
	E_STATUS _Status = E_STATUS.playing;

	public void SetStoryDelegates ()
	{
		StoryHandler storyHandler = StoryHandler.Singleton ();
		// These assignments replace any handler already set. The += on OnAfterLoadScript adds to
		// the list instead, so each call of this method adds one more subscription.
		storyHandler.Engine2Site.OnShowFullText = new ShowFullTextHandler ( ShowFullText );
		storyHandler.Engine2Site.IsFullTextShown = new IsFullTextShownHandler ( IsFullTextShown );
		storyHandler.Engine2Site.OnSetTextOption = new SetTextOptionHandler ( SetTextOption );
		storyHandler.Engine2Site.OnShowLoading = new ShowDialogHandler ( OnShowLoading );
		storyHandler.Engine2Site.OnEndScript = new ConfigHandler ( OnEndScript );
		storyHandler.Engine2Site.OnShowChatBlock = new ShowChatLinesHandler ( OnShowChatBlock );
		
		storyHandler.Engine2Site.OnAfterLoadScript += new ConfigHandler ( OnAfterLoadScript );
		
		OnShowFullText = new System.Action ( storyHandler.Site2Engine.OnShownFullText );
		
	}

	void OnEndScript ( Config config )
	{
	}

	void OnShowLoading ( bool isShow )
	{
	}

	void OnDisable ()
	{
	}

	void Start ()
	{
		ChatDialog.Singleton ().OnCenterChanged += new ChatDialog.CenterChangedHandler ( ChatController_OnCenterChanged );
		
		// For example, TITLE_ID 12 and GSTORY_ID 3 give the root + "12/" +
		// "chatfiction_background_3.png".
		string dlc_save_root = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int> ( SessionDataKey.TITLE_ID ) + "/";
		string backImgFullPath = dlc_save_root + string.Format ( "chatfiction_background_{0}.png", ( SessionData.Get<int> ( SessionDataKey.GSTORY_ID ) ) );
		ChatDialog.Singleton ().SetBackgroundImg ( backImgFullPath );
		string headerImgFullPath = dlc_save_root + string.Format ( "chatfiction_header_{0}.png", ( SessionData.Get<int> ( SessionDataKey.SCENARIO_ID ) ) );
		ChatDialog.Singleton ().SetHeaderImg ( headerImgFullPath );
	}

	public void OnTapAnyWhere ()
	{
		// Drops taps while ViewText is still adding the previous line.
		if ( _isBusy == true )
		{
			return;
		}
		
		int restartID = 0;
		
		// An empty saved value leaves restartID at 0. Any other value must parse as an integer, or
		// int.Parse throws.
		if ( SolteDor.VCPermanentData.GetData ( "CHAT_STORY_SCENARIO_ID" ) != string.Empty )
		{
			restartID = int.Parse ( SolteDor.VCPermanentData.GetData ( "CHAT_STORY_SCENARIO_ID" ) );
		}
		
		// Stores the current scenario id so that ViewText's id check matches and it starts saving
		// the line count.
		if ( restartID != SessionData.Get<int> ( SessionDataKey.SCENARIO_ID ) )
		{
			SolteDor.VCPermanentData.SetData ( "CHAT_STORY_SCENARIO_ID", SessionData.Get<int> ( SessionDataKey.SCENARIO_ID ).ToString () );
		}
		
		StartCoroutine ( ViewTextMove () );
	}

	void OnAfterLoadScript ( Config config )
	{
		// Returning to playing lets ChatController_OnCenterChanged and ReachedLast act again after
		// a load.
		_Status = E_STATUS.playing;
		
		string titleName = SessionData.Get<string> ( SessionDataKey.TITLE_NAME );
		int chapterNum = SessionData.Get<int> ( SessionDataKey.CHAPTER_NO );
		SetTitle ( titleName, chapterNum );
		
		ChatDialog.Singleton ().EnableScroll ();
		
	}

	void SetTitle ( string title_name, int chapter_no )
	{
		// For example, "Title" and 3 become "Title  3話", with two spaces between them.
		ChatDialog.Singleton ().SetTitle ( title_name + "  " + chapter_no + "話" );
	}

	void ChatController_OnCenterChanged ( GameObject center_child )
	{
		// Ignored while the next script loads or after the read-next prompt is shown.
		if ( _Status != E_STATUS.playing )
		{
			return;
		}
		
		Player.StatusType status = StoryHandler.Singleton ().Player.Status;
		// While unread lines remain in the block, the player's status is overridden to Playing, so
		// scrolling only updates the music.
		if ( _LINE_INDEX < _CurrentBlock.Lines.Count )
		{
			status = Player.StatusType.Playing;
		}
		
		switch ( status )
		{
			case Player.StatusType.Playing:
				{
					ChangeBGM ( center_child );
				}
				break;
			case Player.StatusType.None:
				{
					// With the player idle, centering the last child of the dialog starts loading
					// the next script. Any other child only changes the music.
					GameObject endOfChild = ChatDialog.Singleton ().GetEndOfChild ();
					bool readLast = false;
					if ( endOfChild != null )
					{
						if ( endOfChild == center_child )
						{
							readLast = true;
						}
					}
					
					if ( readLast )
					{
						StartCoroutine ( LoadNext () );
					} else
					{
						ChangeBGM ( center_child );
					}
				}
				break;
		}
	}

	void ChangeBGM ( GameObject center_child )
	{
		// Acts only when the object has a ChatScrollItem whose Line carries an articleBgm, and
		// sends it as a one-element array.
		if ( center_child.GetComponent<ChatScrollItem> () != null )
		{
			ChatScrollItem item = center_child.GetComponent<ChatScrollItem> ();
			Line line = item.m_data;
			if ( ( line != null ) && ( line.articleBgm != null ) )
			{
				StoryHandler.Singleton ().Site2Engine.OnAudioChanged ( new ArticleSound[] {line.articleBgm} );
			}
		}
	}

	private IEnumerator LoadNext ()
	{
	
		// Set before the engine call so that further center changes and ReachedLast are ignored
		// while the script ends.
		_Status = E_STATUS.loading_api;
	
		Config config = StoryHandler.Singleton ().GetConfig ();
		
		ChatDialog.Singleton ().DisableScroll ();
		
		yield return StartCoroutine ( ScriptEngineChatController.Singleton ().OnEndScript ( config ) );
	}

	private void SetTextOption ( float speed, float wait, Color color )
	{
		// _StreamWait is added to the text length in the full-text threshold checks.
		_StreamSpeed = speed;
		_StreamWait = wait;
	}

	private float _StreamWait = 5;
	private float _StreamSpeed = 25;
	PersonalConfig _currentConfig = null;

	public void UrgeReadNextChapter ( PersonalConfig config )
	{
		// Runs once per finish. The layout adds two 50-unit gaps, the prompt prefab at 50 units
		// and one more gap, which lowers ChatDialog._Y by 200 in total.
		if ( _Status == E_STATUS.finish )
		{
			return;
		}
		
		_currentConfig = config;
		ChatDialog.Singleton ().AddEmpty ();
		ChatDialog.Singleton ().AddEmpty ();
		GameObject urgePrefab = (GameObject)Instantiate ( Resources.Load<GameObject> ( "Prefabs/Scene/ChatPlay/ChatUrgeNext" ) );
		
		ChatDialog.Singleton ().AddChild ( urgePrefab, 50 );
		
		ChatDialog.Singleton ().AddEmpty ();
		
		_Status = E_STATUS.finish;
		
		ChatDialog.Singleton ().EnableScroll ();
	}

	public void ReadNextChapter ()
	{
		// Works only after UrgeReadNextChapter has stored _currentConfig and set finish.
		if ( _Status != E_STATUS.finish )
		{
			return;
		}
		ClearDialog ();
		StartCoroutine ( ScriptEngineChatController.Singleton ().GoingToOtherScene ( _currentConfig ) );
	}

	public void ClearDialog ()
	{
		_showCount = 0;
		ChatDialog.Singleton ().Clear ();
	}


	private bool isSpeech ( string txt )
	{
		// Matches any double-quoted run of at least one character anywhere in the text. Because
		// this check runs first, "(hi)" inside quotes counts as speech, not inner voice.
		string regex = "\\\"(.+?)\\\"";
		if ( Regex.IsMatch ( txt, regex ) )
		{
			return true;
		}
		return false;
	}

	private bool IsINnerVoice ( string txt )
	{
		
		string regex = "\\((.+?)\\)";
		if ( Regex.IsMatch ( txt, regex ) )
		{
			return true;
		}
		return false;
	}

	private bool IsStamp ( string txt )
	{
		
		string regex = "\\<(.+?)\\>";
		if ( Regex.IsMatch ( txt, regex ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes every such character wherever it appears. For example, "Hi" in quotes becomes Hi,
	/// and (a&lt;b) becomes ab.
	/// </summary>
	public static string RemoveKakko ( string txt )
	{
		
		txt = txt.Replace ( "\"" , string.Empty );
		txt = txt.Replace ( "\"" , string.Empty );
		txt = txt.Replace ( "(" , string.Empty );
		txt = txt.Replace ( ")" , string.Empty );
		txt = txt.Replace ( "<" , string.Empty );
		txt = txt.Replace ( ">" , string.Empty );
		return txt;
	}

	public static bool IsIconImageName ( string icon )
	{
		// Regex.IsMatch finds the pattern anywhere in the name, not only at its end.
		string regex = "_icon.png";
		if ( Regex.IsMatch ( icon, regex ) )
		{
			return true;
		}
		return false;
	}

	public static bool IsHeroineImageName ( string icon )
	{
		string regex = "_heroine.png";
		if ( Regex.IsMatch ( icon, regex ) )
		{
			return true;
		}
		return false;
	}

	public static bool IsStampImageName ( string stamp )
	{
		string regex = "_stamp.png";
		if ( Regex.IsMatch ( stamp, regex ) )
		{
			return true;
		}
		return false;
	}


	ChatBlockData _CurrentBlock = null;
	private int _LINE_INDEX = 0;

	/// <summary>
	/// The title and scrolling are set even when d is null. The method then returns, keeping the
	/// previous block and index.
	/// </summary>
	void OnShowChatBlock ( ChatBlockData d )
	{
		_Status = E_STATUS.playing;
	
		
		string titleName = SessionData.Get<string> ( SessionDataKey.TITLE_NAME );
		int chapterNum = SessionData.Get<int> ( SessionDataKey.CHAPTER_NO );
		SetTitle ( titleName, chapterNum );
		
		ChatDialog.Singleton ().EnableScroll ();
		
		if ( d == null )
		{
			return;
		}
		
		_CurrentBlock = d;
		_LINE_INDEX = 0;
		
		if ( SessionData.Get<bool> ( SessionDataKey.CHAT_STORY_RESTART_FLAG ) == true )
		{
			int lastCommentLineCount = int.Parse ( SolteDor.VCPermanentData.GetData ( "CHAT_STORY_COMMENT_COUNT" ) );
			
			for ( int i = 0; i <= lastCommentLineCount; i++ )
			{
				Line line = d.Lines[i];
			
				List<string> images = d.Images[i].imageName;
			
				if ( line.articleText != null )
				{
				
					GameObject mainObj = null;
					if ( isSpeech ( line.articleText.Message ) )
					{
						mainObj = ChatDialog.Singleton ().AddSpeech ( line, line.articleText.Message ,images );
						
					} else if ( IsINnerVoice ( line.articleText.Message ) )
					{
						mainObj = ChatDialog.Singleton ().AddCloud ( line, line.articleText.Message );
					} else if ( IsStamp ( line.articleText.Message ) )
					{
						mainObj = ChatDialog.Singleton ().AddStamp ( line.articleText.Speaker, line.articleText.Message );
					} else
					{
						mainObj = ChatDialog.Singleton ().AddText ( line, line.articleText.Message );
					}
				
					mainChatObject = mainObj;
					if ( _showCount == 0 )
					{
						// Only on the first replay, and only for the line at _BGM_LINE.
						if ( i == _BGM_LINE )
						{
							ChatController_OnCenterChanged ( mainObj );
						}
					}
					
				}
				
				if ( line.articleSelector != null )
				{
					ChatSelectController.Singleton ().ShowSelector ( line.articleSelector, d.CallBack_SelectChoice );
				}
				
				_LINE_INDEX++;
			}
			
			_showCount++;
			
			// After the replay, the view snaps to the newest item.
			StartCoroutine ( ChatDialog.Singleton ().AddScroll () );
		} else
		{
		
			StartCoroutine ( ViewTextMove () );
		}
		
		// The graphics root is hidden while chat is shown. ReachedLast or enableGraphicsRoot turns
		// it back on.
		graphicsRoot = GameObject.Find ( "ScriptEngineGraphicsRoot" );
		graphicsRoot.SetActive ( false );
	}
	
	bool _isBusy = false;
	IEnumerator ViewTextMove ()
	{
		if ( _LINE_INDEX >= _CurrentBlock.Lines.Count )
		{
			_isBusy = false;
			ReachedLast ();
			yield break;
		}
		
		for ( int i = _LINE_INDEX; i < _CurrentBlock.Lines.Count; i++ )
		{
			Line line = _CurrentBlock.Lines[i];
			
			if ( ( line.articleText != null || line.articleSelector != null ) )
			{
				_LINE_INDEX = i;
			
				StartCoroutine ( ViewText () );
			
				break;
			}
			
			if ( i == _CurrentBlock.Lines.Count - 1 )
			{
				_isBusy = false;
			
				ReachedLast ();
			
				yield break;
			}
		}
		
		yield return null;
	}

	static GameObject graphicsRoot;
	private IEnumerator ViewText ()
	{
		// StartCoroutine runs this body up to its first yield at once, so _isBusy is already true
		// when ViewTextMove returns.
		_isBusy = true;
		
		if ( _LINE_INDEX >= _CurrentBlock.Lines.Count )
		{
			_isBusy = false;
			ReachedLast ();
			
			yield break;
		}
		
		Line line = _CurrentBlock.Lines[_LINE_INDEX];
		
		// Images is indexed in step with Lines, so both need an entry at _LINE_INDEX.
		List<string> images = _CurrentBlock.Images[_LINE_INDEX].imageName;
		
		if ( line.articleText != null )
		{
			GameObject mainObj = null;
			if ( isSpeech ( line.articleText.Message ) )
			{
				yield return StartCoroutine ( ChatDialog.Singleton ().AddSpeech_core ( line, line.articleText.Message, images ) );
				
			} else if ( IsINnerVoice ( line.articleText.Message ) )
			{
				yield return StartCoroutine ( ChatDialog.Singleton ().AddCloud_core ( line, line.articleText.Message ) );
			} else if ( IsStamp ( line.articleText.Message ) )
			{
				yield return StartCoroutine ( ChatDialog.Singleton ().AddStamp_core ( line.articleText.Speaker, line.articleText.Message ) );
			} else
			{
				yield return StartCoroutine ( ChatDialog.Singleton ().AddText_core ( line, line.articleText.Message ) );
			}
			mainObj = GameObject.FindObjectOfType<ChatScrollItem> ().gameObject;
			
			if ( _showCount == 0 )
			{
				ChatController_OnCenterChanged ( mainObj );
			}
		}
		
		// Counts selector-only lines too.
		_showCount++;
		
		if ( line.articleSelector != null )
		{
			ChatSelectController.Singleton ().ShowSelector ( line.articleSelector, _CurrentBlock.CallBack_SelectChoice );
		}
		
		int restartID = 0;
		
		if ( SolteDor.VCPermanentData.GetData ( "CHAT_STORY_SCENARIO_ID" ) != string.Empty )
		{
			restartID = int.Parse ( SolteDor.VCPermanentData.GetData ( "CHAT_STORY_SCENARIO_ID" ) );
		}
		
		// The saved count is the index of the line just shown, which the restart loop replays
		// inclusively. It is not saved during a restart replay.
		if ( restartID == SessionData.Get<int> ( SessionDataKey.SCENARIO_ID ) )
		{
		
			if ( SessionData.Get<bool> ( SessionDataKey.CHAT_STORY_RESTART_FLAG ) == false )
			{
			
				SolteDor.VCPermanentData.SetData ( "CHAT_STORY_COMMENT_COUNT", _LINE_INDEX.ToString () );
			}
		}
		
		// The index advances only after saving, so the next tap starts its search at the following
		// line.
		_LINE_INDEX++;
		_isBusy = false;
	}

	private void ReachedLast ()
	{
		// Player status Playing does nothing. Status None restores the graphics root, forgets the
		// saved scenario id and loads the next script.
		if ( _Status != E_STATUS.playing )
		{
			return;
		}
		
		Player.StatusType status = StoryHandler.Singleton ().Player.Status;
		switch ( status )
		{
			case Player.StatusType.Playing:
				break;
			case Player.StatusType.None:
				graphicsRoot.SetActive ( true );
				SolteDor.VCPermanentData.Delete ( "CHAT_STORY_SCENARIO_ID" );
				StartCoroutine ( LoadNext () );
				break;
		}
	}

	public bool IsFullTextShown ()
	{
		// With a 10-character text and a wait of 5, this is true once _StreamCount reaches 15.
		return ( string.IsNullOrEmpty ( _FullText ) || (( _StreamCount ) >= _FullText.Length + _StreamWait ) );
	}


	public bool ShowFullText ()
	{
		if ( string.IsNullOrEmpty ( _FullText ) )
			return true;

		// The result reflects the state before the jump. With a count of 4 and a length of 10, it
		// returns false and sets the count to 10; a count already at or past the length is left as
		// it is.
		bool result = ( ( _StreamCount ) >= _FullText.Length + _StreamWait );
		if ( _StreamCount < _FullText.Length )
			_StreamCount = _FullText.Length;
		return result;
	}

	public static void enableGraphicsRoot ()
	{
		// graphicsRoot is set only by OnShowChatBlock, which must have run first.
		graphicsRoot.SetActive ( true );
	}
}
