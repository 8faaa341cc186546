/*
 * Builds a three-column grid of my-room characters from MyRoomCharaListDao by cloning the template
 * cell mItemBase. It keeps a single selected cell (OnTapObject, OnTapCharaId, OnTapCharaIsStory)
 * that taps change and the submit button sends. The call order is ShowMyRoomCharaListPopup, then
 * ShowTask: reset and reload the DAO, set the key count, build the cells, then bind submit.
 * firstStatus chooses between the normal mode and a first-time mode; the first-time mode shows
 * score pops and adds a story check before confirming. Submitting posts the chosen id through
 * MyRoomSettingDao and reloads MyRoomScene. Unreleased cells that allow exchange open
 * MyRoomCharaReleasePopup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MyRoomCharaListPopup : MonoBehaviour {

    [SerializeField]
    private Transform mItemGrid;
    [SerializeField]
    private GameObject mItemBase;
    [SerializeField]
    private GameObject mHeaderLabel;
    [SerializeField]
    private GameObject mAttentionLabel;
    [SerializeField]
    private GameObject mKeyNumberLabel;
    [SerializeField]
    private GameObject mUnitLabel;

    // スクロービュー
    private Transform scrollPanel;

    // 現在選択しているオブジェクト
    private GameObject OnTapObject;

    // 現在選択しているキャラのID
    private int OnTapCharaId;

    // 現在選択しているキャラが物語キャラか
    private int OnTapCharaIsStory;

    // 起動時のステータス
    private int firstStatus;

    /// <summary>
    /// These are compared with the int flags on MyRoomCharaDto and with firstStatus.
    /// </summary>
    private const int FLAG_ON = 1;

    private const int FLAG_OFF = 0;

    private void Awake()
    {
        scrollPanel = transform.Find("ScrollView");
        mHeaderLabel.GetComponent<UILabel>().text = Message.MyRoomCharaListPopupHeaderLabel;
        mAttentionLabel.GetComponent<UILabel>().text = Message.MyRoomCharaListPopupAttentionLabel;

        // The text is set on the template before any cloning, so every cell copy inherits it.
        mItemBase.transform.Find("NoLabel/Label").gameObject.GetComponent<UILabel>().text = Message.MyRoomCharaReleaseNoLabel;
    }

    public void ShowMyRoomCharaListPopup(int status)
    {
        // Only 0 (FLAG_OFF) means normal mode. Any other value puts CreateItem and
        // OnTapSubmitCharaButton into first-time mode.
        firstStatus = status;
        StartCoroutine(ShowTask());
    }

    public IEnumerator ShowTask()
    {
        // Resetting before Using makes each show load a fresh list.
        MyRoomCharaListDao.Reset();

        yield return StartCoroutine(MyRoomCharaListDao.Using());
        SetMyroomKeyInfo();
        SetCharaInfo();

        // The submit handler is added after the cells exist. Each run of ShowTask appends one more
        // handler to the same button.
        EventDelegate onClickEvent_SubmitButton = new EventDelegate(this, "OnTapSubmitCharaButton");
        UIEventTrigger uiEventTrigger_Submit = transform.Find("CharaChangeButton/Button").GetComponent<UIEventTrigger>();
        uiEventTrigger_Submit.onClick.Add(onClickEvent_SubmitButton);
    }

    // キャラ一覧情報をセットして一覧表示
    public void SetCharaInfo()
    {
        var charaList = MyRoomCharaListDao.CharaList;
        // count advances for every DTO, including ones CreateItem skips. Cell names and the
        // padding below therefore follow list positions, not the number of cells built.
        var count = 0;

        foreach (var data in charaList)
        {
            CreateItem(count, data);
            count++;
        }

        // CreateItem leaves OnTapObject null when no cell is built (the list is empty or every
        // entry is skipped for missing master data), or when the first entry is skipped and none
        // is active; then no frame is shown.
        if (OnTapObject != null)
        {
            OnTapObject.transform.Find("Frame").gameObject.SetActive(true);
        }
        GameObject dummyObj = scrollPanel.Find("DummySprite").gameObject;
        // Dummy sprites fill out the last row of three. For example, count 7 gives 7 % 3 = 1, so
        // two dummies are added; count 9 adds none.
        if (count % 3 != 0)
        {
            for (int i = 0; i < (3 - count % 3); i++)
            {
                GameObject nullObj = Instantiate(dummyObj, mItemGrid);
                nullObj.SetActive(true);
            }
        }
        // The template is moved under the popup root and hidden, so it is not laid out as a grid
        // cell. Clones are activated on their own in CreateItem.
        mItemBase.transform.parent = this.transform;
        mItemBase.SetActive(false);
        // The grid is laid out first, so the table repositions using the grid's new size.
        mItemGrid.GetComponent<UIGrid>().Reposition();
		scrollPanel.Find ("Table").GetComponent<UITable> ().Reposition ();
    }

    //  アイテムを生成
    private void CreateItem(int index, MyRoomCharaDto data)
    {
        var titleId = data.TitleId;
        var charaId = data.CharaId;
        var activeFlg = data.ActiveFlag;
        var messageFlg = data.CompelMessageFlag;
        var releaseFlg = data.ReleaseFlag;
        var isStoryFlag = data.IsStoryFlag;
        var totalScore = data.TotalScore;

        var charaDto = MasterDao.MCharaDao.GetDto(charaId);
        var titleDto = MasterDao.MTitleDao.GetDto(titleId); 

        // An entry with no master chara or title row gets no cell, no handlers and no chance to be
        // selected.
        if(charaDto == null || titleDto == null)
        {
            return;
        }

        GameObject createObject = Instantiate(mItemBase, mItemGrid);
        // The name is zero-padded, so index 7 becomes "007" and cell names sort in list order.
        createObject.name = index.ToString("D3");

        string charaName = charaDto.Name;
        // キャラ名ラベル
        createObject.transform.Find("CharaLabel").GetComponent<UILabel>().text = charaName;

        string imageFilePath = data.ImageFilePath;
        // キャラ画像
        if (imageFilePath != string.Empty)
        {
            System.Action<Texture2D> successLoadTexture = delegate(Texture2D texture)
            {
                // On load the spinner is hidden and the texture starts fully transparent. Enabling
                // TweenAlpha then fades it in.
                createObject.transform.Find("Loading").gameObject.SetActive(false);
                var charaTexture = createObject.transform.Find("Texture").GetComponent<UITexture>();
                charaTexture.mainTexture = texture;
                charaTexture.alpha = 0;
                createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            };
            createObject.AddComponent<LazyLoadTexture>().SetUrl(imageFilePath, successLoadTexture);
        }
        // タイトルロゴ
        StartCoroutine(
          CommonWebRequest.Texture(
            titleDto.ImgUrl,
            delegate(Texture2D texture)
            {
                createObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
            })
        );

        // 物語閲覧済みならタップイベントを追加
        EventDelegate eventDelegate_Chara = new EventDelegate(this, "OnTapChara");
        // These parameter slots must match OnTapChara's (charaId, createObject, isStoryFlag). The
        // method is found by name.
        eventDelegate_Chara.parameters[0].value = charaId;
        eventDelegate_Chara.parameters[1].value = createObject;
        eventDelegate_Chara.parameters[2].value = isStoryFlag;

        EventDelegate eventDelegate_ExchangeChara = new EventDelegate(this, "OnTapExchangeChara");
        // The seven slots follow OnTapExchangeChara's parameter order. Slot 4 passes the character
        // name as its itemName.
        eventDelegate_ExchangeChara.parameters[0].value = charaId;
        eventDelegate_ExchangeChara.parameters[1].value = data.Point;
        eventDelegate_ExchangeChara.parameters[2].value = data.GetItemId;
        eventDelegate_ExchangeChara.parameters[3].value = data.ExchangeGetItemId;
        eventDelegate_ExchangeChara.parameters[4].value = charaName;
        eventDelegate_ExchangeChara.parameters[5].value = imageFilePath;
        eventDelegate_ExchangeChara.parameters[6].value = isStoryFlag;

        // Both delegates are built, but at most one is attached. Released cells get OnTapChara,
        // unreleased cells with ExchangeFlag get the exchange handler, and others get no tap
        // action.
        UIEventTrigger uiEventTrigger = createObject.AddComponent<UIEventTrigger>();

        GameObject noLabel = createObject.transform.Find("NoLabel").gameObject;
        GameObject levelLabel = createObject.transform.Find("LevelLabel").gameObject;
        // 物語登場枠の利用済み判定
        if (releaseFlg == FLAG_ON)
        {
            noLabel.SetActive(false);
            uiEventTrigger.onClick.Add(eventDelegate_Chara);

            // A level of 0 or less leaves the level indicator hidden.
            if (data.Level > 0)
            {
                levelLabel.SetActive(true);
                levelLabel.transform.Find("Level").GetComponent<UILabel>().text = string.Format(Message.MyRoomCharaListPopupLevelLabel, data.Level);
            }
            else
            {
                levelLabel.SetActive(false);
            }

        }
        else
        {
            noLabel.SetActive(true);

            // 利用可能の場合、交換ポイントラベルを表示、交換タップイベントとつける
            if (data.ExchangeFlag == FLAG_ON)
            {
                // The key count is fixed at "1" and the point cost goes beside it.
                noLabel.transform.Find("Price/KeyNum").gameObject.GetComponent<UILabel>().text = "1";
                noLabel.transform.Find("Price/Label").gameObject.GetComponent<UILabel>().text =  data.Point.ToString();

                uiEventTrigger.onClick.Add(eventDelegate_ExchangeChara);
            }
            else
            {
                 noLabel.transform.Find("Price/KeyNum").gameObject.GetComponent<UILabel>().text = "-";
                noLabel.transform.Find("Price/Label").gameObject.GetComponent<UILabel>().text = Message.ShopPriceNo;

                // 未使用(NO ID)の場合は灰色のままにしておく
                noLabel.transform.Find("Price").gameObject.GetComponent<UISprite>().color = Color.gray;
            }

            // 物語登場枠が利用ポイントで使用できない枠の場合は火力インジケータ枠の表示は非表示
            levelLabel.SetActive(false);

            // スコアみの表示
            noLabel.transform.Find("ScoreLabel/Score").GetComponent<UILabel>().text = string.Format(Message.MyRoomCharaListPopupScoreLabel, totalScore);

            // The inline score shows only in normal mode with a nonzero score. First-time mode
            // shows FirstScorePop instead.
            if (totalScore == 0 || firstStatus != FLAG_OFF)
            {
                noLabel.transform.Find("ScoreLabel").gameObject.SetActive(false);
            }
        }

        // In first-time mode this hides the level indicator on every cell, including released ones
        // set visible above.
        if (firstStatus != FLAG_OFF)
        {
            levelLabel.SetActive(false);
            if (totalScore > 0)
            {
                createObject.transform.Find("FirstScorePop").gameObject.SetActive(true);
                createObject.transform.Find("FirstScorePop/Score").GetComponent<UILabel>().text = string.Format(Message.MyRoomCharaListPopupScorePop, totalScore);
            }
        }

        // アクティブ枠のみのタップ対応
        GameObject frame = createObject.transform.Find("Frame").gameObject;
        // A later active cell overwrites an earlier one, so the last active entry wins. If none is
        // active, the cell at index 0 is kept. Every frame is hidden here, and SetCharaInfo turns
        // on only the selected one.
        if (activeFlg == FLAG_ON)
        {
            OnTapObject = createObject;
            OnTapCharaId = charaId;
            OnTapCharaIsStory = isStoryFlag;
        }
        else if (index == 0)
        {
            OnTapObject = createObject;
            OnTapCharaId = charaId;
            OnTapCharaIsStory = isStoryFlag;
        }
        frame.SetActive(false);

        // メッセージ枠のプレイマークがあったら表示
        GameObject playIcon = createObject.transform.Find("PlayIcon").gameObject;
        if (messageFlg == FLAG_ON)
        {
            playIcon.SetActive(true);
        }
        else
        {
            playIcon.SetActive(false);
        }

        // This is needed because the template may already be inactive when it is cloned.
        createObject.SetActive(true);
    }

    // キャラ枠をタップ
    private void OnTapChara(int charaId, GameObject createObject, int isStoryFlag)
    {
        GameObject frameObject = createObject.transform.Find("Frame").gameObject;
        // An active frame marks the selected cell. Tapping the selected cell again keeps the
        // selection but still updates OnTapCharaIsStory.
        if (!frameObject.activeSelf)
        {
            // ひとつ前にアクティブだった枠のアクティブ化を消す
            OnTapObject.transform.Find("Frame").gameObject.SetActive(false);
            // 選択された枠をアクティブに
            frameObject.SetActive(true);
            OnTapObject = createObject;
            OnTapCharaId = charaId;
        }
        OnTapCharaIsStory = isStoryFlag;
    }

    private void OnTapExchangeChara(int charaId, int point, int getItemId, int exchangeGetItemId, string itemName, string imagePath, int isStoryFlag)
    {
        // 取得済でないものは交換ポイント表示を行う

        if (isStoryFlag == FLAG_OFF)
        {
            // 確認表示する
            string itemNameConfirmMessage = string.Format(Message.MyRoomCharaStoryAddLaterAttention, itemName);

            MessagePopup.Format formatGold = new MessagePopup.Format();
            formatGold.SetButton(Message.Yes, () => {
                CommonPopupManager.ClosePopup();

                GameObject charaReleasePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaReleasePopup"), null);
                charaReleasePopup.GetComponent<MyRoomCharaReleasePopup>().ShowPopup(point, getItemId, exchangeGetItemId, itemName, imagePath, charaId, MyRoomCharaListDao.MyroomKeyCount);
            });
            var checkPopup = CommonPopupManager.ShowSmallPopupMessage(itemNameConfirmMessage, null, 16, formatGold, false, false, "[0e1438]");
            // ResizeFreely lets the label grow to fit long names.
            checkPopup.transform.Find("Label").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
        } else
        {
            GameObject charaReleasePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaReleasePopup"), null);
            charaReleasePopup.GetComponent<MyRoomCharaReleasePopup>().ShowPopup(point, getItemId, exchangeGetItemId, itemName, imagePath, charaId, MyRoomCharaListDao.MyroomKeyCount);
        }
    }

    // 決定ボタン
    private void OnTapSubmitCharaButton()
    {
        // There is nothing to submit when no cell was selected during build.
        if (OnTapObject == null)
        {
            return;
        }
        string charaName = OnTapObject.transform.Find("CharaLabel").GetComponent<UILabel>().text;
        // Normal mode goes straight to the confirmation. First-time mode goes through the story
        // check, which uses the first-time message.
        if (firstStatus == FLAG_OFF)
        {
            string text = string.Format(Message.MyRoomCharaListPopupComfirmMessage, charaName);
            OpenConfirmPopup(text);
        } else
        {
            OnTapSubmitCharaAddStoryCheck(charaName, true);
        }
    }

    // 確認ポップアップを開く
    private void OpenConfirmPopup(string comfirmMessage)
    {
        MessagePopup.Format formatGold = new MessagePopup.Format();
        // The submit button starts the save. The cancel button only closes the confirmation.
        formatGold.SetButton(Message.MyRoomCharaListPopupSubmitButton, () => {
            StartCoroutine(SetCharaTask());
        }, Message.MyRoomCharaListPopupCancelButton, () => {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(comfirmMessage, null, 20, formatGold, false, false, "[0e1438]");
    }

    // 物語登場キャラかどうか
    private void OnTapSubmitCharaAddStoryCheck(string charaName, bool firstFlag = false)
    {
        // OnTapCharaIsStory comes from the most recent tap, or from the initial selection made in
        // CreateItem.
        if (OnTapCharaIsStory == FLAG_OFF)
        {
            // 確認表示する
            string itemNameConfirmMessage = string.Format(Message.MyRoomCharaStoryAddLaterAttention, charaName);

            MessagePopup.Format formatGold = new MessagePopup.Format();
            formatGold.SetButton(Message.Yes, () => {
                CommonPopupManager.ClosePopup();

                string text = string.Format(Message.MyRoomCharaListPopupComfirmFirstMessage, charaName);
                OpenConfirmPopup(text);
            });
            var checkPopup = CommonPopupManager.ShowSmallPopupMessage(itemNameConfirmMessage, null, 16, formatGold, false, false, "[0e1438]");
            checkPopup.transform.Find("Label").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
        }
        else
        {
            string text = string.Format(Message.MyRoomCharaListPopupComfirmFirstMessage, charaName);
            OpenConfirmPopup(text);
        }
    }

    private IEnumerator SetCharaTask()
    {
        Dictionary<string,object> sendDic = new Dictionary<string, object>();
        // OnTapCharaId is read when the save starts. The scene reloads after the DAO coroutine
        // ends, with no check of its result.
        sendDic.Add("chara_id", OnTapCharaId);

        yield return StartCoroutine(MyRoomSettingDao.Using("/api/myroom_setting_api.php", sendDic));

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
    }

    // 戻るボタン
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    // マイルームキー数を表示
    public void SetMyroomKeyInfo()
    {
        // マイルームキー数セット
        mKeyNumberLabel.GetComponent<UILabel>().text = MyRoomCharaListDao.MyroomKeyCount.ToString();

        // 桁数に応じてUnit部分の位置を調整
        if (MyRoomCharaListDao.MyroomKeyCount >= 100)
        {
            mUnitLabel.transform.localPosition = new Vector3(mUnitLabel.transform.localPosition.x + 20.0f, mUnitLabel.transform.localPosition.y, mUnitLabel.transform.localPosition.z);
        }
        else if (MyRoomCharaListDao.MyroomKeyCount >= 10)
        {
            mUnitLabel.transform.localPosition = new Vector3(mUnitLabel.transform.localPosition.x + 10.0f, mUnitLabel.transform.localPosition.y, mUnitLabel.transform.localPosition.z);
        }
    }
}
