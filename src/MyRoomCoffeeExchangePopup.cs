/*
 * Lets the player pick how many coffee exchanges to make and shows the point balance that would
 * remain. Awake caches the panel and input transforms and fills the fixed labels. Start then calls
 * SetLayout, which sets up the input, shows the current total, and hooks the exchange button and
 * input-change handlers. Each edit reruns SetExchangeAfterPoint, which checks the text with
 * Validation and recomputes the remaining points. OnExchangeButton validates again and hands the
 * item id and quantity to an ExchangePopup. The per-exchange cost and item id come from
 * MyRoomCoffeeCheckDao.CoffeeCheckData, which MyRoomCoffeePopup loads before opening this popup.
 */
using UnityEngine;
using System;
using SolteDor;
using System.Text.RegularExpressions;

public class MyRoomCoffeeExchangePopup : MonoBehaviour {

    [SerializeField]
    private GameObject mHeaderLabel;

    private Transform scrollPanel;
    private Transform coffeeNumLabelTransform;

    private UIInput coffeeNumInput;

    /// <summary>
    /// The input starts at 1, which passes Validation, so the after-point label shows the cost of
    /// one exchange as soon as the popup opens.
    /// </summary>
    private const int FIRST_VALUE = 1;
    /// <summary>
    /// Used both as the input's character limit and as Validation's maximum length, so accepted
    /// quantities run from 1 to 999.
    /// </summary>
    private const int MAX_CHAR_CAPITAL = 3;
    /// <summary>
    /// Any single match rejects the input: backslash, ASCII space, full-width space, and the listed
    /// punctuation. A signed entry such as "-5" or "+5" is therefore refused here before any
    /// parsing.
    /// </summary>
    private const string PATTERN_SPECIAL = @"[\\ \　\^\.\$\*\?\|\(\)\[\]\{\}\+\-,:;_\&\#\'\""]";

    /// <summary>
    /// Awake runs before Start, so these cached transforms are ready when Start calls SetLayout and
    /// when SetExchangeAfterPoint later reads scrollPanel.
    /// </summary>
    void Awake() {
        scrollPanel = gameObject.transform.Find("Panel");
        coffeeNumLabelTransform = scrollPanel.transform.Find("CoffeeNum/Label");

        mHeaderLabel.GetComponent<UILabel>().text = Message.MyRoomCoffeeTitleLabel;
    	scrollPanel.Find("Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeExchangeLabel;
    	scrollPanel.Find("Point/Title/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeePoint;
        scrollPanel.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeExchangeButton;
        scrollPanel.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeCloseButton;
    }

	// Use this for initialization
	void Start () {
        SetLayout();
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// レイアウトを設定する
    /// </summary>
    public void SetLayout() {
        // The UIInput sits on the same transform as the quantity label cached in Awake.
        coffeeNumInput = coffeeNumLabelTransform.GetComponent<UIInput>();
        coffeeNumInput.value = FIRST_VALUE.ToString();
        coffeeNumInput.characterLimit = MAX_CHAR_CAPITAL;
        coffeeNumInput.keyboardType = UIInput.KeyboardType.NumberPad;

        // The before label is written once here; only the after label follows later edits.
        scrollPanel.Find("Point/BeforeLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeeExchangePointLabel, UserDao.TotalPoint);
        // Called directly once so the after label matches the initial value of 1 before any edit
        // fires onChange.
        SetExchangeAfterPoint();

        EventDelegate onTapCancelButton = new EventDelegate(this, "OnExchangeButton");
        UIEventTrigger exchangeButtonTrigger = scrollPanel.Find("ExchangeButton").GetComponent<UIEventTrigger>();
        // Add appends a handler each time SetLayout runs, whereas EventDelegate.Set below replaces
        // the onChange list with one handler.
        exchangeButtonTrigger.onClick.Add(onTapCancelButton);

        // Every edit of the quantity recomputes the remaining points and the shortage message.
        EventDelegate.Set(coffeeNumInput.onChange, SetExchangeAfterPoint);
    }

    /// <summary>
    /// 交換ボタン押下時
    /// </summary>
    public void OnExchangeButton() {
        string coffeeNum = coffeeNumLabelTransform.GetComponent<UILabel>().text;
        if(!Validation(coffeeNum)) {
            CommonPopupManager.ShowSmallPopupMessage(Message.MyRoomCoffeeInputError, null, 20);
            return;
        }

        // The item id and the exchange cost both come from the check data that MyRoomCoffeePopup
        // fetched before showing its buy button.
        int exchangeItemId = MyRoomCoffeeCheckDao.CoffeeCheckData.ExchangeGetItemId;
        // Validation has already required the text to parse to a positive int, so this conversion
        // gives a value from 1 to 999.
        int itemUsePoint = Convert.ToInt32(coffeeNum);
        GameObject exchangePopupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"),
                                                              delegate {
                                                                  OnCloseButton();
                                                                  CommonPopupManager.ClosePopup();
                                                                  GameObject CoffeePopupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCoffeePopup"), null);
                                                              }
                                                             );
        exchangePopupObj.GetComponent<ExchangePopup>().ShowPopupExchangeItem(exchangeItemId, itemUsePoint);
    }

    public void SetExchangeAfterPoint() {
        string coffeeNum = coffeeNumInput.value;
        int statusStart;
        // Invalid or empty input counts as zero exchanges, so the after label then shows the
        // unchanged total.
        if (Validation(coffeeNum)) {
            statusStart = Convert.ToInt32(coffeeNum);
        } else {
            statusStart = 0;
        }

        // For example, with TotalPoint 500 and Point 100, the input "3" gives 500 - 300 = 200 and
        // shows 200. The input "6" gives -100 and takes the shortage branch.
        int afterPoint = UserDao.TotalPoint - (MyRoomCoffeeCheckDao.CoffeeCheckData.Point * statusStart);
        // An exact spend down to 0 still counts as affordable.
        if (afterPoint >= 0) {
            scrollPanel.Find("Point/AfterLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeeExchangePointLabel, afterPoint);
            scrollPanel.Find("Point/AfterLabel").gameObject.SetActive(true);
            scrollPanel.Find("Point/Icon").gameObject.SetActive(true);
            scrollPanel.Find("ShortageInfoLabel").GetComponent<UILabel>().text = string.Empty;
            scrollPanel.Find("ShortageInfoLabel").gameObject.SetActive(false);
        } else {
            scrollPanel.Find("Point/AfterLabel").gameObject.SetActive(false);
            scrollPanel.Find("Point/Icon").gameObject.SetActive(false);
            scrollPanel.Find("ShortageInfoLabel").GetComponent<UILabel>().text = Message.MyRoomCoffeeShortageLabel;
            scrollPanel.Find("ShortageInfoLabel").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 入力チェック
    /// </summary>
    public bool Validation(string text) {
        // ①文字の長さチェック
        if (text.Length == 0 || text.Length > MAX_CHAR_CAPITAL) {
            // Length is checked first, so an empty string is rejected before the pattern or the
            // parse runs.
            Debug.Log ("文字の長さが不正です : " + text);
            return false;
        }
        // ②文字の種類チェック
        if (System.Text.RegularExpressions.Regex.IsMatch(text, PATTERN_SPECIAL)) {
            Debug.Log ("不正です : " + text);
            return false;
        }
        // ③0の場合の判定チェック
        int count;
        // For example, "007" passes (length 3, parses to 7), "0" fails the count check, and "12a"
        // passes the pattern but fails TryParse.
        if (!int.TryParse(text, out count) || count <= 0) {
            Debug.Log ("0個以下です : " + text);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 閉じるボタン押下時
    /// </summary>
    public void OnCloseButton() {
    	// The exchange popup's delegate in OnExchangeButton also calls this method.
    	CommonPopupManager.ClosePopup();
    }
}
