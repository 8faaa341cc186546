/*
 * Confirms spending points on an exchange item. Awake caches the child objects and hides the
 * shortage notice, and Start sets the fixed texts. ShowMyRoomCharaExchangePopup writes the
 * confirmation text and the point counts before and after the exchange, taken from
 * UserDao.TotalPoint. If the balance would go negative, it switches to a shortage layout. It then
 * binds the exchange button with the item id. Exchanging opens ExchangePopup, whose callback
 * closes this popup and the one beneath it, then reopens the character list.
 */
using UnityEngine;

public class MyRoomCharaExchangePopup : MonoBehaviour {

    private UILabel header;
    private UILabel confirmLabel;
    private UILabel keyTitle;

    // 利用前のリングの数
    private GameObject beforeMyroomKeyCount;
    // 利用後のリングの数
    private GameObject afterMyroomKeyCount;

    // 利用前利用後を示す矢印
    private GameObject arrowSprite;

    // 利用ボタン
    private UILabel exchangeButtonLabel;

    // キャンセルボタン
    private UILabel cancelButtonLabel;

    // 光ポイント不足の際に文字を表示
    private GameObject shortageInfoLabel;

    private GameObject pointInfoObject;

    private GameObject exchangeButton;

    private GameObject cancelButton;

    private void Awake()
    {
        header = transform.Find("Label").GetComponent<UILabel>();
        confirmLabel = transform.Find("ConfirmLabel").GetComponent<UILabel>();
        pointInfoObject = transform.Find("Point").gameObject;
        keyTitle = pointInfoObject.transform.Find("Title/Label").GetComponent<UILabel>();
        beforeMyroomKeyCount = pointInfoObject.transform.Find("BeforeLabel").gameObject;
        afterMyroomKeyCount = pointInfoObject.transform.Find("AfterLabel").gameObject;
        arrowSprite = pointInfoObject.transform.Find("Arrow").gameObject;
        exchangeButton = transform.Find("ExchangeButton").gameObject;
        exchangeButtonLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
        cancelButton = transform.Find("CancelButton").gameObject;
        cancelButtonLabel = cancelButton.transform.Find("Label").GetComponent<UILabel>();
        shortageInfoLabel = transform.Find("ShortageInfoLabel").gameObject;
        // The notice starts hidden; only the shortage branch of ShowMyRoomCharaExchangePopup turns
        // it on.
        shortageInfoLabel.SetActive(false);
    }

    private void Start()
    {
        header.text = Message.MyRoomCharaExchangeHeaderLabel;
        keyTitle.text = Message.MyRoomCharaExchangeKeyTitleLabel;
        exchangeButtonLabel.text = Message.MyRoomCharaExchangeKeyUseLabel;
        cancelButtonLabel.text = Message.MyRoomCharaExchangeCancelLabel;
    }

    public void ShowMyRoomCharaExchangePopup(int point, int exchangeGetItemId, string itemName)
    {
        // Format placeholders: {0} is the point cost and {1} is the item name.
        confirmLabel.text = string.Format(Message.MyRoomCharaExchangeConfirmLabel, point, itemName);

        // 現在のリング数
        beforeMyroomKeyCount.GetComponent<UILabel>().text = string.Format(Message.MyRoomCharaExchangePointLabel, UserDao.TotalPoint.ToString());

        // リング利用後のリング数
        int endPoint = UserDao.TotalPoint - point;

        // For example, TotalPoint 120 and cost 50 give endPoint 70, shown after the arrow. A cost
        // of 150 gives -30 and takes the shortage branch.
        if (endPoint >= 0)
        {
            // リング利用後データ表示
            afterMyroomKeyCount.GetComponent<UILabel>().text = string.Format(Message.MyRoomCharaExchangePointLabel, endPoint.ToString());
        }
        else
        {
            // Hiding the arrow and the after-count leaves only the current count. The point block
            // is then moved up 15 units, which frees space for the shortage text.
            arrowSprite.SetActive(false);
            afterMyroomKeyCount.SetActive(false);

            // 足りない旨の通知を表示
            pointInfoObject.transform.localPosition = new Vector3(pointInfoObject.transform.localPosition.x, pointInfoObject.transform.localPosition.y + 15, pointInfoObject.transform.localPosition.z);

            shortageInfoLabel.GetComponent<UILabel>().text = Message.MyRoomCharaExchangeShortageLabel;
            shortageInfoLabel.SetActive(true);
        }
        // The button is bound in both branches. Each call appends another handler to onClick, so a
        // second call on the same popup would make one tap open ExchangePopup twice.
        SetOnClickEvent(exchangeGetItemId);
    }

    // MyRoomCharaExchangePopupはMyRoomCharaListPopup上に表示される前提のため
    // 呼ばれる順番は下記となります。
    // 1. MyRoomCharaExchangePopup
    // 2. ExchangePopup
    // 3. 2で開かれているMyRoomCharaListPopup
    // なので2を開いたポップアップの1、戻るボタンに押下時処理で1を閉じ
    // 3を開くように処理しています。
    private void OnExchangeButton(int getItemId)
    {
        // This is the close callback of ExchangePopup. It closes this popup and one more, then
        // rebuilds the list from MyRoomDao.MyRoomStatus, which becomes that popup's firstStatus.
        GameObject exchangePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () =>
        {
            OnCloseButton();

            CommonPopupManager.ClosePopup();

            var charaPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaListPopup"), null);
            charaPopup.GetComponent<MyRoomCharaListPopup>().ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
        });
        // ShowPopup returns the new instance, so the item id can be handed to it right after
        // creation.
        exchangePopup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(getItemId);
    }

    //交換するボタンにイベントを追加
    private void SetOnClickEvent(int getItemId)
    {
        // NGUI's EventDelegate finds the method by this name string, so renaming OnExchangeButton
        // or changing its parameters breaks the binding. parameters[0] is its getItemId.
        EventDelegate eventDelegate_Exchange = new EventDelegate(this, "OnExchangeButton");
        eventDelegate_Exchange.parameters[0].value = getItemId;

        // The UIEventTrigger has to be present on the ExchangeButton in the prefab; it is not
        // added here.
        UIEventTrigger uiEventTrigger_Exchange = exchangeButton.GetComponent<UIEventTrigger>();
        uiEventTrigger_Exchange.onClick.Add(eventDelegate_Exchange);
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

}
