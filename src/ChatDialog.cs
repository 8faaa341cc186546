/*
 * Lays out the chat transcript as a vertical stack of NGUI items under _ChildRoot, using the
 * shared static cursor _Y. Each Add method places its prefab at _Y and then lowers _Y by the
 * item's height. The static isSpace flag records that the last item was plain text, so the next
 * speech, cloud or stamp is pushed down a further 70 units. The *_core coroutines wrap the Add
 * methods, wait one frame and snap the scroll view to the bottom. When the scroll view stops
 * moving, OnCenterChanged is raised with ChatController.mainChatObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

public class ChatDialog : MonoBehaviour
{
	private static ChatDialog _Instance;
	private SelectChoiceHandler _OnSelectChoice;
	private List<GameObject> _ChoiceObjects;
	[SerializeField] private UIScrollView _ScrollView;
	[SerializeField] private Transform _ChildRoot;
	[SerializeField] private UIScrollBar _ScrollBar;
	[SerializeField] private GameObject _Indicator;
	[SerializeField] private GameObject _DisableMask;
	[SerializeField] private UICenterOnChild _CenterChildComp;
	[SerializeField] private UILabel _StoryTitle;
	
	public int _count = 0;
	public int _ColumMax = 23;
	private string _FullText;
	public delegate void CenterChangedHandler ( GameObject center_child );

	public event CenterChangedHandler OnCenterChanged;

	/// <summary>
	/// Finds the instance on first call and caches it for later calls.
	/// </summary>
	public static ChatDialog Singleton ()
	{
		if ( _Instance == null )
		{
			_Instance = FindObjectOfType<ChatDialog> ();
		}
		return _Instance;
	}

	void Awake ()
	{
		// Wired in Awake so that scroll stops reach onStoppedMoving from the first frame.
		_ScrollView.onStoppedMoving = new UIScrollView.OnDragNotification ( onStoppedMoving );
	}

	public void SetBackgroundImg ( string img_full_path )
	{
		// If the loaded texture is null, the default background object is switched on instead.
		_BackGroundImg.mainTexture = FileUtility.Texture2DFromFile ( img_full_path );

		if ( _BackGroundImg.mainTexture == null )
		{
			_DefaultBackground.SetActive ( true );
		}
	}

	public void SetHeaderImg ( string img_full_path )
	{
		_HeaderImg.mainTexture = FileUtility.Texture2DFromFile ( img_full_path );
		
		if ( _HeaderImg.mainTexture == null )
		{
			_DefaultHeaderImg.SetActive ( true );
		}
	}

	public void DisableScroll ()
	{
		_ScrollView.enabled = false;
	}

	public void EnableScroll ()
	{
		_ScrollView.enabled = true;
	}

	void onStoppedMoving ()
	{
		// Raises the event only when there is a subscriber and mainChatObject is set, and it
		// passes that object rather than the centered child.
		if ( OnCenterChanged != null )
		{
			if ( ChatController.mainChatObject != null )
			{
				OnCenterChanged ( ChatController.mainChatObject );
			}
		}
	}

	public void Clear ()
	{
		StartCoroutine ( Clear_Core () );
	}

	public IEnumerator AddScroll ()
	{
		_ScrollView.ResetPositionToBottom ();
		yield return null;
	}

	private IEnumerator Clear_Core ()
	{
		// Removes all items, then resets the count, _Y and the spacing flag before the scroll
		// state is reset.
		NGUITools.DestroyChildren ( _ChildRoot );
		_count = 0;
		_Y = COMMENT_INIT_Y;
		isSpace = false;
		yield return null;
		
		// Over two frames the scrollbar goes to 1 and then to 0, after which the panel clip offset
		// and the view position return to zero.
		_ScrollBar.value = 1;
		yield return null;
		_ScrollBar.Set ( 0 , true );
		
		GameObject obj = _ScrollView.gameObject;
		
		obj.GetComponent<UIPanel> ().clipOffset = new Vector2 ( 0 , 0 );
		_ScrollView.transform.localPosition = new Vector3 ( 0 , 0 , 0 );
	}

	public UITexture _BackGroundImg;
	public GameObject _DefaultBackground;
	public UITexture _HeaderImg;
	public GameObject _DefaultHeaderImg;

	public GameObject AddText ( Line line_data , string msg )
	{
		GameObject line = (GameObject)Instantiate ( Resources.Load<GameObject> ( "Prefabs/Scene/ChatPlay/ChatNormal" ) );
		line.transform.parent = _ChildRoot;
		
		ChatNormalLine ChatText = line.GetComponent<ChatNormalLine> ();
		ChatScrollItem ScrollItem = line.GetComponent<ChatScrollItem> ();
		ChatText.Set ( msg );
		ScrollItem.Set ( line_data );
		// With _Y at -60 and a text height of 100, the item sits at -60 and _Y becomes -160.
		line.transform.localPosition = new Vector3 ( 0 , _Y , 0 );
		line.transform.localScale = Vector3.one;
		// Marks that the next speech, cloud or stamp needs a 70-unit gap. For example, _Y goes
		// from -160 to -230 before that item is placed.
		isSpace = true;
		_Y -= ChatText._Height;
		return line;
	}

	public IEnumerator AddText_core ( Line line_data , string msg )
	{
		GameObject line = AddText ( line_data, msg);
		if ( line != null )
		{
			// Waits one frame after adding, then scrolls to the bottom.
			yield return null;
			yield return StartCoroutine ( AddScroll () );
		}
	}

	public GameObject AddCloud ( Line line_data , string msg )
	{
		if ( isSpace == true )
		{
			_Y -= 70;
		}
		
		GameObject cloud = (GameObject)Instantiate ( Resources.Load<GameObject> ( "Prefabs/Scene/ChatPlay/ChatCloud" ) );
		cloud.transform.parent = _ChildRoot;
		
		ChatCloud ch_cloud = cloud.GetComponent<ChatCloud> ();
		ChatScrollItem ScrollItem = cloud.GetComponent<ChatScrollItem> ();
		
		ch_cloud.Set ( msg );
		ScrollItem.Set ( line_data );
		cloud.transform.localPosition = new Vector3 ( 0 , _Y , 0 );
		cloud.transform.localScale = Vector3.one;
		
		isSpace = false;
		
		_Y -= ch_cloud._Height;
		
		return cloud;
	}

	public IEnumerator AddCloud_core ( Line line_data , string msg )
	{
		GameObject line = AddCloud ( line_data , msg );
		if ( line != null )
		{
			yield return null;
			yield return StartCoroutine ( AddScroll () );
		}
	}

	public GameObject AddStamp ( string speaker , string imageFileName )
	{
		if ( isSpace == true )
		{
			_Y -= 70;
		}
		
		GameObject stamp = (GameObject)Instantiate ( Resources.Load<GameObject> ( "Prefabs/Scene/ChatPlay/ChatStamp" ) );
		stamp.transform.parent = _ChildRoot;
		
		ChatStamp ch_stamp = stamp.GetComponent<ChatStamp> ();
		
		// A speaker equal to UserDao.FirstName passes true; anyone else passes false.
		if ( speaker == UserDao.FirstName )
		{
			ch_stamp.Set ( speaker , imageFileName , true );
		} else
		{
			ch_stamp.Set ( speaker , imageFileName , false );
		}
		
		
		stamp.transform.localPosition = new Vector3 ( 0 , _Y , 0 );
		stamp.transform.localScale = Vector3.one;
		
		isSpace = false;
		
		_Y -= ch_stamp._Height;
		
		return stamp;
	
	}

	public static bool _isPreSpeech = false;

	public static bool _isPreCloud = false;

	public static bool isSpace = false;

	public IEnumerator AddStamp_core ( string speaker , string imageFileName )
	{
		GameObject line = AddStamp ( speaker , imageFileName );
		yield return null;
		yield return StartCoroutine ( AddScroll () );
	}


	private ArticleImage[] _Images;

	public GameObject AddSpeech ( Line line_data , string msg , List<string> images )
	{
		if ( isSpace == true )
		{
			_Y -= 70;
		}
		
		GameObject speech = (GameObject)Instantiate ( Resources.Load<GameObject> ( "Prefabs/Scene/ChatPlay/ChatSerifu" ) );
		speech.transform.parent = _ChildRoot;
		
		ChatFukidashi ch_speech = speech.GetComponent<ChatFukidashi> ();
		ChatScrollItem ScrollItem = speech.GetComponent<ChatScrollItem> ();
		speech.transform.localPosition = new Vector3 ( 0 , _Y , 0 );
		speech.transform.localScale = Vector3.one;
		
		string iconURL_1 = string.Empty;
		string iconURL_2 = string.Empty;
		string stand_img_url = string.Empty;
		
		// The same speaker test as for stamps picks the true or false form. Both branches pass
		// empty icon and stand image strings.
		if ( line_data.articleText.Speaker == UserDao.FirstName )
		{
			ch_speech.Set ( line_data.articleText.Speaker , line_data.articleText.Message , iconURL_2 , stand_img_url , true );
		} else
		{
			ch_speech.Set ( line_data.articleText.Speaker , line_data.articleText.Message , iconURL_1 , stand_img_url , false );
		}
		
		ScrollItem.Set ( line_data );
		
		isSpace = false;
		
		_Y -= ch_speech._Height;

		return speech;
	}

	public IEnumerator AddSpeech_core ( Line line_data , string msg , List<string> images )
	{
		GameObject line = AddSpeech ( line_data , msg , images );
		if ( line != null )
		{
			yield return null;
			yield return StartCoroutine ( AddScroll () );
		}
	}

	public void AddEmpty ()
	{
		// Adds a 50-unit gap without creating an object.
		_Y -= 50;
	}

	/// <summary>
	/// The caller supplies the height that _Y is lowered by after placing the object.
	/// </summary>
	public void AddChild ( GameObject obj , float height )
	{
		obj.transform.parent = _ChildRoot;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3 ( 0 , _Y , 0 );
		_Y -= height;
	}

	public void SetTitle ( string title )
	{
		_StoryTitle.text = title;
	}

	/// <summary>
	/// Returns the last child in sibling order, or null when there are none. ChatController
	/// compares it with the centered item.
	/// </summary>
	public GameObject GetEndOfChild ()
	{
		if ( _ChildRoot.childCount == 0 )
		{
			return null;
		}
		
		Transform child = _ChildRoot.GetChild ( _ChildRoot.childCount - 1 );
		
		return child.gameObject;
	}

	public const int COMMENT_INIT_Y = -60;

	/// <summary>
	/// Static and shared, it starts at -60, decreases as items are added and returns to -60 on Clear.
	/// </summary>
	public static float _Y = COMMENT_INIT_Y;
}
