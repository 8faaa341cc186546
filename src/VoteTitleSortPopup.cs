/*
 * Shows a popup of title buttons that lets the user pick vote titles, with a separate saved
 * selection for the MULTI and GROUP tabs. Awake reads the current tab from
 * VoteOfficeSceneController and loads that tab's saved title ids from PrefsCustomData. StartTask
 * then builds buttons from VoteOfficeDao.MVoteTitleDic and colors the selected ones. Each tap
 * toggles a title in the saved data and reloads titleIdList from it. Reset clears both the colors
 * and the saved key, and decide asks the controller to apply the data before closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class VoteTitleSortPopup : MonoBehaviour {
    [SerializeField]
    GameObject titleButton;

    /// <summary>
    /// Parent for the instantiated buttons; the UIGrid on it lays them out.
    /// </summary>
    private Transform titleGrid;

    // タイトルボタン格納グリッド
    private UIGrid uiGrid;

    // 選択中タイトルのリスト
    List<int> titleIdList = new List<int>();

    // 一時保存用のタイトルリスト
    List<int> saveTitleIdList = new List<int>();

    // カラーコード
    Color colorWhite;
    /// <summary>
    /// Selected buttons use the blue background with white text, and unselected ones swap the two.
    /// </summary>
    Color colorBlue;

    /// <summary>
    /// Source of currentTab, which picks the saved-data key for every load, save and delete.
    /// </summary>
    VoteOfficeSceneController voteOfficeController;

    /// <summary>
    /// Runs before Start, so the selection and colors are ready when StartTask creates the buttons.
    /// </summary>
    void Awake() {
        // インスタンス取得
        voteOfficeController = FindObjectOfType<VoteOfficeSceneController>();

        // タイトルソートポップアップのタブタイプによる分岐
        switch(voteOfficeController.currentTab) {
            // 2人ボイス
            case VoteOfficeSceneController.TAB.MULTI:
                // A missing saved list leaves an empty selection; tabs other than MULTI and GROUP
                // keep the field's initial empty list.
                if(PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI") != null) {
                    titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
                } else {
                    titleIdList = new List<int>();
                }
                break;

            // グループ
            case VoteOfficeSceneController.TAB.GROUP:
                if(PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP") != null) {
                    titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
                } else {
                    titleIdList = new List<int>();
                }
                break;
        }

        // タイトルボタン格納グリッド
        titleGrid = gameObject.transform.Find("ScrollPanel/Grid").transform;
        // uiGrid also supplies the child list that tapping and reset walk through.
        uiGrid = titleGrid.GetComponent<UIGrid>();

        // Both parses use fixed hex strings and run before any button is colored in Start.
        ColorUtility.TryParseHtmlString("#FFFFFF", out colorWhite);
        ColorUtility.TryParseHtmlString("#0E143A", out colorBlue);
    }

    void Start() {
        // 実行
        StartTask();
    }

    // 実行
    public void StartTask() {
        // マスタタイトルデータ
        var titleDic = VoteOfficeDao.MVoteTitleDic;

        // タイトルボタンリスト
        SetTitleButtonList(titleDic);

        // Repositioning after all buttons exist makes the grid lay them out.
        uiGrid.Reposition();

        gameObject.transform.Find("TitleBackground/TitleLabel").GetComponent<UILabel>().text = Message.VoteTitleSortLabel;
        gameObject.transform.Find("Description").GetComponent<UILabel>().text = Message.VoteTitleSortDescriptionLabel;
        gameObject.transform.Find("ResetButton/Label").GetComponent<UILabel>().text = Message.VoteTitleSortResetButton;
    }

    /// <summary>
    /// タイトルボタンリスト
    /// </summary>
    /// <param name="titleList">マスタタイトルリスト</param>
    private void SetTitleButtonList(IDictionary<int, MVoteTitleDto> titleList) {
        // 参稿キャラクターが所持するタイトルID
        List<int> titleIdList = new List<int>();

        // マスタタイトルデータ
        foreach(var mVoteTitle in titleList) {
            // グループタブのみ
            if(voteOfficeController.currentTab == VoteOfficeSceneController.TAB.GROUP) {
                // 参稿キャラクター
                foreach(var voteCharaInfo in VoteOfficeDao.VoteInfoListDao.GetCharaDtoList()) {
                    // タイトルID
                    foreach(int titleId in voteCharaInfo.VoteTitleIdList) {
                        // タイトルID同士がマッチ且つ未登録
                        if(titleId == mVoteTitle.Key && !titleIdList.Contains(titleId)) {
                            // The local titleIdList, which hides the field, keeps a title from
                            // getting a second button when several characters share it. On the
                            // group tab, only titles held by some character get a button, so two
                            // characters both listing title 5 still produce one button.
                            titleIdList.Add(titleId);

                            // タイトルリスト生成
                            CreateTitleButton(mVoteTitle.Key, mVoteTitle.Value);
                        }
                    }
                }

            } else {
                // 2人ボイスタブ、タイトルリスト生成
                CreateTitleButton(mVoteTitle.Key, mVoteTitle.Value);
            }
        }
    }

    /// <summary>
    /// タイトルボタン生成
    /// </summary>
    /// <param name="titleId">タイトルID</param>
    /// <param name="titleDto">タイトルData Transfer Object</param>
    private void CreateTitleButton(int titleId, MVoteTitleDto titleDto) {
        // ボタン生成
        GameObject titleObj = Instantiate(this.titleButton, titleGrid);
        // The object name carries the title id, which OnTapTitleButton compares to find the tapped
        // button.
        titleObj.name = titleId.ToString();

        // スケール
        titleObj.transform.localScale = new Vector3(1f, 1f, 1f);

        // タイトル名
        titleObj.transform.Find("Label").GetComponent<UILabel>().text = titleDto.TitleName;

        // 選択状態
        if(titleIdList.Contains(titleId)) {
            // The initial color follows the saved selection loaded in Awake.
            titleObj.GetComponent<UISprite>().color = colorBlue;
            titleObj.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
        } else {
            titleObj.GetComponent<UISprite>().color = colorWhite;
            titleObj.transform.Find("Label").GetComponent<UILabel>().color = colorBlue;
        }

        // ボタンタップ処理
        EventDelegate onTapTitleButton = new EventDelegate(this, "OnTapTitleButton");
        // Binds this button's title id as the argument OnTapTitleButton receives.
        onTapTitleButton.parameters[0].value = titleId;
        UIEventTrigger titleButton = titleObj.GetComponent<UIEventTrigger>();
        titleButton.onClick.Add(onTapTitleButton);
    }

    // ボタンタップ処理
    public void OnTapTitleButton(int titleId) {
        // タイトルボタンリスト
        foreach(Transform titleButton in uiGrid.GetChildList()) {
            // 選択状態
            if(titleIdList.Contains(titleId)) {
                // 対象ボタンの場合
                if(titleButton.gameObject.name == titleId.ToString()) {
                    // ボタンカラー
                    titleButton.GetComponent<UISprite>().color = colorWhite;
                    // Tapping a selected title turns it white, removes its id from the tab's saved
                    // list and reloads the field from storage so both agree; buttons with other
                    // names are left alone.
                    titleButton.transform.Find("Label").GetComponent<UILabel>().color = colorBlue;

                    // タイトルリストから対象のID削除
                    switch(voteOfficeController.currentTab) {
                        // 2人ボイス
                        case VoteOfficeSceneController.TAB.MULTI:
                            PrefsCustomData.Remove("VOTEOFFICE_POPUP_TITLE_SORT_MULTI", titleId);
                            titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
                            break;

                        // グループ
                        case VoteOfficeSceneController.TAB.GROUP:
                            PrefsCustomData.Remove("VOTEOFFICE_POPUP_TITLE_SORT_GROUP", titleId);
                            titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
                            break;
                    }
                }

            } else {
                // 対象ボタンの場合
                if(titleButton.gameObject.name == titleId.ToString()) {
                    // ボタンカラー
                    titleButton.GetComponent<UISprite>().color = colorBlue;
                    // Tapping an unselected title turns it blue, saves its id with 0 as the extra
                    // argument and then reloads the field from storage.
                    titleButton.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
                    switch(voteOfficeController.currentTab) {
                        // 2人ボイス
                        case VoteOfficeSceneController.TAB.MULTI:
                            PrefsCustomData.Set("VOTEOFFICE_POPUP_TITLE_SORT_MULTI", titleId, 0);
                            titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
                            break;

                        // グループ
                        case VoteOfficeSceneController.TAB.GROUP:
                            PrefsCustomData.Set("VOTEOFFICE_POPUP_TITLE_SORT_GROUP", titleId, 0);
                            titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
                            break;
                    }
                }
            }
        }
    }

    // リセットボタン処理
    public void OnResetButton() {
        // nullチェック
        if(uiGrid.GetChildList() != null) {
            // タイトルボタンリスト
            foreach(Transform titleButton in uiGrid.GetChildList()) {
                // Every button is repainted as unselected before the tab's saved key is deleted.
                titleButton.Find("Label").GetComponent<UILabel>().color = colorBlue;
                titleButton.GetComponent<UISprite>().color = colorWhite;
            }

            // 実行
            switch(voteOfficeController.currentTab) {
                // 2人ボイス
                case VoteOfficeSceneController.TAB.MULTI:
                    // Deletes through VCPermanentData rather than PrefsCustomData, under the same
                    // key that Awake and the tap handler use.
                    VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
                    break;

                // グループ
                case VoteOfficeSceneController.TAB.GROUP:
                    VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
                    break;
            }

            // 選択中タイトルのリストを初期化
            titleIdList = new List<int>();
        }
    }

    // 決定ボタン
    public void OnDecideButton() {
        // データのセット
        voteOfficeController.SetData(false);

        // リストを初期化
        titleIdList = null;

        // ポップアップを閉じる
        CommonPopupManager.ClosePopup();
    }

    // 閉じるボタン処理
    public void OnCloseButton() {
        // ポップアップを閉じる
        CommonPopupManager.ClosePopup();
    }
}
