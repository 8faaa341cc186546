/*
 * Shows the next-story panel for a free story, with a caption fetched from the recommend API. Show
 * reads and removes the next story id from session data and clears the free-panel flag. It also
 * saves the next story's id, scenario id, name and image url to permanent data. StartTask then
 * fetches the caption through Using before NextGstoryInfoSet fills the labels, title colors and
 * image. The read button logs the tap, starts the story scene and removes the saved data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NextStoryFreePopupContainer : MonoBehaviour
{
    [SerializeField] private Transform NextGstoryPanel;
    
    private int nextGstoryId;
    private string gstoryDetail;
    
    private MTitleDto mTitleDto = null;
    private MGstoryDto NextGstorydto = null;
    
    public void Show()
    {
        this.transform.gameObject.SetActive(true);

        this.nextGstoryId = SessionData.Get<int>(SessionDataKey.NEXT_GSTORY_ID);
        this.NextGstorydto = MasterDao.MGstoryDao.GetDto(this.nextGstoryId);
        SessionData.Delete(SessionDataKey.NEXT_GSTORY_ID);
        SessionData.Set<bool>(SessionDataKey.NEXT_FREE_STORY_PANEL_FLAG, false);

        // The element order is id, scenario id, name, image url, and any reader of
        // NEXT_FREE_STORY_DATA depends on that order; name and image url are read from master data
        // again, so the next id must exist there.
        string[] array = new string[] {
            this.nextGstoryId.ToString(),
            SessionData.Get<int>(SessionDataKey.SCENARIO_ID).ToString(),
            MasterDao.MGstoryDao.GetDto(this.nextGstoryId).Name,
            MasterDao.MGstoryDao.GetDto(this.nextGstoryId).ImgUrl,
        };
        //次のストーリーパネルの情報をキャッシュに保持する
        SolteDor.VCPermanentData.SetDataArray("NEXT_FREE_STORY_DATA", array);

        this.StartCoroutine(this.StartTask());
    }

    private IEnumerator StartTask()
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        // Only the next story id is sent, because only its caption is used from the reply.
        sendDic.Add("next_gstory_id", this.nextGstoryId);

        yield return this.StartCoroutine(this.Using("/api/get_recommend_api.php", sendDic));
        // Runs even when the response was empty, in which case the message label gets a null
        // caption.
        this.SetPanel();
    }

    private void SetPanel()
    {
        this.NextGstoryInfoSet();
    }

    public void NextGstoryInfoSet()
    {
        // Needs the next story to have been found in master data in Show; its title supplies all
        // the panel colors.
        this.mTitleDto = MasterDao.MTitleDao.GetDto(this.NextGstorydto.TitleId);

        this.NextGstoryPanel.Find("NextStoryLabel").GetComponent<UILabel>().text = Message.NextGstoryTitleMessage;
        this.NextGstoryPanel.Find("TitleLabel").GetComponent<UILabel>().text = this.NextGstorydto.Name;
        this.NextGstoryPanel.Find("MessageLabel").GetComponent<UILabel>().text = this.gstoryDetail;
        this.NextGstoryPanel.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.ReadButtonMessage;

        
        this.NextGstoryPanel.Find("NextStoryBackground").GetComponent<UISprite>().color = this.mTitleDto.BgColor1;
        this.NextGstoryPanel.Find("NextStoryLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.NextGstoryPanel.Find("MessageLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.NextGstoryPanel.Find("TitleLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.NextGstoryPanel.Find("MessageLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.NextGstoryPanel.Find("ReadButton/Label").GetComponent<UILabel>().color = this.mTitleDto.TextColor2;
        this.NextGstoryPanel.Find("ReadButton").GetComponent<UISprite>().color = this.mTitleDto.BgColor4;

        this.StartCoroutine(CommonWebRequest.Texture(this.NextGstorydto.ImgUrl, (Texture2D texture) =>
        {
            this.NextGstoryPanel.Find("StoryImageBase/Loading").gameObject.SetActive(false);
            this.NextGstoryPanel.Find("StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
        }));
    }

    public void OnStoryButton()
    {
        // The log message is Message.TapReadNextStory formatted with the next story id.
        this.StartCoroutine(LogCallDao.DoLogCallPostAPI(String.Format(Message.TapReadNextStory, this.nextGstoryId), LogCallDao.LOG_TYPE.NEXT_STORY_RECOMMEND));
        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
        this.StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));        
        // The saved panel data is removed once the reader goes on to the story.
        SolteDor.VCPermanentData.Delete("NEXT_FREE_STORY_DATA");
    }

    public IEnumerator Using(string url, Dictionary<string, object> sendDic)
    {
        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api(url, sendDic, response =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }
        // With no response the caption stays as it was, which is null on first show.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // Only the next story's caption is taken; the rest of the reply is ignored.
        this.gstoryDetail = (string)responseDataDic["next_gstory_caption"];
    }
}
