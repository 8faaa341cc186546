using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Story list popup
/// </summary>
public class UnlimitedTicketPopup : MonoBehaviour
{
    [SerializeField]
    private Transform scrollPanel;

    /// <summary> Sort option (ascending or descending) </summary>
    private bool isSortAscending = true;

    private bool isRoll;

    private TweenRotation mSortArrowTween;

    /// <summary> Story grid </summary>
    private Transform mStoryGrid;

    /// <summary> Story grid component </summary>
    private UIGrid mStoryGridClass;

    /// <summary> Story ID list </summary>
    private IList<int> storyList;

    //Transform for name display of unlimited ticket
    private Transform mUnlimitedTicket;

    /// <summary> Activity reset time </summary>
    private DateTime limitTime;

    /// <summary> Present time </summary>
    private DateTime nowTime;

    /// <summary> Remaining time </summary>
    private TimeSpan diffTime;

    /// <summary> Countdown flag </summary>
    private bool isCountDownFlag;

    private void Awake()
    {
        // This value is reset to 0 while the popup is open and set back to 1 when it closes.
        SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);
    }

    /// <summary>
    /// Called once every frame.
    /// </summary>
    void Update()
    {
        if (isCountDownFlag)
        {
            CountDown();
        }
    }

    /// <summary>
    /// Unlimited ticket Time countdown
    /// </summary>
    public void CountDown()
    {
        // Time is advanced from the server time by frame time rather than read from the device
        // clock. This keeps the countdown tied to the server's notion of now.
        nowTime = nowTime.AddSeconds(Time.deltaTime);
        diffTime = limitTime - nowTime;

        // Once the remaining time goes negative, updates stop. The label keeps the last value it
        // showed.
        if (diffTime.TotalSeconds >= 0)
        {
            mUnlimitedTicket.GetComponent<UILabel>().text = string.Format(Message.UnlimitedTicketCountDown, Mathf.Abs(diffTime.Hours), Mathf.Abs(diffTime.Minutes), Mathf.Abs(diffTime.Seconds));
        }
        else
        {
            isCountDownFlag = false;
        }
    }

    /// <summary>
    /// Unlimited ticket Story list popup
    /// </summary>
    /// <param name="unlimitedTicketId">Unlimited ticket ID</param>
    public void ShowUnlimitedTicketPopup(int unlimitedTicketId)
    {
        isRoll = false;
        StartCoroutine(ShowStoryPopupTask(unlimitedTicketId));
    }

    private IEnumerator ShowStoryPopupTask(int unlimitedTicketId)
    {
        // Reset visibility of all child elements
        Transform panel = transform;
        // Children are hidden until the story list has loaded, so no stale or empty content shows
        // during the request.
        foreach (Transform child in panel)
        {
            child.gameObject.SetActive(false);
        }

        // Send data
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_unlimited_ticket_id", unlimitedTicketId);

        // Get Story list
        yield return StartCoroutine(UnlimitedTicketStoryListDao.Using(sendDic));

        // Unlimited ticket Update of remaining time of the story list screen
        GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();

        //Update of unlimited ticket status
        UnlimitedTicketFinishPopup();

        // Show base panel
        foreach (Transform child in panel)
        {
            if (child.gameObject.tag != "Tutorial")
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }

            //Display tutorial when viewing unlimited ticket list for the first time
            if (UserDao.GetDtoTutoriaDisplay(TutorialType.UnlimitedTicketListFirstTime, 0))
            {
                child.gameObject.SetActive(true);
            }
        }

        // Set Story screen elements
        SetStoryList();

        //Countdown display setting
        SetCountDownLabel();
    }



    /// <summary>
    /// Popping up UnlimitedTicketFinish
    /// </summary>
    private void UnlimitedTicketFinishPopup()
    {
        // Status 2 triggers the time-over notice. It closes the current top popup first so the
        // notice replaces it.
        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 2)
        {
            CommonPopupManager.ClosePopup();
            // The interval is shown as whole hours, so 24 becomes "24:00:00".
            string useTime         = string.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
            string displayMessage  = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, useTime, UserDao.UnlimitedTicketInfo.TicketName);
            MessagePopup.Format data = new MessagePopup.Format();
            data.SetButton(Message.MoreRead, () =>
            {
                CommonPopupManager.ClosePopup();
                // The shop reads this session value to open on the pass tab, so it must be set
                // before the shop is shown.
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), null);
            }, Message.Finish, () => {
                CommonPopupManager.ClosePopup();
                // Choosing Finish leads to a second, end-of-pass notice. Choosing the shop link
                // skips that notice.
                UnlimitedTicketFinishMessagePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(displayMessage, null, 20, data, andChoise:false, andColorRule:false, color:"[0e1438]");
        }
    }

    /// <summary>
    /// Unlimited ticket End message popup
    /// </summary>
    private void UnlimitedTicketFinishMessagePopup()
    {
        MessagePopup.Format data = new MessagePopup.Format();
        data.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage, null, 20, data, andChoise:false, andColorRule:false, color:"[0e1438]");
    }

    /// <summary>
    /// Story list screen initialization settings
    /// </summary>
    public void SetStoryList()
    {
        // Get objects
        mStoryGrid = scrollPanel.Find("StoryGrid");
        // These lookups are repeated on every call, so SetStoryList must run before OnSortButton
        // uses the grid or the arrow.
        mStoryGridClass = mStoryGrid.GetComponent<UIGrid>();
        mSortArrowTween = transform.Find("SortPullDownBase/SortPullDown/Arrow").GetComponent<TweenRotation>();

        // Initialize sort option
        var label = transform.Find("SortPullDownBase/SortPullDown/Label").GetComponent<UILabel>();
        if (isSortAscending)
        {
            label.text = Message.ReleaseSortLabel;
        }
        else
        {
            label.text = Message.NewStorySortLabel;
        }

        //Unlimited ticket name display settings
        transform.Find("TitleLabel").GetComponent<UILabel>().text = UserDao.UnlimitedTicketInfo.TicketName;

        // ストーリーリストの取得
        storyList = UnlimitedTicketStoryListDao.GstoryIdList;

        // Story button Creation
        int index = 0;
        foreach (int storyId in storyList)
        {
            // Button settings
            CreateStoryButton(MasterDao.MGstoryDao.GetDto(storyId), index);
            // The index still advances for stories whose data was missing, so their slots leave
            // gaps in the numbering rather than shifting later names.
            index++;
        }

        // Story list reArray 
        mStoryGridClass.animateSmoothly = false;
        mStoryGridClass.Reposition();
    }


    /// <summary>
    /// Countdown display setting
    /// </summary>
    public void SetCountDownLabel()
    {
        mUnlimitedTicket = transform.Find("UnlimitedTicketLabel");
        mUnlimitedTicket.GetComponent<UILabel>().text = "00:00:00";

        //When unlimited ticket is used, countdown is displayed
        if (UserDao.UnlimitedTicketInfo != null &&  UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
        {
            // Only status 1 starts the countdown. For any other status the label stays "00:00:00".
            string reset_at = UserDao.UnlimitedTicketInfo.LimitTime;
            string nowAt    = UserDao.UnlimitedTicketInfo.NowTime;

            limitTime = DateTime.Parse(reset_at);
            nowTime   = DateTime.Parse(nowAt);

            //Countdown flag
            isCountDownFlag = true;
        }
    }

    /// <summary>
    /// Story button Generation
    /// </summary>
    /// <param name="storyDto">Story data</param>
    private void CreateStoryButton(MGstoryDto storyDto, int index)
    {
        if (storyDto == null)
        {
            return;
        }

        // Get Title data
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(storyDto.TitleId);
        if (titleDto == null)
        {
            return;
        }

        //Create button
        GameObject storyButtonBase = scrollPanel.Find("StoryButtonBase").gameObject;
        // The template is cloned under the grid. The copy is activated below, so the template's
        // own active state doesn't matter.
        var storyObject = Instantiate(storyButtonBase, mStoryGrid);

        // NEW story
        bool isNewStory = storyDto.NewStoryFlag;

        // Story ID 
        if (isSortAscending)
        {
            // The grid orders buttons by these names, so the names fix the display order.
            // Ascending order uses the index, and descending uses 999 minus the index, so index 0
            // gets "000" or "999". The index must stay between 0 and 999 for the names to keep
            // three digits and sort correctly.
            storyObject.name = index.ToString("000");
        }
        else
        {
            storyObject.name = (999 - index).ToString("000");
        }

        //Modify scale
        storyObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Show button
        storyObject.SetActive(true);

        // New display
        var bands = storyObject.transform.Find("NewBand");
        bands.gameObject.SetActive(isNewStory);

        UILabel buttonLabel = storyObject.transform.Find("Label").GetComponent<UILabel>();
        buttonLabel.text = storyDto.Name;

        buttonLabel.color = titleDto.TextColor1;


        Transform buttonGradation = storyObject.transform.Find("GradationSprite");
        buttonGradation.GetComponent<UISprite>().color = titleDto.BgColor1;

        //Press event registration
        EventDelegate ed = new EventDelegate(this, "OnTapStory");
        // The story ID is bound to the first parameter of OnTapStory, which is found by its name
        // string. Renaming that method or changing its signature breaks the tap.
        ed.parameters[0].value = storyDto.GstoryId;

        UIEventTrigger eventTrigger = storyObject.transform.Find("Button").GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(ed);

        // The callback captures this button, so each loaded texture goes to its own story.
        storyObject.AddComponent<LazyLoadTexture>().SetUrl(storyDto.ImgUrl, (Texture2D texture) =>
        {
            storyObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
            storyObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            storyObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });
    }

    /// <summary>
    /// For sorting
    /// </summary>
    public void OnSortButton()
    {
        var label = this.transform.Find("SortPullDownBase/SortPullDown/Label").GetComponent<UILabel>();
        // Toggling rewrites every name as 999 minus its current value, which reverses the order
        // without rebuilding the buttons. For example "002" becomes "997", and toggling again
        // turns it back into "002". This only works while every name holds a three-digit number.
        if (0 < mStoryGrid.childCount)
        {
            foreach (Transform child in mStoryGrid)
            {
                child.name = (999 - int.Parse(child.name)).ToString("000");
            }

            if (isSortAscending)
            {
                label.text = Message.NewStorySortLabel;
                mSortArrowTween.PlayReverse();
                isSortAscending = false;
            }
            else
            {
                label.text = Message.ReleaseSortLabel;
                mSortArrowTween.PlayForward();
                isSortAscending = true;
            }

            mStoryGridClass.animateSmoothly = true;
            mStoryGridClass.Reposition();
        }
    }

    /// <summary>
    /// Story Tapping of buttons in the list
    /// </summary>
    public void OnTapStory(int storyId)
    {
        // Open popup
        GameObject popupPrefab = Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup");
        GameObject popup = CommonPopupManager.ShowPopup(popupPrefab, null);
        StoryDetailPopup popupScript = popup.GetComponent<StoryDetailPopup>();
        popupScript.ShowStoryDetailPopup(storyId);
    }

    public void OnCloseButton()
    {
        SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// Scroll control
    /// </summary>
    private void rollControl()
    {
        // Stop processing when dragging in the horizontal direction
        if (!isRoll)
        {
            return;
        }
    }
}
