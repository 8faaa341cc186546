/*
 * Builds a title's main tab: a wrapping, horizontally scrolling row of character images, and under
 * it the story list for the centred character, filtered by a purchase tab and shown in ascending
 * or descending order. Start reads the title id and the saved sort order, loads the master data,
 * clones a character template for each character and applies the title's theme colours. Dragging,
 * or the left and right buttons, change the shared offset mTotalX, which Update eases toward
 * mCenteringX while RepositionChara lays the images out. When centring ends, ShowGstory rebuilds
 * the story rows in a coroutine. Each row is named after its list index, so sorting and the
 * purchase refresh can find and reorder rows, and the popups call back to refresh the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// タイトルのメインタブ.
/// </summary>
public class TitleMainContainer : MonoBehaviour {

    /// <summary> タイトル別初期タブ指定 </summary>
    public enum TAB {
        /// <summary> 全てのエピソード </summary>
        ALL = 0,
        /// <summary> 未購入エピソード </summary>
        NOT_PURCHASE = 1,
        /// <summary> 購入済エピソード </summary>
        PURCHASE = 2,
    }
    /// <summary> キャラレンダラーの締め付け </summary>
    private const float CHARA_CELL = 110.0f;
    /// <summary> 親のスクロールビュー </summary>
    private UIScrollView mParentScrollView;
    /// <summary> キャラドラッグスクロールビュー </summary>
    private UIDragScrollView mCharaDragScrollView;
    /// <summary> 表示Dto </summary>
    private MTitleDto mMTitleDto;
    /// <summary> キャラ画像リスト </summary>
    private IList<Transform> mCharaImgList = new List<Transform>();
    /// <summary> キャラストーリーリスト </summary>
    private IList<MCharaDto> mMCharaDtoList;
    /// <summary> ストーリーリスト </summary>
    private IList<MGstoryDto> mMGstoryDtoList;
    /// <summary> 並び順が降順か判定 エピソード毎は変えない為、再読込時に初期化 </summary>
    private bool isSortAscending = true;
    /// <summary> キャラランダラー </summary>
    private Transform mCharaGrid;
    /// <summary> キャラランダラーの元 </summary>
    private GameObject mCharaBase;
    /// <summary> ストーリーランダラー </summary>
    private Transform mStoryGrid;
    /// <summary> ストーリーランダラーの元 </summary>
    private GameObject mStoryBase;
    /// <summary> ストーリーランダラークラス </summary>
    private UIGrid mStoryGridClass;
    /// <summary> ストーリーランダラートゥイーン </summary>
    private TweenAlpha mStoryGridTween;
    /// <summary> 選択しているキャラインデックス </summary>
    private int mCenterCharaIndex = 0;
    /// <summary> 選択しているキャラインデックス仮 </summary>
    private int mCenterCharaIndexTmp = 0;
    /// <summary> キャラ名ラベル </summary>
    private UILabel mCharaNameLabel;
    /// <summary> キャラ情報名ラベル </summary>
    private UILabel mCharaIntroductionNameLabel;
    /// <summary> キャラ、カウントラベル </summary>
    private UILabel mCharaCountLabel;
    /// <summary> キャラ、カウントラベル最大 </summary>
    private UILabel mCharaCountMaxLabel;
    /// <summary> すべてラベル </summary>
    private UILabel mAllStoryLabel;
    /// <summary> 未購入ラベル </summary>
    private UILabel mNotPurchaseStoryLabel;
    /// <summary> 購入済ラベル </summary>
    private UILabel mPurchaseStoryLabel;
    /// <summary> ソートからの矢印の回転 </summary>
    private TweenRotation mSortArrowTween;

    /// <summary> ストーリー表示実行中タスク </summary>
    private IEnumerator mShouGstoryTask;

    /// <summary> フラグON </summary>
    private const int FLAG_ON = 1;
    /// <summary> フラグOFF </summary>
    private const int FLAG_OFF = 0;

    /// <summary> どこかまではハードコードしておくカフェ </summary>
    private const int TITLE_KOICAFE = 45;

    /// <summary> ソート用文言(Release) </summary>
    private string Tab = "MAIN";

    /// <summary> 選ばれている表示タブ </summary>
    private TAB nowSelectTab;
    /// <summary> ストーリー数ないよ </summary>
    private UILabel mExistStoryLabel;

    /// <summary> キャラドラッグ中か </summary>
    private bool mIsDragChara;
    /// <summary> 縦スクロール判定中か </summary>
    private bool mIsCheckScroll;
    /// <summary> センタリング中か </summary>
    private bool mIsCentering;
    /// <summary> 前回のX座標 </summary>
    private float mBeforeX;
    /// <summary> 前回のY座標 </summary>
    private float mBeforeY;
    /// <summary> X移動量合計 </summary>
    private float mTotalX;
    /// <summary> Y移動量合計 </summary>
    private float mTotalY;
    /// <summary> センタリング目標X </summary>
    private float mCenteringX;

    /// <summary>
    /// スクリーンレート.
    /// </summary>
    private float screenRate = 1.0f;

    /// <summary>
    /// Everything after the title and character checks depends on both DTOs, so an early return
    /// here skips building and theming the whole tab.
    /// </summary>
    private void Start() {
        // Converts screen pixels into UI units for drag handling. For example, if Screen.height is
        // 1708 the rate is 0.5, so a 20-pixel finger move becomes 10 units in Update.
        screenRate = 854f / Screen.height;
        // The key combines the title id and Tab ("MAIN"), so each title keeps its own sort choice.
        // The stored value is the localized label text itself, not a flag.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab))) {
            // Only an exact match with the new-story label switches to descending order; any other
            // stored text keeps the default ascending order.
            if (VCPermanentData.GetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab)) == Message.NewStorySortLabel) {
                isSortAscending = false;
            }
        } else {
            // On the first visit the release label is stored, so OnSortButton and later visits
            // always find a key.
            VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab), Message.ReleaseSortLabel);
        }

        // Dto作成
        var titleId = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0);
        // A title id of 0 means the previous scene set none; the code logs and falls back to id 1
        // instead of stopping.
        if (titleId == 0) {
            Debug.LogError("SessionDataKey.TITLE_SCENE_TITLE_IDにID設定して遷移して下さい");
            titleId = 1;
            Debug.LogError("今はとりあえずID1として動かします");
        }
        // A missing title sends the app to the error scene before any component is looked up, so
        // none of the fields below get set.
        this.mMTitleDto = MasterDao.MTitleDao.GetDto(titleId);
        if (this.mMTitleDto == null) {
            Debug.LogError("ERROR");
            StartCoroutine(CommonSceneManager.ErrorScene());
            return;
        }
        // The list must hold at least one character, because later code indexes mMCharaDtoList[0]
        // and builds the carousel from it.
        this.mMCharaDtoList = MasterDao.MCharaDao.GetDtoListTitle(titleId);
        if (this.mMCharaDtoList == null || this.mMCharaDtoList.Count <= 0) {
            Debug.LogError("ERROR");
            StartCoroutine(CommonSceneManager.ErrorScene());
            return;
        }

        // 各コンポーネント取得
        this.mParentScrollView = transform.parent.parent.GetComponent<UIScrollView>();
        this.mCharaGrid = transform.Find("CharaContainer/CharaGrid");
        this.mCharaBase = this.mCharaGrid.Find("CharaBase").gameObject;
        this.mCharaDragScrollView = transform.Find("CharaContainer").GetComponent<UIDragScrollView>();
        this.mStoryGrid = transform.Find("StoryGrid");
        this.mStoryBase = this.mStoryGrid.Find("StoryBase").gameObject;
        this.mStoryGridTween = mStoryGrid.GetComponent<TweenAlpha>();
        this.mStoryGridClass = mStoryGrid.GetComponent<UIGrid>();
        this.mCharaNameLabel = transform.Find("StoryHeader/CharaName").GetComponent<UILabel>();
        this.mSortArrowTween = transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<TweenRotation>();
        this.mCharaIntroductionNameLabel = transform.Find("CharaContainer/CharaButton/Name").GetComponent<UILabel>();
        this.mCharaCountLabel = transform.Find("CharaContainer/Count").GetComponent<UILabel>();
        this.mCharaCountMaxLabel = transform.Find("CharaContainer/CountMax").GetComponent<UILabel>();
        this.mAllStoryLabel = transform.Find("StoryRefine/All/Label").GetComponent<UILabel>();
        this.mNotPurchaseStoryLabel = transform.Find("StoryRefine/NotPurchase/Label").GetComponent<UILabel>();
        this.mPurchaseStoryLabel = transform.Find("StoryRefine/Purchase/Label").GetComponent<UILabel>();

        // The StoryGrid object also carries a UILabel, which ShowGstoryTask uses for the message
        // shown when no stories exist; it starts empty.
        this.mExistStoryLabel = transform.Find("StoryGrid").GetComponent<UILabel>();
        this.mExistStoryLabel.text = string.Empty;
        this.mExistStoryLabel.color = this.mMTitleDto.TextColor1;

        // 前のシーンで選択していたキャラを取得
        var selectCharaId = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_SELECT_CHARA, 0);
        // The selected character id is cleared right after reading, so it affects only this one
        // entry into the scene.
        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_CHARA, 0);
        // キャラ作成
        var selectIndex = 0;
        var tmpIndex = 0;
        // Characters are created in list order, so index i refers to the same character in
        // mMCharaDtoList and mCharaImgList.
        foreach (var dto in this.mMCharaDtoList) {
            CreateChara(tmpIndex, dto);
            // If several entries share the selected id, the last one wins. If none matches,
            // selectIndex stays 0.
            if (dto.CharaId == selectCharaId) {
                selectIndex = tmpIndex;
            }
            ++tmpIndex;
        }
        // キャラ数が1以下だったら、左右ボタン非アクティブ
        if (this.mCharaImgList.Count <= 1) {
            transform.Find("CharaContainer/LeftButton").gameObject.SetActive(false);
            transform.Find("CharaContainer/RightButton").gameObject.SetActive(false);
        }
        // 作成完了
        this.mCharaBase.transform.parent = transform;
        this.mCharaBase.SetActive(false);
        // Index 0 needs no animation, so it is laid out at offset 0 and its stories load right
        // away.
        if (selectIndex == 0) {
            // 初期状態
            RepositionChara(0);
            ShowGstory(0);
        } else {
            // 回して初期状態に
            for (int i = 0; i < selectIndex; ++i) {
                // Each call moves the target one more cell to the right. For selectIndex 2 this
                // gives mCenteringX = -220 and mCenterCharaIndexTmp = 2, and Update then slides
                // there and loads that character's stories.
                OnRightCharaButton();
            }
        }

        // ソート要素にテーマカラー適応
        transform.Find("CharaContainer/Shadow1").GetComponent<UISprite>().color = this.mMTitleDto.BgColor1;
        transform.Find("CharaContainer/Shadow2").GetComponent<UISprite>().color = this.mMTitleDto.BgColor1;
        transform.Find("CharaContainer/Shadow3").GetComponent<UISprite>().color = this.mMTitleDto.BgColor1;
        transform.Find("CharaContainer/Shadow3").GetComponent<UISprite>().alpha = 0.25f;
        transform.Find("CharaContainer/Shadow4").GetComponent<UISprite>().color = this.mMTitleDto.BgColor1;
        transform.Find("CharaContainer/Shadow4").GetComponent<UISprite>().alpha = 0.25f;
        transform.Find("CharaContainer/CharaButton").GetComponent<UISprite>().color = this.mMTitleDto.BgColor4;
        transform.Find("CharaContainer/CharaButton/Frame").GetComponent<UISprite>().color = this.mMTitleDto.TextColor2;
        {
            UILabel label = transform.Find("CharaContainer/CharaButton/Label").GetComponent<UILabel>();
            label.color = this.mMTitleDto.TextColor2;
            // どこかまではハードコードしておく
            if (this.mMTitleDto.TitleId == TITLE_KOICAFE) {
                label.text = Message.TitleIntroduction;
                label.transform.localPosition = Vector3.zero;
            }
            else {
                label.text = Message.CharaIntroduction;
                label.transform.localPosition = new Vector3(0.0f, -12.0f, 0.0f);
            }
            this.mCharaIntroductionNameLabel.color = this.mMTitleDto.TextColor2;
        }
        // The All tab is highlighted at start because nowSelectTab defaults to TAB.ALL, which is
        // 0.
        this.mAllStoryLabel.color = this.mMTitleDto.BgColor4;
        this.mNotPurchaseStoryLabel.color = this.mMTitleDto.TextColor1;
        this.mPurchaseStoryLabel.color = this.mMTitleDto.TextColor1;

        this.mAllStoryLabel.text = Message.AllStoryButton;
        this.mNotPurchaseStoryLabel.text = Message.NotPurchaseStoryButton;
        this.mPurchaseStoryLabel.text = Message.PurchaseStoryButton;

        transform.Find("StoryRefine/All").GetComponent<UISprite>().color = this.mMTitleDto.BgColor3;
        transform.Find("StoryRefine/NotPurchase").GetComponent<UISprite>().color = this.mMTitleDto.BgColor3;
        transform.Find("StoryRefine/Purchase").GetComponent<UISprite>().color = this.mMTitleDto.BgColor3;
        transform.Find("StoryRefine/All/Line").GetComponent<UISprite>().color = this.mMTitleDto.BgColor4;
        transform.Find("StoryRefine/NotPurchase/Line").GetComponent<UISprite>().color = this.mMTitleDto.BgColor4;
        transform.Find("StoryRefine/Purchase/Line").GetComponent<UISprite>().color = this.mMTitleDto.BgColor4;

        transform.Find("StoryRefine/All/Line").gameObject.SetActive(true);

        transform.Find("StoryHeader/Icon").GetComponent<UISprite>().color = this.mMTitleDto.TextColor1;
        this.mCharaNameLabel.color = this.mMTitleDto.TextColor1;
        transform.Find("StoryHeader/SelectBox").GetComponent<UISprite>().color = this.mMTitleDto.BgColor3;
        transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<UISprite>().color = this.mMTitleDto.TextColor1;
        transform.Find("StoryHeader/SelectBox/Frame").GetComponent<UISprite>().color = this.mMTitleDto.TextColor1;
        {
            UILabel label = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();

            // OnSortButton reads this label text to decide the next state, so the label and
            // isSortAscending must agree from the start.
            if (this.isSortAscending) {
                label.text = Message.ReleaseSortLabel;
            } else {
                label.text = Message.NewStorySortLabel;
            }

            label.color = this.mMTitleDto.TextColor1;
        }
        this.mCharaCountLabel.color = this.mMTitleDto.TextColor2;
        this.mCharaCountMaxLabel.color = this.mMTitleDto.TextColor2;
    }

    /// <summary>
    /// キャラ作成.
    /// </summary>
    /// <param name="index">インデックス</param>
    /// <param name="dto">キャラDto</param>
    private void CreateChara(int index, MCharaDto dto) {
        // Each clone is parented under CharaGrid. Its zero-padded name records its creation index,
        // for example 7 gives "007".
        var createObject = Instantiate(this.mCharaBase, this.mCharaGrid) as GameObject;
        createObject.name = index.ToString("000");
        // タップイベント
        var changeEvent = new EventDelegate(this, "OnTapChara");
        changeEvent.parameters[0].value = index;
        var trigger = createObject.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(changeEvent);

        bool isComingSoon = false;
        var tmpStoryList = MasterDao.MGstoryDao.GetDtoListTitleChara(this.mMTitleDto.TitleId, dto.CharaId);
        // A character with no stories for this title is shown grey and monochrome, with a
        // coming-soon label.
        if (tmpStoryList.Count == 0) {
            // まだ公開できるストーリーないよ
            var texture = createObject.transform.Find("Texture").GetComponent<UITexture>();
            texture.shader = Shader.Find("Custom/Monochrome");
            texture.color = Color.gray;
            createObject.transform.Find("ComingSoon").gameObject.SetActive(true);
            createObject.transform.Find("ComingSoon").GetComponent<UILabel>().text = Message.CharaCommingSoon;
            isComingSoon = true;
        }

        // Sets up the all-free banner for this clone, using the same title and character story
        // lookup.
        DisplayAllFreeAnnounce(createObject, dto.CharaId);

        // 非同期画像ロード
        createObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl,
            delegate (Texture2D texture) {
                // Runs once the texture has downloaded. It hides the loading indicator, keeps the
                // widget's height and derives the width so the picture keeps its aspect ratio.
                createObject.transform.Find("Loading").gameObject.SetActive(false);
                var image = createObject.transform.Find("Texture").GetComponent<UITexture>();
                image.mainTexture = texture;
                // For example, with a widget height of 200 and a 400×600 texture, the rate is
                // 0.333 and the width becomes 133.
                float rate = (float)image.height / texture.height;
                image.width = (int)(texture.width * rate);
                // The UV rect samples 99% of the texture in each direction, starting from the
                // origin.
                image.uvRect = new Rect(0f, 0f, 0.99f, 0.99f);
                image.alpha = 0;
                createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;

                // isComingSoon is captured by the closure, so the coming-soon label fades in
                // together with the image.
                if (isComingSoon) {
                    createObject.transform.Find("ComingSoon").GetComponent<TweenAlpha>().enabled = true;
                }
            }
        );
        // Adding in creation order keeps mCharaImgList aligned with mMCharaDtoList, which
        // RepositionChara and OnReleaseChara rely on.
        this.mCharaImgList.Add(createObject.transform);
    }

    /// <summary>
    /// ストーリー作成.
    /// </summary>
    private void ShowGstory(int charaIndex) {
        // Stopping the coroutine that is still running keeps two rebuilds from filling StoryGrid
        // at the same time when the user switches quickly.
        if (null != this.mShouGstoryTask) {
            StopCoroutine(this.mShouGstoryTask);
        }
        // The enumerator is stored so the next call can stop this exact run.
        this.mShouGstoryTask = this.ShowGstoryTask(charaIndex);
        StartCoroutine(this.mShouGstoryTask);
    }

    /// <summary>
    /// ストーリー作成タスク.
    /// </summary>
    private IEnumerator ShowGstoryTask(int charaIndex) {
        // The template is moved out of StoryGrid first, so the child count and the destroy loop
        // below only see real rows, and the template is never destroyed.
        this.mStoryBase.transform.parent = this.transform;
        this.mStoryBase.SetActive(false);
        var dto = this.mMCharaDtoList[charaIndex];
        // キャラ切り替え
        this.mCharaNameLabel.text = dto.Name;
        this.mCharaIntroductionNameLabel.text = dto.Name;
        // The counter is 1-based: index 0 shows "1" next to "/N", where N is the image count.
        this.mCharaCountLabel.text = (charaIndex + 1).ToString();
        this.mCharaCountMaxLabel.text = "/" + this.mCharaImgList.Count.ToString();

        // 既存ストーリーの破棄
        if (0 < this.mStoryGrid.childCount) {
            foreach (Transform child in this.mStoryGrid) {
                Destroy(child.gameObject, this.mStoryGridTween.duration + 0.1f);
            }
            this.mStoryGridTween.from = 1;
            this.mStoryGridTween.to = 0;
            this.mStoryGridTween.ResetToBeginning();
            this.mStoryGridTween.PlayForward();
            yield return new WaitForSeconds(this.mStoryGridTween.duration + 0.1f);
        }

        // ストーリーリスト取得、ジャンルの並び順で並び替え
        IList<MGstoryDto> commonStory = MasterDao.MGstoryDao.GetDtoListTitleChara(this.mMTitleDto.TitleId, 0);
        IList<MGstoryDto> charaStory = MasterDao.MGstoryDao.GetDtoListTitleChara(this.mMTitleDto.TitleId, dto.CharaId);
        // With no character stories the coroutine ends here. The grid stays empty, and neither the
        // no-story message nor the fade-in is applied.
        if (charaStory == null || charaStory.Count <= 0) {
            yield break;
        }
        // Every story's GenreId must be a key in this map, otherwise the lookups below throw
        // KeyNotFoundException.
        IDictionary<int, int> genreSortMap = MasterDao.MGenreDao.GetGenreSortMap();
        IDictionary<int, IList<MGstoryDto>> sortGroup = new Dictionary<int, IList<MGstoryDto>>();
        int sort = 0;

        // プロローグと該当キャラStoryのジャンルIDのデータを紐付けている一時リスト
        IDictionary<int, int> prologueGenreList = new Dictionary<int, int>();
        // キャラストーリーだけのジャンルIdの一時リスト
        IList charaStoryGenreList = new List<int>();
        // 削除するストーリーリスト
        IList removeList = new List<int>();

        // Common stories are grouped first, so inside a group they come before the character's
        // stories.
        foreach (var story in commonStory) {
            sort = genreSortMap[story.GenreId];
            if (!(sortGroup.ContainsKey(sort))) {
                sortGroup.Add(sort, new List<MGstoryDto>());
            }
            sortGroup[sort].Add(story);
            // StoryType 1 common stories are recorded as genre → story id. A second one in the
            // same genre would make Dictionary.Add throw.
            if (story.StoryType == 1) {
                prologueGenreList.Add(story.GenreId, story.GstoryId);
            }
        }

        // Character stories join the same sort groups, and their genres are collected for the
        // check below.
        foreach (var story in charaStory) {
            sort = genreSortMap[story.GenreId];
            if (!(sortGroup.ContainsKey(sort))) {
                sortGroup.Add(sort, new List<MGstoryDto>());
            }
            sortGroup[sort].Add(story);

            // キャラストーリーのジャンルリスト
            charaStoryGenreList.Add(story.GenreId);
        }


        // キャラストーリーリストから
        // プロローグのジャンルIdが絶対あるので,
        // charaStoryGenreIdListに単品プロローグのジャンルIdがあるか見て、
        // なかった場合は、removeListにその文字の消す要素を入れてまわす
        if (0 < charaStoryGenreList.Count) {
            // Drops each recorded common story whose genre no character story has. For example, a
            // common story 100 in genre 5, with character stories only in genres 3 and 7, puts 100
            // into removeList.
            foreach (var pair in prologueGenreList) {
                if (!charaStoryGenreList.Contains(pair.Key)) {
                    removeList.Add(pair.Value);
                }
            }
        }

        // The final list is built by walking genreSortMap in enumeration order, looking up
        // sortGroup with each map key and skipping removed ids.
        this.mMGstoryDtoList = new List<MGstoryDto>();
        foreach (var pair in genreSortMap) {
            if (sortGroup.ContainsKey(pair.Key)) {
                IList<MGstoryDto> list = sortGroup[pair.Key];
                foreach (var dto2 in list) {
                    // Row indexes below are positions in this list, which OnTapStory, OnReadStory
                    // and UpdateGstoryPurchaseState index back into.
                    if (!removeList.Contains(dto2.GstoryId)) {
                        this.mMGstoryDtoList.Add(dto2);
                    }
                }
            }
        }

        // ストーリー作成
        var index = 0;
        // num counts the stories seen so far whose Number is 1. numbering is true only for such a
        // story itself, so only the first story of each series gets a badge. For example, Numbers
        // 1,2,1 give badges "1", none and "2".
        var num = 0;
        var numbering = false;
        var existFlag = false;
        foreach (var dto2 in this.mMGstoryDtoList) {
            if (dto2.Number == 1) {
                numbering = true;
                num++;
            }

            // 購入済か
            var purchase = UserDao.isGstoryPurchase(dto2.GstoryId);
            //nowSelectTab==TitleMainContainer.TAB.ALLの場合は通常通り作る
            if (this.nowSelectTab == TitleMainContainer.TAB.NOT_PURCHASE) {
                // 未購入を選択してる場合
                if (!purchase) {
                    // 未購入なら生成
                    this.CreateStory(index, dto2, num, numbering);
                    if (!existFlag) {
                        existFlag = true;
                    }
                }
            } else if (this.nowSelectTab == TitleMainContainer.TAB.PURCHASE) {
                // 購入済みを選択して入る場合
                if (purchase) {
                    // 購入してれば生成
                    this.CreateStory(index, dto2, num, numbering);
                    if (!existFlag) {
                        existFlag = true;
                    }
                }
            }
            else {
                // 全てのストーリーを選択している
                this.CreateStory(index, dto2, num, numbering);
                if (!existFlag) {
                    existFlag = true;
                }
            }

            // index grows for every story, shown or filtered out, so row names and event
            // parameters always match positions in mMGstoryDtoList. For example, with four stories
            // on the not-purchased tab and story 1 purchased, the rows are "000", "002" and "003".
            index++;
            numbering = false;
        }

        // ストーリーなかったら文言追加
        if (!existFlag) {
            // existFlag is set once any row is created under the current tab; with none, the
            // grid's own label shows the empty message.
            this.mExistStoryLabel.text = Message.NotExistStory;
        }
        else {
            this.mExistStoryLabel.text = string.Empty;
        }

        // Rows snap into place without animation, then the grid fades from 0 to 1, the reverse of
        // the fade-out above.
        this.mStoryGridClass.animateSmoothly = false;
        this.mStoryGridClass.Reposition();
        this.mStoryGridTween.from = 0;
        this.mStoryGridTween.to = 1;
        this.mStoryGridTween.ResetToBeginning();
        this.mStoryGridTween.PlayForward();
    }

    /// <summary>
    /// ストーリー作成.
    /// </summary>
    /// <param name="index">インデックス</param>
    /// <param name="dto">ストーリーDto</param>
    /// <param name="num">番号</param>
    /// <param name="flag">番号を表示するか</param>
    private void CreateStory(int index, MGstoryDto dto, int num, bool flag) {
        var createObject = Instantiate(this.mStoryBase, this.mStoryGrid) as GameObject;
        // The name encodes the display order. Ascending uses the index; descending uses 999 minus
        // the index, so index 2 becomes "997". UpdateGstoryPurchaseState rebuilds the same names,
        // and OnSortButton flips them.
        if (this.isSortAscending) {
            createObject.name = index.ToString("000");
        }
        else {
            createObject.name = (999 - index).ToString("000");
        }
        // The background alternates by list index, not by how many rows were created.
        if (index % 2 == 0) {
            createObject.GetComponent<UISprite>().color = this.mMTitleDto.BgColor2;
        }
        else {
            createObject.GetComponent<UISprite>().color = this.mMTitleDto.BgColor1;
        }
        // 値入れるやつ（じゃんる、ストーリー名、評価
        // 「よみたい」ラベル、「こうかん」ラベル）
        UILabel nameLabel = createObject.transform.Find("Name").GetComponent<UILabel>();
        nameLabel.text = dto.Name;
        nameLabel.color = this.mMTitleDto.TextColor1;
        createObject.transform.Find("Arrow").GetComponent<UISprite>().color = this.mMTitleDto.TextColor2;
        // Stories of type 3, 1 or 5 show no rating widgets.
        if (dto.StoryType == 3 || dto.StoryType == 1 || dto.StoryType == 5) {
            createObject.transform.Find("Rating").gameObject.SetActive(false);
            createObject.transform.Find("RatingCount").gameObject.SetActive(false);
        }
        else {
            UIProgressBar ratingBar = createObject.transform.Find("Rating").GetComponent<UIProgressBar>();
            // The average is read on a 0–5 scale, so 4 fills 0.8 of the bar.
            ratingBar.value = (float)dto.RatingAverage / 5f;
            ratingBar.foregroundWidget.color = this.mMTitleDto.TextColor1;
            ratingBar.backgroundWidget.color = this.mMTitleDto.TextColor1;
            UILabel ratingLabel = createObject.transform.Find("RatingCount").GetComponent<UILabel>();
            ratingLabel.text = "(" + dto.RatingCount.ToString() + ")";
            ratingLabel.color = this.mMTitleDto.TextColor1;
        }

        // The detail ribbon is shown only when detail text exists; otherwise it stays as in the
        // template.
        if (!string.IsNullOrEmpty(dto.Detail)) {
            // ストーリー詳細
            GameObject storyDetail = createObject.transform.Find("Detail").gameObject;
            var detailText = storyDetail.GetComponent<UILabel>();
            detailText.text = dto.Detail;
            detailText.color = this.mMTitleDto.TextColor2;
            storyDetail.transform.Find("Ribbon").GetComponent<UISprite>().color = this.mMTitleDto.BgColor4;
            storyDetail.SetActive(true);
        }

        // 期間限定じゃなかったら
        if (!(dto.StoryType == 3 || dto.PlayLimitStoryFlag == 1)) {
            // チケット交換絡み
            var useTimeSale = false;
            // This block runs only for stories that are neither type 3 nor flagged with
            // PlayLimitStoryFlag 1, so those get neither button. useTimeSale is true for a
            // master-data sale or a user time sale.
            if (dto.SaleBeforeExchangePoint > 0 || UserDao.isGstoryTimeSale(dto.GstoryId)) {
                useTimeSale = true;
            }

            // 「よみたい」ボダン
            GameObject readButton = createObject.transform.Find("ReadButton").gameObject;
            UILabel readLabel = readButton.transform.Find("Label").GetComponent<UILabel>();
            readLabel.color = this.mMTitleDto.TextColor1;
            readButton.transform.Find("Frame").GetComponent<UISprite>().color = this.mMTitleDto.TextColor1;
            readButton.GetComponent<UISprite>().color = this.mMTitleDto.BgColor3;
            // The read button passes the row index, which OnReadStory uses to look the story up
            // again.
            EventDelegate readStoryEvent = new EventDelegate(this, "OnReadStory");
            readStoryEvent.parameters[0].value = index;
            readButton.GetComponent<UIEventTrigger>().onClick.Add(readStoryEvent);

            // 「こうかん」ボダン
            GameObject exchangeButton = createObject.transform.Find("ExchangeButton").gameObject;
            UILabel exchangeLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
            exchangeLabel.color = this.mMTitleDto.TextColor1;
            exchangeButton.transform.Find("Frame").GetComponent<UISprite>().color = this.mMTitleDto.TextColor1;
            exchangeButton.GetComponent<UISprite>().color = this.mMTitleDto.BgColor3;
            EventDelegate exchangeStoryEvent = new EventDelegate(this, "OnExchangeStory");
            // The exchange handler gets the row index, the story id and the sale flag, which
            // CouponCheck forwards to the popups.
            exchangeStoryEvent.parameters[0].value = index;
            exchangeStoryEvent.parameters[1].value = dto.GstoryId;
            exchangeStoryEvent.parameters[2].value = useTimeSale;
            exchangeButton.GetComponent<UIEventTrigger>().onClick.Add(exchangeStoryEvent);

            // 購入フラグ
            var purchaseFlg = UserDao.isGstoryPurchase(dto.GstoryId);

            // 「よみたい」ボダンの条件分岐
            if (purchaseFlg || dto.FreeChapterId != 0) {
                //交換必要なし
                if (purchaseFlg || dto.ExchangePoint <= 0) {
                    // すでに交換済 または交換用ポイントなし
                    readLabel.text = Message.Read;
                }
                else if (dto.AllStoryFreeFlag == 1) {
                    // Reached when the story is unpurchased, has a free chapter and costs points.
                    // AllStoryFreeFlag 1 and 2 both give the all-free label, any other value gives
                    // the trial label, and with no free chapter the read button is left untouched.
                    readLabel.text = Message.AllFreeRead;
                }
                else if (dto.AllStoryFreeFlag == 2) {
                    readLabel.text = Message.AllFreeRead;
                }
                else {
                    readLabel.text = Message.TrialRead;
                }
                //「よみたい」を表示する
                readButton.SetActive(true);
            }

            // 「こうかん」ボダンの条件分岐
            if (!purchaseFlg && 0 < dto.ExchangePoint) {
                exchangeLabel.text = string.Format(Message.ExchangePointText, dto.ExchangePoint.ToString());
                exchangeButton.SetActive(true);
                // A positive SaleBeforeExchangePoint marks a master-data sale and takes priority
                // over a user time sale.
                if (dto.SaleBeforeExchangePoint > 0) {
                    // 交換用ポイントが変更の場合
                    // サーバーで見て変更されたExchangePoint
                    var getExchangePoint = dto.ExchangePoint;
                    // 変更前
                    var beforeExchangePoint = dto.SaleBeforeExchangePoint;
                    var saleObject = exchangeButton.transform.Find("SaleObject");
                    var beforePointLabel = saleObject.Find("BeforePointLabel").GetComponent<UILabel>();
                    var afterPointLabel = saleObject.Find("AfterPointLabel").GetComponent<UILabel>();
                    var discountLabel = saleObject.Find("DiscountLabel").GetComponent<UILabel>();
                    // For example, a price of 300 before and 200 now gives a discount of 100. The
                    // sale panel then replaces the plain label; a discount of zero or less keeps
                    // the plain label.
                    var discountPoint = (double)beforeExchangePoint - (double)getExchangePoint;
                    beforePointLabel.text = string.Format(Message.ExchangePointText, beforeExchangePoint);
                    afterPointLabel.text = string.Format(Message.SaleAfterPoint, getExchangePoint);
                    discountLabel.text = string.Format(Message.SaleDiscountPoint, discountPoint);
                    beforePointLabel.color = this.mMTitleDto.TextColor1;
                    afterPointLabel.color = this.mMTitleDto.TextColor1;
                    saleObject.Find("LineSprite").GetComponent<UISprite>().color = this.mMTitleDto.TextColor1;
                    if (discountPoint > 0) {
                        exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                        saleObject.gameObject.SetActive(true);
                    }
                }
                else if (UserDao.isGstoryTimeSale(dto.GstoryId)) {
                    // 時関セールに入ってる場合
                    var saleExchangePoint = UserDao.GetTimeSalePoint(dto.GstoryId);
                    // 変更前
                    var beforeExchangePoint = dto.BaseExchangePoint;
                    // The time-sale branch compares BaseExchangePoint with the user's sale price,
                    // using the same layout and the same rule that the discount must be positive.
                    var saleObject = exchangeButton.transform.Find("SaleObject");
                    var beforePointLabel = saleObject.Find("BeforePointLabel").GetComponent<UILabel>();
                    var afterPointLabel = saleObject.Find("AfterPointLabel").GetComponent<UILabel>();
                    var discountLabel = saleObject.Find("DiscountLabel").GetComponent<UILabel>();
                    var discountPoint = (double)beforeExchangePoint - (double)saleExchangePoint;
                    beforePointLabel.text = string.Format(Message.ExchangePointText, beforeExchangePoint);
                    afterPointLabel.text = string.Format(Message.SaleAfterPoint, saleExchangePoint);
                    discountLabel.text = string.Format(Message.SaleDiscountPoint, discountPoint);
                    beforePointLabel.color = this.mMTitleDto.TextColor1;
                    afterPointLabel.color = this.mMTitleDto.TextColor1;
                    saleObject.Find("LineSprite").GetComponent<UISprite>().color = this.mMTitleDto.TextColor1;
                    if (discountPoint > 0) {
                        exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                        saleObject.gameObject.SetActive(true);
                    }
                }
            }
        }

        // ストーリーボダンのタップ
        EventDelegate changeEvent = new EventDelegate(this, "OnTapStory");
        // Tapping anywhere on the row opens the detail popup for this index.
        changeEvent.parameters[0].value = index;
        var trigger = createObject.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(changeEvent);
        // リスト移動時はタップと判定しない
        var controller = GameObject.Find("Controller").gameObject.GetComponent<TitleSceneController>();
        // Drag start and end on a row are forwarded to the scene's "Controller" object, so that
        // swiping the list is not taken as a tap.
        EventDelegate dragEvent = new EventDelegate(controller, "OnDragStart");
        trigger.onDragStart.Add(dragEvent);
        var scrollEvent = new EventDelegate(controller, "FricChangeTab");
        trigger.onDragEnd.Add(scrollEvent);

        // 非同期画像ロード
        createObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl,
            delegate (Texture2D texture) {
                // Hides the loading indicator and fades the story icon in from alpha 0 once it
                // arrives.
                createObject.transform.Find("Loading").gameObject.SetActive(false);
                var image = createObject.transform.Find("Icon").GetComponent<UITexture>();
                image.mainTexture = texture;
                image.alpha = 0;
                createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
            }
        );

        // The new band follows NewStoryFlag both ways, since SetActive is given the flag directly.
        createObject.transform.Find("NewBand").gameObject.SetActive(dto.NewStoryFlag);

        // The number badge is shown only when the caller flagged this row as the start of a
        // series.
        if (flag) {
            createObject.transform.Find("Number").gameObject.SetActive(true);
            var numberLabel = createObject.transform.Find("Number/Label").GetComponent<UILabel>();
            numberLabel.text = num.ToString();
        }

        // Clones inherit the hidden state of the template, so each row must be switched on
        // explicitly.
        createObject.SetActive(true);
    }

    /// <summary>
    /// キャラタップ.
    /// </summary>
    public void OnTapChara(int index) {
        // Dto取得
        var dto = this.mMGstoryDtoList[index];
    }

    /// <summary>
    /// ストーリータップ.
    /// </summary>
    public void OnTapStory(int index) {
        // id取得
        var dto = this.mMGstoryDtoList[index];
        // ポップアップ呼ぶ
        Action onCallback = delegate () {
            // 戻ってきた時に選択状態を維持する
            this.ShowGstory(this.mCenterCharaIndex);
        };
        // Closing the popup rebuilds the list for the centred character, so changes made in the
        // popup show up.
        var detailPopup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/StoryDetailPopup") as GameObject, onCallback);
        // 表示内容
        detailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(dto.GstoryId);
    }

    /// <summary>
    /// 交換ボタンタップ.
    /// </summary>
    public void OnExchangeStory(int index, int storyId, bool saleFlag) {
        // Coupons are checked on the server before any exchange popup appears.
        StartCoroutine(CouponCheck(index, storyId, saleFlag));
    }


    /// <summary>
    /// Two outcomes: if the server returns coupons, the coupon popup opens; otherwise the plain
    /// exchange popup opens through SetPurchaseButton. Both close callbacks refresh only this row.
    /// </summary>
    public IEnumerator CouponCheck(int index, int storyId, bool saleFlag) {
        // Reset
        GetCouponListDao.Reset();
        // Send Data
        var sendDic = new Dictionary<string, object>() {
            {"m_gstory_id", storyId },
        };

        // Web API
        yield return StartCoroutine(GetCouponListDao.Using(sendDic));
        // The list is read only after the Web API coroutine has finished, because the yield above
        // waits for it.
        var list = GetCouponListDao.GetCouponList;
        // サーバーから取得したリストが0件でなかったら
        if (list.Count != 0) {
            //取得したいアイテムID
            var getItemId = GetCouponListDao.MExchangeGetItemId;
            // 所持ポイント利用チェック
            var havePointFlag = 1;

            // The coupon popup is always given 1 for its point flag, together with the item id
            // from the server.
            var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/GstoryExchangeCouponPopup") as GameObject,
                    delegate () {
                        this.UpdateGstoryPurchaseState(index);
                        return;
                    });
            popup.GetComponent<GstoryExchangeCouponPopup>().SetLayout(getItemId, storyId, havePointFlag, index, saleFlag);

        }
        else {
            // 0件の場合、今までと同じ処理で購入ポップ出す
            this.SetPurchaseButton(index);
        }
    }

    /// <summary>
    /// Opens the point-exchange popup for the story at this row index.
    /// </summary>
    public void SetPurchaseButton(int index) {
        // id取得
        var dto = this.mMGstoryDtoList[index];
        // ポップアップ呼ぶ
        var ret = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/GstoryExchangePopup") as GameObject,
                delegate () {
                    this.UpdateGstoryPurchaseState(index);
                    return;
                });
        // 表示内容
        ret.GetComponent<GstoryExchangePopup>().SetData(dto.GstoryId);
    }

    /// <summary>
    /// Refreshes one row's buttons in place, without rebuilding the list, after an exchange popup
    /// closes.
    /// </summary>
    private void UpdateGstoryPurchaseState(int index) {
        // id取得
        var dto = this.mMGstoryDtoList[index];
        // Limited stories never had buttons in CreateStory, so there is nothing to refresh.
        if (dto.StoryType == 3 || dto.PlayLimitStoryFlag == 1) {
            // 期間限定なら更新不要
            return;
        }

        // 交換処理を行ったストーリー項目のGameObject取得
        var numberName = "";
        // Uses the same naming rule as CreateStory. This holds after sorting because OnSortButton
        // renames the rows and flips isSortAscending together.
        if (this.isSortAscending) {
            numberName = index.ToString("000");
        }
        else {
            numberName = (999 - index).ToString("000");
        }
        var storyGridChild = mStoryGrid.Find(numberName).gameObject;

        GameObject readButton = storyGridChild.transform.Find("ReadButton").gameObject;
        UILabel readLabel = readButton.transform.Find("Label").GetComponent<UILabel>();
        GameObject exchangeButton = storyGridChild.transform.Find("ExchangeButton").gameObject;
        UILabel exchangeLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();


        // 購入フラグ
        var purchaseFlg = UserDao.isGstoryPurchase(dto.GstoryId);

        // 「よみたい」ボダンの条件分岐
        if (purchaseFlg || dto.FreeChapterId != 0) {
            //交換必要なし
            if (purchaseFlg || dto.ExchangePoint <= 0) {
                // すでに交換済
                readLabel.text = Message.Read;
            }
            else if (dto.AllStoryFreeFlag == 1) {
                readLabel.text = Message.AllFreeRead;
            }
            else if (dto.AllStoryFreeFlag == 2) {
                readLabel.text = Message.AllFreeRead;
            }
            else {
                readLabel.text = Message.TrialRead;
            }

            //「よみたい」を表示する
            readButton.SetActive(true);
        }

        // 「こうかん」ボダンの条件分岐
        if (!purchaseFlg && 0 < dto.ExchangePoint) {
            exchangeLabel.text = string.Format(Message.ExchangePointText, dto.ExchangePoint.ToString());
            exchangeButton.SetActive(true);
        }
        else {
            // Hiding the exchange button once the story is bought is how a purchase removes it
            // from the row.
            exchangeButton.SetActive(false);
        }

    }

    /// <summary>
    /// ストーリーを読む.
    /// </summary>
    /// <param name="index">ストーリーインデックス</param>
    public void OnReadStory(int index) {
        // Looks the story up by row index in the list built by ShowGstoryTask.
        var dto = this.mMGstoryDtoList[index];
        // 開始シナリオセット
        // 購入したストーリータブから、続きを読む場合に入れたい
        var tmpScenarioId = UserDao.GetGstoryContinueScenario(dto.GstoryId);
        var chapterstoryType = UserDao.GetGstoryContinueChapterStoryType(dto.GstoryId);
        // The continue scenario and the special-story type are written to the session before the
        // scene load, so the story scene reads them on start.
        StoryHelper.SetContinueSession(dto.GstoryId, tmpScenarioId);

        StoryHelper.SetSpecialStorySession(dto.StoryType, chapterstoryType);
        // ストーリーシーンロード
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// キャラネーム押下.
    /// </summary>
    public void OnPressChara() {
        // A single character cannot be dragged, so a press is ignored.
        if (this.mCharaImgList.Count <= 1) {
            return;
        }
        // The drag starts in direction-check mode; Update decides within 10 units whether it is
        // horizontal or vertical.
        this.mIsDragChara = true;
        this.mIsCheckScroll = true;
        this.mBeforeX = Input.mousePosition.x;
        this.mBeforeY = Input.mousePosition.y;
        this.mTotalX = 0.0f;
        this.mTotalY = 0.0f;
        // Detaching the scroll view stops the parent list from scrolling while a character is
        // dragged. OnReleaseChara restores it.
        this.mCharaDragScrollView.scrollView = null;
    }

    /// <summary>
    /// キャラネーム離し.
    /// </summary>
    public void OnReleaseChara() {
        // Picks the first image within half a cell (55 units) of the centre.
        this.mIsDragChara = false;

        // 離した位置から近いキャラが出るまで左から移動するのを比べる
        var i = 0;
        foreach (var chara in this.mCharaImgList) {
            if (Mathf.Abs(chara.localPosition.x) < CHARA_CELL * 0.5f) {
                // An image already at exactly 0 needs no animation, so only the story list
                // changes, and only if the character changed.
                if (chara.localPosition.x == 0.0f) {
                    // そのままだったら、ストーリー切り替えだけ
                    if (this.mCenterCharaIndex != i) {
                        this.mCenterCharaIndex = i;
                        this.ShowGstory(this.mCenterCharaIndex);
                    }
                }
                else {
                    // 移動する必要があったら、センタリングスタート
                    this.mCenterCharaIndexTmp = i;
                    // Target offset that brings this image to 0. For example, with mTotalX = -70
                    // and the image at x = 40, the target is -110, and Update shifts every image
                    // by -40.
                    this.mCenteringX = this.mTotalX - chara.localPosition.x;
                    this.mIsCentering = true;
                }
                break;
            }
            ++i;
        }
        // Hands the parent scroll view back to the drag component.
        this.mCharaDragScrollView.scrollView = this.mParentScrollView;
    }

    /// <summary>
    /// Each frame either follows a character drag or eases the offset toward the centring target; a
    /// drag takes precedence.
    /// </summary>
    private void Update() {
        if (this.mIsDragChara) {
            // Mouse deltas are scaled by screenRate and added to the running offset mTotalX.
            var moveX = (Input.mousePosition.x - this.mBeforeX) * this.screenRate;
            this.mBeforeX = Input.mousePosition.x;

            this.mTotalX += moveX;

            // Until one axis reaches 10 units, images do not move. X is tested first, so if both
            // reach 10 in the same frame, the drag stays horizontal.
            if (this.mIsCheckScroll) {
                var moveY = (Input.mousePosition.y - this.mBeforeY) * this.screenRate;
                this.mBeforeY = Input.mousePosition.y;
                this.mTotalY += moveY;

                if (10.0f <= Mathf.Abs(mTotalX)) {
                    // Y方向判定しない
                    mIsCheckScroll = false;
                }
                else if (10.0f <= Mathf.Abs(mTotalY)) {
                    // Yに動いたらドラッグ扱いにしない
                    OnReleaseChara();
                    // A vertical move releases the drag, which restores the parent scroll view so
                    // the page can scroll.
                    return;
                }
                else {
                    return;
                }
            }

            // Relays out only when the finger actually moved sideways.
            if (moveX != 0.0f) {
                RepositionChara(this.mTotalX);
            }
        }
        else if (this.mIsCentering) {
            // Speed is 5 cells per second (550 units), about 9.2 per frame at 60 fps.
            var moveCell = CHARA_CELL * Time.deltaTime * 5;
            if (this.mCenteringX < this.mTotalX) {
                this.mTotalX -= moveCell;
                // Clamping to the target lets the exact equality test below succeed without
                // overshooting.
                if (this.mTotalX < this.mCenteringX) {
                    this.mTotalX = this.mCenteringX;
                }
            }
            else {
                this.mTotalX += moveCell;
                if (this.mCenteringX < this.mTotalX) {
                    this.mTotalX = this.mCenteringX;
                }
            }
            RepositionChara(this.mTotalX);
            // 中央揃え完了
            if (this.mCenteringX == this.mTotalX) {
                // The new index together with the final offset gives the same layout as the new
                // index at offset 0. That is why OnPressChara and the buttons can reset mTotalX to
                // 0 without moving any image.
                if (this.mCenterCharaIndex != this.mCenterCharaIndexTmp) {
                    this.mCenterCharaIndex = this.mCenterCharaIndexTmp;
                    this.ShowGstory(this.mCenterCharaIndex);
                }
                // The target is reset, but mTotalX is kept until the next press or button tap sets
                // it to 0.
                this.mCenteringX = 0;
                this.mIsCentering = false;
            }
        }
    }

    /// <summary>
    /// キャラスクロール実装.
    /// </summary>
    private void RepositionChara(float moveTotalX) {
        // The images sit on a strip N cells wide centred on 0. For N = 4 the strip spans -220 to
        // 220.
        var maxWidth = this.mCharaImgList.Count * CHARA_CELL * 0.5f;
        var minWidth = -maxWidth;
        var i = 0;
        foreach (var chara in this.mCharaImgList) {
            // Each image is placed by its distance from the centred index plus the running offset.
            var x = (i - this.mCenterCharaIndex) * CHARA_CELL + moveTotalX;
            // Positions past one edge wrap to the other. For N = 4, centre 0 and offset 0, image 3
            // at 330 wraps to -110, just left of image 0. The loops also handle offsets more than
            // a strip away.
            if (maxWidth < x) {
                while (maxWidth < x) {
                    x = minWidth + (x - maxWidth);
                }
            }
            else if (x < minWidth) {
                while (x < minWidth) {
                    x = maxWidth - (minWidth - x);
                }
            }
            // Only x changes; y and z are fixed at 0.
            chara.localPosition = new Vector3(x, 0.0f, 0.0f);
            ++i;
        }
    }

    /// <summary>
    /// ソートボタンタップ.
    /// </summary>
    public void OnSortButton() {
        // The next state is decided by the label text, and the new choice is saved under the same
        // key that Start reads.
        UILabel selectLabel = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();
        if (selectLabel.text == Message.ReleaseSortLabel) {
            selectLabel.text = Message.NewStorySortLabel;
            VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab), Message.NewStorySortLabel);
        } else {
            selectLabel.text = Message.ReleaseSortLabel;
            VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0), Tab), Message.ReleaseSortLabel);
        }
        // With no rows, only the label and the saved value change; the arrow and isSortAscending
        // are left as they are.
        if (0 < this.mStoryGrid.childCount) {
            // 既存ストーリーのソート
            foreach (Transform child in this.mStoryGrid) {
                // 999 minus the name swaps the two naming schemes, so "002" becomes "997" and back
                // again.
                child.name = (999 - int.Parse(child.name)).ToString("000");
            }
            if (this.isSortAscending) {
                this.mSortArrowTween.PlayReverse();
                this.isSortAscending = false;
            }
            else {
                this.mSortArrowTween.PlayForward();
                this.isSortAscending = true;
            }
            // This time the grid animates, so rows slide into their new order.
            this.mStoryGridClass.animateSmoothly = true;
            this.mStoryGridClass.Reposition();
        }
    }

    /// <summary>
    /// キャラ情報ボタンタップ.
    /// </summary>
    public void OnIntroductionButton() {
        // キャラ情報
        var dto = this.mMCharaDtoList[this.mCenterCharaIndex];
        // The popup opens only when the first introduction URL is non-empty.
        if (0 < dto.IntroductionImgUrl1.Length) {
            // URL登録済みのキャラのみ表示
            var popup = CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/CharaIntroductionPopup") as GameObject, null);
            popup.GetComponent<CharaIntroductionPopup>().SetUrl(dto.IntroductionImgUrl1, dto.IntroductionImgUrl2);

            // Builds the log parameter string, for example "|title=3|chara=12|".
            var parameterString = "|title=" + SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID) +
                           "|chara=" + dto.CharaId + "|";

            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.PopupView, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), string.Empty, string.Empty, parameterString));
        }
    }


    /// <summary>
    /// キャラ切り替え左ボタンタップ.
    /// </summary>
    public void OnLeftCharaButton() {
        // ボタンタップ時、アニメーション中見る必要がなくなった
        if (mIsCentering) {
            // A tap during an animation moves the target one more cell instead of restarting, so
            // repeated taps add up.
            this.mCenteringX = this.mCenteringX + CHARA_CELL;
        } else {
            // アニメーション、スタート
            this.mTotalX = 0f;
            // A positive offset shifts images right, bringing the left neighbour (index − 1) to
            // the centre.
            this.mCenteringX = 1.0f * CHARA_CELL;
            this.mIsCentering = true;
        }

        this.mCenterCharaIndexTmp--;
        // Wraps from index 0 to the last character.
        if (this.mCenterCharaIndexTmp < 0) {
            this.mCenterCharaIndexTmp = this.mCharaImgList.Count - 1;
        }
    }

    /// <summary>
    /// キャラ切り替え右ボタンタップ.
    /// </summary>
    public void OnRightCharaButton() {
        // ボタンタップ時、アニメーション中見る必要がなくなった
        if (mIsCentering) {
            // A tap during an animation moves the target one more cell left, so repeated taps add
            // up.
            this.mCenteringX = this.mCenteringX - CHARA_CELL;
        } else {
            // ボタンタッチ時のスタート数値
            this.mTotalX = 0f;
            // A negative offset shifts images left, bringing index + 1 to the centre.
            this.mCenteringX = -1.0f * CHARA_CELL;
            this.mIsCentering = true;
        }

        this.mCenterCharaIndexTmp++;
        // Wraps from the last character back to index 0.
        if (this.mCenterCharaIndexTmp >= this.mCharaImgList.Count) {
            this.mCenterCharaIndexTmp = 0;
        }
    }

    // 上部の全話無料ラベル表示
    private void DisplayAllFreeAnnounce(GameObject charaBase, int charaId) {

        // The banner is hidden when the character has no stories, shown if any story has
        // AllStoryFreeFlag 1 and StoryType 2, and otherwise left as in the template.
        Transform allFreeAnnounceLabel = charaBase.transform.Find("FreeAnnounceLabel");

        var tmpStoryList = MasterDao.MGstoryDao.GetDtoListTitleChara(this.mMTitleDto.TitleId, charaId);
        if (tmpStoryList == null || tmpStoryList.Count <= 0) {
            allFreeAnnounceLabel.gameObject.SetActive(false);
        } else {
            foreach (var dto in tmpStoryList) {
                if (dto.AllStoryFreeFlag == 1 && dto.StoryType == 2) {

                    UILabel label = allFreeAnnounceLabel.Find("Label").GetComponent<UILabel>();

                    label.text = Message.FreeAnnounceLabel;
                    label.color = this.mMTitleDto.TextColor2;
                    allFreeAnnounceLabel.GetComponent<UISprite>().color = this.mMTitleDto.BgColor4;
                    // Width is fixed at 160. Several matching stories only repeat the same
                    // settings.
                    allFreeAnnounceLabel.GetComponent<UISprite>().width = 160;
                    allFreeAnnounceLabel.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// すべてタブ.
    /// </summary>
    public void OnTapAllStory() {
        // 表示Tabをすべてに設定
        this.nowSelectTab = TAB.ALL;
        // キャラインデックスで再度ストーリー表示
        this.ShowGstory(this.mCenterCharaIndex);

        // The selected tab label takes BgColor4 and the others TextColor1, the same scheme as
        // Start, with the underline on the selected tab only.
        this.mAllStoryLabel.color = this.mMTitleDto.BgColor4;
        this.mNotPurchaseStoryLabel.color = this.mMTitleDto.TextColor1;
        this.mPurchaseStoryLabel.color = this.mMTitleDto.TextColor1;

        // 表示Tabに下のラインひく
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(true);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(false);
    }


    /// <summary>
    /// 未購入タブ.
    /// </summary>
    public void OnTapNotPurchaseStory() {
        // 表示Tabを未購入に
        this.nowSelectTab = TAB.NOT_PURCHASE;
        // キャラインデックスで再度ストーリー表示
        this.ShowGstory(this.mCenterCharaIndex);

        // Same highlighting pattern as the All tab, here for the not-purchased tab; the rebuild
        // above reads nowSelectTab to filter rows.
        this.mAllStoryLabel.color = this.mMTitleDto.TextColor1;
        this.mNotPurchaseStoryLabel.color = this.mMTitleDto.BgColor4;
        this.mPurchaseStoryLabel.color = this.mMTitleDto.TextColor1;

        transform.Find("StoryRefine/All/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(true);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(false);
    }

    /// <summary>
    /// 購入済タブ.
    /// </summary>
    public void OnTapPurchaseStory() {
        // 表示Tabを購入済に
        this.nowSelectTab = TAB.PURCHASE;
        // キャラインデックスで再度ストーリー表示
        this.ShowGstory(this.mCenterCharaIndex);

        // Same highlighting pattern for the purchased tab; the list rebuilt above shows only
        // purchased stories.
        mAllStoryLabel.color = this.mMTitleDto.TextColor1;
        mNotPurchaseStoryLabel.color = this.mMTitleDto.TextColor1;
        this.mPurchaseStoryLabel.color = this.mMTitleDto.BgColor4;

        transform.Find("StoryRefine/All/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(true);
    }
}
