/*
 * Plays a looping BGM track in a popup from the app's persistent Audio/BGM folder. LocalBgmPlay
 * builds the file path and plays at once if the file exists; otherwise it starts DownloadBgm,
 * which saves the file to that path and then plays it. Both share the option object, and a failed
 * download sets isDlError and closes the popup so playback is skipped.
 */
using UnityEngine;
using System.Collections;

public class BgmPlayPopup : MonoBehaviour {
  //--------------------------------------------------
  public enum DIRECTORY_TYPE {
    DEFAULT,
    MYROOM,
  }
  //--------------------------------------------------
  private bool isDlError = false;
  private SolteDor.VCSoundUtility.BGMOption option =
      new SolteDor.VCSoundUtility.BGMOption();
  //--------------------------------------------------
  /// <summary>
  /// 初期化処理
  /// </summary>
  void Awake() {
    transform.Find(
        "BgmPanel").GetComponent<UISprite>().spriteName = "loto_bgm_en";
  }

  //--------------------------------------------------
  /// <summary>
  /// クローズボタンを押したとき
  /// </summary>
  public void OnCloseButton() {
    // BGM停止
    SolteDor.VCSoundUtility.Stop(SolteDor.VCSoundUtility.SoundType.BGM, 0.2f);
    CommonPopupManager.ClosePopup();
  }

  //--------------------------------------------------
  /// <summary>
  /// ローカルパスからBGM再生
  /// </summary>
  /// <param name="bgmurl">Bgmurl.</param>
  /// <param name="directoryType">Directory type.</param>
  public void LocalBgmPlay(string bgmurl,
                           DIRECTORY_TYPE directoryType = DIRECTORY_TYPE.DEFAULT) {
    string bgmPath = MakeDirectoryPath(bgmurl, directoryType);
    // Playback is asked for by the relative bgmPath, while the existence check uses the full path
    // under the persistent data folder.
    string fullPath = string.Format(
        "{0}/{1}/{2}/{3}",
        SolteDor.VCPlugin.GetPersistentDataPath(),
        "Audio",
        SolteDor.VCSoundUtility.SoundType.BGM,
        bgmPath);

    if (System.IO.File.Exists(fullPath)) {
      option.isLoop = true;
      SolteDor.VCSoundUtility.Play(
          bgmPath, SolteDor.VCSoundUtility.SoundType.BGM, option);
    } else {
      StartCoroutine(DownloadBgm(bgmurl, fullPath, directoryType));
    }
  }// LocalBgmPlay()

  //--------------------------------------------------
  /// <summary>
  /// BGM取得
  /// </summary>
  /// <returns>The bgm.</returns>
  /// <param name="bgmurl">Bgmurl.</param>
  /// <param name="fullPath">File path.</param>
  public IEnumerator DownloadBgm(
      string bgmurl,
      string fullPath,
      DIRECTORY_TYPE directoryType = DIRECTORY_TYPE.DEFAULT) {
    // The remote URL uses the bare bgmurl without the MyRoom prefix; only the local path carries
    // it.
    string url = MasterDao.SRC_DOMAIN + bgmurl;
    string bgmPath = MakeDirectoryPath(bgmurl, directoryType);

    IEnumerator process = CommonWebRequest.Download(
        url, fullPath, (result) => {
          if (!result) {
            isDlError = true;
            CommonPopupManager.ClosePopup();
          }
        }, true);

    // The download enumerator is stepped by hand, one step per frame, instead of being yielded to
    // Unity.
    while (process.MoveNext()) {
      yield return null;
    }

    yield return new WaitForSeconds(0.5f);

    if (!isDlError) {
      option.isLoop = true;
      SolteDor.VCSoundUtility.Play(
          bgmPath, SolteDor.VCSoundUtility.SoundType.BGM, option);
    }
  }

  //--------------------------------------------------
  /// <summary>
  /// 再生用ディレクトリパス作成
  /// </summary>
  /// <returns>The directory path.</returns>
  /// <param name="path">Path.</param>
  /// <param name="directoryType">Directory type.</param>
  private string MakeDirectoryPath(string path, DIRECTORY_TYPE directoryType) {
    string bgmPath = path;

    if (directoryType == DIRECTORY_TYPE.MYROOM) {
      bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + path;
    }

    return bgmPath;
  }
}
