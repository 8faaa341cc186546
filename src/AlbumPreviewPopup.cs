/*
 * Shows one picture at a time from a list of URLs in a popup. Next and previous wrap around the
 * list, and the save button downloads the current picture into the local still folder. The shared
 * downloadUrl decides which picture is shown, which one is saved, and whether voice mode applies.
 * When the current URL matches an entry passed to SetTouchVoiceBaseData, the popup swaps to the
 * voice thumbnail and hides the save button. It then wires the grid buttons to fetch a cached or
 * downloaded clip and play it with a comment. SetThumnailTexture must run before
 * SetTouchVoiceBaseData, because CheckThumnailType uses the thumnail it assigns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SolteDor;
using SolteDor.Core;

#pragma warning disable 0618

/// <summary>
/// ギャラリーモーダル関連の処理
/// </summary>
public class AlbumPreviewPopup : MonoBehaviour
{
    private const string VoltageFolder = "vendorhouse";
    private const string PortalFolder = "Love 365";
    /// <summary>
    /// Used as the subfolder name of the local voice cache and as the name of the voice GameObject.
    /// </summary>
    private const string RESOURCE_DIR = "TouchVoice";
    private const float DEFAULT_VOLUME = 0.5f;
    /// <summary>
    /// PlayerPrefs key for the voice volume; DEFAULT_VOLUME is used when the key is unset.
    /// </summary>
    private const string voiceVolumeKey = "voice_volume";

    /// <summary>
    /// Static, so every popup instance shares one voice object. It is kept across scene loads until
    /// VoiceEnd destroys it, and Unity's null check then treats it as null again.
    /// </summary>
    public static GameObject voiceObj;
    public static AudioSource audioSource;

    /// <summary>
    /// Grid of touch-voice buttons, made active only in voice mode.
    /// </summary>
    private Transform voiceGrid;

    // 連打防止
    private bool isRoll = false;

    // スチル保存コントローラ
    StillSaveController controller;

    // テクスチャアニメーション
    private TweenAlpha textureAnimation;

    // ボイス付きスチル用テクスチャアニメーション
    private TweenAlpha voiceTextureAnimation;

    // サムネイルURL取得用リスト
    private List<string> textureUrlList;

    // サムネイルURL取得用インデックス
    private int currentId;

    /// <summary>
    /// Ordinary thumbnail transform, assigned in SetThumnailTexture and toggled by
    /// CheckThumnailType.
    /// </summary>
    private Transform thumnail;

    // テクスチャ表示用オブジェクト
    private UITexture storyTexture;

    // ダウンロードURL取得用
    private string downloadUrl = string.Empty;

    /// <summary>
    /// Voice-mode thumbnail transform, assigned only in SetTouchVoiceBaseData, so it stays null for
    /// popups without voice data.
    /// </summary>
    private Transform touchVoicethumnail;

    // ボイス付きサムネイル用テクスチャ表示オブジェクト
    private UITexture touchVoicestoryTexture;

    // ギャラリーリストから来ているか確認用
    private List<TouchVoiceListData> touchVoiceList;

    /// <summary>
    /// 保存ボタン
    /// </summary>
    public void OnSaveButton()
    {
        // isRoll stays true until MessagePopup runs from the download callback, so repeated taps
        // are ignored while a save is pending.
        if (isRoll == true) return;
        isRoll = true;

        DownloadResource();
    }

    private void Start()
    {
        controller = gameObject.AddComponent<StillSaveController>();
        transform.Find("PopupBackGround/SaveButton/Label").GetComponent<UILabel>().text = Message.SaveAlbumImage;
        SetTextureAnimation();
    }

    /// <summary>
    /// テクスチャアニメーションの設定
    /// </summary>
    private void SetTextureAnimation()
    {
        textureAnimation = null;
        // Both tweens start disabled with alpha going 0 to 1 over 0.3 s after a 0.3 s delay, and
        // they play only when the Play methods re-enable them.
        transform.Find("PopupBackGround/ThumbnailTexture").gameObject.AddComponent<TweenAlpha>();
        textureAnimation = transform.Find("PopupBackGround/ThumbnailTexture").GetComponent<TweenAlpha>();
        textureAnimation.enabled = false;

        textureAnimation.from = 0f;
        textureAnimation.to = 1f;
        textureAnimation.style = UITweener.Style.Once;
        textureAnimation.duration = 0.3f;
        textureAnimation.delay = 0.3f;
    
        voiceTextureAnimation = null;
        transform.Find("PopupBackGround/TouchVoiceThumbnailTexture").gameObject.AddComponent<TweenAlpha>();
        voiceTextureAnimation = transform.Find("PopupBackGround/TouchVoiceThumbnailTexture").GetComponent<TweenAlpha>();
        voiceTextureAnimation.enabled = false;

        voiceTextureAnimation.from = 0f;
        voiceTextureAnimation.to = 1f;
        voiceTextureAnimation.style = UITweener.Style.Once;
        voiceTextureAnimation.duration = 0.3f;
        voiceTextureAnimation.delay = 0.3f;
    }

    /// <summary>
    /// Closeボタン
    /// </summary>
    public void OnCloseButton()
    {
        // ボイスが再生されていたら再生を解除
        if (voiceObj != null)
        {
            VoiceEnd(voiceObj, 0f);
        }

        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// サムネイルアニメーション再生
    /// </summary>
    public void PlayThumnailAnimation()
    {
        if (textureAnimation != null)
        {
            // ResetToBeginning rewinds to alpha 0 so every picture change fades in again instead
            // of staying at the finished state.
            textureAnimation.ResetToBeginning();
            textureAnimation.enabled = true;
        }
    }

    /// <summary>
    /// サムネイルアニメーション再生
    /// </summary>
    public void PlayTouchVoiceAnimation()
    {
        if (voiceTextureAnimation != null)
        {
            voiceTextureAnimation.ResetToBeginning();
            voiceTextureAnimation.enabled = true;
        }
    }

    /// <summary>
    /// サムネイルテクスチャ指定
    /// </summary>
    /// <param name="textureUrl">テクスチャーのURL</param>
    /// <param name="previewList">ストーリーギャラリーリスト</param>
    public void SetThumnailTexture(string textureUrl, List<string> previewList)
    {
        // A fresh picture clears the guard. If textureUrl is not in previewList, currentId is -1,
        // and the first Next shows index 0.
        isRoll = false;
        downloadUrl = textureUrl;
        this.currentId = previewList.IndexOf(this.downloadUrl);
        // The list is copied, so later changes to the caller's list do not change navigation.
        textureUrlList = new List<string>(previewList);

        thumnail = transform.Find("PopupBackGround/ThumbnailTexture");
        storyTexture = thumnail.GetComponent<UITexture>();
        StartCoroutine(CommonWebRequest.Texture(
            textureUrl,
            delegate(Texture2D texture) { 
                // Both textures get the same image, so switching to voice mode needs no second
                // download.
                storyTexture.mainTexture = texture;
                if (touchVoicestoryTexture != null)
                    touchVoicestoryTexture.mainTexture = texture;
            }
        ));
    }

    /// <summary>
    /// サムネイルダウンロード
    /// </summary>
    private void DownloadResource()
    {
        DateTime formerDT = DateTime.Now;
        // A timestamp prefix keeps repeated saves of the same file apart. For example, a URL
        // ending in a.png saves as LocalDir/<14 digits>_a.png.
        string nowTime = formerDT.ToString("yyyyMMddHHmmss");
        string fileName = Path.GetFileName(downloadUrl);
        string path = new ResourceStill().LocalDir + "/" + nowTime + "_" + fileName; 

        StartCoroutine(CommonWebRequest.Download(
            downloadUrl,
            path,
            delegate(bool info)
            {
                if (info)
                {
                    // The file is registered with the media scanner only after a successful
                    // download.
                    new ResourceStill().MediaScan(path);
                    MessagePopup(true);
                }
                else
                    MessagePopup(false);
            },
            true));
    }

    /// <summary>
    /// 次のストーリーImage表示
    /// </summary>
    public void OnTapNextAlbum()
    {
        if (isRoll == true) return;
        isRoll = true;

        // Wraps forward. With 3 URLs and currentId 2, the index becomes 3, which is greater than
        // 2, so it wraps to 0.
        currentId = currentId + 1;
        if (currentId > textureUrlList.Count - 1)
            currentId = 0;

        this.downloadUrl = textureUrlList[currentId];

        // The texture arrives later, but CheckThumnailType runs at once on the new downloadUrl, so
        // mode and buttons switch before the image changes.
        StartCoroutine(CommonWebRequest.Texture(
            downloadUrl,
            delegate(Texture2D texture)
            {
                storyTexture.mainTexture = texture;
                if (touchVoicestoryTexture != null)
                    touchVoicestoryTexture.mainTexture = texture;
            }
        ));

        CheckThumnailType();

        // The guard is cleared right away, so it only blocks navigation while a save from
        // OnSaveButton is still pending.
        isRoll = false;
    }

    /// <summary>
    /// 前のストーリーImage表示
    /// </summary>
    public void OnTapPrevAlbum()
    {
        if (isRoll == true) return;
        isRoll = true;

        // Wraps backward. With 3 URLs and currentId 0, the index becomes -1 and is set to 2.
        currentId = currentId - 1;
        if (currentId == -1)
            currentId = textureUrlList.Count - 1;

        this.downloadUrl = textureUrlList[currentId];

        StartCoroutine(CommonWebRequest.Texture(
            downloadUrl,
            delegate(Texture2D texture)
            {
                storyTexture.mainTexture = texture;
                if (touchVoicestoryTexture != null)
                    touchVoicestoryTexture.mainTexture = texture;
            }
        ));

        CheckThumnailType();

        isRoll = false;
    }

    /// <summary>
    /// スチル保存
    /// </summary>
    private void StillSave()
    {
        // Sends the current picture to the controller, which reports through the same MessagePopup
        // path that clears isRoll.
        controller.StillUrl = this.downloadUrl;

        controller.Callback = delegate(bool result) {
            if (result)
            {
                MessagePopup(true);
            }
            else
            {
                MessagePopup(false);
            }
        };
        controller.OnSaveButton();
    }

    /// <summary>
    /// 保存成功メッセージ表示
    /// </summary>
    private void MessagePopup(bool isSuccess)
    {
        if (isSuccess)
            CommonPopupManager.ShowSmallPopupMessage(Message.SavedMessage);
        else
            CommonPopupManager.ShowSmallPopupMessage(Message.SaveFailedMessage);
        // This is the only place the save guard is released after a download.
        isRoll = false;
    }

    /// <summary>
    /// ギャラリーリストから来たTouchVoiceデータをセット
    /// </summary>
    public void SetTouchVoiceBaseData(List<TouchVoiceListData> list)
    {
        touchVoicethumnail = transform.Find("PopupBackGround/TouchVoiceThumbnailTexture");
        touchVoicestoryTexture = touchVoicethumnail.GetComponent<UITexture>();
        // The voice list is copied, and each entry is matched to a picture by comparing its
        // DownloadUrl with the current downloadUrl.
        touchVoiceList = new List<TouchVoiceListData>(list);
        voiceGrid = transform.Find("PopupBackGround/TouchVoiceGrid");
        CheckThumnailType();
    }

    /// <summary>
    /// ボイスサムネかどうか確認
    /// </summary>
    public void CheckThumnailType()
    {
        // Popups without voice data keep the ordinary thumbnail and never animate it through this
        // path.
        if (touchVoiceList == null) return;

        // ボイスが再生されていたら再生を解除
        if (voiceObj != null)
        {
            VoiceEnd(voiceObj, 0f);
        }

        var saveButton = transform.Find("PopupBackGround/SaveButton").gameObject;
        // FindIndex returns -1 when no voice entry owns the current URL, which selects the
        // ordinary picture mode.
        var touchVoiceData = touchVoiceList.FindIndex(x => x.DownloadUrl == downloadUrl);

        if (touchVoiceData != -1)
        {
            PlayTouchVoiceAnimation();
            thumnail.gameObject.SetActive(false);
            touchVoicethumnail.gameObject.SetActive(true);
            saveButton.SetActive(false);
            voiceGrid.gameObject.SetActive(true);
            // Only the matched entry's voices are bound to the grid buttons.
            SetTouchVoiceInfoDto(touchVoiceList[touchVoiceData].VoiceList);
        } 
        else
        {
            PlayThumnailAnimation();
            thumnail.gameObject.SetActive(true);
            touchVoicethumnail.gameObject.SetActive(false);
            saveButton.SetActive(true);
            voiceGrid.gameObject.SetActive(false); 
        }
    }

    /// <summary>
    /// ボイスが終わるまで待機
    /// </summary>
    public void VoiceEnd(GameObject voiceObj, float waitTime)
    {
        // Hides the comment and destroys the voice object, which also stops its audio, after
        // waitTime seconds. Both callers pass 0.
        Invoke("CommentBgDisable", waitTime);
        UnityEngine.Object.Destroy(voiceObj, waitTime);
    }

    /// <summary>
    /// TouchVoiceサムネイルのリストセット
    /// </summary>
    public void SetTouchVoiceInfoDto(IList<TouchVoiceInfoDto> touchVoiceInfoList)
    {
        // The true argument includes inactive buttons, so handlers left over from a previous
        // picture are cleared even on hidden buttons.
        foreach (UIEventTrigger trigger in transform.Find("PopupBackGround/TouchVoiceGrid").GetComponentsInChildren<UIEventTrigger>(true))
        {
            trigger.onClick.Clear();
        }
        foreach (TouchVoiceInfoDto touchVoice in touchVoiceInfoList)
        {
            // The handler is bound by method name. parameters[0] and [1] fill OnTouchVoiceButton's
            // voiceFileName and displayComment in that order.
            EventDelegate eventDelegate = new EventDelegate(this, "OnTouchVoiceButton");

            eventDelegate.parameters[0].value = touchVoice.VoiceFileName;
            eventDelegate.parameters[1].value = touchVoice.DisplayComment;

            // Each button is chosen by the entry's TouchPosition. For example, TouchPosition 2
            // binds TouchVoiceButton2, and buttons with no matching entry get no handler.
            var obj = transform.Find(string.Format("PopupBackGround/TouchVoiceGrid/TouchVoiceButton{0}", touchVoice.TouchPosition)).gameObject;
            var eventTrigger = obj.GetComponent<UIEventTrigger>();
            // The grid buttons' handlers are cleared above, so each button holds only this
            // picture's voice.
            eventTrigger.onClick.Add(eventDelegate);
        }
    }

    /// <summary>
    /// TouchVoiceサムネイルボタン
    /// </summary>
    public void OnTouchVoiceButton(string voiceFileName, string displayComment)
    {
        // The clip is fetched from cache or network first, and playback starts only after the load
        // coroutine hands it over.
        StartCoroutine(DownloadVoice(voiceFileName, delegate(AudioClip AudioClip)
        {
            PlayAudio(AudioClip, displayComment);
            return;
        }));
    }

    /// <summary>
    /// 指定したオーディオクリップを再生
    /// </summary>
    /// <param name="audioClip">オーディオクリップ</param>
    /// <param name="displayComment">表示コメント</param>
    public void PlayAudio(AudioClip audioClip, string displayComment)
    {
        // A null clip or one whose data fails to load shows no comment and plays nothing.
        if (audioClip != null && audioClip.LoadAudioData())
        {
            transform.Find("PopupBackGround/TouchVoiceCommentBg").gameObject.SetActive(true);
            transform.Find("PopupBackGround/TouchVoiceCommentBg/Label").gameObject.GetComponent<UILabel>().text = displayComment;
            if (voiceObj != null)
            {
                // キャンセルしないと前回のInvokeでコメントが消される
                CancelInvoke("CommentBgDisable");
            }
            else
            {
                // The audio object is created once and reused for later clips until VoiceEnd
                // destroys it.
                voiceObj = new GameObject(RESOURCE_DIR);
                audioSource = voiceObj.AddComponent<AudioSource>();
                UnityEngine.Object.DontDestroyOnLoad(voiceObj);
            }
            // Volume is re-read on every play, so a changed setting applies to the next clip.
            audioSource.volume = PlayerPrefs.GetFloat(voiceVolumeKey, DEFAULT_VOLUME);
            audioSource.clip = audioClip;
            audioSource.Play();
            // The comment hides when the clip ends. For example, a 2.4 s clip hides it 2.4 s
            // later.
            Invoke("CommentBgDisable", audioClip.length);
        }
    }

    /// <summary>
    /// コメントウィンドウを非アクティブ化する
    /// </summary>
    private void CommentBgDisable()
    {
        // Called by name through Invoke from PlayAudio and VoiceEnd.
        transform.Find("PopupBackGround/TouchVoiceCommentBg").gameObject.SetActive(false);
    }

    /// <summary>
    /// オーディオクリップをダウンロードする　ダウンロード済みの場合は登録されているパスからオーディオクリップを返却する
    /// </summary>
    /// <param name="voiceFileName">ファイル名</param>
    /// <param name="callback">コールバック</param>
    public IEnumerator DownloadVoice(string voiceFileName, Action<AudioClip> callback)
    {
        // ダウンロード済みならキャッシュから取得
        string filePath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, voiceFileName);
        // Files already under persistentDataPath/Audio/TouchVoice are not fetched again. Otherwise
        // the file is requested from SRC_DOMAIN plus the file name.
        if (!File.Exists(filePath))
        {
            // ダウンロード
            string url = MasterDao.SRC_DOMAIN + voiceFileName;
            var process = Download(url, filePath, delegate (bool result)
            {
                return;
            });
            // The download enumerator is stepped inside this coroutine, one step per frame, so
            // loading starts only after the download enumerator has finished.
            while (process.MoveNext()) { yield return null; }
        }
        // オーディオクリップのロード
        StartCoroutine(LoadClip(voiceFileName, delegate(AudioClip AudioClip)
        {
            callback.Invoke(AudioClip);
            return;
        }));
    }

    /// <summary>
    /// オーディオクリップをロードする
    /// </summary>
    /// <param name="voiceFileName">ファイル名</param>
    /// <param name="callback">コールバック</param>
    public IEnumerator LoadClip(string voiceFileName, Action<AudioClip> callback)
    {
        string filePath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, voiceFileName);
        // If the file is still missing, the coroutine ends after one frame without calling
        // callback, so no voice plays.
        if (!File.Exists(filePath))
        {
            yield return null;
        }
        else
        {
            // The file: prefix makes WWW read the local cached file. The using block disposes the
            // request after the clip is handed over.
            using (var www = new WWW("file:" + filePath))
            {
                yield return www;
                // The clip is read once the request completes, and PlayAudio drops it when
                // LoadAudioData returns false.
                callback.Invoke(www.GetAudioClipCompressed());
            }
        }
    }

    /// <summary>
    /// 指定したURLのファイルをダウンロードする
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="savePath">ファイルパス</param>
    /// <param name="callback">終了時にコールされるコールバック</param>
    public static IEnumerator Download(string url, string savePath, Action<bool> callback)
    {
        // The progress handler may run many times but calls callback only once the download has
        // ended, with true only for Success. A null callback is allowed.
        var process = VCDownloadUtility.StartDownload(url, savePath, delegate (VCDownloadRequest.ProgressInfo progress)
        {
            if (progress.IsEndDownload())
            {
                if (progress.GetResult() == VCDownloadResult.Success)
                {
                    if (callback != null) callback(true);
                }
                else
                {
                    if (callback != null) callback(false);
                }
            }
            return;
        });
        // Steps the download enumerator one frame at a time until it finishes.
        while (process.MoveNext()) { yield return null; }
    }
}
