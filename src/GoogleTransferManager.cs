/*
 * Wraps Google Play Games saved games to store and fetch one UTF-8 string in a single named slot,
 * through a lazily created shared instance. LoadFromCloud and SaveToCloud both configure and
 * activate the platform, authenticate, set isSaving, and open the slot with longest-playtime
 * conflict resolution. SavedGameOpened then commits or reads according to isSaving. Results return
 * through three delegate fields; only the success paths sign out.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Text;
using UnityEngine;

public class GoogleTransferManager {

	private static GoogleTransferManager _instance;

	public enum LOGIN_ERROR_STATUS {
		/// <summary>
		/// Values run from 1 to 4, so 0 matches no status.
		/// </summary>
		AUTHENTICATE_ERROR = 1,
		SAVED_DATA_EMPTY_ERROR,
		SAVED_DATA_WRITTEN_ERROR,
		SAVED_DATA_READ_ERROR
	}

	/// <summary>
	/// 保存用のファイル名です。
	/// </summary>
	private static string saveFileName = "hykoi_plus_save_data";
	/// <summary>
	/// Set after authentication and read when the open completes. Because the instance is shared,
	/// only one load or save should be in flight at a time.
	/// </summary>
	private bool isSaving;
	private string saveString = string.Empty;
	/// <summary>
	/// Invoked without null checks: ErrorStatusHandler must be set before any call, GetSavedData
	/// before a load, and CompleteSaveData before a save.
	/// </summary>
	public System.Action<LOGIN_ERROR_STATUS> ErrorStatusHandler;
	public System.Action<string> GetSavedData;
	public System.Action CompleteSaveData;

	public static GoogleTransferManager Instance {
		get {
			if (_instance == null) {
				_instance = new GoogleTransferManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// クラウドの保存データを取得する。
	/// </summary>
	public void LoadFromCloud() {

		var config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();

		PlayGamesPlatform.InitializeInstance( config );

		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate( (success) => {
			if (success) {
				this.isSaving = false;
				// The slot is opened the same way for load and save; only isSaving differs.
				PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution( saveFileName , DataSource.ReadCacheOrNetwork ,
					ConflictResolutionStrategy.UseLongestPlaytime , SavedGameOpened );
			} else {
				ErrorStatusHandler(LOGIN_ERROR_STATUS.AUTHENTICATE_ERROR);
			}
		} );
	}

	/// <summary>
	/// クラウドに保存する
	/// </summary>
	/// <param name="setString"></param>
	public void SaveToCloud( string setString ) {

		var config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();

		PlayGamesPlatform.InitializeInstance( config );

		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate( (success) => {
			if (success) {
				this.isSaving = true;
				this.saveString = setString;
				PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution( saveFileName , DataSource.ReadCacheOrNetwork ,
					ConflictResolutionStrategy.UseLongestPlaytime , SavedGameOpened );
			} else {
				ErrorStatusHandler(LOGIN_ERROR_STATUS.AUTHENTICATE_ERROR);
			}
		} );
	}

	/// <summary>
	/// 保存データのオープンが終わった時に実行される。
	/// </summary>
	/// <param name="status"></param>
	/// <param name="game"></param>
	private void SavedGameOpened( SavedGameRequestStatus status , ISavedGameMetadata game ) {

		if (status != SavedGameRequestStatus.Success) {
			// Either path reports a failed open as a read error.
			ErrorStatusHandler(LOGIN_ERROR_STATUS.SAVED_DATA_READ_ERROR);
			return;
		}

		// 保存
		if (this.isSaving) {
			// An empty or null string is rejected before anything is written.
			if (string.IsNullOrEmpty( this.saveString )) {
				ErrorStatusHandler( LOGIN_ERROR_STATUS.SAVED_DATA_EMPTY_ERROR );
				return;
			}

			// Data
			var data = Encoding.UTF8.GetBytes( this.saveString );

			// Metadata
			var metaBuilder = new SavedGameMetadataUpdate.Builder();
			// The update is built with no fields set, so only the data bytes change.
			var metaData = metaBuilder.Build();

			// GoogleDriveに各データを保存
			PlayGamesPlatform.Instance.SavedGame.CommitUpdate( game , metaData , data , SavedGameWritten );
		} else {
			// クラウドデータの取得
			PlayGamesPlatform.Instance.SavedGame.ReadBinaryData( game , SavedGameLoaded );
		}
	}

	/// <summary>
	/// ゲームの読み込みが終わった時に実行される。
	/// </summary>
	/// <param name="status"></param>
	/// <param name="data"></param>
	private void SavedGameLoaded( SavedGameRequestStatus status , byte[] data ) {
		if (status != SavedGameRequestStatus.Success) {
			ErrorStatusHandler(LOGIN_ERROR_STATUS.AUTHENTICATE_ERROR);
			return;
		}

		// A null payload and an empty string both report SAVED_DATA_EMPTY_ERROR.
		if (data == null) {
			ErrorStatusHandler(LOGIN_ERROR_STATUS.SAVED_DATA_EMPTY_ERROR);
			return;
		}

		var savedString = Encoding.UTF8.GetString( data );

		if (savedString == string.Empty) {
			ErrorStatusHandler(LOGIN_ERROR_STATUS.SAVED_DATA_EMPTY_ERROR);
			return;
		}

		// Signs out only after the string is delivered; error paths stay signed in.
		this.GetSavedData(savedString);

		// サインアウト
		this.SignOut();
	}

	/// <summary>
	/// 書き出しが成功した時に実行される
	/// </summary>
	/// <param name="status"></param>
	/// <param name="game"></param>
	private void SavedGameWritten( SavedGameRequestStatus status , ISavedGameMetadata game ) {
		if (status != SavedGameRequestStatus.Success) {
			ErrorStatusHandler(LOGIN_ERROR_STATUS.SAVED_DATA_WRITTEN_ERROR);
			return;
		}

		this.CompleteSaveData();

		// サインアウト
		this.SignOut();
	}

	/// <summary>
	/// サインアウト
	/// </summary>
	public void SignOut() {
		PlayGamesPlatform.Instance.SignOut();
	}
}
