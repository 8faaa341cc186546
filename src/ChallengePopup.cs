/*
 * Runs the challenge popup. Awake caches the child UI nodes. ShowTask then waits for a challenge
 * check request to the server, hides the reward button when rewards or the roulette are off, and
 * opens the menu on the tab stored in SessionData. ChangeTab is the one path for switching between
 * the limited, normal and clear tabs: it fetches each list at most once per popup instance, builds
 * that tab's item grid once, and cross-fades the containers while sliding the tab bar. Item taps
 * are bound by method name to the public Show* handlers, which open other popups or a scene; most
 * of them reopen a fresh ChallengePopup when the child popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// MonoBehaviour on the popup prefab root. Every child lookup in Awake and the Create methods uses
/// a fixed hierarchy path under this transform, so renaming a child in the prefab makes Find return
/// null and the later member access throw.
/// </summary>
public class ChallengePopup : MonoBehaviour
{
    /// <summary>
    /// Tab identifiers. The value is read from SessionData under CHALLENGE_POPUP_TAB in
    /// ShowChallengeMenu, where a missing entry falls back to NORMAL_CHALLENGE.
    /// </summary>
    public enum TAB
    {
        LIMITED_CHALLENGE,
        NORMAL_CHALLENGE,
        CLEAR_CHALLENGE
    }

    #region トランジションタイプ
    /// <summary>
    /// Compared as an int against transitionInfo.TransitionType from the list data, so the numeric
    /// values matter. None is 0 and the rest count up from 1 in declaration order, so Notification
    /// is 7. Inserting a member in the middle would shift every later value and change which click
    /// handler an item gets.
    /// </summary>
    public enum TransitionType
    {
        None = 0,  // トランジションを行わない
        StoryDetail, // ストーリ詳細へ飛ぶ
        Shop, // ショップポップアップを表示する
        TapChallenge, // タップチャレンジを表示する
        TitleScene, // 衣装変更あるいは専用衣装ストーリ画面を表示する
        Transfer, // 引き継ぎ設定画面を表示する
        DailyFree, // デイリーフリーポップアップを表示する
        Notification, // プッシュ通知設定画面を表示する
    }
    #endregion

    /// <summary>
    /// Parents of the three tab lists. Each holds a hidden GridBase template that the matching
    /// Create method clones into a child named Grid.
    /// </summary>
    private GameObject mLimitedChallengeContainer;
    private GameObject mNormalChallengeContainer;
    private GameObject mClearChallengeContainer;
    /// <summary>
    /// Badge over the tab row for newly cleared challenges, and the label with the number of
    /// cleared challenges. Only the clear tab shows the second; the other tabs hide it.
    /// </summary>
    private Transform mNewBatchCount;
    private Transform mClearChallengeCount;
    private Transform mTabBar;
    private TweenPosition mTabBarTween;
    /// <summary>
    /// One pair of flags per tab: isGet marks that the list was fetched, and isCreated that its
    /// grid was built. Both start false on every new instance, so a reopened popup fetches and
    /// builds again, while tab switches within one instance reuse what exists.
    /// </summary>
    private bool isCreatedLimitedChallenge = false;
    private bool isCreatedNormalChallenge = false;
    private bool isCreatedClearChallenge = false;
    private bool isGetLimitedChallengeList = false;
    private bool isGetNormalChallengeList = false;
    private bool isGetClearChallengeList = false;
    private UILabel mLimitedChallengeTabLabel;
    private UILabel mNormalChallengeTabLabel;
    private UILabel mClearChallengeTabLabel;
    private TweenColor mLimitedChallengeTabTween;
    private TweenColor mNormalChallengeTabTween;
    private TweenColor mClearChallengeTabTween;
    /// <summary>
    /// Tab currently displayed. It is set only at the end of ChangeTab, so during a transition it
    /// still names the old tab.
    /// </summary>
    private TAB mNowTab;
    private bool clearChallengeTabTabValid = true;
    /// <summary>
    /// True while ChangeTab runs; any tap arriving meanwhile is dropped, not queued.
    /// </summary>
    private bool isChanging = false;
    private bool isClose = false;
    private Transform mScroll;
    private UIPanel mScrollPanel;
    private UIScrollView mScrollView;
    /// <summary>
    /// True until the first ChangeTab finishes. That first switch skips the tab bar slide and has
    /// no old container to fade out.
    /// </summary>
    private bool isFirst = true;

    /// <summary>
    /// Tab bar positions 130 units apart: x -130 under the limited tab, 0 under normal and 130
    /// under clear.
    /// </summary>
    private readonly Vector3 mTabTweenPositionLimitedChallenge = new Vector3(-130f, -22f, 0f);
    private readonly Vector3 mTabTweenPositionNormalChallenge = new Vector3(0f, -22f, 0f);
    private readonly Vector3 mTabTweenPositionClearChallenge = new Vector3(130f, -22f, 0f);
    /// <summary>
    /// Scroll panel clip regions (center x, center y, width, height) used while the reward button
    /// is shown. The clear region is 48 shorter and centered 24 lower, so its bottom edge stays at
    /// -277 like the others (-77-200 and -101-176) while its top moves down by 48.
    /// </summary>
    private readonly Vector4 mScrollBaseClipRegionLimited = new Vector4(0f, -77f, 430f, 400f);
    private readonly Vector4 mScrollBaseClipRegionNormal = new Vector4(0f, -77f, 430f, 400f);
    private readonly Vector4 mScrollBaseClipRegionClear = new Vector4(0f, -101f, 430f, 352f);
    /// <summary>
    /// Values ChangeTab restores on the scroll panel after a switch while the reward button is
    /// visible, so the new list does not keep the previous list's scroll.
    /// </summary>
    private readonly Vector2 mScrollResetOffset = new Vector2(0f, 59f);
    private const float mScrollResetYPos = -107f;
    /// <summary>
    /// Layout used when rewards or the roulette are disabled and the reward button is hidden. The
    /// tab row moves to y 215 and the scroll panel to y -7 with clip offset (0, 9). Each clip
    /// region keeps its center but gains 100 height, reaching 50 further up and down.
    /// </summary>
    private readonly Vector2 mRewardOffTabPosition = new Vector2(0, 215f);
    private const float mRewardOffScrollPosY = -7f;
    private readonly Vector4 mRewardOffScrollClipRegionLimited = new Vector4(0, -77, 430, 500);
    private readonly Vector4 mRewardOffScrollClipRegionNormal = new Vector4(0, -77, 430, 500);
    private readonly Vector4 mRewardOffScrollClipRegionClear = new Vector4(0, -101, 430, 452);
    private readonly Vector2 mRewardOffScrollOffset = new Vector2(0, 9);
    #region ポップアップアイコン素材名
    /// <summary>
    /// The 02 variants are used for rewards of at least 10 hearts or 100 points, the 01 variants
    /// below that.
    /// </summary>
    private const string challengeIconHeartName = "challenge_ic_heart_01"; // ミニハート
    private const string challengeIconHeartMultiName = "challenge_ic_heart_02"; // ビッグハート
    private const string challengeIconPointName = "challenge_ic_point_01_en"; // ミニポイント
    private const string challengeIconPointMultiName = "challenge_ic_point_02_en"; // ビッグポイント
    #endregion
    private UILabel mRewardButtonLabel;
    private Transform mGift;
    private Transform mChallengeMenu;
    private Transform mCloseButton;
    /// <summary>
    /// Scratch fields reused across the item loops. nowTime is parsed once per build from the
    /// server time; limitTime and diffTime change per item. previousViewTime holds the last stored
    /// view time; if none is stored it stays at default(DateTime), the minimum value, unless an
    /// earlier build in this instance already set it.
    /// </summary>
    private DateTime limitTime;
    private DateTime nowTime;
    private TimeSpan diffTime;
    private DateTime previousViewTime;
    private DateTime clearDate;
    /// <summary>
    /// Relative path handed to WebViewPopup.SetUrl; OnChallengeHelp does nothing if the string is
    /// empty.
    /// </summary>
    private string mChallengeHelpUrl = "/webview/challenge_help.php";
    private bool isTapChallengeClear;

    void Awake()
    {
        // ChallengeMenu starts hidden and is faded in by ShowChallengeMenu after the server check.
        // The close button is active from the start, so the popup can be closed during that wait.
        mChallengeMenu = transform.Find ("ChallengeMenu");
        mCloseButton = transform.Find("CloseButton");
        mChallengeMenu.gameObject.SetActive (false);
        mCloseButton.gameObject.SetActive(true);
        mScroll = transform.Find ("ChallengeMenu/ScrollPanel");
        mScrollPanel = mScroll.GetComponent<UIPanel> ();
        mScrollView = mScroll.GetComponent<UIScrollView>();
        mLimitedChallengeContainer = transform.Find ("ChallengeMenu/ScrollPanel/LimitedChallengeContainer").gameObject;
        mNormalChallengeContainer = transform.Find ("ChallengeMenu/ScrollPanel/NormalChallengeContainer").gameObject;
        mClearChallengeContainer = transform.Find ("ChallengeMenu/ScrollPanel/ClearChallengeContainer").gameObject;
        mRewardButtonLabel = transform.Find ("ChallengeMenu/ControllePanel/RewardButton/Label").GetComponent<UILabel>();
        mGift = transform.Find ("ChallengeMenu/GiftPanel");
        // The gift panel belongs only to the clear tab: CreateClearChallengeContainer turns it on
        // and the other two Create methods turn it off.
        mGift.gameObject.SetActive (false);
        mTabBar = transform.Find("ChallengeMenu/ControllePanel/Tab/TabBar");
        mTabBarTween = mTabBar.GetComponent<TweenPosition>();
        mLimitedChallengeTabTween = transform.Find("ChallengeMenu/ControllePanel/Tab/LimitedChallengeTab").GetComponent<TweenColor>();
        mLimitedChallengeTabLabel = transform.Find("ChallengeMenu/ControllePanel/Tab/LimitedChallengeTab").GetComponent<UILabel>();
        mNormalChallengeTabTween = transform.Find("ChallengeMenu/ControllePanel/Tab/NormalChallengeTab").GetComponent<TweenColor>();
        mNormalChallengeTabLabel = transform.Find("ChallengeMenu/ControllePanel/Tab/NormalChallengeTab").GetComponent<UILabel>();
        mClearChallengeTabTween = transform.Find("ChallengeMenu/ControllePanel/Tab/ClearChallengeTab").GetComponent<TweenColor>();
        mClearChallengeTabLabel = transform.Find("ChallengeMenu/ControllePanel/Tab/ClearChallengeTab").GetComponent<UILabel>();
        mNewBatchCount = transform.Find("ChallengeMenu/ControllePanel/Tab/NewBatchCount");
        mClearChallengeCount = transform.Find("ChallengeMenu/ControllePanel/Tab/ClearChallengeCount");
        // Only x is overridden, to 192; y keeps the prefab's value.
        mNewBatchCount.localPosition = new Vector2(192f, mNewBatchCount.localPosition.y);

        isCreatedLimitedChallenge = false;
        isCreatedNormalChallenge = false;
        isCreatedClearChallenge = false;
        isGetLimitedChallengeList = false;
        isGetNormalChallengeList = false;
        isGetClearChallengeList = false;

        // WEBVIEWで表示するためポップアップのみ消去するフラグ
        SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

        // ShowTask runs as a coroutine so the server check can finish before the menu appears,
        // while Awake itself returns at once.
        StartCoroutine(ShowTask());
        // ログ送信
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.PopupView, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "ChallengePopup", string.Empty, string.Empty));
    }

    /// <summary>
    /// Order matters here. The check request completes first, then the reward layout is decided,
    /// then the menu is shown and the first tab loaded. The button is hidden when either
    /// isEnableReward or isEnableRewardRoulette returns false.
    /// </summary>
    private IEnumerator ShowTask()
    {
        // チャレンジのチェック
        yield return StartCoroutine (CheckChallenge ());
        // リワードの判定
        if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
        {
            // The layout shift happens only if the button node exists; otherwise the tab row and
            // scroll keep their prefab positions. ChangeTab and the Create methods test the same
            // two flags again, so later switches keep the reward-off values.
            Transform button = transform.Find("ChallengeMenu/ControllePanel/RewardButton");
            if (button != null)
            {
                button.gameObject.SetActive(false);
                Transform tab = transform.Find("ChallengeMenu/ControllePanel/Tab");
                if (tab != null)
                {
                    tab.localPosition = mRewardOffTabPosition;
                }
                mScroll.localPosition = new Vector3(mScroll.localPosition.x, mRewardOffScrollPosY, mScroll.localPosition.z);
                mScrollPanel.clipOffset = mRewardOffScrollOffset;
            }
        }
        // おしらせメニューのコンテナ表示
        ShowChallengeMenu ();
    }

    /// <summary>
    /// A count of zero or below shows the end message; otherwise the count fills the
    /// remaining-count format, e.g. 3 yields that message with 3. Called on every tab switch and
    /// again when the roulette popup closes.
    /// </summary>
    private void ShowRouletteRemaining()
    {
        if (UserDao.RouletteRemainingCount <= 0)
        {
            mRewardButtonLabel.text = Message.ChallengeRewardEnd;
        }
        else
        {
            mRewardButtonLabel.text = string.Format(Message.ChallengeRewardRemaining, UserDao.RouletteRemainingCount);
        }
    }

    // おしらせメニュー表示
    private void ShowChallengeMenu ()
    {
        // The menu is set to alpha 0 and its TweenAlpha enabled before activation, so its first
        // visible frame starts transparent while the tween runs.
        UIWidget widget = mChallengeMenu.GetComponent<UIWidget>();
        TweenAlpha visiblTween = mChallengeMenu.GetComponent<TweenAlpha>();
        widget.alpha = 0f;
        visiblTween.enabled = true;
        mChallengeMenu.gameObject.SetActive(true);

        // 保持しているタブを表示
        TAB tab = SessionData.Get<TAB>(SessionDataKey.CHALLENGE_POPUP_TAB, TAB.NORMAL_CHALLENGE);
        // The bar is placed directly under the stored tab; the first ChangeTab pass places it
        // again without animation.
        if (tab == TAB.LIMITED_CHALLENGE)
        {
            mTabBar.localPosition = mTabTweenPositionLimitedChallenge;
        }
        else if (tab == TAB.NORMAL_CHALLENGE)
        {
            mTabBar.localPosition = mTabTweenPositionNormalChallenge;
        }
        else if (tab == TAB.CLEAR_CHALLENGE)
        {
            mTabBar.localPosition = mTabTweenPositionClearChallenge;
        }
        StartCoroutine (ChangeTab (tab));
    }

    /// <summary>
    /// Rejects the call while another switch runs or, after the first call, when the target tab is
    /// already shown. For the target tab it fetches the list if not yet fetched, waiting for the
    /// request. It then builds the grid if not yet built and plays that tab label's color tween
    /// forward. Next it updates the roulette label and may disable the clear tab. Only then does
    /// the visual transition run.
    /// </summary>
    private IEnumerator ChangeTab(TAB nextTab)
    {
        if (isChanging)
        {
            yield break;
        }
        // 初回ではないけど二度押し
        if (!isFirst && mNowTab == nextTab)
        {
            yield break;
        }
        // Set before the first yield, so a second tap arriving during the list request is also
        // rejected.
        isChanging = true;
        GameObject nextContainer = null;
        Vector3 nextTabPosition = Vector3.zero;
        if (nextTab == TAB.LIMITED_CHALLENGE)
        {
            nextContainer = mLimitedChallengeContainer;
            nextTabPosition = mTabTweenPositionLimitedChallenge;
            // Fetching goes through ChallengeListDao for both limited and normal, once per tab
            // type per instance.
            if (!isGetLimitedChallengeList)
            {
                yield return StartCoroutine (GetLimitedChallengeList ());
            }
            CreateLimitedChallengeContainer ();
            mLimitedChallengeTabTween.PlayForward();
        }
        else if (nextTab == TAB.NORMAL_CHALLENGE)
        {
            nextContainer = mNormalChallengeContainer;
            nextTabPosition = mTabTweenPositionNormalChallenge;
            if (!isGetNormalChallengeList)
            {
                yield return StartCoroutine(GetNormalChallengeList());
            }
            CreateNormalChallengeContainer();
            mNormalChallengeTabTween.PlayForward();

        }
        else if (nextTab == TAB.CLEAR_CHALLENGE)
        {
            nextContainer = mClearChallengeContainer;
            nextTabPosition = mTabTweenPositionClearChallenge;
            if (!isGetClearChallengeList)
            {
                yield return StartCoroutine(GetClearChallengeList());
            }
            CreateClearChallengeContainer();
            mClearChallengeTabTween.PlayForward();
            // Opening the clear tab resets the footer's clear count in SessionData to 0.
            SessionData.Set<int>(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT, 0); // Footerで迷宮マークのバッジ消去
        }

        // ロットのボタンの残り表示
        ShowRouletteRemaining();

        // クリアのおしらせが無い場合（戻ってきたときに無効にする）
        if (ChallengeListDao.ClearChallengeCount == 0)
        {
            // Runs after every switch. Once ChallengeListDao.ClearChallengeCount is 0, the clear
            // tab turns gray and its collider is disabled. This class never turns it back on, so
            // it stays disabled until a new popup instance is created.
            mClearChallengeTabLabel.color = Color.gray;
            mClearChallengeTabLabel.GetComponent<BoxCollider>().enabled = false;
            clearChallengeTabTabValid = false;
        }

        // 初回はアニメーションをスキップする
        if (isFirst)
        {
            // First switch: the bar jumps to its position and only the new container fades in,
            // from 0 to 1 over the tab bar tween's duration.
            mTabBar.localPosition = nextTabPosition;
            nextContainer.GetComponent<UIWidget>().alpha = 0f;
            nextContainer.SetActive(true);
            TweenAlpha visiblTween = nextContainer.GetComponent<TweenAlpha>();
            visiblTween.from = 0f;
            visiblTween.to = 1f;
            visiblTween.duration = mTabBarTween.duration;
            visiblTween.ResetToBeginning();
            visiblTween.PlayForward();
            yield return new WaitForSeconds(visiblTween.duration);
        }
        else
        {
            // Later switches: the bar slides from where it is to the target, while the old
            // container fades out over half that duration. Only then is the old container
            // deactivated and the new one faded in over the full duration. With a 0.4 s bar tween,
            // for example, the switch takes 0.2 s plus 0.4 s, 0.6 s in all.
            mTabBarTween.from = mTabBar.localPosition;
            mTabBarTween.to = nextTabPosition;
            mTabBarTween.ResetToBeginning();
            mTabBarTween.PlayForward();

            // 現在表示している物を取得して非表示にする
            GameObject nowContainer = null;
            // mNowTab still names the previous tab here, since it is updated only at the end.
            if (mNowTab == TAB.LIMITED_CHALLENGE)
            {
                nowContainer = mLimitedChallengeContainer;
                mLimitedChallengeTabTween.PlayReverse();
                
            }
            else if (mNowTab == TAB.NORMAL_CHALLENGE)
            {
                nowContainer = mNormalChallengeContainer;
                mNormalChallengeTabTween.PlayReverse();
                
            }
            else if (mNowTab == TAB.CLEAR_CHALLENGE)
            {
                nowContainer = mClearChallengeContainer;
                mClearChallengeTabTween.PlayReverse();
                
            }
            TweenAlpha invisiblTween = nowContainer.GetComponent<TweenAlpha>();
            invisiblTween.from = 1f;
            invisiblTween.to = 0f;
            invisiblTween.duration = mTabBarTween.duration / 2f;
            invisiblTween.ResetToBeginning();
            invisiblTween.PlayForward();
            yield return new WaitForSeconds(invisiblTween.duration);

            nowContainer.SetActive(false);
            // The scroll view's spring is stopped before the position reset so a running spring
            // does not pull the panel away from the reset position.
            mScrollView.DisableSpring();
            // ポジション変更
            if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
            {
                // The scroll returns to its rest position: y -7 with the reward button hidden, or
                // -107 with it shown. The clip offset is set to match, (0, 9) or (0, 59). The clip
                // region for the new tab was already set by its Create method.
                mScroll.localPosition = new Vector3(mScroll.localPosition.x, mRewardOffScrollPosY, mScroll.localPosition.z);
            }
            else
            {
                mScroll.localPosition = new Vector3(mScroll.localPosition.x, mScrollResetYPos, mScroll.localPosition.z);
            }
            if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
            {
                     mScrollPanel.clipOffset = mRewardOffScrollOffset;
            }
            else
            {
                mScrollPanel.clipOffset = mScrollResetOffset;
            }
            nextContainer.GetComponent<UIWidget>().alpha = 0f;
            nextContainer.SetActive(true);
            TweenAlpha visiblTween = nextContainer.GetComponent<TweenAlpha>();
            visiblTween.from = 0f;
            visiblTween.to = 1f;
            visiblTween.duration = mTabBarTween.duration;
            visiblTween.ResetToBeginning();
            visiblTween.PlayForward();
            yield return new WaitForSeconds(visiblTween.duration);
        }

        // Committed only after the fade finishes. From here on, a repeat tap on the same tab is
        // ignored and another tab can be selected.
        mNowTab = nextTab;
        isChanging = false;
        isFirst = false;
    }

    /// <summary>
    /// Closes through CommonPopupManager at most once per instance. The close callbacks of child
    /// popups also call this, and isClose makes every call after the first do nothing.
    /// NO_POPUP_WEBVIW is set to 1 here and to 0 in Awake.
    /// </summary>
    public void OnCloseButton()
    {
        if (isClose) return;
        // WEBVIEWを表示させるフラグ(お知らせPOPUPの先頭が別画面に飛ぶというフロー上なので省略)
        SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
        CommonPopupManager.ClosePopup();
        isClose = true;
    }

    /// <summary>
    /// Tab button handlers. Each starts ChangeTab, which itself rejects taps during a switch or on
    /// the current tab.
    /// </summary>
    public void OnLimitedChallengeButton()
    {
        StartCoroutine (ChangeTab (TAB.LIMITED_CHALLENGE));
    }

    public void OnNormalChallengeButton()
    {
        StartCoroutine (ChangeTab (TAB.NORMAL_CHALLENGE));
    }

    public void OnClearChallengeButton()
    {
        StartCoroutine(ChangeTab(TAB.CLEAR_CHALLENGE));
    }

    /// <summary>
    /// Sets the clip region by the reward flags and hides the gift panel and clear count. The item
    /// grid is built only on the first call per instance.
    /// </summary>
    private void CreateLimitedChallengeContainer()
    {
        if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
        {
            mScrollPanel.baseClipRegion = mRewardOffScrollClipRegionNormal;
        }
        else
        {
            mScrollPanel.baseClipRegion = mScrollBaseClipRegionLimited;
        }
        mGift.gameObject.SetActive(false);
        // The badge is set on every switch, outside the build-once block, so it reflects
        // ChallengeListDao as left by the most recent fetch.
        if (ChallengeListDao.NewClearChallengeCount != 0)
        {
            mNewBatchCount.gameObject.SetActive(true);
            mNewBatchCount.Find("Label").GetComponent<UILabel>().text = ChallengeListDao.NewClearChallengeCount.ToString();
        }
        else
        {
            mNewBatchCount.gameObject.SetActive(false);
        }
        mClearChallengeCount.gameObject.SetActive(false);
        // 生成されているか
        if (!isCreatedLimitedChallenge)
        {
            // 古い物を削除する
            if (mLimitedChallengeContainer.transform.Find("Grid") != null)
            {
                // Destroy removes the object at the end of the frame, so the old Grid still exists
                // until then next to the new clone of the same name.
                Destroy(mLimitedChallengeContainer.transform.Find("Grid").gameObject);
            }
            // グリッドベースを取得
            Transform limitedChallengeGridBase = mLimitedChallengeContainer.transform.Find ("GridBase");
            // The template is activated just for cloning so the copy starts active, then
            // deactivated again so the template itself stays hidden.
            limitedChallengeGridBase.gameObject.SetActive (true);
            // インスタンス生成して親オブジェクトにセット
            Transform limitedChallengeGrid = GameObject.Instantiate (limitedChallengeGridBase);
            limitedChallengeGrid.parent = mLimitedChallengeContainer.transform;
            limitedChallengeGridBase.gameObject.SetActive (false);
            limitedChallengeGrid.localScale = new Vector3(1f, 1f, 1f);
            // Fixed placement of the built grid inside its container; the normal and clear tabs
            // use the same values.
            limitedChallengeGrid.localPosition = new Vector3(215f, -60f, 0f);
            limitedChallengeGrid.name = "Grid";
            // アイテムベース取得
            GameObject itemBase = limitedChallengeGrid.Find ("ItemBase").gameObject;
            GameObject noChallenge = limitedChallengeGrid.Find ("NoChallenge").gameObject;
            // Remaining time is measured from the server time in the list response, not from the
            // device clock.
            nowTime = DateTime.Parse(ChallengeListDao.NowTime);
            int countTmp = 0;
            // おしらせデータ分作る
            foreach (ChallengeListDto item in ChallengeListDao.LimitedChallengeList)
            {
                // Clones are named by running index with five zero-padded digits, e.g. 00009 then
                // 00010, so sorting by name keeps list order.
                GameObject instance = GameObject.Instantiate(itemBase, limitedChallengeGrid) as GameObject;
                instance.name = countTmp.ToString("00000");
                // 背景フレームの表示判断
                if (item.transitionInfo == null || item.transitionInfo.TransitionType == (int)TransitionType.None)
                {
                    // Items with no transition, or with TransitionType None, lose their background
                    // frame and get no click handler. Other types keep the frame and get a handler
                    // added to their UIEventTrigger.
                    instance.transform.Find ("BackGroundFrame").gameObject.SetActive(false);
                }
                // ストーリー詳細
                else if (item.transitionInfo.TransitionType == (int)TransitionType.StoryDetail)
                {
                    // Handlers are bound by method name, with arguments set by position.
                    // ShowPopupStoryDetail and the other targets must therefore keep their names
                    // and parameter order for taps to reach them.
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupStoryDetail");
                    eventDelegate.parameters[0].value = item.transitionInfo.GstoryId;
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // ショップ
                else if (item.transitionInfo.TransitionType == (int)TransitionType.Shop)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupShop");
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // タップチャレンジ
                else if (item.transitionInfo.TransitionType == (int)TransitionType.TapChallenge)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowTapChallenge");
                    eventDelegate.parameters[0].value = item.transitionInfo.ExplainText;
                    eventDelegate.parameters[1].value = item.ChallengeId;
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // 衣装地応変更
                else if (item.transitionInfo.TransitionType == (int)TransitionType.TitleScene)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowTitleScene");
                    eventDelegate.parameters[0].value = item.transitionInfo.TitleId;
                    eventDelegate.parameters[1].value = item.transitionInfo.CharaId;
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // 機種変
                else if (item.transitionInfo.TransitionType == (int)TransitionType.Transfer)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupTransfer");
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // デイリーフリー
                else if (item.transitionInfo.TransitionType == (int)TransitionType.DailyFree)
                {
                    IList<DailyFreeListDto> listDto = HomeDao.DailyFree.dailyFreeList;
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupDailyFree");
                    // Every DailyFree item passes the first entry of HomeDao's daily free list,
                    // whichever item was tapped.
                    eventDelegate.parameters[0].value = listDto[0];
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // Home画面その他の期間限定お知らせの時間表示（DateTimeのTotalDaysだと端数四捨五入されて約10日になってしまう）
                limitTime = DateTime.Parse(item.LimitTime);
                // Remaining time is shown in the largest whole unit, using TimeSpan components,
                // which are truncated. For example, 2 days 23 hours shows 2 days, and 5 hours 50
                // minutes shows 5 hours. Anything under one minute, including a time already past
                // (all components then zero or negative), falls to the last branch and shows 1
                // minute.
                diffTime = limitTime - nowTime;
                if (diffTime.Days >= 1)
                {
                    instance.transform.Find("Limit/Label").GetComponent<UILabel>().text = String.Format(Message.ChallengeLimitTimeDays, Mathf.Abs(diffTime.Days));
                }
                else if (diffTime.Hours >= 1)
                {
                    instance.transform.Find("Limit/Label").GetComponent<UILabel>().text = String.Format (Message.ChallengeLimitTimeHours, Mathf.Abs (diffTime.Hours));
                }
                else if (diffTime.Minutes >= 1)
                {
                    instance.transform.Find("Limit/Label").GetComponent<UILabel>().text = String.Format(Message.ChallengeLimitTimeMinutes, Mathf.Abs(diffTime.Minutes));
                }
                else
                {
                    instance.transform.Find("Limit/Label").GetComponent<UILabel>().text = String.Format(Message.ChallengeLimitTimeMinutes, Mathf.Abs(1));
                }
                instance.transform.Find ("Name/Label").GetComponent<UILabel> ().text = item.ChallengeName;
                instance.transform.Find ("Details").GetComponent<UILabel> ().text = item.ChallengeDetails;
                // Hearts take precedence over points. 10 or more hearts use the large heart sprite
                // and fewer use the small one; likewise at 100 points. With both zero, the point
                // label shows 0 with the small point icon.
                if (item.AddHeart != 0)
                {
                    instance.transform.Find("Add/Label").GetComponent<UILabel>().text = String.Format(Message.AddHeartLabel, item.AddHeart.ToString());
                    if (item.AddHeart >= 10)
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartMultiName;
                    }
                    else
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartName;
                    }
                }
                else if (item.AddPoint != 0)
                {
                    instance.transform.Find("Add/Label").GetComponent<UILabel>().text = String.Format(Message.AddPointLabel, item.AddPoint.ToString());
                    if (item.AddPoint >= 100)
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointMultiName;
                    }
                    else
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
                    }
                }
                else
                {
                    instance.transform.Find("Add/Label").GetComponent<UILabel>().text = String.Format(Message.AddPointLabel, item.AddPoint.ToString());
                    instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
                }
                UIProgressBar bar = instance.transform.Find ("Bar").GetComponent<UIProgressBar> ();
                // Progress is the float ratio of the clear counts: 3 of 5 gives 0.6, and the label
                // reads 3/5.
                bar.value = (float)item.NowClearCount / (float)item.MaxClearCount;
                UILabel label = instance.transform.Find ("Bar/Label").GetComponent<UILabel> ();
                label.text = item.NowClearCount.ToString () + "/" + item.MaxClearCount.ToString ();
                // The NEW badge shows when the item's start date is later than the time stored at
                // the previous build of this tab. CompareTo returns 1 only for strictly later, so
                // an equal time is not new.
                if(VCPermanentData.HasKeyAndNullOrEmptyCheck("NEW_DISPLAY_LIMITED_CHALLENGE"))
                {
                    previousViewTime = DateTime.Parse(VCPermanentData.GetData("NEW_DISPLAY_LIMITED_CHALLENGE"));
                }
                if(DateTime.Parse(item.StartDate).CompareTo(previousViewTime) == 1)
                {
                    instance.transform.Find ("NewBatch").gameObject.SetActive (true);
                }
                countTmp++;
            }
            // The template item is hidden only after all clones were made from it while active, so
            // the clones stay visible; Reposition then lays them out.
            itemBase.SetActive (false);
            limitedChallengeGrid.GetComponent<UIGrid> ().Reposition ();
            // With an empty list, the NoChallenge node shows the limited-tab message instead.
            if (ChallengeListDao.LimitedChallengeList.Count > 0)
            {
                noChallenge.SetActive (false);
            }
            else
            {
                noChallenge.transform.Find("label").GetComponent<UILabel>().text = Message.NoLimitedChallenge;
                noChallenge.SetActive(true);
            }
            // The current server time is stored after the build, so items seen now are no longer
            // marked new the next time this tab is built.
            VCPermanentData.SetData("NEW_DISPLAY_LIMITED_CHALLENGE", ChallengeListDao.NowTime);
            isCreatedLimitedChallenge = true;
        }
    }

    /// <summary>
    /// Same steps as the limited tab, for ChallengeListDao.NormalChallengeList, with its own stored
    /// view-time key and empty message. It also handles the Notification transition and shows no
    /// remaining time per item.
    /// </summary>
    private void CreateNormalChallengeContainer()
    {
        if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
        {
            mScrollPanel.baseClipRegion = mRewardOffScrollClipRegionNormal;
        }
        else
        {
            mScrollPanel.baseClipRegion = mScrollBaseClipRegionNormal;
        }
        mGift.gameObject.SetActive(false);
        if (ChallengeListDao.NewClearChallengeCount != 0)
        {
            mNewBatchCount.gameObject.SetActive(true);
            mNewBatchCount.Find("Label").GetComponent<UILabel>().text = ChallengeListDao.NewClearChallengeCount.ToString();
        }
        else
        {
            mNewBatchCount.gameObject.SetActive(false);
        }
        mClearChallengeCount.gameObject.SetActive(false);
        // 生成されているか
        if (!isCreatedNormalChallenge)
        {
            // 古い物を削除する
            if (mNormalChallengeContainer.transform.Find("Grid") != null)
            {
                Destroy(mNormalChallengeContainer.transform.Find("Grid").gameObject);
            }
            // グリッドベースを取得
            Transform normalChallengeGridBase = mNormalChallengeContainer.transform.Find ("GridBase");
            normalChallengeGridBase.gameObject.SetActive (true);
            // インスタンス生成して親オブジェクトにセット
            Transform normalChallengeGrid = GameObject.Instantiate (normalChallengeGridBase);
            normalChallengeGrid.parent = mNormalChallengeContainer.transform;
            normalChallengeGridBase.gameObject.SetActive (false);
            normalChallengeGrid.localScale = new Vector3 (1f, 1f, 1f);
            normalChallengeGrid.localPosition = new Vector3 (215f, -60f, 0f);
            normalChallengeGrid.name = "Grid";
            // アイテムベース取得
            GameObject itemBase = normalChallengeGrid.Find ("ItemBase").gameObject;
            GameObject noChallenge = normalChallengeGrid.Find ("NoChallenge").gameObject;
            nowTime = DateTime.Parse(ChallengeListDao.NowTime);
            int countTmp = 0;
            // おしらせデータ分作る
            foreach (ChallengeListDto item in ChallengeListDao.NormalChallengeList)
            {
                GameObject instance = GameObject.Instantiate(itemBase, normalChallengeGrid) as GameObject;
                instance.name = countTmp.ToString("00000");
                // 背景フレームの表示判断
                if (item.transitionInfo == null || item.transitionInfo.TransitionType == (int)TransitionType.None)
                {
                    instance.transform.Find("BackGroundFrame").gameObject.SetActive(false);
                }
                // ストーリー詳細
                else if (item.transitionInfo.TransitionType == (int)TransitionType.StoryDetail)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupStoryDetail");
                    eventDelegate.parameters[0].value = item.transitionInfo.GstoryId;
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // ショップ
                else if (item.transitionInfo.TransitionType == (int)TransitionType.Shop)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupShop");
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // タップチャレンジ
                else if (item.transitionInfo.TransitionType == (int)TransitionType.TapChallenge)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowTapChallenge");
                    eventDelegate.parameters[0].value = item.transitionInfo.ExplainText;
                    eventDelegate.parameters[1].value = item.ChallengeId;
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // 衣装地応変更
                else if (item.transitionInfo.TransitionType == (int)TransitionType.TitleScene)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowTitleScene");
                    eventDelegate.parameters[0].value = item.transitionInfo.TitleId;
                    eventDelegate.parameters[1].value = item.transitionInfo.CharaId;
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // 機種変
                else if (item.transitionInfo.TransitionType == (int)TransitionType.Transfer)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupTransfer");
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // デイリーフリー
                else if (item.transitionInfo.TransitionType == (int)TransitionType.DailyFree)
                {
                    IList<DailyFreeListDto> listDto = HomeDao.DailyFree.dailyFreeList;
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupDailyFree");
                    eventDelegate.parameters[0].value = listDto[0];
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                // お知らせ設定
                else if (item.transitionInfo.TransitionType == (int)TransitionType.Notification)
                {
                    EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupNotification");
                    instance.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
                }
                instance.transform.Find ("Name/Label").GetComponent<UILabel> ().text = item.ChallengeName;
                instance.transform.Find ("Details").GetComponent<UILabel> ().text = item.ChallengeDetails;
                if (item.AddHeart != 0)
                {
                    instance.transform.Find("Add/Label").GetComponent<UILabel>().text = String.Format(Message.AddHeartLabel, item.AddHeart.ToString());
                    if (item.AddHeart >= 10)
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartMultiName;
                    }
                    else
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartName;
                    }
                }
                else if (item.AddPoint != 0)
                {
                    instance.transform.Find("Add/Label").GetComponent<UILabel>().text = String.Format(Message.AddPointLabel, item.AddPoint.ToString());
                    if (item.AddPoint >= 100)
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointMultiName;
                    }
                    else
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
                    }
                }
                else
                {
                    instance.transform.Find("Add/Label").GetComponent<UILabel>().text = String.Format(Message.AddPointLabel, item.AddPoint.ToString());
                    instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
                }
                UIProgressBar bar = instance.transform.Find ("Bar").GetComponent<UIProgressBar> ();
                bar.value = (float)item.NowClearCount / (float)item.MaxClearCount;
                UILabel label = instance.transform.Find ("Bar/Label").GetComponent<UILabel> ();
                label.text = item.NowClearCount.ToString () + "/" + item.MaxClearCount.ToString ();
                if(VCPermanentData.HasKeyAndNullOrEmptyCheck("NEW_DISPLAY_NORMAL_CHALLENGE"))
                {
                    previousViewTime = DateTime.Parse(VCPermanentData.GetData("NEW_DISPLAY_NORMAL_CHALLENGE"));
                }
                if(DateTime.Parse(item.StartDate).CompareTo(previousViewTime) == 1)
                {
                    instance.transform.Find ("NewBatch").gameObject.SetActive (true);
                }
                countTmp++;
            }
            itemBase.SetActive (false);
            normalChallengeGrid.GetComponent<UIGrid> ().Reposition ();
            if (ChallengeListDao.NormalChallengeList.Count > 0)
            {
                noChallenge.SetActive (false);
            }
            else
            {
                noChallenge.transform.Find("label").GetComponent<UILabel>().text = Message.NoNormalChallenge;
                noChallenge.SetActive(true);
            }
            VCPermanentData.SetData("NEW_DISPLAY_NORMAL_CHALLENGE", ChallengeListDao.NowTime);
            isCreatedNormalChallenge = true;
        }
    }

    /// <summary>
    /// Shows the gift panel, the new-clear badge from ClearChallengeListDao and the total of
    /// cleared challenges. Items carry a clear date and status instead of a transition or remaining
    /// time.
    /// </summary>
    private void CreateClearChallengeContainer()
    {
        if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
        {
            mScrollPanel.baseClipRegion = mRewardOffScrollClipRegionClear;
        }
        else
        {
            mScrollPanel.baseClipRegion = mScrollBaseClipRegionClear;
        }
        mGift.gameObject.SetActive(true);
        if (ClearChallengeListDao.NewClearChallengeCount != 0)
        {
            mNewBatchCount.gameObject.SetActive(true);
            mNewBatchCount.Find("Label").GetComponent<UILabel>().text = ClearChallengeListDao.NewClearChallengeCount.ToString();
        }
        else
        {
            mNewBatchCount.gameObject.SetActive(false);
        }
        mClearChallengeCount.gameObject.SetActive(true);
        // Set on every switch to this tab, outside the build-once check.
        mClearChallengeCount.Find("Label").GetComponent<UILabel>().text = string.Format(Message.ClearChallengeCount, ClearChallengeListDao.ClearChallengeList.Count);
        // 生成されているか
        if (!isCreatedClearChallenge)
        {
            // 古い物を削除する
            if (mClearChallengeContainer.transform.Find("Grid") != null)
            {
                Destroy(mClearChallengeContainer.transform.Find("Grid").gameObject);
            }
            // グリッドベースを取得
            Transform clearChallengeGridBase = mClearChallengeContainer.transform.Find("GridBase");
            clearChallengeGridBase.gameObject.SetActive(true);
            // インスタンス生成して親オブジェクトにセット
            Transform clearChallengeGrid = GameObject.Instantiate(clearChallengeGridBase);
            clearChallengeGrid.parent = mClearChallengeContainer.transform;
            clearChallengeGridBase.gameObject.SetActive(false);
            clearChallengeGrid.localScale = new Vector3(1f, 1f, 1f);
            clearChallengeGrid.localPosition = new Vector3(215f, -60f, 0f);
            clearChallengeGrid.name = "Grid";
            // アイテムベース取得
            GameObject itemBase = clearChallengeGrid.Find("ItemBase").gameObject;
            int countTmp = 0;
            // おしらせデータ分作る
            foreach (ClearChallengeListDto item in ClearChallengeListDao.ClearChallengeList)
            {
                GameObject instance = GameObject.Instantiate(itemBase, clearChallengeGrid) as GameObject;
                instance.name = countTmp.ToString("00000");
                instance.transform.Find("Name/Label").GetComponent<UILabel>().text = item.ChallengeName;
                instance.transform.Find("Details").GetComponent<UILabel>().text = item.ChallengeDetails;
                clearDate = DateTime.Parse(item.ClearDate);
                // Year/month/day, with month and day not zero-padded.
                instance.transform.Find("ClearDate").GetComponent<UILabel>().text = String.Format(Message.ChallengeClearDate, clearDate.ToString("yyyy/M/d"));
                if (item.AddHeart != 0)
                {
                    instance.transform.Find("Add/Label").GetComponent<UILabel>().text = String.Format(Message.AddHeartLabel, item.AddHeart.ToString());
                    if (item.AddHeart >= 10)
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartMultiName;
                    }
                    else
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconHeartName;
                    }
                }
                else if (item.AddPoint != 0)
                {
                    instance.transform.Find("Add/Label").GetComponent<UILabel>().text = String.Format(Message.AddPointLabel, item.AddPoint.ToString());
                    if (item.AddPoint >= 100)
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointMultiName;
                    }
                    else
                    {
                        instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
                    }
                }
                else
                {
                    instance.transform.Find("Add/Label").GetComponent<UILabel>().text = String.Format(Message.AddPointLabel, item.AddPoint.ToString());
                    instance.transform.Find("Icon").GetComponent<UISprite>().spriteName = challengeIconPointName;
                }
                // Status 1 marks a newly cleared item with the second background and the NewClear
                // mark. Any other status uses the third background and the plain Clear mark.
                if (item.ChallengeStatus == 1)
                {
                    instance.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "challenge_bg_02";
                    instance.transform.Find("NewClear").gameObject.SetActive(true);
                    instance.transform.Find("Clear").gameObject.SetActive(false);
                }
                else
                {
                    instance.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "challenge_bg_03";
                    instance.transform.Find("NewClear").gameObject.SetActive(false);
                    instance.transform.Find("Clear").gameObject.SetActive(true);
                }
                countTmp++;
            }
            itemBase.SetActive(false);
            clearChallengeGrid.GetComponent<UIGrid>().Reposition();
            isCreatedClearChallenge = true;
        }
    }

    /// <summary>
    /// Posts to the check API, adding m_challenge_id only for an id other than 0. ShowTask calls it
    /// with no id; ShowTapChallengeClear passes the tapped item's id. The response arrives through
    /// the callback into responseData.
    /// </summary>
    private IEnumerator CheckChallenge (int ChallengeId = 0)
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        if (ChallengeId != 0)
        {
            sendDic.Add ("m_challenge_id", ChallengeId);
        }
        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/check_challenge_api.php", sendDic, ((string response) => responseData = response), true);
        // The request enumerator is stepped by hand, waiting one frame per step, so the objects it
        // yields are not handed to Unity to wait on.
        while (process.MoveNext ()) {
            yield return null;
        }
        // An empty response, or JSON that is not an object (the as-cast then yields null), ends
        // the check silently with no tracking.
        if (string.IsNullOrEmpty (responseData)) {
            yield break;
        }
        IDictionary<string, object> responseDataDic = MiniJson.Deserialize (responseData) as Dictionary<string, object>;
        if (responseDataDic == null) {
            yield break;
        }
        // Only the presence of each flag key is checked, not its value; each key found sends its
        // own tracking event.
        if (responseDataDic.ContainsKey("challenge_clear_flag_exchenge")){
            //交換所
            AdjustSettings.TrackEventBeginnerMissonExchange();
        }
        if(responseDataDic.ContainsKey("challenge_clear_flag_special")){
            //ドキドキ！ロルフさん
            AdjustSettings.TrackEventBeginnerMissoSpecialStory();
        }
        if(responseDataDic.ContainsKey("challenge_clear_flag_story")){
            //マルギテッドの依頼
            AdjustSettings.TrackEventBeginnerMissonStory();
        }
        yield return null;
    }

    /// <summary>
    /// challenge_type 1 requests the limited list and 0 the normal list. The isGet flag is set only
    /// after the request coroutine finishes, so ChangeTab's wait covers the whole fetch.
    /// </summary>
    private IEnumerator GetLimitedChallengeList()
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("challenge_type", 1);
        yield return StartCoroutine (ChallengeListDao.Using(sendDic));
        isGetLimitedChallengeList = true;
    }

    private IEnumerator GetNormalChallengeList()
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("challenge_type", 0);
        yield return StartCoroutine (ChallengeListDao.Using(sendDic));
        isGetNormalChallengeList = true;
    }

    /// <summary>
    /// The clear list request takes no parameters.
    /// </summary>
    private IEnumerator GetClearChallengeList()
    {
        yield return StartCoroutine(ClearChallengeListDao.Using(null));
        isGetClearChallengeList = true;
    }

    /// <summary>
    /// Opens the help page in a WebViewPopup on top; this popup stays open.
    /// </summary>
    public void OnChallengeHelp()
    {
        if (mChallengeHelpUrl.Length <= 0) return;
        GameObject popup = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/WebViewPopup"), null);
        popup.GetComponent<WebViewPopup>().SetUrl(mChallengeHelpUrl);
    }

    /// <summary>
    /// Leaves for the campaign panel's gift tab. The tab choice and missionFlag are set before
    /// OntapCampaignButton runs, so that call sees them. The panel is found by its full scene path,
    /// which must match the scene.
    /// </summary>
    public void OnOpenGiftButton()
    {
        CommonPopupManager.ClosePopup();
        SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_TAB, CampaignPanel.GIFT_TAB);
        // キャンペーンステージか判定するするためのフラグ
        CampaignPanel.missionFlag = true;
        // UIRoot/MainCamera/HeaderFooterPanel.CampaignPanel.OntapCampaignButton
        GameObject.Find("UIRoot/MainCamera/HeaderFooterPanel").GetComponent<CampaignPanel>().OntapCampaignButton();
    }

    /// <summary>
    /// The roulette popup's close callback refreshes the remaining-count label, so it shows the
    /// count as it stands after the roulette closes.
    /// </summary>
    public void OnRewardButton()
    {
        GameObject rouletteconfirmationPopup = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/RoulettePopup"), () => {
            ShowRouletteRemaining();
        });
        rouletteconfirmationPopup.GetComponent<RoulettePopup>().SetRoulettePopup();
    }

    /// <summary>
    /// Opened by a StoryDetail item tap. When the story popup closes, this popup closes and a new
    /// ChallengePopup is shown, which runs Awake again and so refetches and rebuilds its lists.
    /// </summary>
    public void ShowPopupStoryDetail(int gstoryId)
    {
        Debug.Log("CLICK.STORY:" + gstoryId);

        GameObject storyPopup = CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/StoryDetailPopup"), () => {
            OnCloseButton ();
            CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/ChallengePopup"), null);
        });
        storyPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup (gstoryId);
    }

    /// <summary>
    /// Same close-and-reopen pattern for the shop popup.
    /// </summary>
    public void ShowPopupShop()
    {
        CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/ShopPopup"), () => {
            OnCloseButton ();
            CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/ChallengePopup"), null);
        });
    }

    /// <summary>
    /// Same close-and-reopen pattern for the notification settings popup.
    /// </summary>
    public void ShowPopupNotification()
    {
        GameObject notificationSettingPopup = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/NotificationSettingPopup"), () => {
            OnCloseButton();
            CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/ChallengePopup"), null);
        });
        notificationSettingPopup.GetComponent<NotificationSettingPopup>().ShowNotificationSettingPopup();
    }

    /// <summary>
    /// Shows the item's text with a single Yes button. Yes closes the message and runs
    /// ShowTapChallengeClear with the item id.
    /// </summary>
    public void ShowTapChallenge(string message, int challengeId)
    {
        MessagePopup.Format formatAlertOk = new MessagePopup.Format();
        formatAlertOk.SetButton(Message.Yes, () => {
            // POPUPタップ判定
            isTapChallengeClear = true;
            CommonPopupManager.ClosePopup();
            StartCoroutine(ShowTapChallengeClear(challengeId));
        });
        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, formatAlertOk, true);
    }

    /// <summary>
    /// The check request with the id must finish before the thanks popup appears; closing that
    /// popup reopens a fresh ChallengePopup. The campaign badge is rechecked through the first
    /// CampaignPanel found in the scene.
    /// </summary>
    private IEnumerator ShowTapChallengeClear(int challengeId)
    {
        yield return StartCoroutine(CheckChallenge(challengeId));
        CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/ChallengeThanksPopup"), () => {
            OnCloseButton();
            CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/ChallengePopup"), null);
        });
        CampaignPanel campaignPanel = FindObjectOfType<CampaignPanel>();
        campaignPanel.CheckCampaignBatch();
    }

    /// <summary>
    /// Yes stores the title id and, when charaId is not 0, also selects tab 2 and the character,
    /// then loads the title scene; No only closes the message. The message names the character when
    /// charaId is not 0 and the title otherwise, prefixed by an NGUI color tag. If the master
    /// lookup finds nothing, the text stays empty.
    /// </summary>
    public void ShowTitleScene(int action_data, int charaId)
    {
        MessagePopup.Format formatAlertOkNg = new MessagePopup.Format();
        formatAlertOkNg.SetButton(Message.Yes, () => {
            CommonPopupManager.ClosePopup();
            SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, action_data);
            if (charaId != 0) {
                SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 2);
                SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_CHARA, charaId);
            }
            StartCoroutine(CommonSceneManager.LoadScene (SceneName.TitleScene));
        }, Message.No, () => {
            CommonPopupManager.ClosePopup();
        });
        string title = string.Empty;
        if (charaId != 0) {
            MCharaDto charaDto = MasterDao.MCharaDao.GetDto (charaId);
            if (charaDto != null) {
                title = "[ce5396]" + charaDto.Name + Message.ShowCharaSceneMessage;
            }
        } else {
            MTitleDto titleDto = MasterDao.MTitleDao.GetDto (action_data);
            if (titleDto != null) {
                title = "[ce5396]" + MasterDao.MTitleDao.GetDto (action_data).Name + Message.ShowTitleSceneMessage;
            }
        }
        CommonPopupManager.ShowSmallPopupMessage(title, null, 20, formatAlertOkNg);
    }

    /// <summary>
    /// Stores the first-time effect flag for this daily free id, then opens its popup with no close
    /// callback, so nothing here reopens this popup afterward.
    /// </summary>
    public void ShowPopupDailyFree(DailyFreeListDto bannerDto)
    {
        SessionData.Set<bool>(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, HomeDao.IsFirstFrag[bannerDto.DailyFreeId]);
        GameObject dailyFreePopup = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/DailyFreePopup"), null);
        dailyFreePopup.GetComponent<DailyFreePopup>().ShowDailyFreePopup(bannerDto.DailyFreeId);
    }

    /// <summary>
    /// Closing the transfer popup closes this popup and opens a new ChallengePopup.
    /// </summary>
    public void ShowPopupTransfer()
    {
        GameObject transferPopup = CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/TransferPopup"), () => {
            OnCloseButton();
            CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/ChallengePopup"), null);
        });
    }
}
