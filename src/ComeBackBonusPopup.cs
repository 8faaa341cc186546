/*
 * Builds a comeback stamp-card popup from a ComeBackBonusDto. SetData creates one cell per
 * non-null item, marks earlier days as stamped, fills the reward panel from the item whose day
 * number equals the login count, and starts GetItemProcess. That coroutine waits, plays the
 * matching cell's stamp animation, waits for its callback, triggers the Animator's get animation,
 * and calls SetHeader. AddHeaderItem then adds the day's coins and hearts to the header counters
 * and to UserDao's free totals. Awake caches the header components that SetHeader and
 * AddHeaderItem use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComeBackBonusPopup : MonoBehaviour
{
    // Stamp View.
    [Header("Stamp View")]
    [SerializeField]
    private UIGrid cellGrid = null; // セルリスト.
    /// <summary>
    /// Prefabs indexed by an item's BonusType; SetData clones the chosen one under cellGrid for
    /// each item.
    /// </summary>
    [SerializeField]
    private GameObject[] cellBase = null; // セルの元.

    // Get Item View.
    [Header("Get Item View")]
    [SerializeField]
    private GameObject getItemContainer = null; // 獲得アイテムのコンテナ.
    [SerializeField]
    private UILabel getItemLabel = null; // ラベル.
    [SerializeField]
    private UILabel getPointHeartLabel = null; // 獲得ポイントor個数ハートラベル.
    [SerializeField]
    private UITexture getItemTexture = null; // 獲得テクスチャ.
    [SerializeField]
    private UILabel termLabel = null;
    [SerializeField]
    private GameObject pointIcon = null; // ポイントアイコン.
    [SerializeField]
    private GameObject heartIcon = null; // ハートアイコン.
    [SerializeField]
    private UITable tableItemName = null;

    // Others.
    [Header("Others")]
    [SerializeField]
    private UIButton okButton = null; // OKボタン.
    [SerializeField]
    private Animator thisAnimator = null;

    /// <summary>
    /// Filled by SetData in list order, skipping null items.
    /// </summary>
    private List<ComeBackBonusStampCell> cellList = null; // セルのリスト.
    /// <summary>
    /// Set to the cell whose GetNumber equals the login count. It stays null when no item matches,
    /// and GetItemProcess then plays no stamp or reward animation.
    /// </summary>
    private ComeBackBonusStampCell todayStampCell = null; // 本日セルの参照.
    /// <summary>
    /// Set by OnTapResultSkip; GetItemProcess reads it only once, before its first wait.
    /// </summary>
    private bool resultSkipped = false; // リザルトスキップフラグ.
    [SerializeField]
    private GameObject headerPointContainer; // ポイントコンテナ.
    [SerializeField]
    private GameObject headerHeartContainer; // ハートコンテナ.
    /// <summary>
    /// These four are cached in Awake from children of the header containers.
    /// </summary>
    private TweenScale headerPointTween = null; // ポイントのTween.
    CountUpLabel headerPointLabel = null; // ポイントラベル.
    private TweenScale headerHeartTween = null; // ハートのTween.
    CountUpLabel headerHeartLabel = null; // ハートラベル.

    // Animation Index.
    private enum AnimationIndex
    {
        GET_START = 0x00,
        GET_END = 0x01
    }

    /// <summary>
    /// Taken from today's item in SetData. Zero means nothing is added to the header or to UserDao.
    /// </summary>
    private int getPoint = 0; // 獲得ポイント.
    private int getHeart = 0; // 獲得ハート.
    private const string UNIT = " Coins"; // 単位.

    private const string TITLE_RIBBON_NAME = "title_ribbon_comeback_loginbonus_en"; // タイトル画像.
    private const string TITLE_TEXT_NAME = "text_comeback_loginbonus_en"; // タイトル画像.

    private const string POINT_ICON_NAME = "icon_point_large_en";

    /// <summary>
    /// Wires the OK button and sets the title sprites. The child paths must exist in the prefab, or
    /// the GetComponent calls fail.
    /// </summary>
    void Awake()
    {
        EventDelegate.Add(this.okButton.onClick, OnCloseButton);
        transform.Find("Base/Title_Ribbon").GetComponent<UISprite>().spriteName = TITLE_RIBBON_NAME;
        transform.Find("Base/Title_Text").GetComponent<UISprite>().spriteName = TITLE_TEXT_NAME;

        // ヘッダーラベルのコンポーネントを取得.
        headerPointTween = this.headerPointContainer.transform.Find("PointIcon").GetComponent<TweenScale>();
        headerPointLabel = this.headerPointContainer.transform.Find("PointLabel").GetComponent<CountUpLabel>();
        headerHeartTween = this.headerHeartContainer.transform.Find("HeartIcon").GetComponent<TweenScale>();
        headerHeartLabel = this.headerHeartContainer.transform.Find("HeartLabel").GetComponent<CountUpLabel>();
    }

    public void SetData(ComeBackBonusDto dto)
    {
        // With no items, hides this object and closes the current popup before returning, so no
        // cells are built and no animation starts.
        if (dto.ComebackBonusItemList == null ||
            dto.ComebackBonusItemList.Count == 0)
        {
            //データが存在しなければ、再度呼ばないようにする.
            gameObject.SetActive(false);
            //このポップアップは元々PassCutinPopupのものと担っていたため、PassCutinPopupを閉じることにした.
            CommonPopupManager.ClosePopup();
            return;
        }

        termLabel.text = string.Format("{0} ~ {1}", dto.Startdate, dto.EndDate);

        cellList = new List<ComeBackBonusStampCell>();
        foreach (ComeBackBonusItemDto item in dto.ComebackBonusItemList)
        {
            // Null entries are skipped, so there can be fewer cells than list entries.
            if (item == null)
            {
                continue;
            }

            //セルの生成.
            GameObject cell = NGUITools.AddChild(cellGrid.gameObject, cellBase[item.BonusType]);
            cell.SetActive(true);
            cell.name = "StampCell" + item.GetNumber;

            int getLoginCount = dto.GetLoginCount;
            // A day is pre-stamped only when the login count is strictly greater than its number.
            // With a count of 3, days 1 and 2 show stamps, day 3 becomes today's cell and is
            // stamped by animation, and day 4 onward stays empty.
            bool stampd = getLoginCount > item.GetNumber;

            ComeBackBonusStampCell comPonentCell = cell.GetComponent<ComeBackBonusStampCell>();
            comPonentCell.Init(item, stampd);
            cellList.Add(comPonentCell);


            // If several items share this number, the last one processed becomes todayStampCell
            // and overwrites the reward panel.
            if (getLoginCount == item.GetNumber)
            {
                todayStampCell = comPonentCell;

                // 獲得アイテムのセッティング.
                bool getPointHeart = (item.AddHeart > 0 || item.AddPoint>0);
                getPointHeartLabel.gameObject.SetActive(getPointHeart);
                getItemLabel.gameObject.SetActive(!getPointHeart);

                heartIcon.SetActive(item.AddHeart > 0);
                // pointIcon is only ever switched on here.
                if (item.AddPoint > 0)
                {
                    pointIcon.GetComponent<UISprite>().spriteName = POINT_ICON_NAME;
                    pointIcon.SetActive(true);
                }
                if(getPointHeart)
                {
                    // When both rewards are present, the point text written second replaces the
                    // heart text. For example, AddHeart 2 and AddPoint 50 show "50 Coins", while
                    // getHeart and getPoint are both kept for the header.
                    if (item.AddHeart > 0)
                    {
                        getHeart = item.AddHeart;
                        getPointHeartLabel.text = string.Format("×{0}", getHeart); // ハート表示.
                    }
                    if (item.AddPoint > 0)
                    {
                        getPoint = item.AddPoint;
                        getPointHeartLabel.text = string.Format("{0} Coins", getPoint); // ポイント表示.
                    }
                }
                else
                {
                    // Name "Ticket" with count 3 gives "Ticket×3"; a count of 0 shows the name
                    // alone.
                    getItemLabel.text = item.AddItemCount > 0 ? string.Format("{0}×{1}", item.Name, item.AddItemCount) : item.Name;
                }
                // The texture is assigned later, when the loader's callback runs.
                getItemTexture.gameObject.AddComponent<LazyLoadTexture>().SetUrl(
                    item.ImageFileName,
                    (Texture2D texture) => { getItemTexture.mainTexture = texture; }
                );

                // Re-laid out after the label texts change so the name row fits its new width.
                tableItemName.Reposition();

                // The story guide appears from its own coroutine, 2.5 seconds later, regardless of
                // the stamp animation or a skip.
                if (item.StoryFlag == 1)
                {
                    StartCoroutine(SetStoryGuide());
                }
            }
        }

        // グリッドの更新.
        cellGrid.Reposition();

        // アニメーションを再生.
        StartCoroutine(GetItemProcess());
    }

    // アイテムゲット演出.
    IEnumerator GetItemProcess()
    {
        // Because the flag is checked only here, a skip tapped during the waits below does not end
        // this coroutine.
        if (resultSkipped)
        {
            yield break;
        }

        // 今日新しくゲットするアイテムがなければ、演出なし.
        if (todayStampCell != null)
        {
            // Pauses one second before the stamp plays.
            yield return new WaitForSeconds(1.0f);

            // 判子演出待機.
            bool isStamped = false;
            // The flag is set when the cell calls back from its Anim_End. If that never happens,
            // the WaitWhile keeps this coroutine suspended.
            todayStampCell.PlayStampAnimation(() =>
            {
                isStamped = true;
            });
            yield return new WaitWhile(() =>
            {
                return (isStamped == false);
            });

            // 獲得演出開始.
            PlayAnimationByIndex(AnimationIndex.GET_START);

            // ヘッダーのセッティング.
            SetHeader();
        }
    }

    // OKボタン押.
    public void OnCloseButton()
    {
        // Closes whatever popup CommonPopupManager currently holds.
        CommonPopupManager.ClosePopup();
    }
    public void OnTapResultSkip()
    {
        // Jumps the Animator to its end trigger and shows today's stamp at once, without waiting
        // for its animation.
        resultSkipped = true;
        PlayAnimationByIndex(AnimationIndex.GET_END);
        if (todayStampCell != null)
        {
            todayStampCell.ShowStampImmediate();
        }
    }

    // ストーリーガイドの表示.
    IEnumerator SetStoryGuide()
    {
        yield return new WaitForSeconds(2.5f);
        // Assumes a child named StoryGuide with a Label child under getItemContainer.
        GameObject storyGuide = getItemContainer.transform.Find("StoryGuide").gameObject;
        storyGuide.SetActive(true);
        storyGuide.transform.Find("Label").GetComponent<UILabel>().text = Message.ComebackBonusStoryGuide;
    }

    // 指定したインデックスのアニメーションを再生.
    void PlayAnimationByIndex(AnimationIndex animIndex)
    {
        // Maps each enum value to its Animator trigger name; any other value does nothing.
        switch (animIndex)
        {
            case AnimationIndex.GET_START:
                thisAnimator.SetTrigger("Get_Start");
                break;
            case AnimationIndex.GET_END:
                thisAnimator.SetTrigger("Result_End");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Starts both counters at the user's current totals (free plus charged) before the rewards are
    /// added on top.
    /// </summary>
    public void SetHeader()
    {
        // ヘッダーのセッティング.
        headerPointLabel.SetParam(UserDao.FreePoint + UserDao.ChargePoint, false);
        headerHeartLabel.SetParam(UserDao.FreeHeart + UserDao.ChargeHeart, false);
        StartCoroutine(AddHeaderItem(true));
    }
    IEnumerator AddHeaderItem(bool immediate)
    {
        // 置き換わるタイミングを合わせる.
        yield return new WaitForSeconds(0.75f);
        // If the header starts at 100 and getPoint is 50, AddParam adds 50 to that 100.
        if (getPoint != 0)
        {
            headerPointContainer.SetActive(true);
            headerPointLabel.AddParam(getPoint, immediate);
            headerPointTween.enabled = true;
            headerPointTween.PlayForward(); // Tween再生.
        }

        if (getHeart != 0)
        {
            headerHeartContainer.SetActive(true);
            headerHeartLabel.AddParam(getHeart, immediate);
            headerHeartTween.enabled = true;
            headerHeartTween.PlayForward(); // Tween再生.
        }

        // Credits the rewards to UserDao after the header shows them. Each run of this coroutine
        // adds them again.
        UserDao.freePoint += getPoint;
        UserDao.freeHeart += getHeart;
    }
}
