/*
 * Loads one comic page image from the title's download folder and sizes the page widget and its
 * touch area to match the image. Tap and drag events are passed to ComicController.
 */
using System.Security.Cryptography;
using UnityEngine;
using SolteDor;

/// <summary>
/// 漫画のページを表示してる
/// </summary>
public class ComicPage : MonoBehaviour
{
	[SerializeField]
	private UIWidget _rect;

	[SerializeField]
	private UITexture _Page;

	[SerializeField]
	private GameObject _PageBase;

	private Texture _loadedTexture;

	/// <summary>
	/// ComicController uses this to stack pages one below another.
	/// </summary>
	public float _Height {
		get { return _Page.height; }
	}

	void Awake()
	{
	}

	void OnDestroy()
	{
		// The texture made in Set belongs to this page and is destroyed with it.
		if (_loadedTexture != null) Destroy (_loadedTexture);
	}

	/// <summary>
	/// データ投入.
	/// </summary>
	public void Set(string pageNumber){
		string path = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int> (SessionDataKey.TITLE_ID) + "/";
		string page_path;
		// For title 12 and identifier "5" this gives root + "12/5_page.png".
		page_path = path + string.Format("{0}_page.png", pageNumber);

		_loadedTexture = FileUtility.Texture2DFromFile (page_path, 0, 0);
		_Page.mainTexture = _loadedTexture;
		// If no texture loads, the placeholder base is shown and the widget keeps its current
		// size.
		if (_Page.mainTexture == null){
			_PageBase.SetActive(true);
		}else{
			_Page.width = _Page.mainTexture.width;
			_Page.height = _Page.mainTexture.height;
		}


		// ページ下部を押せば消えるやつ
		_rect.width = _Page.width;
		// The touch area takes the final page size, whether that comes from the image or stays the
		// default.
		_rect.height = _Page.height;
	}

	#region Script Event Delegates
	
	public void onTap() {
		ComicController.Singleton ().onTap ();
	}

	#endregion
	
	public void onDragScroll() {
		ComicController.Singleton ().onDragScroll ();
	}
}
