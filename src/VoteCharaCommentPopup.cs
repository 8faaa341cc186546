/*
 * Builds a scrollable list of vote characters with their rank, portrait, comment and vote buttons,
 * and opens the vote popup when a button is tapped. Awake detaches the row templates from the grid
 * and hides the table's children. ShowCharaCommentPop then loads the comment list and vote state
 * through StartTask, clones one row per entry, and re-lays out the grid and table. The voteActive
 * and rankingActive flags set in StartTask decide, per row, whether the buttons are wired and
 * whether ranks show. A tap sends the row's character and group ids, loads the vote data, and
 * hands off to VotePopup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteCharaCommentPopup : MonoBehaviour {
    [SerializeField] private GameObject[] containers;

    private Transform contentsTable;
    private Transform charaTransform;
    private GameObject charaButtonBase;
    private GameObject noCharaButtonBase;
    private int activeType;
    private bool voteActive;
    private bool rankingActive;
    private int voteId;
    private Action getTicketCallBack;
    /// <summary>
    /// Prefix for each row's object name, so row i is named "00" followed by i: row 3 becomes "003"
    /// and row 12 becomes "0012".
    /// </summary>
    private string InitialNum = "00";

    private void Awake() {
        // Resets the comment DAO when the popup is created; the list is filled later by the Using
        // call in StartTask.
        VoteCharaCommentDao.Reset();
        
        contentsTable = transform.Find("ScrollPanel/VoteCharaTable").transform;
        
        // Hides every child of the table; only the grid is switched back on, at the end of
        // ShowSeeMoreHistoryPopup, once its rows exist.
        foreach(Transform child in contentsTable) {
            child.gameObject.SetActive(false);
        }
        
        charaTransform = contentsTable.transform.Find("VoteCharaGrid");
        charaButtonBase = charaTransform.Find("CharaBase").gameObject;
        noCharaButtonBase = charaTransform.Find("NoCharaBase").gameObject;

        // Moves both templates out of the grid so Reposition does not lay them out with the rows;
        // they stay under the popup as sources for Instantiate.
        charaButtonBase.transform.parent = this.transform;
        noCharaButtonBase.transform.parent = this.transform;

        charaButtonBase.SetActive(false);
        noCharaButtonBase.SetActive(false);
    }
    
    /// <summary>
    /// Must finish before rows are built: it fetches the comment list, reads the vote id from
    /// session data (0 if absent) and reads the active status from the home DAO.
    /// </summary>
    private IEnumerator StartTask() {
        yield return StartCoroutine(VoteCharaCommentDao.Using());
        voteId = SessionData.Get<int>(SessionDataKey.VOTE_ID, 0);
        this.activeType = VoteHomeDao.mVoteDto.ActiveStatusId;

        voteActive = false;
        rankingActive = false;
        
        // Maps the active status to the two flags: 1 enables both voting and ranks, 2 only voting,
        // 3 only ranks, and anything else neither.
        switch (this.activeType) {
            case 1:
                voteActive = true;
                rankingActive = true;
                break;
            case 2:
                voteActive = true;
                break;
            case 3:
                rankingActive = true;
                break;
            default:
                voteActive = false;
                rankingActive = false;
                break;
        }
    }

    public void ShowCharaCommentPop() {
        StartCoroutine(ShowSeeMoreHistoryPopup());
    }

    /// <summary>
    /// Waits for StartTask, then clones the row template once per list entry; an empty list leaves
    /// the grid with no rows but still shows it.
    /// </summary>
    private IEnumerator ShowSeeMoreHistoryPopup() {
        yield return StartCoroutine(StartTask());
        
        transform.Find("TitleBackground/TitleLabel").GetComponent<UILabel>().text = Message.VoteCharaCommentPopupLabel;
        
        int dataLength = VoteCharaCommentDao.mVoteCharaCommentList.Count;
        IList<MVoteCharaCommentDto> infoList = VoteCharaCommentDao.mVoteCharaCommentList;
        
        for(int i = 0; i < dataLength; i++) {
            GameObject copyBase = Instantiate(charaButtonBase, charaTransform) as GameObject;
            
            CreateVoteChara(copyBase, infoList[i], i);
        }

        // The grid is repositioned before the table so that the table lays out the grid after its
        // rows are placed.
        charaTransform.GetComponent<UIGrid>().Reposition();
        contentsTable.GetComponent<UITable>().Reposition();
        
        charaTransform.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Fills one row from its DTO: the rank label, the name, a lazily loaded portrait, the comment
    /// with the player's name substituted, and the two vote buttons, which are wired only while
    /// voting is active.
    /// </summary>
    private void CreateVoteChara(GameObject copyBase, MVoteCharaCommentDto charaCommentDto, int i) {
        copyBase = Instantiate(charaButtonBase, charaTransform) as GameObject;
        copyBase.name = InitialNum + i.ToString();

        UILabel rankLabel = copyBase.transform.Find("RankSprite/RankLabel").gameObject.GetComponent<UILabel>();
        // A rank of 0 or an inactive ranking shows "-" at a fixed offset instead of the formatted
        // rank.
        if(charaCommentDto.CurrentRank == 0 || !rankingActive) {
            rankLabel.text = "-";
            rankLabel.transform.localPosition = new Vector3(69.0f, -6.0f, 0.0f);
        }else {
            rankLabel.text = string.Format(Message.VoteRankLabel, charaCommentDto.CurrentRank.ToString());
        }
        UILabel charaName = copyBase.transform.Find("RankSprite/CharaNameLabel").gameObject.GetComponent<UILabel>();
        charaName.text = charaCommentDto.CharaName;

        copyBase.AddComponent<LazyLoadTexture>().SetUrl(charaCommentDto.ImgUrl, (texture) => {
            UITexture uiTexture = copyBase.transform.Find("Texture").GetComponent<UITexture>();
            // Example: a 200x400 texture gives an aspect of 0.5, so it is drawn 100 wide and 200
            // high; any texture at least as wide as it is tall is drawn 120x120.
            float aspect = (float)texture.width / (float)texture.height;
            // 横長テクスチャには無理やり正方形で作る
            if (aspect >= 1) {
                uiTexture.width = 120;
                uiTexture.height = 120;
            }else {
                uiTexture.width = 100;
                uiTexture.height = Convert.ToInt32(100/aspect);
            }
            uiTexture.mainTexture = texture;            
            // Starts transparent, and the TweenAlpha enabled on the same object fades it in.
            uiTexture.alpha = 0;
            copyBase.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        UILabel charaComment = copyBase.transform.Find("CommentBlloon/CommentLabel").gameObject.GetComponent<UILabel>();
        // Falls back to the default label when the player's first name is empty; Replace
        // substitutes every occurrence of the placeholder token in the comment.
        string charaFirstName = Message.VoteCharaCommentLabel;
        if(UserDao.FirstName != string.Empty) {
            charaFirstName = UserDao.FirstName;
        }
        string comment = charaCommentDto.CharaComment.Replace("【ヒロイン】", charaFirstName);
        charaComment.text = comment;

        copyBase.transform.Find("VoteTotalButton/Label").gameObject.GetComponent<UILabel>().text = Message.TotalVoteLabel;
        copyBase.transform.Find("VoteGroupButton/Label").gameObject.GetComponent<UILabel>().text = Message.GroupVoteLabel;
        
        // With voting inactive, both buttons are disabled and greyed, but the group button still
        // shows if the character has a last vote group.
        if(!voteActive) {
            copyBase.transform.Find("VoteTotalButton").gameObject.GetComponent<ButtonActionManager>().enabled = false;
            copyBase.transform.Find("VoteTotalButton").gameObject.GetComponent<UISprite>().color = Color.gray;
            copyBase.transform.Find("VoteGroupButton").gameObject.GetComponent<ButtonActionManager>().enabled = false;
            copyBase.transform.Find("VoteGroupButton").gameObject.GetComponent<UISprite>().color = Color.gray;

            if(charaCommentDto.LastVoteGroupId == 0) {
                copyBase.transform.Find("VoteGroupButton").gameObject.SetActive(false);
            }

        } else {
            // NGUI binds this delegate to OnTapVoteOpenPopup by name; parameters 0 to 2 are its
            // charaId, groupId and popupPath, and the total button passes group 0.
            EventDelegate voteTotalButtonOnTap = new EventDelegate(this, "OnTapVoteOpenPopup");

            voteTotalButtonOnTap.parameters[0].value = charaCommentDto.CharaId;
            voteTotalButtonOnTap.parameters[1].value = 0;
            voteTotalButtonOnTap.parameters[2].value = "Prefabs/Popup/VoteEvent/VotePopup";
            
            UIEventTrigger voteTotalButtonTrigger = copyBase.transform.Find("VoteTotalButton").gameObject.GetComponent<UIEventTrigger>();
            voteTotalButtonTrigger.onClick.Add(voteTotalButtonOnTap);

            // The group button appears only for a nonzero LastVoteGroupId and passes that id as
            // its groupId.
            if(charaCommentDto.LastVoteGroupId == 0) {
                copyBase.transform.Find("VoteGroupButton").gameObject.SetActive(false);
            } else {
                EventDelegate voteGroupButtonOnTap = new EventDelegate(this, "OnTapVoteOpenPopup");

                voteGroupButtonOnTap.parameters[0].value = charaCommentDto.CharaId;
                voteGroupButtonOnTap.parameters[1].value = charaCommentDto.LastVoteGroupId;
                voteGroupButtonOnTap.parameters[2].value = "Prefabs/Popup/VoteEvent/VotePopup";

                UIEventTrigger voteGroupButtonTrigeer = copyBase.transform.Find("VoteGroupButton").gameObject.GetComponent<UIEventTrigger>();
                voteGroupButtonTrigeer.onClick.Add(voteGroupButtonOnTap);
            }
        }

        copyBase.SetActive(true);
    }

    /// <summary>
    /// Opens the vote popup first, then loads its data in a coroutine. The ticket callback reads
    /// getTicketCallBack only when it fires, so it may be set after this call, and it does nothing
    /// while the field is null.
    /// </summary>
    public void OnTapVoteOpenPopup(int charaId, int groupId, string popupPath) {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>(popupPath), null);
        popup.GetComponent<VotePopup>().SetVoteHomeUseTicket(delegate() {
            if(getTicketCallBack != null) {
                getTicketCallBack();
            }
        });
        StartCoroutine(showVotePopupDao(charaId, groupId));
    }

    /// <summary>
    /// Posts the vote, character and group ids; a groupId of 0 comes from the total button.
    /// </summary>
    private IEnumerator showVotePopupDao(int charaId, int groupId) {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();  
        sendDic.Add("vote_id", voteId);
        sendDic.Add("vote_chara_id", charaId);
        sendDic.Add("group_id", groupId);
        yield return StartCoroutine(VoteSelectNumberDao.Using(sendDic));

        // An active status of 0 or 3 triggers the go-home popup from the scene controller, yet the
        // vote popup below is still filled afterwards.
        if(VoteSelectNumberDao.VoteActiveStatusDto.ActiveStatus == 0 || VoteSelectNumberDao.VoteActiveStatusDto.ActiveStatus == 3) {
            VoteHomeSceneController voteHomeSceneController = GameObject.FindObjectOfType<VoteHomeSceneController>();
            voteHomeSceneController.openGoHomePopup();
        }

        VotePopup popup = GameObject.FindObjectOfType<VotePopup>();
        popup.ShowPopup(charaId, voteId);
    }


    public void OnCloseButton() {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// Stores the callback that each vote popup opened from this list forwards through its
    /// SetVoteHomeUseTicket hook.
    /// </summary>
    public void SetVoteHomeGetTicket(Action callback) {
        getTicketCallBack = callback;
    }
}
