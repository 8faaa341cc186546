/*
 * Builds a loading overlay for NGUI in code and keeps it hidden until Visible is called. Awake
 * chooses a title and a character image once, and stores both in MasterDao statics so later panels
 * reuse the same pair. It then builds a spinning icon and the character icon under a UIPanel, and
 * adds a large collider. Visible moves the whole hierarchy to the Popup or UI layer, depending on
 * whether a PopupCamera exists. Visible must be called after Awake, because it reads the UIPanel
 * that Awake adds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

public class LoadingPanel : MonoBehaviour 
{
    Texture tibitexture;
    string imgPath;
    /// <summary>
    /// Candidate titles for the random pick. Each entry must also be a key in iconTitleDic, or the
    /// lookup in Awake throws.
    /// </summary>
    List<string> iconTitleNameList = new List<string> { "2ldk", "hoshi", "htkoi", "scndl", "sp2", "suite", "tokso" };
    /// <summary>
    /// Number of character images for each title. The pick in Awake draws from 1 to this count
    /// inclusive.
    /// </summary>
    Dictionary<string, int> iconTitleDic = new Dictionary<string, int>() 
    {
        {"2ldk", 9},
        {"hoshi", 12},
        {"htkoi", 7},
        {"scndl", 6},
        {"sp2", 6},
        {"suite", 5},
        {"tokso", 9},
    };

	void Awake()
	{
		if (MasterDao.loadingIconName == null)
        {
            // Random.Range with ints excludes the upper bound, so this yields 0 to 6 for the seven
            // names.
            int rand = Random.Range(0, iconTitleNameList.Count);
            MasterDao.loadingIconName = iconTitleNameList[rand];
        }

        name = "LoadingPanel";
        gameObject.layer = LayerMask.NameToLayer("UI");

        // 親をカメラに設定(カメラの移動にパネルを追従させる)
        if (null != Camera.main)
            transform.parent = Camera.main.transform;
        else
            transform.parent = FindObjectOfType<UIRoot>().transform;

        // 初期座標はローカルで0
        transform.localPosition = Vector3.zero;

        // 初期サイズは1(変更不可)
        transform.localScale = new Vector3(1, 1, 1);

        // Panel設定
        UIPanel panel = gameObject.AddComponent<UIPanel>();
        panel.depth = 501;

        // loadingアイコン生成
        GameObject loading = new GameObject("Icon");
        loading.transform.parent = transform;
        loading.transform.localPosition = Vector3.zero;
        loading.transform.localScale = new Vector3(1, 1, 1);
        Texture tex = Resources.Load("Common/loading") as Texture;
        UITexture img = loading.AddComponent<UITexture>();
        img.width = 80;
        img.height = 80;
        img.mainTexture = tex;
        TweenRotation rot = loading.AddComponent<TweenRotation>();
        // Rotates from 360 down to 0 degrees, one turn every 4 seconds, repeating.
        rot.from.z = 360;
        rot.to.z = 0;
        rot.duration = 4;
        rot.style = UITweener.Style.Loop;
		
		// tibiアイコン生成
        GameObject tibiLoadingIcon = new GameObject("Icon_tibi");
        tibiLoadingIcon.transform.parent = transform;
        tibiLoadingIcon.transform.localPosition = Vector3.zero;
        tibiLoadingIcon.transform.localScale = new Vector3(1, 1, 1);

        // A value of 0 means no image has been chosen yet. For example, "hoshi" maps to 12, so
        // Random.Range(1, 13) gives 1 to 12.
        if (MasterDao.tibiIconNum == 0)
        {
            MasterDao.tibiIconNum = Random.Range(1, iconTitleDic[MasterDao.loadingIconName]+1);
        }
        // The number is appended after "loading_0", so 3 gives "loading_03" and 12 gives
        // "loading_012".
        imgPath = "Common/tibi_chara/" + MasterDao.loadingIconName + "/loading_0" + MasterDao.tibiIconNum;

        tibitexture = Resources.Load(imgPath) as Texture;
        UITexture tibiimg = tibiLoadingIcon.AddComponent<UITexture>();
        tibiimg.width = 50;
        tibiimg.height = 50;
        tibiimg.mainTexture = tibitexture;

        // Play,ChatMode,NovelMode時をだけ、通常のローディングマークにする
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneName.PlayScene.ToString()
            || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneName.PlaySceneChatMode.ToString()
            || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneName.PlaySceneNovelMode.ToString())
        {
            // This reuses the same UITexture and tween, so the play scenes get a smaller 50x50
            // icon that spins once per second instead of every 4 seconds.
            tex = Resources.Load("Common/loading_icon") as Texture;
            img.width = 50;
            img.height = 50;
            img.mainTexture = tex;

            rot.duration = 1;

            tibiLoadingIcon.SetActive(false);
        }

		// Loading間
		BoxCollider col = gameObject.AddComponent<BoxCollider>();
		// A 1000x1000 collider on the panel takes touches meant for widgets underneath while the
		// overlay is shown.
		col.size = new Vector3(1000f,1000f);

        // Loading見えないように再設定
        Invisibul();
	}

	void OnDestroy()
	{
		// Reports this panel's destruction back to CommonWebRequest.
		CommonWebRequest.DestryLoadingPanel();
	}

	/// <summary>
	/// Moves the overlay onto the Popup layer at panelDepth when a PopupCamera exists, so it draws
	/// above popups. Otherwise it returns to the UI layer at depth 501, as set in Awake.
	/// </summary>
	public void Visible( int panelDepth = 700 )
	{
		// Popup上にLoadingCameraが表示されるか
		if (GameObject.Find("PopupCamera") != null)
        {
			// Popupレイヤー、Depth変更
			gameObject.layer = LayerMask.NameToLayer("Popup");
			gameObject.GetComponent<UIPanel>().depth = panelDepth;

			// Popupレイヤーに変更
			Transform ts = GetComponentInChildren<Transform>(true);
			// GetComponentInChildren<Transform> returns this object's own transform first. The
			// recursion therefore covers every descendant, and the root's layer is set just above.
			ChangeLayersRecursively(ts, "Popup");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("UI");
            gameObject.GetComponent<UIPanel>().depth = 501;

            Transform ts = GetComponentInChildren<Transform>(true);
            ChangeLayersRecursively(ts, "UI");
        }
        
		// 表示
		if (!gameObject.activeSelf)
        {
			gameObject.SetActive(true);
        }
	}

	public void Invisibul()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets the layer depth-first on every descendant of t, but not on t itself.
	/// </summary>
	void ChangeLayersRecursively( Transform t, string name )
	{
		foreach (Transform n in t)
		{
			n.gameObject.layer = LayerMask.NameToLayer(name);
			ChangeLayersRecursively(n, name);
		}
	}
}
