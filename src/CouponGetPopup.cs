/*
 * Shows a notice that a coupon was granted, with the header and button texts set in Awake and a
 * detail line filled from a DTO. showPopup and showBirthdayPopup each format the detail text and
 * bind the check button to a handler by its method name, passing the DTO as that handler's
 * argument. Both handlers open the coupon detail popup in USE mode with that DTO's item id and
 * coupon type.
 */
using UnityEngine;
using System;

/// <summary>
/// クーポン付与ポップアップ
/// </summary>
public class CouponGetPopup : MonoBehaviour
{
    private UILabel headerLabel;
    private UILabel detailLabel;
    private UILabel checkButtonLabel;
    private UILabel cancelButtonLabel;

    void Awake()
    {
        // The child paths must match the prefab: Find returns null for a missing path, and the
        // GetComponent call on that null then throws.
        headerLabel = transform.Find("ContentHeader/Label").GetComponent<UILabel>();
        detailLabel = transform.Find("DetailLabel").GetComponent<UILabel>();
        checkButtonLabel = transform.Find("CheckButton/Label").GetComponent<UILabel>();
        cancelButtonLabel = transform.Find("CancelButton/Label").GetComponent<UILabel>();
        headerLabel.text = Message.CouponGetHeaderLabel;
        checkButtonLabel.text = Message.Confirm;
        cancelButtonLabel.text = Message.Close;
    }

    void Start() 
	{

    }

    void Update() {

    }

    /// <summary>
    /// クーポンの表示を行います
    /// </summary>
    /// <param name="dto"></param>
    public void showPopup(GetCouponInfoDto dto)
    {
        // Message.CouponGetDetailText receives ConditionType, CouponName and Count as format
        // arguments 0, 1 and 2.
        detailLabel.text = string.Format(Message.CouponGetDetailText, dto.ConditionType, dto.CouponName, dto.Count);

        // The delegate looks up OnCheckButton by name, so renaming that method breaks the binding;
        // parameters[0] is its single GetCouponInfoDto argument.
        EventDelegate eventDelegate = new EventDelegate(this, "OnCheckButton");
        eventDelegate.parameters[0].value = dto;
        UIEventTrigger trigger = transform.Find("CheckButton").GetComponent<UIEventTrigger>();
        trigger.onClick.Add(eventDelegate);
    }

    /// <summary>
    /// 誕生日クーポンの表示を行います
    /// </summary>
    /// <param name="dto"></param>
    public void showBirthdayPopup(BirthdayCouponListDto dto)
    {
        detailLabel.text = string.Format(Message.CouponGetDetailText, dto.ConditionType, dto.CouponName, dto.Count);

        // Same binding as showPopup, but to OnCheckSubButton, whose parameter type is
        // BirthdayCouponListDto.
        EventDelegate eventDelegate = new EventDelegate(this, "OnCheckSubButton");
        eventDelegate.parameters[0].value = dto;
        UIEventTrigger trigger = transform.Find("CheckButton").GetComponent<UIEventTrigger>();
        trigger.onClick.Add(eventDelegate);
    }

    /// <summary>
    /// クーポン付与ポップアップ「確認する」のボタン処理です
    /// </summary>
    public void OnCheckButton(GetCouponInfoDto dto)
    {
        GameObject InformationPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), null);
        CouponDetailPopup infoPopup = InformationPopup.GetComponent<CouponDetailPopup>();
        infoPopup.ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType, Convert.ToInt32(CouponDetailPopup.POPUP_MODE.USE));
    }

    /// <summary>
    /// 誕生日クーポン付与ポップアップ「確認する」のボタン処理です
    /// </summary>
    public void OnCheckSubButton(BirthdayCouponListDto dto)
    {
        GameObject InformationPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), null);
        CouponDetailPopup infoPopup = InformationPopup.GetComponent<CouponDetailPopup>();
        infoPopup.ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType, Convert.ToInt32(CouponDetailPopup.POPUP_MODE.USE));
    }

    /// <summary>
    /// クーポン付与ポップアップ「閉じる」のボタン処理です
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
