/*
 * Shows a confirmation for spending vote tickets on a character, then posts the vote and routes
 * the result. ShowConfirmPopup stores the character, vote id and ticket count, and picks the multi
 * or group tab from VoteSelectNumberDao.GroupId. SetLayout then fills the labels, ticket amounts,
 * fever art and send button from that DAO. The send button posts once through StartPostTicket, and
 * ShowResultPopup branches on the returned status into a ticket-exchange prompt, a thanks popup or
 * a scene change. Closing reopens the VotePopup for the same character.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteConfirmPopup : MonoBehaviour {
    [HeaderAttribute("PopupTitle")]
    [SerializeField] private GameObject titleObject;

    [HeaderAttribute("Label")]
    [SerializeField] private UILabel charaName;
    [SerializeField] private Transform ticketLabelObject;

    [HeaderAttribute("Ticket")]
    [SerializeField] private GameObject multiTicketObject;
    [SerializeField] private GameObject groupTicketObject;

    [HeaderAttribute("Button")]
    [SerializeField] private GameObject sendButton;
    [SerializeField] private UISprite buttonSprite;
    [SerializeField] private UIEventTrigger buttonTrigger;
    [SerializeField] private GameObject backButton;

    [HeaderAttribute("Message")]
    [SerializeField] private UILabel message;

    /// <summary>
    /// Holds a TAB value as an int; it selects which ticket panel SetLayout shows.
    /// </summary>
    private int currentTab;
    private int ticketCount;
    private int voteCharaId;
    private int mVoteId;
    /// <summary>
    /// Set on the first send tap to block repeat posts; only ShowConfirmPopup clears it again.
    /// </summary>
    private bool isDone;

    /// <summary>
    /// MULTI is 1 and GROUP follows as 2.
    /// </summary>
    private enum TAB {
        MULTI = 1,
        GROUP
    }
    private Color colorPink;
    private Color colorPurple;
    void Start() {}
    void Update() {}
    /// <summary>
    /// A GroupId of 0 selects the multi tab and any other id the group tab. Also parses the title
    /// and button colours, so it must run before SetLayout.
    /// </summary>
    private void Initialize() {
        if(VoteSelectNumberDao.GroupId == 0) {
            currentTab = (int)VoteConfirmPopup.TAB.MULTI;
        } else {
            currentTab = (int)VoteConfirmPopup.TAB.GROUP;
        }
        ColorUtility.TryParseHtmlString("#E52A90", out colorPink);
        ColorUtility.TryParseHtmlString("#8346E2", out colorPurple);
    }

    /// <summary>
    /// Entry point: the fields set here are reused by the post request, by the retry paths in
    /// ShowResultPopup and by OnCloseButton.
    /// </summary>
    public void ShowConfirmPopup(int charaId, int voteId, int useTicket) {
        ticketCount = useTicket;
        voteCharaId = charaId;
        mVoteId = voteId;
        Initialize();
        SetLayout();
        isDone = false;
    }

    private void SetLayout() {
        charaName.text = string.Format(Message.VoteConfirmPopupCharaName, VoteSelectNumberDao.CharaName);
        // N0 formats with group separators and no decimals; in a culture that uses commas, 1500
        // tickets show as 1,500.
        ticketLabelObject.Find("NeedTicket").GetComponent<UILabel>().text = string.Format(Message.VoteConfirmPopupNeedTicket, ticketCount.ToString("N0"));
        ticketLabelObject.Find("OwnTicket").GetComponent<UILabel>().text = string.Format(Message.VoteCommonTicketItemLabel, VoteSelectNumberDao.TicketNumber.ToString("N0"));
        message.text = Message.VoteConfirmMessage;

        switch (currentTab) {
            case (int)VoteConfirmPopup.TAB.MULTI:
                titleObject.GetComponent<UISprite>().color = colorPink;
                titleObject.transform.Find("Label").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking;
                multiTicketObject.SetActive(true);
                multiTicketObject.transform.Find("Name").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking;
                multiTicketObject.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, ticketCount.ToString());

                // A FeverOdds other than 1 shows the fever image and multiplies the displayed
                // count, so 10 tickets at odds 2 show 20; odds of exactly 1 hide the fever image.
                if (VoteSelectNumberDao.FeverOdds != 1) {
                    StartCoroutine(CommonWebRequest.Texture(VoteSelectNumberDao.FeverImageFileName, (texture) => {
                        multiTicketObject.transform.Find("Fever").gameObject.SetActive(true);
                        multiTicketObject.transform.Find("Fever").GetComponent<UITexture>().mainTexture = texture;
                    }, 0, 0));

                    multiTicketObject.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, (ticketCount * VoteSelectNumberDao.FeverOdds).ToString("N0"));
                } else {
                    multiTicketObject.transform.Find("Fever").gameObject.SetActive(false);
                    multiTicketObject.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, ticketCount.ToString("N0"));
                }

                groupTicketObject.SetActive(false);
                buttonSprite.color = colorPink;

                
                // The character image loads only when a file name is set. It is drawn 200 wide
                // with its height taken from the aspect: a 400x200 image gives an aspect of 2 and
                // a height of 100.
                if(VoteSelectNumberDao.ImageFileName != null) {
                    multiTicketObject.AddComponent<LazyLoadTexture>().SetUrl(VoteSelectNumberDao.ImageFileName, (texture) => {
                        float aspect = (float)texture.width / texture.height;
                        
                        UITexture tex = multiTicketObject.transform.GetComponent<UITexture>();
                        tex.mainTexture = texture;
                        tex.width = 200;
                        tex.height = Convert.ToInt32(200/aspect);
                    });
                }
                break;
            case (int)VoteConfirmPopup.TAB.GROUP:
                titleObject.GetComponent<UISprite>().color = colorPurple;
                titleObject.transform.Find("Label").GetComponent<UILabel>().text = VoteSelectNumberDao.GroupName;
                groupTicketObject.SetActive(true);
                groupTicketObject.transform.Find("GroupName").GetComponent<UILabel>().text = VoteSelectNumberDao.GroupName;
                groupTicketObject.transform.Find("MultiName").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking;
                

                if (VoteSelectNumberDao.FeverOdds != 1) {
                    StartCoroutine(CommonWebRequest.Texture(VoteSelectNumberDao.FeverImageFileName, (texture) => {
                        groupTicketObject.transform.Find("Fever").gameObject.SetActive(true);
                        groupTicketObject.transform.Find("Fever").GetComponent<UITexture>().mainTexture = texture;
                    }, 0, 0));

                    // The group panel shows the full, fever-scaled count for the group and half of
                    // it, floored, for the multi ranking. For example, 10 tickets at odds 3 give
                    // 30 and 15, while 5 tickets without fever give 5 and floor(2.5) = 2.
                    groupTicketObject.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, (ticketCount * VoteSelectNumberDao.FeverOdds).ToString("N0"));

                    float multiTicket = ticketCount * 0.5f * VoteSelectNumberDao.FeverOdds;
                    groupTicketObject.transform.Find("MultiLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, Mathf.Floor(multiTicket).ToString("N0"));
                } else {
                    groupTicketObject.transform.Find("Fever").gameObject.SetActive(false);
                    groupTicketObject.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, ticketCount.ToString("N0"));

                    float multiTicket = ticketCount * 0.5f;
                    groupTicketObject.transform.Find("MultiLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, Mathf.Floor(multiTicket).ToString("N0"));
                }

                multiTicketObject.SetActive(false);
                buttonSprite.color = colorPurple;

                if(VoteSelectNumberDao.ImageFileName != null) {
                    groupTicketObject.AddComponent<LazyLoadTexture>().SetUrl(VoteSelectNumberDao.ImageFileName, (texture) => {
                        float aspect = (float)texture.width / (float)texture.height;
                        
                        UITexture tex = groupTicketObject.transform.GetComponent<UITexture>();
                        tex.mainTexture = texture;
                        tex.width = 200;
                        tex.height = Convert.ToInt32(200/aspect);
                    });
                }
                break;
        }
        sendButton.transform.Find("Label").GetComponent<UILabel>().text = Message.VotePopupVoteButton;
        backButton.transform.Find("Label").GetComponent<UILabel>().text = Message.Back;


        // Binds OnSendButton to the send trigger each time the layout is built.
        EventDelegate submit = new EventDelegate(this, "OnSendButton");
        buttonTrigger.onClick.Add(submit);
    }

    /// <summary>
    /// Sends the fever odds as the rate, along with the DAO's group id and the stored ticket count,
    /// and waits for the response before branching on the result.
    /// </summary>
    private IEnumerator StartPostTicket() {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("vote_id", mVoteId);
        sendDic.Add("vote_chara_id", voteCharaId);
        sendDic.Add("group_id", VoteSelectNumberDao.GroupId);
        sendDic.Add("use_ticket", ticketCount);
        sendDic.Add("rate", VoteSelectNumberDao.FeverOdds);
        yield return StartCoroutine(PostVoteTicketDao.Using(sendDic));
        ShowResultPopup();
    }

    /// <summary>
    /// Values 0 to 3 in declaration order, compared with the int status from PostVoteTicketDao.
    /// </summary>
    private enum VoteStatus {
        Insufficient,
        Success,
        NotVote,
        NotPost
    }

    private void ShowResultPopup() {
        // The response's needed ticket count is subtracted from the home total before the DAO is
        // reset, regardless of the status that comes back.
        VoteHomeDao.TotalTicketCount -= PostVoteTicketDao.NeedTicket;

        PostVoteTicketDao.Reset();

        switch(PostVoteTicketDao.VoteStatus) {
            // Insufficient asks whether to exchange tickets. Either answer reopens this
            // confirmation with the same arguments, which clears isDone; Yes first opens the
            // exchange popup with a callback that does the reopening.
            case (int)VoteConfirmPopup.VoteStatus.Insufficient:
                string message = Message.VoteStatusGoTicketExchange;
                MessagePopup.Format messageFormat = new MessagePopup.Format();
                messageFormat.SetButton(Message.Yes, delegate() {
                    CommonPopupManager.ClosePopup();
                    CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteTicketExchangePopup"), delegate() {
                        ShowConfirmPopup(voteCharaId,mVoteId, ticketCount);
                    });
                }, Message.No, delegate() {
                    CommonPopupManager.ClosePopup();
                    ShowConfirmPopup(voteCharaId, mVoteId, ticketCount);
                });

                CommonPopupManager.ShowSmallPopupMessage(message, null, 20, messageFormat, false, false, "[0e1438]");

                break;
            // Success replaces this popup with the thanks popup, which is found in the scene after
            // it is shown; a group id of 0 passes no group name.
            case (int)VoteConfirmPopup.VoteStatus.Success:
                CommonPopupManager.ClosePopup();
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteThanksPopup"),null);
                VoteThanksPopup thanksPopup = GameObject.FindObjectOfType<VoteThanksPopup>();
                if(VoteSelectNumberDao.GroupId == 0) {
                    thanksPopup.ShowPopup(VoteSelectNumberDao.GroupId, null);
                } else {
                    thanksPopup.ShowPopup(VoteSelectNumberDao.GroupId, VoteSelectNumberDao.GroupName);
                }                 
                break;
            // NotVote sends the player to the home scene from both the OK button and the popup
            // callback; NotPost does the same with the vote home scene.
            case (int)VoteConfirmPopup.VoteStatus.NotVote:
                MessagePopup.Format messageFormats = new MessagePopup.Format();
                messageFormats.SetButton(Message.OK, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotVote, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                }, 20, messageFormats, false, false, "[0e1438]");
                break;
            case (int)VoteConfirmPopup.VoteStatus.NotPost:
                MessagePopup.Format messageFormat2 = new MessagePopup.Format();
                messageFormat2.SetButton(Message.OK, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotPost, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                }, 20, messageFormat2, false, false, "[0e1438]");
                break;
        }
    }

    /// <summary>
    /// Only the first tap after ShowConfirmPopup starts a post.
    /// </summary>
    public void OnSendButton() {
        if(isDone)return;
        isDone = true;
        StartCoroutine(StartPostTicket());
    }

    /// <summary>
    /// Closes this popup and refreshes the VotePopup for the same character, clearing that popup's
    /// isDone flag first.
    /// </summary>
    public void OnCloseButton() {
        CommonPopupManager.ClosePopup();
        VotePopup votePopup = GameObject.FindObjectOfType<VotePopup>();
        votePopup.isDone = false;
        votePopup.ShowPopup(voteCharaId, mVoteId);
    }
}
