/*
 * Listens to Unity's log stream from Awake and acts only on exceptions. The first exception is
 * posted to the error API with scene name, message, stack trace, storage size and uid; isPopup
 * then blocks further reports until it is cleared.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;


public class ExceptionCatchController : MonoBehaviour {

	bool isPopup = false;

	void Awake() {
		Application.logMessageReceived += LogCallback;
	}

	public void LogCallback(string condition, string stackTrace, LogType type){
		if (type != LogType.Exception) {
				return;
		}
		if (!isPopup) {
			isPopup = true; // 連続diffを無視する
			StartCoroutine(ErrorCallDao.DoErrorCallPostAPI("ExceptionSceneName=" + SceneManager.GetActiveScene().name + " | " + condition + " | " + stackTrace + " | DeviceSaveMaterialSize=" + DeviceInfo.GetDeviceSaveMaterialSize(VCPlugin.GetPersistentDataPath()) + " | encrypt_uid=" + VCPermanentData.GetData(VCPermanentData.KEY.UID), ErrorCallDao.ERROR_TYPE.ERROR, 5f));
			if (condition.Contains("NullReferenceException")) {
				// Outside the three play scenes a NullReferenceException shows a popup whose
				// callback resets master data, reconnects and returns to the top scene, clearing
				// isPopup only inside that callback.
				if (SceneManager.GetActiveScene().name != SceneName.PlayScene.ToString() && SceneManager.GetActiveScene().name != SceneName.PlaySceneChatMode.ToString() && SceneManager.GetActiveScene().name != SceneName.PlaySceneNovelMode.ToString()) {
					CommonPopupManager.ShowSmallPopupMessage(Message.DataFileError, delegate {
						isPopup = false;
						MasterDao.Reset();
						HomeCommonDao.ReConnect();
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
					});
				} else {
					// リーダーでは警察モーションのため何もしない
					isPopup = false;
				}
			} else {
				isPopup = false;
			}
		}
	}
}
