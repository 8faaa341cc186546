/*
 * Shows a heart promotion image from the current title's downloaded files, with a shop button; the
 * buttons close it and either open the shop dialog through ScriptEngineController or redisplay its
 * selector.
 */
using UnityEngine;

public class HeartPromotionPopup : MonoBehaviour
{
    void Awake()
    {
        string savePath = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/";
        transform.Find("Texture").GetComponent<UITexture>().mainTexture = FileUtility.Texture2DFromFile(savePath + "heart_promotion.png");
        transform.Find("ShopButton/Label").GetComponent<UILabel>().text = Message.Shop;
    }

    public void OnShopButton()
    {
        CommonPopupManager.ClosePopup();
        ScriptEngineController.Singleton().Button_ShowShopDialog();
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
        ScriptEngineController.Singleton().ReDisplaySelector();
    }
}
