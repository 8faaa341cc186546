/*
 * Builds the end-of-story popup that shows the next story and up to three recommended stories.
 * Show reads the next story id from session data and removes that key. StartTask then calls the
 * recommend API with the title and character of the story stored under RECOMMEND_GSTORY_ID. Using
 * keeps the reply's next-story caption, recommended ids and per-id captions in fields. SetPanel
 * turns those fields into the next-story panel and cloned thumbnail buttons. Tapping a thumbnail
 * opens a detail popup with that story's caption, and the read button loads the story scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NextGstoryReccomendPopupContainer : MonoBehaviour
{
    [SerializeField] private Transform ReccomendPanel;
    [SerializeField] private Transform NextGstoryPanel;

    private int gstoryId;
    private int nextGstoryId;
    private string gstoryDetail;
    /// <summary>
    /// Starts empty so SetPanel still runs, with no thumbnails, when the request is skipped or
    /// returns nothing; Using replaces it with the server's ids.
    /// </summary>
    private IList<int> recommendGstoryList = new List<int>();
    private const int FREE_STORY_ID = 2; //FREE_STORY_ID どのタイトルにも存在するID
    private const int NEW_STORY_ID = 3;  //NEW_STORY_ID どのタイトルにも存在するID
    private MTitleDto mTitleDto = null;
    private MGstoryDto NextGstorydto = null;

    /// <summary>
    /// Recommended story captions keyed by story id, filled by Using and read by OnTapThumbnail.
    /// </summary>
    private IDictionary<int, string> recommendGstoryDic = new Dictionary<int, string>();

    public void Show()
    {
        this.transform.gameObject.SetActive(true);

        this.nextGstoryId = SessionData.Get<int>(SessionDataKey.NEXT_GSTORY_ID);
        this.NextGstorydto = MasterDao.MGstoryDao.GetDto(this.nextGstoryId);
        // The key is removed once read, so the id is used up by this popup.
        SessionData.Delete(SessionDataKey.NEXT_GSTORY_ID);

        this.StartCoroutine(this.StartTask());
    }

    private IEnumerator StartTask()
    {
        int maxCnt = 3;
        // The default 0 covers a missing key; when no master row matches, the API call is skipped
        // and the panel is built from the empty list with no caption.
        int gstoryId = SessionData.Get<int>(SessionDataKey.RECOMMEND_GSTORY_ID, 0);
        MGstoryDto dto = MasterDao.MGstoryDao.GetDto(gstoryId);
        if (null != dto)
        {
            int titleId = dto.TitleId;
            int charaId = dto.CharaId;

            Dictionary<string, object> sendDic = new Dictionary<string, object>();
            sendDic.Add("title_id", titleId);
            sendDic.Add("chara_id", charaId);
            sendDic.Add("next_gstory_id", this.nextGstoryId);

            yield return this.StartCoroutine(this.Using("/api/get_recommend_api.php", sendDic));
        }
        this.SetPanel(this.recommendGstoryList);
    }

    private void SetPanel(IList<int> list)
    {
        this.NextGstoryInfoSet();
        this.ReccomendCreateThumbnail(list);
    }

    public void NextGstoryInfoSet()
    {
        // Needs NextGstorydto to be non-null, so Show must have found the next story in master
        // data; its title supplies all the panel colors.
        this.mTitleDto = MasterDao.MTitleDao.GetDto(this.NextGstorydto.TitleId);

        this.NextGstoryPanel.Find("NextStoryLabel").GetComponent<UILabel>().text = Message.NextGstoryTitleMessage;
        this.NextGstoryPanel.Find("TitleLabel").GetComponent<UILabel>().text = this.NextGstorydto.Name;
        // Stays null until Using parses a response carrying next_gstory_caption.
        this.NextGstoryPanel.Find("MessageLabel").GetComponent<UILabel>().text = this.gstoryDetail;
        this.NextGstoryPanel.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.ReadButtonMessage;

        this.NextGstoryPanel.Find("NextStoryBackground").GetComponent<UISprite>().color = this.mTitleDto.BgColor1;
        this.NextGstoryPanel.Find("NextStoryLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.NextGstoryPanel.Find("MessageLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.NextGstoryPanel.Find("TitleLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.NextGstoryPanel.Find("MessageLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.NextGstoryPanel.Find("ReadButton/Label").GetComponent<UILabel>().color = this.mTitleDto.TextColor2;
        this.NextGstoryPanel.Find("ReadButton").GetComponent<UISprite>().color = this.mTitleDto.BgColor4;

        // The image arrives later; the callback hides the loading indicator and sets the texture.
        this.StartCoroutine(CommonWebRequest.Texture(this.NextGstorydto.ImgUrl, (Texture2D texture) =>
        {
            this.NextGstoryPanel.Find("StoryImageBase/Loading").gameObject.SetActive(false);
            this.NextGstoryPanel.Find("StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
        }));
    }

    /// <summary>
    /// Fills the grid by cloning the template button under Table, one clone per usable id.
    /// </summary>
    private void ReccomendCreateThumbnail(IList<int> list)
    {
        this.ReccomendPanel.Find("ReccomendLabel").GetComponent<UILabel>().text = Message.RecommendTitleMessage;
        Transform prefab = this.ReccomendPanel.Find("Table/ThumbnailButtonBase");
        int maxCnt = 3;
        UIGrid table = this.ReccomendPanel.Find("Table").GetComponent<UIGrid>();

        int i = 0;
        foreach (int gstory in list)
        {
            // Only created buttons count toward the cap of three, since ids whose story or title
            // row is missing are skipped before i grows; for [5, 99, 7, 8, 9] with 99 unknown,
            // buttons are made for 5, 7 and 8.
            if (maxCnt <= i)
            {
                break;
            }

            MGstoryDto gstorydto = MasterDao.MGstoryDao.GetDto(gstory);
            if (null == gstorydto)
            {
                continue;
            }
            MTitleDto titledto = MasterDao.MTitleDao.GetDto(gstorydto.TitleId);
            if (null == titledto)
            {
                continue;
            }

            GameObject inst = Instantiate(prefab.gameObject);
            Transform button = inst.transform;
            button.parent = prefab.parent;
            button.localScale = new Vector3(1f, 1f, 1f);
            button.Find("StoryLabel").GetComponent<UILabel>().text = gstorydto.Name;
            button.Find("StoryLabel").GetComponent<UILabel>().color = GetColor("#0E143AFF");
            button.Find("ThumbnailTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(gstorydto.ImgUrl, (Texture2D texture) =>
            {
                button.Find("ThumbnailTexture/Loading").gameObject.SetActive(false);
                button.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
            });
            button.Find("TitleTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(titledto.ImgUrl, (Texture2D texture) =>
            {
                button.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
            });
            // The clone is named after its story id, and its click is bound by method name to
            // OnTapThumbnail with that id as the argument.
            inst.name = gstory.ToString();
            EventDelegate eventDelegate = new EventDelegate(this, "OnTapThumbnail");
            eventDelegate.parameters[0].value = gstory;
            UIEventTrigger trigger = button.GetComponent<UIEventTrigger>();
            trigger.onClick.Add(eventDelegate);

            ++i;
        }
        // The template is hidden only after the loop, so each clone is copied from it while it is
        // active; then the grid lays out the clones.
        prefab.gameObject.SetActive(false);
        table.Reposition();
    }

    public void OnStoryButton()
    {
        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
        this.StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    void OnTapThumbnail(int gstory)
    {
        String openingStory = String.Empty;
        // If there is no caption for the id, the detail popup gets an empty string.
        if (recommendGstoryDic.ContainsKey(gstory)) {
            openingStory = recommendGstoryDic[gstory];
        }
        
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ReccomendDetailPopup"), null);
        popup.GetComponent<ReccomendDetailPopup>().Show(gstory, openingStory);
    }

    public IEnumerator Using(string url, Dictionary<string, object> sendDic)
    {
        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api(url, sendDic, response =>
        {
            responseData = response;
        });
        // Steps the request enumerator by hand and waits one frame per step; the callback stores
        // the response text.
        while (process.MoveNext())
        {
            yield return null;
        }
        // A null or empty response leaves the list, the captions and the next-story caption as
        // they were.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        var list = responseDataDic["gstory_list"] as IList;
        var detailList = responseDataDic["reccomend_gstory_caption_list"] as Dictionary<string, object>;
        this.gstoryDetail = (string) responseDataDic["next_gstory_caption"];

        this.recommendGstoryList = new List<int>();
        foreach (var gstoryId in list)
        {
            // Entries go through Convert.ToInt32, so any numeric or numeric-string value becomes
            // an id.
            this.recommendGstoryList.Add(Convert.ToInt32(gstoryId));
        }

        if (null != detailList)
        {
            foreach (var pair in detailList)
            {
                // Keys are strings in the parsed JSON object and become ints so they match the ids
                // bound to the thumbnails.
                recommendGstoryDic.Add(Convert.ToInt32(pair.Key), (string) pair.Value);
            }
        }
    }
    
    /// <summary>
    /// Parses an HTML color string such as #0E143AFF; whether the parse succeeded is not checked.
    /// </summary>
    private Color GetColor(string colorCode)
    {
        Color color;
        UnityEngine.ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }
}
