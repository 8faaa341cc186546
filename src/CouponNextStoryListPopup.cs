/*
 * Builds a coupon picker popup from the coupon list in
 * StoryEndNextDetailDao.StoryEndNextDetailData.CouponInfoList and wires its decide and cancel
 * buttons. SetLayout loads couponList, then CreateList clones a hidden "CouponBase" template into
 * a "Grid" and adds one row per coupon, cloned from the grid's "ItemBase". SetButton binds the
 * item id to the decide button. Tapping a row stores that coupon's MGetItemId in selectCouponId
 * and highlights the row. Tapping a row's texture opens a detail popup. OnTapSelectButton warns
 * while nothing is selected; otherwise it saves the id under SELECT_COUPON_ITEM_ID, opens the
 * exchange popup and deletes the saved id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カプセルプレゼントのクーポン一覧ポップアップのスクリプト
/// </summary>
public class CouponNextStoryListPopup : MonoBehaviour {

    //クーポン一覧の親のTransform
    [SerializeField]
    private Transform couponPanel;
    //クーポン一覧位置調整
    private readonly Vector3 GRID_POSITION_COUPON_LIST = new Vector3(0, 80, 0);
    //有効クーポン一覧格納用
    private IList<CouponCheckDto> couponList;
    //親パネルの深度
    private int parentDepth = 1020;
    //選択クーポンのID
    private int selectCouponId;
    
    //コンストラクタ
    public CouponNextStoryListPopup(){}
    
    //Awake
    void Awake() {
        //ガイドメッセージ
        gameObject.transform.Find("GuideMessage").GetComponent<UILabel>().text = Message.CouponGuideMessage;
    }
    
    //画面配置処理
    public void SetLayout(int itemId){
        // couponList has to be filled before CreateList runs, because CreateList iterates it; a
        // null list would throw in its foreach.
        couponList = StoryEndNextDetailDao.StoryEndNextDetailData.CouponInfoList;
        
        //クーポン一覧作成
        CreateList();
        
        //ボタン処理
        SetButton(itemId);
    }
    
    //クーポン一覧作成
    public void CreateList(){
        //複製元をアクティブ化
        Transform baseObj = couponPanel.transform.Find("CouponBase");
        // The template is switched on only while it is cloned, so the clone starts active;
        // switching the template off again keeps just the clone visible.
        baseObj.gameObject.SetActive(true);
        //親オブジェクト作成
        Transform parent = Instantiate(baseObj, couponPanel.transform) as Transform;
        //元をディアクティブ化
        baseObj.gameObject.SetActive(false);
        parent.localScale = new Vector3(1,1,1);
        // Lifts the cloned grid 80 units up in local space (x 0, y 80, z 0).
        parent.localPosition = GRID_POSITION_COUPON_LIST;
        parent.name = "Grid";
        
        // ItemBase inside the clone is the row template; it stays active while rows are cloned
        // from it and is hidden only after the loop.
        GameObject itemBase = parent.Find("ItemBase").gameObject;
        int itemCount = 0;
        foreach(CouponCheckDto dto in couponList) {
            GameObject creatObject = Instantiate(itemBase, parent) as GameObject;
            // Rows get a zero-padded four-digit index as their name, for example the third coupon
            // becomes "0002"; OnTapSelectCoupon compares these names to find the tapped row.
            creatObject.name = itemCount.ToString("0000");
            //クーポンの画像更新
            creatObject.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImageUrl, (texture) => {
                creatObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
                creatObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                creatObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            });
            //クーポン詳細ポップアップ起動
            EventDelegate onTapIconEvent = new EventDelegate(this, "OnTapIcon");
            // Binds this row's dto to the delegate's first parameter, so OnTapIcon receives the
            // coupon of the row that was tapped.
            onTapIconEvent.parameters[0].value = dto;
            UIEventTrigger tapIconEvent = creatObject.transform.Find("Texture").GetComponent<UIEventTrigger>();
            tapIconEvent.onClick.Add(onTapIconEvent);

            //クーポン名設定
            creatObject.transform.Find("Name").GetComponent<UILabel>().text = dto.Name;
            //クーポン枚数設定
            creatObject.transform.Find("Count").GetComponent<UILabel>().text = string.Format(Message.CouponCountNumber, dto.Count);
            // DateTime.Parse throws a FormatException on an unparseable string, which stops the
            // loop and leaves the remaining coupons without rows.
            DateTime startDataTemp = DateTime.Parse(dto.StartDate);
            DateTime endDataTemp = DateTime.Parse(dto.EndDate);
            //利用期限(無期限と期間指定で文言を切り替える)
            if(endDataTemp.Year == 9999) {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponNoLimitDate, startDataTemp.Year, startDataTemp.Month, startDataTemp.Day);
            } else {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponLimitDate,
                startDataTemp.Year, startDataTemp.Month, startDataTemp.Day, endDataTemp.Year, endDataTemp.Month, endDataTemp.Day);
            }
            
            EventDelegate onTapItemEvent = new EventDelegate(this, "OnTapSelectCoupon");
            // The handler gets the row object, used for the name comparison, and the dto, used for
            // the coupon id.
            onTapItemEvent.parameters[0].value = creatObject;
            onTapItemEvent.parameters[1].value = dto;
            UIEventTrigger tapItemEvent = creatObject.transform.Find("TapField").GetComponent<UIEventTrigger>();
            tapItemEvent.onClick.Add(onTapItemEvent);
            itemCount++;
        }
        // Hidden only after every row has been cloned, so the rows, copied while it was active,
        // stay visible while the template itself does not show.
        itemBase.SetActive(false);
    }
    
    //画像アイコンタップ
    public void OnTapIcon(CouponCheckDto dto) {
        // Opens the coupon detail popup in USE mode for this coupon's item id and type.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), null);
        popup.GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType, Convert.ToInt32(CouponDetailPopup.POPUP_MODE.USE));
    }
    
    //クーポン選択
    public void OnTapSelectCoupon(GameObject creatObject, CouponCheckDto dto) {
        //選択したクーポンIDを一時格納
        selectCouponId = dto.MGetItemId;
        
        // Walks every child of the grid; children without a Frame child are skipped.
        Transform parentTrans = creatObject.transform.parent;
        foreach(Transform child in parentTrans) {
            if (child.Find("Frame") == null) { continue; }

            // The row whose name matches the tapped row gets its Frame shown and its Sprite
            // hidden; every other row gets the reverse, so only one row looks selected.
            if (child.name == creatObject.name) {
                SwicthSelectIcon(child.gameObject, true);
                child.Find("Sprite").gameObject.SetActive(false);
            } else {
                SwicthSelectIcon(child.gameObject, false);
                child.Find("Sprite").gameObject.SetActive(true);
            }
        }
    }
    
    //選択アイコンのオフオフ切りかえ
    private void SwicthSelectIcon(GameObject item, bool selectFlag) {
        item.transform.Find("Frame").gameObject.SetActive(selectFlag);
    }
    
    //決定、取消ボタン
    private void SetButton(int itemId){
        GameObject selectButton = gameObject.transform.Find("SelectButton").gameObject;
        GameObject cancelButton = gameObject.transform.Find("CancelButton").gameObject;
        
        selectButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponDecide;
        cancelButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponCancel;
        
        //クーポン処理へ
        EventDelegate onTapSelectButton = new EventDelegate(this, "OnTapSelectButton");
        // The item id captured here is what the exchange popup receives later, whichever coupon is
        // chosen.
        onTapSelectButton.parameters[0].value = itemId;
        UIEventTrigger selectEvent = selectButton.GetComponent<UIEventTrigger>();
        selectEvent.onClick.Add(onTapSelectButton);
        //何もせずに終了
        EventDelegate onTapCloseButton = new EventDelegate(this, "OnTapCloseButton");
        UIEventTrigger cancelEvent = cancelButton.GetComponent<UIEventTrigger>();
        cancelEvent.onClick.Add(onTapCloseButton);
    }
    
    //決定ボタン処理
    public void OnTapSelectButton(int itemId) {
        
        int selectId = 0;
        // selectCouponId stays at its default of 0 until a row is tapped, so 0 means no selection
        // and a coupon whose id is 0 is treated as unselected.
        if(selectCouponId != 0) {
            selectId = selectCouponId;
        }
        
        if(selectId == 0) {
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.Yes, () => { CommonPopupManager.ClosePopup(); });
            // The message popup's Yes button only closes that popup, leaving this list open for
            // another try.
            CommonPopupManager.ShowSmallPopupMessage(Message.CouponNotSelect, null, 20, format);
        } else {
            // 選択したクーポンIDを一時保存
            SolteDor.VCPermanentData.SetData(PrefsDataKey.SELECT_COUPON_ITEM_ID, selectId.ToString());
            // The coupon id is stored before ShowPopupExchangeItem is called and deleted as soon
            // as it returns, so the key only exists during that call.
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () => CommonPopupManager.ClosePopup());
            popup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(itemId, 0);
            // クーポンIDを削除
            SolteDor.VCPermanentData.Delete(PrefsDataKey.SELECT_COUPON_ITEM_ID);
        }
    }
    
    //閉じるボタン処理
    public void OnTapCloseButton() {
        //戻る
        CommonPopupManager.ClosePopup();
    }
}
