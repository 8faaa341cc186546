/*
 * Holds the app's compile-time settings: server domains and API paths, timeouts, audio defaults,
 * and display and webview geometry. Nearly all values are const, so the compiler copies them into
 * each caller and a change takes effect only after callers are rebuilt. Three values are static
 * readonly instead; two of them are composed during type initialization, one from SRC_DOMAIN and
 * one from VCPlugin.GetPersistentDataPath(), so that plugin call runs once when the class's static
 * fields are set up rather than on each read.
 */
using UnityEngine;

namespace SolteDor
{
	/// <summary>
	/// アプリ設定
	/// </summary>
	public class VCAppConfig
	{

                /// <summary>
                /// The domains carry no trailing slash, while the path constants such as
                /// PURCHASE_API begin with one; the download roots below join SRC_DOMAIN with the
                /// format "{0}/dlc/", giving SRC_DOMAIN followed by /dlc/.
                /// </summary>
                public const string BUNDLE_ID = "com.example.game";                       // バンドルID
                public const string API_DOMAIN = "https://api.game.example";               // サーバのドメイン
                public const string SRC_DOMAIN = "https://src.game.example";           // ダウンロードサーバのドメイン
                public const string SUPPORT_DOMAIN = "https://support.game.example";   // サポートサイトドメイン

		public const bool   IS_CONNECT_PLAIN    = true;
		public const bool   IS_INTEGRATE_APPLI  = true;

		/// <summary>
		/// 8000 ms is 8 seconds; SOLTEDOR_DOWNLOAD_TIMEOUT below is a float in seconds (10.0f), so
		/// the two timeouts use different units.
		/// </summary>
		public const int 	API_TIMEOUT			= 8000;		//タイムアウト時間（ミリ秒）

                /// <summary>
                /// The string is 16 characters long, which equals one 128-bit block when each
                /// character encodes as one byte.
                /// </summary>
                public const string PERMANENT_DATA_DEFAULT_IV = "YOUR_IV_16_CHARS";             // PermanentDataのIV

                public const bool PURCHASE_PLUGIN_UI = true;    // 自社課金時に購入前の確認UIを使用するか

                public const string PURCHASE_API = "/purchase_aos_api.php";     //自社課金サーバURL

                // プラットフォームID
		public const int PLATFORM_ID	=	25;	

                // コンテンツID
		public const int CONTENT_ID	=	182;

                //----------------------------------------------
                // SOLead api URL
                //----------------------------------------------
                public const string AD_BANNER_API = "http://ads.example/lead/app/get_so_lead_link.php";

		// vguardエラーURL
		public const string VGUARD_ERROR_URL = "https://fraud.example/ps_en/bin/errorreport.php";
                
                // vguardダウンロードURL
                public static readonly string VGUARD_DOWNLOAD_URL = "https://fraud.example/ps_en/common/";
		
		// iOSエラーによるゲーム強制停止をする場合はtrueにする
		public const bool	VGUARD_IOS_ERROR_STOP_FLAG		=	false;
		// iOSエラーによるゲーム強制停止をするメッセージ
		public const string	VGUARD_IOS_ERROR_STOP_MESSAGE	=	"";
		// Androidキーストアのフィンガープリント
		public const string VGUARD_ANDROID_KEYSTORE_FINGERPRINT	=	"YOUR_KEYSTORE_FINGERPRINT";

                // ユーザー引き継ぎ
                public const string SOLTEDOR_TRANSFER_API_URL = "/user_transfer_api.php";

                // 情報初期登録
                public const string SOLTEDOR_USER_REGISTRATION_API_URL = "/user_registration_api.php";

                // デバイス情報更新
                public const string SOLTEDOR_DEVICE_INFO_UPDATE_API_URL = "/device_registration_api.php";

                // 広告識別子(adid)登録
                public const string SOLTEDOR_ADID_REGISTRATION_API_URL = "/ad_registration_api.php";

		/// <summary>
		/// ダウンロードAPI
		/// </summary>
		public const string SOLTEDOR_DOWNLOAD_API_URL = "/download_api.php";

                // ダウンロード先URLのルート
                public static readonly string SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT = string.Format("{0}/dlc/", VCAppConfig.SRC_DOMAIN);

                // ダウンロードパス＋ディレクトリ
                public static readonly string SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT = string.Format("{0}/dlc/", VCPlugin.GetPersistentDataPath());

		/// <summary>
		/// ダウンロードタイムアウト
		/// </summary>
		public const float SOLTEDOR_DOWNLOAD_TIMEOUT =	10.0f;


                //////////////////////////////////////////////////////////////////////////////
                //// Audio各種定数
                //////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 最大ボリューム
		/// </summary>
		public const float DEFAULT_VOLUME       = 1.0f;

		/// <summary>
		/// デフォルトミュート状態
		/// </summary>
		public const bool DEFAULT_MUTE          = false;

		/// <summary>
		/// フェード演出の時間（秒）
		/// </summary>
		public const float DEFAULT_FADE_TIME    = 0.2f;
	  
		/// <summary>
		/// 音の拡張子
		/// </summary>
                public const string AUDIO_CLIP_EXTENSION = ".mp3";

		/// <summary>
		/// ResourcesにあるAudioClipの格納先ディレクトリ
		/// </summary>
		public const string RESOURCES_AUDIO_CLIP_DIRECTORY = "Audio";

		/// <summary>
		/// ダウンロードしたAudioClipの格納先ディレクトリ
		/// </summary>
		public const string DOWNLOAD_AUDIO_CLIP_DIRECTORY = "Audio";

                /// <summary>
                /// クロスフェードの可不可
                /// </summary>
                public const bool USE_CROSS_FADE = true;

		/// <summary>
		/// Portrait 480 by 854: 854 / 480 is about 1.779, close to the 16:9 ratio (about 1.778)
		/// that the webview default below also uses.
		/// </summary>
		public const float DISPLAY_AREA_HEIGHT	= 854f;			// 演出描画エリア高さ
		public const float DISPLAY_AREA_WIDTH    = 480f;		// 演出描画エリア幅

                // webviewサイズ
                public const int WEBVIEW_DEFAULT_ASPECT_RATIO_W = 9;
                /// <summary>
                /// Width 9 to height 16, the portrait form of the same ratio as the display area.
                /// </summary>
                public const int WEBVIEW_DEFAULT_ASPECT_RATIO_H = 16;

                /// <summary>
                /// Small fractional values, unlike the pixel-style sizes below; top and bottom
                /// together come to 0.243, and the width has a single margin value.
                /// </summary>
                public const float WEBVIEW_DEFAULT_MARGIN_TOP = 0.122f;
                public const float WEBVIEW_DEFAULT_MARGIN_BOTTOM = 0.121f;
                public const float WEBVIEW_DEFAULT_MARGIN_WIDTH = 0.0765f;

                /// <summary>
                /// 400 by 634 fits inside the 480 by 854 display area, leaving 80 units of width
                /// and 220 of height.
                /// </summary>
                public const float WEBVIEW_DEFAULT_HEIGHT = 634f;
                public const float WEBVIEW_DEFAULT_WIDTH = 400f;

                /// <summary>
                /// 475 by 274 is wider than tall and nearly the full 480 display width.
                /// </summary>
                public const float WEBVIEW_EVENT_HEIGHT = 274f;
                public const float WEBVIEW_EVENT_WIDTH = 475f;

                /// <summary>
                /// The event view's top alignment sits 215 units from the default view's 0, in the
                /// negative direction.
                /// </summary>
                public const float WEBVIEW_DEFAULT_ALIGN_TOP = 0f;
                public const float WEBVIEW_EVENT_ALIGN_TOP = -215f;

	}

}
