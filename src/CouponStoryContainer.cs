/*
 * Shows a paged grid of coupon stories, fading the old rows out before new ones appear.
 * SetStoryContainer resets to genre 1 and calls ShowGstory, which stops any earlier ShowGstoryTask
 * it started and starts a new one. The task waits, loads the list through GetStoryData
 * (CouponDetailDao.GetDtoList with the current sort order) and fades out and destroys the existing
 * rows. It then builds the first 30 rows or shows a no-result label. ReadMore appends up to 30
 * more rows from storyListIdx, and OnSortButton flips the sort order and reloads. isSortAscending,
 * firstFlag and storyList are static, so every instance shares them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SolteDor;

// クーポンで使用するタブ入力クラス
public class CouponStoryContainer : MonoBehaviour {
    // ソートボタン挙動保持用
    private static bool isSortAscending = true;
    
    // 初期ロードの判定用
    private static bool firstFlag = true;
    
    // 一覧コンテナ
    private Transform mStoryGrid;
    /// <summary>
    /// The grid's UIGrid lays out the rows and its TweenAlpha fades the whole grid in or out.
    /// </summary>
    private UIGrid mStoryGridClass;
    private TweenAlpha mStoryGridTween;
    // ストーリー一覧HUD
    private GameObject mStoryBase;
    // ソートボタンHUD
    private GameObject mSort;
    // 該当なしテキスト
    private GameObject comment;
    
    // グレースケール切替用変数
    private System.Collections.IEnumerator mShouGstoryTask = null;
    
    // リスト
    private static IList<CouponDetailDto> storyList;
    /// <summary>
    /// Counts the rows created so far; it is the next list index for ReadMore and the name given to
    /// each new row, and only resetMoreDisplayCount sets it back to 0.
    /// </summary>
    private int storyListIdx;
    /// <summary>
    /// Page sizes: with 75 stories the first load shows indexes 0 to 29, then ReadMore adds 30 to
    /// 59 and then 60 to 74, and any later call returns at once.
    /// </summary>
    private const int storyListFirstDisplayCount = 30;
    private const int storyListMoreDisplayCount = 30;

    // 選択状態を記憶
    private int selectTab;
    private int selectTitle;
    
    // ソートアイコンのtween状態取得用
    private TweenRotation mSortArrowTween;
    
    /// <summary>
    /// Cached on the first Singleton call through FindObjectOfType; it stays null when no such
    /// component exists in the scene.
    /// </summary>
    private static CouponStoryContainer _Instance;
    
    // マンガタブ画面-get singleton
    public static CouponStoryContainer Singleton() {
        if(_Instance == null) {
            _Instance = FindObjectOfType(typeof(CouponStoryContainer)) as CouponStoryContainer;
        }
        
        return _Instance;
    }
    
    // 初期化処理
    void Awake () {
        // Awake caches child objects by path; if a path is missing, Find returns null and the next
        // call on it throws.
        mStoryGrid = transform.Find("StoryGrid");
        mStoryGridTween = mStoryGrid.GetComponent<TweenAlpha>();
        mStoryGridClass = mStoryGrid.GetComponent<UIGrid>();
        mStoryBase = mStoryGrid.Find("StoryBase").gameObject;
        mSort = transform.Find("StoryHeader/SelectBox").gameObject;
        mSortArrowTween = transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<TweenRotation>();
        comment = transform.Find("NotStoryComment").gameObject;
    }
    
    // コンテナーの一覧セット処理
    public void SetStoryContainer() {
        // ラベルテキスト
        mSort.transform.Find("Label").GetComponent<UILabel>().text = Message.SortByReleaseDay;
        
        // Setting firstFlag makes the next GetStoryData call force ascending order.
        firstFlag = true;
        
        // 初回はマンガを表示
        selectTab = 1;
        ShowGstory(selectTab);
    }
    
    // クーポンジャンル一覧表示
    private void ShowGstory(int genreType, int titleId = 0) {

        // 実行中のタスクがあれば停止
        if(mShouGstoryTask != null) {
            // Stopping the previous run keeps two tasks from destroying and building grid rows at
            // the same time; OnSortButton starts the task directly, so that run is not stored here
            // and is not stopped.
            StopCoroutine(mShouGstoryTask);
        }
        // タスクを更新
        mShouGstoryTask = ShowGstoryTask(genreType, titleId);
        StartCoroutine(mShouGstoryTask);

    }
    
    public IEnumerator ShowGstoryTask(int genreType, int titleId = 0) {

        yield return new WaitForSeconds(0.5f);
        
        // Moves the StoryBase template out of the grid to the object named StoryContainer, so the
        // destroy loop below skips it and it can still be cloned.
        mStoryBase.transform.parent = GameObject.Find("StoryContainer").transform;
        
        // クーポンのベースオブジェクトをディアクティブ化
        mStoryBase.SetActive(false);
        
        // GetStoryData also assigns storyList itself; this line stores the same list again.
        storyList = GetStoryData(genreType, titleId);  // DBから取得する
        
        // ストーリーリストを既に作成済の場合、削除する
        if(0 < mStoryGrid.childCount) {
            foreach(Transform child in mStoryGrid) {
                // Destruction is delayed by the fade length plus 0.1 seconds, so the old rows stay
                // visible while the grid fades from 1 to 0.
                Destroy(child.gameObject, mStoryGridTween.duration + 0.1f);
            }
            mStoryGridTween.from = 1f;
            mStoryGridTween.to = 0f;
            mStoryGridTween.ResetToBeginning();
            mStoryGridTween.PlayForward();
            
            // Waits as long as the delayed Destroy calls, so the old rows are gone before new ones
            // are added.
            yield return new WaitForSeconds(mStoryGridTween.duration + 0.1f);  // 削除処理がおわるまで待つ
        }
        
        if(storyList.Count != 0) {
            mSort.SetActive(true);
            comment.SetActive(false);
            
            // Waits for the rows to be built before the selection is recorded below.
            yield return StartCoroutine(SetStoryList());
        } else {
            // クーポンが該当しない時の対応処理
            mSort.SetActive(false);
            comment.SetActive(true);
            // With an empty result, the label says everything is already purchased when
            // CouponDetailDao.PurchasedFlag is set, and says there are no stories otherwise.
            if(CouponDetailDao.PurchasedFlag) {
                comment.GetComponent<UILabel>().text = Message.AllPurchasedLabel;
            }else {
                comment.GetComponent<UILabel>().text = Message.NoStoryLabel;
            }
        }
        
        // The genre and title are remembered so OnSortButton can reload the same list.
        selectTab = genreType;
        selectTitle = titleId;
        
        CouponDetailPopup.ResetIsRoll();
    }
    
    // クーポン一覧を取得する
    private IEnumerator SetStoryList() {

        
        // Takes the smaller of 30 and the list size; for example, 12 stories give 12 rows.
        int maxDisplayCount = storyListFirstDisplayCount;
        if(maxDisplayCount > storyList.Count) {
            maxDisplayCount = storyList.Count;
        }
        
        for(int index=0; index<maxDisplayCount; ++index) {
            CouponDetailDto dto = storyList[index];
            // Items are read from index 0, but each row's name comes from storyListIdx, which
            // keeps counting until resetMoreDisplayCount clears it.
            CreateStory(storyListIdx, dto);
            storyListIdx++;
        }
        
        
        SetGrid();
        
        yield return null;
    }

    // クーポン一覧を表示したオブジェクトを作成する
    private void CreateStory(int index, CouponDetailDto dto) {
        GameObject creatObject = Instantiate(mStoryBase, mStoryGrid) as GameObject;
        // The name is the index padded to three digits, for example 7 becomes "007".
        creatObject.name = index.ToString("000");
        creatObject.transform.Find("Name").GetComponent<UILabel>().text = dto.Name;
        
        // アイコンタップ処理
        EventDelegate onTabIconDelegate = new EventDelegate(this, "OnTapStory");
        // Binds the story id, so OnTapStory opens that row's story.
        onTabIconDelegate.parameters[0].value = dto.GstoryId;
        UIEventTrigger tabIcon = creatObject.GetComponent<UIEventTrigger>();
        tabIcon.onClick.Add(onTabIconDelegate);
        
        // テクスチャやわらかい用
        creatObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl, (texture) => {
            creatObject.transform.Find("Loading").gameObject.SetActive(false);
            UITexture ut = creatObject.transform.Find("Texture").GetComponent<UITexture>();
            ut.mainTexture = texture;
            // The alpha is set to 0 before the TweenAlpha is enabled, so the image starts hidden
            // and then tweens.
            ut.alpha = 0.0f;
            creatObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });
        
        // The template was deactivated before cloning, so each clone starts inactive and has to be
        // switched on here.
        creatObject.SetActive(true);
    }
    
    private static IList<CouponDetailDto> GetStoryData(int genreType, int titleId) {
        // 一覧取得時、初ロード時は「新着順」に強制する
        if(firstFlag) {
            isSortAscending = true;
        }
        
        storyList = new List<CouponDetailDto>();
        
        //titleが未選択の場合はtitle_id=0が格納される
        storyList = CouponDetailDao.GetDtoList(genreType, titleId, isSortAscending);
        
        //firstFlagを判定後falseに設定
        firstFlag = false;
        
        return storyList;
    }
    
    private void SetGrid() {
        
        // With smooth animation off, Reposition places the rows at once; the grid then fades in
        // from 0 to 1.
        mStoryGridClass.animateSmoothly = false;
        mStoryGridClass.Reposition();
        
        mStoryGridTween.from = 0f;
        mStoryGridTween.to = 1f;
        mStoryGridTween.ResetToBeginning();
        mStoryGridTween.PlayForward();
    }
    
    public void OnTapStory(int gstoryId) {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }
    
    
    // ソート切替
    public void OnSortButton() {
        // Sorting is ignored while CouponDetailPopup.isRoll is true.
        if(isRoll()) {
            return ;
        }
        
        resetMoreDisplayCount();
        
        UILabel sortLabel = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();
        // Each tap flips the order, the label and the arrow tween; ascending order goes with the
        // release-day label and the arrow played forward.
        if(isSortAscending) {
            sortLabel.text = Message.SortByNewStory;
            mSortArrowTween.PlayReverse();
            isSortAscending = false;
        } else {
            sortLabel.text = Message.SortByReleaseDay;
            mSortArrowTween.PlayForward();
            isSortAscending = true;
        }
        
        // Reloads the same genre and title with the new order, but ShowGstory does not track this
        // run.
        StartCoroutine(ShowGstoryTask(selectTab, selectTitle));
    }
    
    public IEnumerator ReadMore() {
        // Returns without showing the loading panel once every story already has a row.
        if(storyListIdx >= storyList.Count) {
            yield break;
        }
        // The loading panel shown here is hidden by readMoreStoryList after the new rows are
        // built.
        CommonWebRequest.GetLoadingPanel().Visible(700);
        yield return new WaitForSeconds(0.5f);
        
        readMoreStoryList();
    }
    
    private void readMoreStoryList() {
        // The end index is capped at the list size; for example, storyListIdx 30 with 45 stories
        // gives to = 45, adding rows 30 to 44.
        int to = storyListIdx + storyListMoreDisplayCount;
        if(to > storyList.Count) {
            to = storyList.Count;
        }
        
        for(int index=storyListIdx; index<to; ++index) {
            CouponDetailDto dto = storyList[index];
            // The loop index and storyListIdx move together, so each row is named after its list
            // index.
            CreateStory(storyListIdx, dto);
            storyListIdx++;
        }
        
        SetGrid();
        
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }
    
    // 一覧消去時に使用
    public void resetMoreDisplayCount() {
        storyListIdx = 0;
    }
    
    private bool isRoll() {
        bool result;
        // Reads CouponDetailPopup's static isRoll flag.
        result = CouponDetailPopup.isRoll;
        return result;
    }
}
