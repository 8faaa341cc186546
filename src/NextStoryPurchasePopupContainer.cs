/*
 * Offers the next chapter at the end of a story, either to read at once when the next story is
 * already owned or to obtain through an exchange popup. Show loads the current and next story ids
 * from session data, plus the current story's title. It records ownership of the next story in
 * nextPurchaseFlag. StartTask fetches chapter details; their chapter number, point value and
 * scenario id drive the button text and ReadStory. Session flags coordinate with the exchange
 * popup, whose close callback either reads the story or rebuilds this popup through Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NextStoryPurchasePopupContainer : MonoBehaviour
{
    [SerializeField] private Transform panel;

    private int gstoryId;
    private MGstoryDto gstorydto;
    private int nextGstoryId;
    private MTitleDto mTitleDto = null;
    private StoryEndNextDetailDto storyEndNextDetailData;
    /// <summary>
    /// Set in Show when the next story is owned; nothing here sets it back to false.
    /// </summary>
    private bool nextPurchaseFlag = false;

    public void Show()
    {
        this.transform.gameObject.SetActive(true);

        this.gstoryId = SessionData.Get<int>(SessionDataKey.GSTORY_ID);
        this.nextGstoryId = SessionData.Get<int>(SessionDataKey.NEXT_GSTORY_ID);
        this.gstorydto = MasterDao.MGstoryDao.GetDto(this.gstoryId);
        this.mTitleDto = MasterDao.MTitleDao.GetDto(this.gstorydto.TitleId);

        if (UserDao.isGstoryPurchase(this.nextGstoryId))
        {
            this.nextPurchaseFlag = true;
        }

        this.StartCoroutine(this.StartTask());
    }

    private IEnumerator StartTask()
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("gstory_id", this.gstoryId);
        sendDic.Add("chapter_id", SessionData.Get<int>(SessionDataKey.CHAPTER_ID));
        sendDic.Add("next_chapter_id", SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_ID));
        yield return this.StartCoroutine(StoryEndNextDetailDao.Using(sendDic));
        // Read from the DAO's static result after its request finishes; SetLayout and ReadStory
        // rely on it being set.
        this.storyEndNextDetailData = StoryEndNextDetailDao.StoryEndNextDetailData;

        this.SetLayout();
    }

    private void SetLayout()
    {
        this.panel.Find("StoryName").GetComponent<UILabel>().text = this.gstorydto.Name;
        this.panel.Find("MessageLabel").GetComponent<UILabel>().text = Message.NextStoryPurchaseMessage;
        // When the next story is owned, the label shows only the chapter number; otherwise it also
        // shows NextStoryPoint.
        if (this.nextPurchaseFlag)
        {
            this.panel.Find("PurchaseButton/Label").GetComponent<UILabel>().text = string.Format(Message.NextStoryPurchaseButton2, this.storyEndNextDetailData.ChapterNo);
        }
        else
        {
            this.panel.Find("PurchaseButton/Label").GetComponent<UILabel>().text = string.Format(Message.NextStoryPurchaseButton, this.storyEndNextDetailData.ChapterNo, this.storyEndNextDetailData.NextStoryPoint);
        }

        this.panel.Find("NextStoryBackground").GetComponent<UISprite>().color = this.mTitleDto.BgColor1;
        this.panel.Find("StoryName").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.panel.Find("MessageLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
        this.panel.Find("PurchaseButton/Label").GetComponent<UILabel>().color = this.mTitleDto.TextColor2;
        this.panel.Find("PurchaseButton").GetComponent<UISprite>().color = this.mTitleDto.BgColor4;

        // The image is the current story's, not the next one's.
        this.StartCoroutine(CommonWebRequest.Texture(this.gstorydto.ImgUrl, (Texture2D texture) =>
        {
            this.panel.Find("StoryImageBase/Loading").gameObject.SetActive(false);
            this.panel.Find("StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
        }));
    }

    public void OnStoryPurchaseButton()
    {
        if (this.nextPurchaseFlag)
        {
            ReadStory();
        }
        else
        {
            // Raised before the exchange popup opens; the close callback resets it and
            // CLEAR_POPUP_EXCHANGE_COMP_FLAG whichever way the popup ends.
            SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 1);
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () =>
            {
                // A completion flag of 1 leads straight into the story; otherwise Show runs again,
                // re-reading session data and ownership and fetching the details again.
                if (SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0) == 1)
                {
                    SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 0);
                    SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0);
                    ReadStory();
                }
                else
                {
                    SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 0);
                    SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0);
                    Show();
                }
            });
            popup.GetComponent<GstoryExchangePopup>().SetData(this.nextGstoryId);
        }
    }

    public void ReadStory()
    {
        // Depends on StartTask having stored storyEndNextDetailData; the scenario comes from that
        // reply, not from session data.
        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, this.storyEndNextDetailData.ScenarioId);
        this.StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    public void OnCloseButton()
    {
        // Removes the next story id from session data before the popup closes.
        SessionData.Delete(SessionDataKey.NEXT_GSTORY_ID);
        CommonPopupManager.ClosePopup();
    }
}
