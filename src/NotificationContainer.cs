/*
 * Builds one popup button per entry in HomeDao.ActionTypeList by cloning a template child, and
 * shows a count label based on the entries whose value is true. Each clone is named after its
 * action type, loads its image lazily, fades it in and sends clicks to OnClickButton with that
 * type. A click runs HomeDao.OpenNotification as a coroutine, and its callback hides the button,
 * recounts and shows the popup or message for that type. Start must run first, since it resolves
 * the child objects.
 */
using UnityEngine;
using System.Collections.Generic;
using SolteDor;

public class NotificationContainer : MonoBehaviour
{
    private Transform mPopupButtons;
    private GameObject mPopupCountLabel;
    private GameObject mPopupButtonBase;
    private int mCountLabelDepth;

    void Start()
    {
        mPopupButtons = transform;
        mPopupCountLabel = mPopupButtons.Find("Label").gameObject;
        mPopupButtonBase = mPopupButtons.Find("PopupButtonBase").gameObject;
        mCountLabelDepth = mPopupCountLabel.GetComponent<UIWidget>().depth;

        int i = 0;
        foreach (KeyValuePair<int, bool> entry in HomeDao.ActionTypeList)
        {
            CreateButton(entry.Key);
            i++;
        }

        ShowNoticeCount();            
        // The template is moved out of this container only after every clone exists, so later name
        // lookups find clones alone; it is then hidden.
        mPopupButtonBase.transform.parent = GameObject.Find("Controller").transform;
        mPopupButtonBase.SetActive(false);
    }
	
    void Update()
    {
    }

    void CreateButton(int actionType)
    {
        GameObject buttonObject = Instantiate(mPopupButtonBase, mPopupButtons) as GameObject;
        buttonObject.name = actionType.ToString();
        // Textures stay below the count label, and higher types sit lower: label depth 10 with
        // type 3 gives 7.
        buttonObject.transform.Find("Texture").GetComponent<UIWidget>().depth = mCountLabelDepth - actionType;
        System.Action<Texture2D> textureInstantiation = (Texture2D texture) =>
        {
            UITexture uiTexture = buttonObject.transform.Find("Texture").GetComponent<UITexture>();
            uiTexture.mainTexture = texture;
            // Alpha starts at zero so the enabled TweenAlpha can fade the loaded texture in.
            uiTexture.alpha = 0;
            buttonObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        };

        buttonObject.AddComponent<LazyLoadTexture>().SetUrl(HomeDao.NotificationButtonImage, textureInstantiation);

        // The handler is bound by method name, so renaming OnClickButton breaks clicks; its one
        // parameter carries this button's action type.
        EventDelegate ed = new EventDelegate(this, "OnClickButton");
        ed.parameters[0].value = actionType;   
        UIButton uiButton = buttonObject.GetComponent<UIButton>();
        uiButton.onClick.Add(ed);

        buttonObject.gameObject.SetActive(true);
    }

    public void ShowNoticeCount()
    {
        int count = 0;
        foreach (KeyValuePair<int, bool> entry in HomeDao.ActionTypeList)
        {
            if (entry.Value)
            {
                count++;
            }
        }

        // Shows one fewer than the active count: three true entries display "2", and one or none
        // hides the label.
        if (count >= 2)
        {
            mPopupCountLabel.transform.GetComponent<UILabel>().text = (count - 1).ToString();
            mPopupCountLabel.gameObject.SetActive(true);
        }
        else
        {
            mPopupCountLabel.gameObject.SetActive(false);
        }
    }

    public void OnClickButton(int actionType)
    {
        openSend(actionType);
    }

    void openSend(int actionType)
    {
        StartCoroutine(
            HomeDao.OpenNotification(actionType, () =>
            {
                actionNotification(actionType);
            }));
    }

    void actionNotification(int actionType)
    {
        // Finds the clone by the name CreateButton gave it.
        mPopupButtons.Find(actionType.ToString()).gameObject.SetActive(false);
        ShowNoticeCount();
        switch (actionType)
        {
            case 1:
                GameObject webViewPopupObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
                webViewPopupObject.GetComponent<WebViewPopup>().SetUrl("/webview/news_topics.php");

                // NowTimeStamp is read as Unix seconds, converted to local time and stored as the
                // news display time.
                System.DateTime date = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(HomeDao.NowTimeStamp).ToLocalTime();
                VCPermanentData.SetData("NEW_DISPLAY_NEWS", date.ToString ("yyyy-MM-dd HH:mm:ss"));
                Debug.LogError (VCPermanentData.GetData ("NEW_DISPLAY_NEWS"));
                break;
            case 2:
                CommonPopupManager.ShowSmallPopupMessage("ハート付与表示");
                break;
            case 3:
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), null);
                break;
            case 4:
                CommonPopupManager.ShowSmallPopupMessage("特典付与表示");
                break;
            default:
                break;
        }
    }

}
