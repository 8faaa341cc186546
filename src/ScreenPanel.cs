/*
 * Builds, in Awake, an NGUI overlay used to cover the screen during transitions: a panel holding a
 * white full-screen texture, a grey tiled dot layer, an optional loading icon and a large box
 * collider that swallows clicks. Widget sizes and the panel's soft-clip region depend on
 * orientation and on the current and next scene read from SessionData. FadeIn and FadeOut are
 * coroutines that retarget one TweenAlpha on the Screen object, starting from the texture's
 * current alpha, and wait until the tween time has passed. FadeOut turns click blocking on at
 * once; FadeIn turns it off halfway through.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class ScreenPanel : MonoBehaviour {
	//フェードイン・アウト用の白いパネル。クリックをブロックする為もあり

	private TweenAlpha mTweenAlpha;
	/// <summary>
	/// Its alpha is the starting point of each fade, so a fade started mid-tween continues from the
	/// visible level instead of jumping.
	/// </summary>
	private UITexture mScreenTexture;
	private UITexture mScreenTextureDot;
	/// <summary>
	/// Assigned only when the active scene is TopScene; in other scenes it stays null.
	/// </summary>
	private UITexture mLoadTexture;
	/// <summary>
	/// Enabled while the screen is opaque or fading in, so clicks can't reach UI beneath.
	/// </summary>
	private BoxCollider mScreenCollider;

	void Awake(){
		//オブジェクトを作る。シーン遷移をまたいで使う事も考慮して、常駐的に作っておく
		name = "ScreenPanel";
		gameObject.layer = LayerMask.NameToLayer("UI"); //明示的に設定しないと稀に設定されていない場合がある
		if (null != Camera.main) {
			// Parenting to the main camera, or to the UIRoot when there is none, places the
			// overlay under the UI hierarchy with a zero offset.
			transform.parent = Camera.main.transform;
		} else { //カメラが無い場合、UIRootに付ける
			transform.parent = UnityEngine.Object.FindObjectOfType<UIRoot>().transform;
		}
		transform.localPosition = Vector3.zero;
		transform.localScale = new Vector3(1f, 1f, 1f);
		UIPanel panel = gameObject.AddComponent<UIPanel>();
		// A high panel depth draws this overlay above panels with lower depths.
		panel.depth = 405;
		
		GameObject screen = new GameObject("Screen");
		screen.transform.parent = transform;
		screen.transform.localPosition = new Vector3(0, 6, 0);
		screen.transform.localScale = new Vector3(1f, 1f, 1f);
		Texture tex = Resources.Load("Common/common_plain_slice") as Texture;
		
		mScreenTexture = screen.AddComponent<UITexture>();
		mScreenTexture.width = 1000;
		mScreenTexture.height = 1000;
		mScreenTexture.mainTexture = tex;
		mScreenTexture.color = Color.white;
		mScreenTexture.depth = 2;

		//Loadアイコン
		if (SceneManager.GetActiveScene().name == SceneName.TopScene.ToString()) {
			GameObject load = new GameObject("LoadTexture");
			load.transform.parent = screen.transform;
			load.transform.localPosition = new Vector3(170, -390, 0);
			load.transform.localScale = new Vector3(1f, 1f, 1f);
			Texture loadtex = Resources.Load("Common/loading_img") as Texture;
			mLoadTexture = load.AddComponent<UITexture>();
			mLoadTexture.width = 110;
			mLoadTexture.height = 23;
			mLoadTexture.mainTexture = loadtex;
			mLoadTexture.depth = 3;
		}

		GameObject screenDot = new GameObject("Dot");
		screenDot.transform.parent = screen.transform;
		screenDot.transform.localPosition = new Vector3(0, 6, 0);
		screenDot.transform.localScale = new Vector3(1f, 1f, 1f);
		Texture dotTex = Resources.Load("Common/dot_tile") as Texture;

		mScreenTextureDot = screenDot.AddComponent<UITexture>();
		mScreenTextureDot.width = 1000;
		mScreenTextureDot.height = 1000;
		mScreenTextureDot.mainTexture = dotTex;
		mScreenTextureDot.type = UIBasicSprite.Type.Tiled;
		mScreenTextureDot.color = ColorsUtility.GetColor("#A0A0A0FF");
		mScreenTextureDot.depth = 3;
		
		if (SetResolution.IsScreenPortrait()) {
			// Portrait sizing by scene: moving from Opening to Home uses 480x865, staying in
			// Opening uses 1000x1000, and every other case uses 480x721; both the white and the
			// dot layers get the same size.
			if (SessionData.Get<SceneName>(SessionDataKey.NEXT_SCENE_NAME) == SceneName.HomeScene //遷移先がホームの場合
			    && SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME) == SceneName.OpeningScene //オープニングシーンの場合
			    ) {
				mScreenTexture.height = 865;
				mScreenTexture.width = 480;
				mScreenTextureDot.height = 865;
				mScreenTextureDot.width = 480;
			} else if (SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME) == SceneName.OpeningScene) {
				mScreenTexture.width = 1000;
				mScreenTexture.height = 1000;
				mScreenTextureDot.width = 1000;
				mScreenTextureDot.height = 1000;
			} else {
				mScreenTexture.height = 721;
				mScreenTexture.width = 480;
				mScreenTextureDot.height = 721;
				mScreenTextureDot.width = 480;
			}

			// The lookup relies on the name set at the start of Awake.
			UIPanel panelExt = GameObject.Find("ScreenPanel").GetComponent<UIPanel>();
			panelExt.clipping = UIDrawCall.Clipping.SoftClip;
			panelExt.baseClipRegion = new Vector4(0,0,650,870);
		} else {
			//ランドスケープの設定
			screen.transform.localPosition = new Vector3(0, 0, 0);
			UIPanel panelExt = GameObject.Find("ScreenPanel").GetComponent<UIPanel>();
			panelExt.clipping = UIDrawCall.Clipping.SoftClip;
			panelExt.baseClipRegion = new Vector4(0,0,860,650);
		}

		mTweenAlpha = screen.AddComponent<TweenAlpha>();
		mTweenAlpha.style = UITweener.Style.Once;
		mTweenAlpha.animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		mScreenCollider = screen.AddComponent<BoxCollider>();
		mScreenCollider.size = new Vector3(1000f, 1000f); //クリックブロック、かなり大きめにとっておく。
		
		//子の全てのオブジェクトのレイヤーを変更。
		Transform ts = GetComponentInChildren<Transform>( true ); //自分自身を含む
		ChangeLayersRecursively( ts, "UI" );
		
	} //>> Awake()

	//メソッド

	public IEnumerator FadeIn() {
		float time = 0.5f;
		mTweenAlpha.from = mScreenTexture.alpha;
		mTweenAlpha.to = 0;
		mTweenAlpha.duration = time;

		mTweenAlpha.ResetToBeginning();
		mTweenAlpha.PlayForward();


		//待機
		float nowTime = Time.time;
		float finTime = nowTime + time;
		// With time 0.5, clicks unblock after 0.25 seconds while the fade runs to 0.5.
		float colliderOffTime = nowTime + time/2f;
		// The wait polls Time.time once per frame rather than waiting for the tween to report
		// completion.
		while (nowTime < finTime) {
			yield return null;
			nowTime = Time.time;

			if (colliderOffTime < nowTime) {
				mScreenCollider.enabled = false; //クリックブロックを消す
			}
		} //>> while
	}

	public IEnumerator FadeOut() {
		float time = 0.15f;
		mTweenAlpha.from = mScreenTexture.alpha;
		mTweenAlpha.to = 1;
		mTweenAlpha.duration = time;

		mTweenAlpha.ResetToBeginning();
		mTweenAlpha.PlayForward();
		// Blocking clicks before the fade finishes stops input from landing on the scene being
		// covered.
		mScreenCollider.enabled = true; //クリックブロックを有効化

		float nowTime = Time.time;
		float finTime = Time.time + time;
		while (nowTime < finTime) {
			yield return null;
			nowTime = Time.time;
		} //>> while

	}

	//以下は汎用処理

	//レイヤーを再帰的に設定
	private void ChangeLayersRecursively( Transform ts, string name ) {
		// Enumerating a Transform yields its direct children only; the recursion reaches deeper
		// levels.
		foreach( Transform t in ts ) {
			t.gameObject.layer = LayerMask.NameToLayer( name );
			ChangeLayersRecursively( t, name );
		}
	} //>> ChangeLayersRecursively()
	
}
