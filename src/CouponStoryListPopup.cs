/*
 * Coupon picker shown from a story: SetLayout either fetches fresh story data through
 * StoryDetailDao.Using when flag is positive, or uses the StoryDetailDao.CouponInfoList already
 * loaded. It then builds the rows with CreateList and wires the buttons with SetBasicAction. Each
 * row is named by its index, and OnTapSelectCoupon turns that name back into an index into
 * StoryDetailDao.CouponInfoList, so the rows and that list have to stay in the same order. The
 * decide button stores the selected coupon id only for the length of the exchange popup call, and
 * shows a warning when nothing is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;


/// <summary>
/// クーポンストーリー一覧ポップアップのスクリプト
/// </summary>
public class CouponStoryListPopup : MonoBehaviour {
    
    //クーポン一覧の親のTransform
    [SerializeField]
    private Transform couponPanel;
    //クーポン一覧位置調整
    private readonly Vector3 GRID_POSITION_COUPON_LIST = new Vector3(0, 200, 0);
    //本文保持用
    private string nowSelectCouponName = string.Empty;
    //選択しているクーポンのIndex
    private int nowSelectCoupon;
    //有効クーポン一覧格納用
    private IList<CouponInfoDto> couponList;
    
    
    // Update
    private void Update() {
    }
    
    // Awake
    void Awake() {
        //ガイドメッセージ
        gameObject.transform.Find("GuideMessage").GetComponent<UILabel>().text = Message.CouponGuideMessage;
    }
    
    //画面配置処理、FLAG 1を受けて、クーポン使用を促す
    public void SetLayout(int itemId, int storyId, int flag){
        // A positive flag fetches fresh data first; zero or a negative value uses the list already
        // held by StoryDetailDao.
        if(flag > 0) {
            //クーポン使用
            StartCoroutine(StartTask(itemId, storyId));
        } else {
            couponList = StoryDetailDao.CouponInfoList;
            
            //クーポン一覧作成
            CreateList();
            //ボタン処理
            SetBasicAction(itemId);
            
        }
    }
    
    /// <summary>
    /// Builds the list only after the request coroutine has finished, so couponList reflects the
    /// response.
    /// </summary>
    private IEnumerator StartTask(int itemId, int storyId) {
        //通信処理のみ外出し
        Dictionary<string, object> sendDic = new Dictionary<string, object>();  // 検索条件一覧
        // The request sends the story id and sets reward_chapter_appli_flag to 1.
        sendDic.Add("gstory_id", storyId);  // 作品ID
        sendDic.Add("reward_chapter_appli_flag", 1);  // チャプター補填処理可否フラグ
        // Yielding on the nested coroutine makes this task wait until StoryDetailDao.Using
        // completes.
        yield return StartCoroutine(StoryDetailDao.Using(sendDic));

        couponList = StoryDetailDao.CouponInfoList;
        //クーポン一覧作成
        CreateList();
        //ボタン処理
        SetBasicAction(itemId);
    }

    //クーポン一覧作成
    public void CreateList(){
        //複製元をアクティブ化
        Transform baseObj = couponPanel.transform.Find("CouponBase");
        baseObj.gameObject.SetActive(true);
        //親オブジェクト作成
        Transform parent = Instantiate(baseObj, couponPanel.transform) as Transform;
        //元をディアクティブ化
        baseObj.gameObject.SetActive(false);
        parent.localScale = new Vector3(1,1,1);
        // Lifts the cloned grid 200 units up in local space (x 0, y 200, z 0).
        parent.localPosition = GRID_POSITION_COUPON_LIST;
        parent.name = "Grid";

        GameObject itemBase = parent.Find("ItemBase").gameObject;
        int itemCount = 0;
        foreach(CouponInfoDto dto in couponList) {
            GameObject creatObject = Instantiate(itemBase, parent) as GameObject;
            // Four-digit index names such as "0004" are parsed back to integers in
            // OnTapSelectCoupon, so they must stay purely numeric.
            creatObject.name = itemCount.ToString("0000");
            //クーポンの画像更新
            creatObject.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImageUrl, (texture) => {
                creatObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
                creatObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                creatObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            });
            
            // クーポン詳細ポップアップ起動
            EventDelegate onTapIconEvent = new EventDelegate(this, "OnTapIcon");
            onTapIconEvent.parameters[0].value = dto;
            UIEventTrigger tapIconEvent = creatObject.transform.Find("Texture").GetComponent<UIEventTrigger>();
            tapIconEvent.onClick.Add(onTapIconEvent);
            
            //クーポン名設定
            creatObject.transform.Find("Name").GetComponent<UILabel>().text = dto.Name;
            //クーポン枚数設定
            creatObject.transform.Find("Count").GetComponent<UILabel>().text = string.Format(Message.CouponCountNumber, dto.Count);
            // DateTime.Parse throws a FormatException on an unparseable date, which stops the loop
            // and leaves the remaining coupons without rows.
            DateTime startDataTemp = DateTime.Parse(dto.StartDate);
            DateTime endDataTemp = DateTime.Parse(dto.EndDate);
            //利用期限(無期限と期間指定で文言を切り替える)
            if(endDataTemp.Year == 9999) {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponNoLimitDate, startDataTemp.Year, startDataTemp.Month, startDataTemp.Day);
            } else {
                creatObject.transform.Find("UseLimit").GetComponent<UILabel>().text = string.Format(Message.CouponLimitDate,
                startDataTemp.Year, startDataTemp.Month, startDataTemp.Day, endDataTemp.Year, endDataTemp.Month, endDataTemp.Day);
            }
            
            // クーポン選択処理
            EventDelegate onTapItemEvent = new EventDelegate(this, "OnTapSelectCoupon");
            // Only the row object is bound; the coupon is looked up from the row's name when it is
            // tapped.
            onTapItemEvent.parameters[0].value = creatObject;
            UIEventTrigger tapItemEvent = creatObject.transform.Find("TapField").GetComponent<UIEventTrigger>();
            tapItemEvent.onClick.Add(onTapItemEvent);
            itemCount++;
        }
        // The template is hidden after cloning, so only the cloned rows stay visible.
        itemBase.SetActive(false);
    }
    
    //画像アイコンタップ
    public void OnTapIcon(CouponInfoDto dto) {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), null);
        popup.GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(dto.MGetItemId, dto.CouponType, Convert.ToInt32(CouponDetailPopup.POPUP_MODE.USE));
    }
    
    //クーポン選択
    public void OnTapSelectCoupon(GameObject creatObject) {
        // For example, "0003" gives index 3; the lookup reads StoryDetailDao.CouponInfoList
        // directly, so it matches the row only while that list is the one the rows were built
        // from.
        int index = Convert.ToInt32(creatObject.name);
        //選択クーポン情報を取得
        CouponInfoDto dto = StoryDetailDao.CouponInfoList[index];
        //クーポンIDを一時格納
        this.nowSelectCoupon = dto.MGetItemId;
        this.nowSelectCouponName = dto.Name+"\n";
        
        Transform parentTrans = creatObject.transform.parent;
        foreach(Transform child in parentTrans) {
            // Children of the grid that have no Frame child are skipped.
            if (child.Find("Frame") == null) { continue; }
            
            // Only the tapped row shows its Frame and hides its Sprite; every other row shows its
            // Sprite and hides its Frame.
            if(child.name == creatObject.name) {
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
    private void SetBasicAction(int itemId){
        GameObject selectButton = gameObject.transform.Find("SelectButton").gameObject;
        GameObject cancelButton = gameObject.transform.Find("CancelButton").gameObject;
        
        selectButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponDecide;
        cancelButton.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponCancel;
        
        //クーポン処理へ
        EventDelegate onTapSelectButton = new EventDelegate(this, "OnTapSelectButton");
        // The item id captured here is passed to the exchange popup, whichever coupon is chosen.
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
        // 0 is the default until a row is tapped, so an id of 0 counts as no selection and shows
        // the warning.
        if(this.nowSelectCoupon != 0) {
            selectId = this.nowSelectCoupon;
        }
        
        if(selectId == 0) {
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.Yes, () => { CommonPopupManager.ClosePopup(); });
            CommonPopupManager.ShowSmallPopupMessage(Message.CouponNotSelect, null, 20, format);
        } else {
            // 選択したクーポンIDを一時保存
            VCPermanentData.SetData(PrefsDataKey.SELECT_COUPON_ITEM_ID, selectId.ToString());

            // The coupon id saved just above exists only during ShowPopupExchangeItem; it is
            // deleted right after that call returns.
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () => CommonPopupManager.ClosePopup());
            popup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(itemId, 0);

            // クーポンIDを削除
            VCPermanentData.Delete(PrefsDataKey.SELECT_COUPON_ITEM_ID);
        }
    }
    
    //閉じるボタン処理
    public void OnTapCloseButton() {
        //戻る
        CommonPopupManager.ClosePopup();
    }
}
