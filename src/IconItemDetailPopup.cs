/*
 * Fills a detail popup's name, caption and icon by finding child objects by path. The icon image
 * loads asynchronously, and GoButton is wired to OnCloseButton.
 */
using UnityEngine;

/// <summary>
/// アイコンアイテムに説明を追加したもの
/// </summary>
public class IconItemDetailPopup : MonoBehaviour {

    // 二回クリックされないための処置
    private bool isClose = false;

    // 獲得チェック用itemId
    private int mGetItemId;

    public void ShowDetailPopup(string name, string caption, string imageUrl)
    {
        transform.Find("ItemName").GetComponent<UILabel>().text = name;
        if (!string.IsNullOrEmpty(imageUrl))
        {

            // The texture arrives through the callback. The loading indicator is hidden and the
            // frame shown only after the texture is applied.
            transform.Find("ItemIcon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(imageUrl, texture =>
                {
                    transform.Find("ItemIcon/Loading").gameObject.SetActive(false);
                    transform.Find("ItemIcon").GetComponent<UITexture>().mainTexture = texture;
                    transform.Find("ItemIcon/FrameAndBg").gameObject.SetActive(true);
                }
            );
        }
        else
        {
            // With no URL, the loading indicator is left showing and no texture is requested.
            transform.Find("ItemIcon/Loading").gameObject.SetActive(true);
        }
        transform.Find("ItemDetail").GetComponent<UILabel>().text = caption;

        EventDelegate cancelDelegate = new EventDelegate(this, "OnCloseButton");
        UIEventTrigger cancelTrigger = transform.Find("GoButton").GetComponent<UIEventTrigger>();
        // Each call adds one more delegate to the trigger's onClick list.
        cancelTrigger.onClick.Add(cancelDelegate);

        transform.Find("GoButton/Label").GetComponent<UILabel>().text = Message.Close;
    }

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    public void OnCloseButton()
    {
        // isClose lets ClosePopup run at most once per instance, even if clicks arrive twice.
        if (isClose) { return; }
        CommonPopupManager.ClosePopup();
        isClose = true;
    }
}
