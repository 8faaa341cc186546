/*
 * Shows a confirmation popup for trading points for a profile icon. It fills labels from Message
 * format strings and the user's point total from UserDao.TotalPoint. It binds the exchange button
 * to OnExchangeButton with the item id, and fades the icon in once its image has loaded.
 * OnExchangeButton opens the ExchangePopup prefab. That popup's callback calls ClosePopup twice
 * and then asks the StoryReviewUserPagePopup in the scene to reload only the profile icon.
 */
using System;
using UnityEngine;

/// <summary>
/// プロフィールアイコンアイテム交換に関するポップアップ
/// </summary>
public class IconItemExchangePopup : MonoBehaviour
{
    // 交換ボタン
    [SerializeField]
    private GameObject exchangeButtonTransform;
    // アイコン 
    [SerializeField]
    private GameObject iconTransform;
    // 所持ラベル
    [SerializeField]
    private GameObject labelTransform;

    void Awake()
    {

    }

    /// <summary>
    /// ポップアップ
    /// </summary>
    public void ShowProfileIconExchangePopup(string name,int point,int exchangeItemId,string imageUrl)
    {
        //　交換ボタンのテクスト入力
        exchangeButtonTransform.transform.Find("Label").GetComponent<UILabel>().text = 
            Message.IconExchangelabel;

        //アイテム名をいれる
        labelTransform.transform.Find("ItemName").GetComponent<UILabel>().text = name;

        //条件テクストをいれる( X ptを消費しますか? )
        labelTransform.transform.Find("ConfirmLabel").GetComponent<UILabel>().text = 
            String.Format(Message.IconExhangeConfirm, point);

        //ポイントテクスト（所持：Xpt）
        labelTransform.transform.Find("PointLabel").GetComponent<UILabel>().text =
            String.Format(Message.IconExchangeUserPoint, UserDao.TotalPoint.ToString());

        // ok・no時callback
        EventDelegate exchangeDelegate = new EventDelegate(this, "OnExchangeButton");
        // The delegate's first parameter carries the item id, which reaches OnExchangeButton(int
        // itemId) when the button is clicked.
        exchangeDelegate.parameters[0].value = exchangeItemId;
        UIEventTrigger exchangeTrigger = exchangeButtonTransform.GetComponent<UIEventTrigger>();
        exchangeTrigger.onClick.Add(exchangeDelegate);

        //画像の読み込み
        iconTransform.AddComponent<LazyLoadTexture>().SetUrl(imageUrl, texture =>
        {
            iconTransform.transform.Find("Loading").gameObject.SetActive(false);
            UITexture mainTex = iconTransform.transform.Find("Texture").GetComponent<UITexture>();
            mainTex.mainTexture = texture;
            // The alpha starts at 0, and enabling the TweenAlpha fades the loaded icon in.
            mainTex.alpha = 0.0f;
            iconTransform.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });
    }

    /// <summary>
    /// 交換ボタンを押した場合
    /// </summary>
    public void OnExchangeButton(int itemId)
    {
        GameObject exchangePopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"),
            () =>
            {
                OnCloseButton();
                OnCloseButton();
                // アイコンをリロードする
                bool isReloadIconOnly = true;

                // FindObjectOfType returns null when no active StoryReviewUserPagePopup exists, so
                // the next line depends on one being in the scene.
                StoryReviewUserPagePopup storyReviewUserPagePopup = FindObjectOfType<StoryReviewUserPagePopup>();
                storyReviewUserPagePopup.OnProfileEditButton(isReloadIconOnly);
            }
        );
        // The ExchangePopup component on the newly shown prefab receives the item id. The callback
        // above handles closing and the icon reload.
        exchangePopup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(itemId, 0);
    }

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
