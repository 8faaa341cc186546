/*
 * Lists the gacha coupons a player can use and lets them pick one to spend on a gacha. SetLayout
 * stores the gacha series and type, reads the coupon list from GachaEventTopDao, builds one row
 * per coupon and wires the decide and cancel buttons. Tapping a row records it as the current
 * choice and highlights only that row; tapping its image opens CouponDetailPopup in USE mode. The
 * decide button either asks the player to choose or opens GachaPlayExchangePopup with the chosen
 * coupon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CouponGachaListPopup : MonoBehaviour
{
    #region クーポン一覧

    /// <summary>
    /// Local position given to the cloned list container inside the coupon panel.
    /// </summary>
    private readonly Vector3 GRID_POSITION_COUPON_LIST = new Vector3(0, 200, 0);

    string nowSelectCouponName = string.Empty;

    [SerializeField]
    Transform couponPanel;

    /// <summary>
    /// Item id of the chosen coupon; 0 means none has been chosen yet.
    /// </summary>
    int nowSelectCoupon = 0;

    int nowSelectCouponCount = 0;
    #endregion // クーポン一覧

    /// <summary>
    /// An end date in this year means the coupon has no end date.
    /// </summary>
    private const int CouponLimitlessYear = 9999;
    /// <summary>
    /// Coupon kind passed to GachaPlayExchangePopup for gacha ticket coupons.
    /// </summary>
    private const int GachaTicketCouponKinds = 1;

    IList<GachaCouponDto> couponList;

    //ガチャのシリーズId
    int gachaSeriesId;
    int gachaType;

    void Update()
    {
    }

    void Awake()
    {
        transform.Find("GuideMessage").GetComponent<UILabel>().text = Message.CouponGuideMessage;
    }

    /// <summary>
    /// ガチャクーポン一覧の表示
    /// </summary>
    /// <param name="selectGachaSeriesId"></param>
    /// <param name="selectGachaType"></param>
    public void SetLayout(int selectGachaSeriesId, int selectGachaType)
    {
        // Both CreateList and OnTapSelectCoupon read coupons from
        // GachaEventTopDao.GachaCouponList, so row indexes and list indexes match.
        couponList = GachaEventTopDao.GachaCouponList;
        gachaSeriesId = selectGachaSeriesId;
        gachaType = selectGachaType;
        CreateList();
        SetBasicAction();
    }

    public void CreateList()
    {
        Transform baseObject = couponPanel.transform.Find("CouponBase");
        baseObject.gameObject.SetActive(true);

        // CouponBase is turned on only while it is cloned, so the copy starts active and the
        // template itself stays hidden.
        Transform grid = Instantiate(baseObject, couponPanel.transform);
        baseObject.gameObject.SetActive(false);
        grid.localScale = new Vector3(1, 1, 1);
        grid.localPosition = GRID_POSITION_COUPON_LIST;
        grid.name = "Grid";
        GameObject originalObject = grid.Find("ItemBase").gameObject;
        int value = 0;
        foreach (GachaCouponDto dto in couponList)
        {
            GameObject creatObject = Instantiate(originalObject, grid) as GameObject;
            // The name is the list index padded to four digits; OnTapSelectCoupon turns it back
            // into an index, e.g. 0003 becomes 3.
            creatObject.name = value.ToString("0000");
            creatObject.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImageUrl, (Texture2D texture) =>
            {
                creatObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
                creatObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                creatObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            });
            // NGUI calls OnTapIcon by name, passing the coupon's data.
            EventDelegate tapIcon = new EventDelegate(this, "OnTapIcon");
            tapIcon.parameters[0].value = dto;
            UIEventTrigger iconTrigger = creatObject.transform.Find("Texture").GetComponent<UIEventTrigger>();
            iconTrigger.onClick.Add(tapIcon);
            creatObject.transform.Find("Name").GetComponent<UILabel>().text = dto.Name;
            creatObject.transform.Find("Count").GetComponent<UILabel>().text = string.Format(Message.CouponCountNumber, dto.Count);
            DateTime startDateTime = DateTime.Parse(dto.StartDate);
            DateTime endDateTime = DateTime.Parse(dto.EndDate);
            // Open-ended coupons show only the start date; others show start and end dates as
            // year, month and day.
            if (endDateTime.Year == CouponLimitlessYear)
            {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponNoLimitDate, startDateTime.Year, startDateTime.Month, startDateTime.Day);
            }
            else
            {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponLimitDate, startDateTime.Year, startDateTime.Month, startDateTime.Day, endDateTime.Year,endDateTime.Month, endDateTime.Day);
            }

            // The row itself is passed, so the handler can read its index from the name and reach
            // the other rows through its parent.
            EventDelegate selectCoupon = new EventDelegate(this, "OnTapSelectCoupon");
            selectCoupon.parameters[0].value = creatObject;
            UIEventTrigger selectCouponTrigger = creatObject.transform.Find("TapField").GetComponent<UIEventTrigger>();
            selectCouponTrigger.onClick.Add(selectCoupon);

            value++;
        }
        // The ItemBase template is hidden after the loop so only the cloned rows are visible.
        originalObject.SetActive(false);
    }

    /// <summary>
    /// クーポンサムネイルを押すと詳細画面がでるため
    /// </summary>
    public void OnTapIcon(GachaCouponDto dto)
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), null);
        // USE mode hides the detail popup's close buttons and target label.
        popup.GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType, Convert.ToInt32(CouponDetailPopup.POPUP_MODE.USE));
    }

    /// <summary>
    /// 半透明の外枠を選択クーポンの周りに表示用
    /// </summary>
    public void OnTapSelectCoupon(GameObject creatObject)
    {
        // The four-digit row name is parsed back into an index into GachaCouponList.
        int count = Convert.ToInt32(creatObject.name);
        GachaCouponDto dto = GachaEventTopDao.GachaCouponList[count];
        nowSelectCoupon = dto.MGetItemId;
        nowSelectCouponName = dto.Name;
        nowSelectCouponCount = dto.Count;

        Transform grid = creatObject.transform.parent;
        // Rows without a Frame child are skipped; each other row shows its frame only if it is the
        // chosen one, and shows Sprite only if it is not.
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
    /// 外枠の表示、非表示のスイッチ
    /// </summary>
    private void SwicthSelectIcon(GameObject item, bool selectFlag)
    {
        item.transform.Find("Frame").gameObject.SetActive(selectFlag);
    }
    #region 使用する用のボタン
    private void SetBasicAction()
    {
        var selectButton = transform.Find("SelectButton").gameObject;
        var cancelButton = transform.Find("CancelButton").gameObject;

        selectButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponDecide;
        cancelButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponCancel;

        // Handlers are looked up by method name when the button is clicked.
        EventDelegate tapSelectButton = new EventDelegate(this, "OnTapSelectButton");
        var selectButtonTrigger = selectButton.GetComponent<UIEventTrigger>();
        selectButtonTrigger.onClick.Add(tapSelectButton);

        EventDelegate tapCloseButton = new EventDelegate(this, "OnTapCloseButton");
        var closeButtonTrigger = cancelButton.GetComponent<UIEventTrigger>();
        closeButtonTrigger.onClick.Add(tapCloseButton);

    }

    public void OnTapSelectButton()
    {
        int useCouponId = 0;
        string useCouponName = string.Empty;
        int useCouponCount = 0;
        // A chosen coupon is copied out; with nothing chosen the id stays 0 and the player is told
        // to choose.
        if (nowSelectCoupon != 0)
        {
            useCouponId = nowSelectCoupon;
            useCouponName = nowSelectCouponName;
            useCouponCount = nowSelectCouponCount;
        }

        if (useCouponId == 0)
        {
            MessagePopup.Format popupFormat = new MessagePopup.Format();
            popupFormat.SetButton(Message.Yes, () =>
            {
                 CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.CouponNotSelect, null, 20, popupFormat, false, false, "[0e1438]");
        }
        else
        {
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaPlayExchangePopup"), null);
            // Opens the exchange popup with the gacha series, gacha type, ticket coupon kind and
            // the chosen coupon's id, name and count.
            popup.GetComponent<GachaPlayExchangePopup>().ShowCouponUsePopup(gachaSeriesId, gachaType, GachaTicketCouponKinds, useCouponId, useCouponName, useCouponCount);
        }
    }

    public void OnTapCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
    #endregion

    private static Action ato;
}
