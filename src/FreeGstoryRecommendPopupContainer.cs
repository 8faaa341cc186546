/*
 * Asks the server for free stories recommended alongside the story id held in session data, and
 * shows up to three of them as thumbnail buttons. Show activates the popup and starts StartTask,
 * which waits for Using to fill the id list and the caption dictionary from the JSON response. If
 * no ids came back, the popup hides and closes itself; otherwise ShowPopup sets the message and
 * CreateThumbnail clones a template button for each story. Tapping a clone opens a detail popup
 * with the caption stored by Using for that id and posts a tap log.
 */
using UnityEngine;
using System.Collections;
using SolteDor;
using System.Collections.Generic;
using System;

/// <summary>
/// 無料の物語をオススメするポップアップのコンテナのコンポーネントクラスです。
/// </summary>
public class FreeGstoryRecommendPopupContainer : MonoBehaviour
{
    /// <summary>
    /// サムネイル化をするComponent。
    /// </summary>
    private Transform thumbnailButtonBase;

    /// <summary>
    /// 無料の物語の情報を格納したリスト。
    /// </summary>
    private IList<int> recommendFreeGstoryIdList;

    /// <summary>
    /// 無料の物語のおすすめコメントを格納したDictionary。
    /// </summary>
    private IDictionary<int, string> recommendFreeGstoryDic = new Dictionary<int, string>();

    /// <summary>
    /// タイトルDto。
    /// </summary>
    private MTitleDto mTitleDto;

    /// <summary>
    /// 物語Dto。
    /// </summary>
    private MGstoryDto mGstoryDto;

    /// <summary>
    /// Sent as free_gstory_recommend_flag to request the free-story recommendations.
    /// </summary>
    private const int FLAG_ON = 1;

    /// <summary>
    /// ポップアップを表示します。
    /// </summary>
    public void Show()
    {
        this.gameObject.SetActive(true);
        // The object is activated first because Unity does not start coroutines on an inactive
        // GameObject.
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// 表示処理を開始します。
    /// </summary>
    private IEnumerator StartTask()
    {
        int gstoryId = SessionData.Get<int>(SessionDataKey.GSTORY_ID);

        Dictionary<string, object> sendDic = new Dictionary<string, object>()
        {
            { "free_gstory_recommend_flag", FLAG_ON },
            { "read_gstory_id", gstoryId }
        };
        // Waits until Using has finished, so the id list is either filled or still null when
        // checked below.
        yield return StartCoroutine(Using("/api/get_recommend_api.php", sendDic));

        // 推薦の無料の物語が取得されていなければ早期リターン
        if (recommendFreeGstoryIdList == null || recommendFreeGstoryIdList.Count == 0)
        {
            // A null list means the response was empty; a zero count means the server returned no
            // ids.
            transform.gameObject.SetActive(false);
            CommonPopupManager.ClosePopup();
            yield break;
        }

        ShowPopup(recommendFreeGstoryIdList);
    }

    /// <summary>
    /// ポッポアップを表示します。
    /// </summary>
    /// <param name="list">無料の物語の情報を格納したリスト</param>
    private void ShowPopup(IList<int> list)
    {
        // サムネイルボタンの取得
        thumbnailButtonBase = this.transform.Find("Table/ThumbnailButtonBase");

        // コメントの文字列を設定する
        this.transform.Find("Message").GetComponent<UILabel>().text = Message.RecommendFreeStoryMessage;

        CreateThumbnail(list);
    }

    /// <summary>
    /// サムネイルボタンを生成します。
    /// </summary>
    /// <param name="list">無料の物語の情報を格納したリスト</param>
    private void CreateThumbnail(IList<int> list)
    {
        // Only created buttons increase cnt, so ids without master data do not use up a slot; for
        // ids [5, 9, 12, 20] where 9 has no story data, buttons are made for 5, 12 and 20.
        int maxCnt = 3;
        UIGrid grid = this.transform.Find("Table").GetComponent<UIGrid>();

        int cnt = 0;
        foreach (int gstoryId in list)
        {
            if (maxCnt <= cnt)
            {
                break;
            }

            // 物語の情報を取得
            mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
            if (mGstoryDto == null) continue;

            // タイトルの情報を取得
            mTitleDto = MasterDao.MTitleDao.GetDto(mGstoryDto.TitleId);
            if (mTitleDto == null) continue;

            // Each clone is parented beside the template so the grid lays it out; the local scale
            // is reset because setting parent keeps the world scale.
            GameObject clone = GameObject.Instantiate(thumbnailButtonBase.gameObject);
            Transform button = clone.transform;
            button.parent = thumbnailButtonBase.parent;
            button.localScale = new Vector3(1f, 1f, 1f);

            // サムネイルの画像を設定
            // サムネイルの画像の非同期処理が終わるまで、ローディング画像を表示しておく
            button.Find("ThumbnailTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(mGstoryDto.ImgUrl, texture =>
            {
                // The loading image stays visible until the thumbnail texture has arrived.
                button.Find("ThumbnailTexture/Loading").gameObject.SetActive(false);
                button.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
            });

            // 作品タイトルの画像を設定
            button.Find("TitleTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(mTitleDto.ImgUrl, texture =>
            {
                button.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
            });

            // 物語の名前を設定
            button.Find("StoryLabel").GetComponent<UILabel>().text = mGstoryDto.Name;
            button.Find("StoryLabel").GetComponent<UILabel>().color = GetColor("#0E143AFF");

            // どれ続きの物語かを見分けるがために、ギャラリー物語IDをゲームオブジェクト名に追加
            clone.name = gstoryId.ToString();

            // タップした時の処理を追加
            EventDelegate evd = new EventDelegate(this, "OnTapThumbnail");
            // The single parameter of OnTapThumbnail, which is looked up by name, is bound to this
            // button's id, so each clone reports its own story.
            evd.parameters[0].value = gstoryId;
            UIEventTrigger eventTrigger = button.GetComponent<UIEventTrigger>();
            eventTrigger.onClick.Add(evd);

            cnt++;
        }

        // サムネイルボタンの非表示化
        thumbnailButtonBase.gameObject.SetActive(false);

        // サムネイルボタンの再度配置処理
        grid.Reposition();
    }

    /// <summary>
    /// サムネイルをタップした時の処理を行います。
    /// </summary>
    /// <param name="gstory">物語ID</param>
    private void OnTapThumbnail(int gstory)
    {
        var comment = string.Empty;
        // An id with no caption from the server opens the detail popup with an empty comment.
        if (recommendFreeGstoryDic.ContainsKey(gstory))
        {
            comment = recommendFreeGstoryDic[gstory];
        }

        // 推薦の物語の詳細画面
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ReccomendDetailPopup"), null);
        ReccomendDetailPopup component = popup.GetComponent<ReccomendDetailPopup>();
        component.Show(gstory, comment);

        //---------- タップログ出力処理 ----------//

        //出力文言
        string log = string.Format(Message.TapRecommendFreeStory, gstory);

        // The log post runs as a coroutine on this component.
        StartCoroutine(LogCallDao.DoLogCallPostAPI(log, LogCallDao.LOG_TYPE.NEXT_STORY_RECOMMEND, 1f));

        //----------------------------------------//
    }

    /// <summary>
    /// 通信を行います。
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="sendDic">送信パラメータ</param>
    /// <returns>IEnumerator</returns>
    public IEnumerator Using(string url, Dictionary<string, object> sendDic)
    {
        string responseData = string.Empty;
        // The callback copies the response text out of the request so it can be parsed below.
        IEnumerator process = CommonWebRequest.Api(url, sendDic, response =>
        {
            responseData = response;
        });
        while (process.MoveNext()) yield return null;
        // An empty response leaves the id list null, which StartTask treats as no recommendations.
        if (string.IsNullOrEmpty(responseData)) yield break;

        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        IList list = responseDataDic["free_gstory_id_list"] as IList;
        IDictionary<string, object> detailList = responseDataDic["reccomend_free_gstory_caption_list"] as Dictionary<string, object>;

        recommendFreeGstoryIdList = new List<int>();
        foreach (var data in list)
        {
            // Convert.ToInt32 accepts whatever numeric type the JSON parser produced for each id.
            recommendFreeGstoryIdList.Add(Convert.ToInt32(data));
        }

        // Captions are optional; without them every tap shows an empty comment.
        if (detailList != null)
        {
            foreach (var data in detailList)
            {
                // Keys arrive as JSON object keys, so "12" becomes 12; Dictionary.Add throws if
                // that id is already stored.
                recommendFreeGstoryDic.Add(Convert.ToInt32(data.Key), (string)data.Value);
            }
        }
    }

    /// <summary>
    /// 指定したカラーコードに対応したColor値を返します。
    /// </summary>
    /// <param name="colorCode">指定したカラーコード</param>
    /// <returns>変換後のカラー値</returns>
    private Color GetColor(string colorCode)
    {
        Color convertedColor;
        // The returned bool is ignored, so the result is whatever the out value holds after
        // parsing.
        ColorUtility.TryParseHtmlString(colorCode, out convertedColor);
        return convertedColor;
    }
}
