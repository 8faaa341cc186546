/*
 * Lets the player pick one coupon from ScriptEngineController.CouponInfoList to apply to a paid
 * choice, then submits that choice. SetLayout must be called after the popup is created: it stores
 * the heart count, builds one row per coupon by cloning prefab templates, and wires the select and
 * cancel buttons. Tapping a row stores that coupon's id, name and discount in fields. The select
 * button reads those fields and asks for confirmation; on Yes it closes both popups and starts
 * UsingchoiceAnswerApi with the choice index held in SessionData. The cancel button redisplays the
 * choice selector before closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CouponLCListPopup : MonoBehaviour
{
    /// <summary>
    /// クーポンパネル
    /// </summary>
    [SerializeField]
    private Transform couponPanel;

    /// <summary>
    /// ポップアップ最前面表示用デプス
    /// 表示順序からcs,prefabに値を渡すのは厳しいのでここで値を変更
    /// </summary>
    private int parentDepth = 1020;

    /// <summary>
    /// クーポングリッドのポジション
    /// </summary>
    private readonly Vector3 GRID_POSITION_COUPON_LIST = new Vector3(0, 80, 0);

    /// <summary>
    /// 下部ハートの表示数
    /// </summary>
    private int heartNumber;

    /// <summary>
    /// ライトコースクーポン選択肢の配列
    /// </summary>
    private IList<LCCouponInfoDto> couponList;

    /// <summary>
    /// 選択済みクーポンの情報
    /// </summary>
    private int selectCouponId;
    private int selectCouponDiscountPt;
    private string selectCouponName = string.Empty;

    void Awake()
    {
        UILabel guideMessageLabel = transform.Find("GuideMessage").GetComponent<UILabel>();
        guideMessageLabel.text = Message.CouponGuideMessage;

        // The parent object must carry a UIPanel; its depth is raised to parentDepth here, before
        // any layout is built.
        GameObject parentPopupObject = transform.parent.gameObject;
        UIPanel parentPosit = parentPopupObject.GetComponent<UIPanel>();
        parentPosit.depth = parentDepth;
    }

    /// <summary>
    /// heart_number is the count the discount is subtracted from in OnTapSelectButton; the coupon
    /// list is read from ScriptEngineController.CouponInfoList at this moment.
    /// </summary>
    public void SetLayout(int heart_number)
    {
        heartNumber = heart_number;
        couponList = ScriptEngineController.CouponInfoList;
        CreateList();
        SetButton();
    }

    public void CreateList()
    {
        // CouponBase is switched on only long enough to clone it, so the clone named Grid starts
        // active while the template stays hidden.
        Transform coupon = couponPanel.transform.Find("CouponBase");
        coupon.gameObject.SetActive(true);
        Transform grid = Instantiate(coupon, couponPanel.transform) as Transform;
        coupon.gameObject.SetActive(false);
        grid.localScale = new Vector3(1, 1, 1);
        grid.localPosition = GRID_POSITION_COUPON_LIST;
        grid.name = "Grid";
        GameObject itemBase = grid.Find("ItemBase").gameObject;

        int dataListCount = 0;
        // 取得してきたクーポン情報の数だけ配置
        foreach (LCCouponInfoDto listElement in couponList)
        {
            GameObject creatObject = Instantiate(itemBase, grid) as GameObject;
            // Each row is named by its zero-padded index, so the third coupon becomes 0002.
            // OnTapSelectCoupon converts that name back to 2 and uses it to index CouponInfoList,
            // so rows must be created in list order and never renamed.
            creatObject.name = dataListCount.ToString("0000");
            // The Loading child stays visible until the image arrives; the callback then hides it,
            // sets the texture and enables the fade-in tween.
            creatObject.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(listElement.ImageUrl, (texture) =>
            {
                creatObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
                creatObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                creatObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            });

            // タップでクーポン選択肢の詳細を表示
            EventDelegate eventDelegateIcon = new EventDelegate(this, "OnTapIcon");
            eventDelegateIcon.parameters[0].value = listElement;
            UIEventTrigger triggerIcon = creatObject.transform.Find("Texture").GetComponent<UIEventTrigger>();
            triggerIcon.onClick.Add(eventDelegateIcon);

            creatObject.transform.Find("Name").GetComponent<UILabel>().text = listElement.Name;
            creatObject.transform.Find("Count").GetComponent<UILabel>().text = string.Format(Message.CouponCountNumber, listElement.Count);
            
            // クーポン利用期限指定
            DateTime startDate = DateTime.Parse(listElement.StartDate);
            DateTime endDate = DateTime.Parse(listElement.EndDate);
            // An end year of 9999 is treated as no expiry, so only the start date is formatted.
            if (endDate.Year == 9999)
            {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponNoLimitDate, startDate.Year, startDate.Month, startDate.Day);
            }
            else
            {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponLimitDate, startDate.Year, startDate.Month, startDate.Day, endDate.Year, endDate.Month, endDate.Day);
            }

            // クーポン個別のタップ機能
            EventDelegate eventDelegateSelect = new EventDelegate(this, "OnTapSelectCoupon");
            // The row object itself is passed rather than the DTO, so the handler can get both the
            // row's index and its sibling rows.
            eventDelegateSelect.parameters[0].value = creatObject;
            UIEventTrigger triggerSelect = creatObject.transform.Find("TapField").GetComponent<UIEventTrigger>();
            triggerSelect.onClick.Add(eventDelegateSelect);
            dataListCount += 1;
        }
        // The template row is hidden only after all clones are made, so the clones stay active.
        itemBase.SetActive(false);
    }

    /// <summary>
    /// クーポン選択肢のタップ処理 (CV>カードID, SV>ガチャID, BT>ランダムゲームID)
    /// </summary>
    /// <param name="dto">クーポン情報.</param>
    public void OnTapIcon(LCCouponInfoDto dto)
    {
        GameObject InformationPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), null);
        CouponDetailPopup infoPopup = InformationPopup.GetComponent<CouponDetailPopup>();
        infoPopup.ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType, Convert.ToInt32(CouponDetailPopup.POPUP_MODE.USE));
    }

    public void OnTapSelectCoupon(GameObject creatObject)
    {
        // The lookup goes through ScriptEngineController.CouponInfoList again, so it matches the
        // rows only while that list is the one SetLayout used.
        int dataListCount = Convert.ToInt32(creatObject.name);
        LCCouponInfoDto dto = ScriptEngineController.CouponInfoList[dataListCount];
        selectCouponId = dto.MGetItemId;
        selectCouponName = dto.Name;
        selectCouponDiscountPt = dto.DiscountPoint;
        Transform grid = creatObject.transform.parent;
        // Every child of the grid is visited. The tapped row shows its Frame and hides its Sprite,
        // and every other row gets the reverse. Children without a Frame child are skipped.
        foreach (Transform child in grid)
        {
            if (child.Find("Frame") == null)
            {
                continue;
            }
            if (child.name == creatObject.name)
            {
                SwicthSelectIcon(child.gameObject, true);
                child.Find("Sprite").gameObject.SetActive(false);
            }
            else
            {
                SwicthSelectIcon(child.gameObject, false);
                child.Find("Sprite").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// タップ時の切り替え処理
    /// </summary>
    /// <param name="item"></param>
    /// <param name="selectFlag"></param>
    private void SwicthSelectIcon(GameObject item, bool selectFlag)
    {
        item.transform.Find("Frame").gameObject.SetActive(selectFlag);
    }

    /// <summary>
    /// クーポン選択ボタンの整形処理
    /// </summary>
    private void SetButton()
    {
        GameObject selectButton = transform.Find("SelectButton").gameObject;
        GameObject cancelButton = transform.Find("CancelButton").gameObject;

        selectButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponDecide;
        cancelButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponCancel;

        EventDelegate selectEventDelegate = new EventDelegate(this, "OnTapSelectButton");
        UIEventTrigger select = selectButton.GetComponent<UIEventTrigger>();
        select.onClick.Add(selectEventDelegate);

        EventDelegate cancelEventDelegate = new EventDelegate(this, "OnTapCloseButton");
        UIEventTrigger cancel = cancelButton.GetComponent<UIEventTrigger>();
        cancel.onClick.Add(cancelEventDelegate);
    }

    /// <summary>
    /// クーポン選択ボタンのタップ処理
    /// </summary>
    public void OnTapSelectButton()
    {
        int couponId = 0;
        // A selectCouponId of zero means nothing has been tapped yet, so a coupon whose MGetItemId
        // is 0 cannot be chosen here.
        if (selectCouponId != 0)
        {
            couponId = selectCouponId;
        }
        // クーポン未選択の場合ポップアップ表示
        if (couponId == 0)
        {
            #region openSelectHistoryPopup
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.Yes, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.CouponNotSelect, null, 20, format, false, false, "[0e1438]");
            #endregion openSelectHistoryPopup
        }
        // クーポン選択済みの場合は使用確認ポップアップ表示
        else
        {

            // Hearts left after the discount, floored at zero: 5 hearts with a discount of 3 gives
            // 2, and with a discount of 8 it gives 0.
            int preDiscountPoint = heartNumber - selectCouponDiscountPt > 0 ? heartNumber - selectCouponDiscountPt : 0;

            #region openSelectHistoryPopup
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.Yes, () =>
            {
                CommonPopupManager.ClosePopup();
                ClosePopup();
                // The session index is read when this line runs, before the next line deletes the
                // key; swapping the two lines would read the key after it has been removed.
                StartCoroutine(ScriptEngineController.Singleton().UsingchoiceAnswerApi(SessionData.Get<int>(SessionDataKey.SELECT_PAY_CHOICED_INDEX), couponId));
                SessionData.Delete(SessionDataKey.SELECT_PAY_CHOICED_INDEX);
            }, Message.No, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.CouponUseCheckMessage,
                                                                   selectCouponName, preDiscountPoint, UserDao.Heart),
                                                     null, 20, format, false, false, "[0e1438]");

            #endregion openSelectHistoryPopup
        }
    }

    /// <summary>
    /// 選択肢ポップアップ「閉じる」のボタン処理です
    /// </summary>
    public void OnTapCloseButton()
    {
        // Restores the choice selector before closing, so cancelling returns to it.
        ScriptEngineController.Singleton().ReDisplaySelector();
        ClosePopup();
    }

    public void ClosePopup()
    {
        CommonPopupManager.ClosePopup();
    }
}
