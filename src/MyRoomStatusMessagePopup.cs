/*
 * Fills a status message popup with content that depends on the active scene. In the my-room scene
 * the entrance popup status picks the texts, font sizes and layout; in the home scene the popup
 * shows a trial end notice. Awake caches the Panel child and Start calls SetLayout, so the layout
 * is built once when the popup appears. Each scene branch also saves a local flag recording what
 * was shown. The subscription button opens the shop on its subscribe tab, and this popup closes
 * afterwards if the user now has subscription months.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;

public class MyRoomStatusMessagePopup : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, which runs before Start's SetLayout; every lookup in SetLayout goes through
    /// it.
    /// </summary>
    private Transform panel;

    void Awake()
    {
        panel = transform.Find("Panel");
    }

    void Start()
    {
        SetLayout();
    }

    public void SetLayout()
    {
        UILabel topLabel = panel.Find("TitleLabel").GetComponent<UILabel>();
        UILabel dateLabel = panel.Find("DateLabel").GetComponent<UILabel>();
        UILabel label = panel.Find("Label").GetComponent<UILabel>();
        // The shop button text is set in every case, even for a status that later hides the
        // button.
        panel.Find("ShopButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopSubscriptionButton;

        // Stays 0 when no date string is available, so the date labels then show month 0 and day
        // 0.
        int month = 0;
        int day = 0;
        // Scene names are compared with the enum names' ToString values. In any other scene only
        // the shop button label changes.
        if (SceneManager.GetActiveScene().name == SceneName.MyRoomScene.ToString())
        {
            int status = MyRoomDao.EntrancePopupStatus;
            if (MyRoomDao.EntrancePopupDate != string.Empty)
            {
                // DateTime.Parse throws on any non-empty text it cannot read, and the exception
                // would stop the rest of the layout.
                DateTime dt = DateTime.Parse(MyRoomDao.EntrancePopupDate);
                month = dt.Month;
                day = dt.Day;
            }

            // Any status not matched below, including BEGINNING, leaves the labels as they are in
            // the prefab.
            if (status == (int)MyRoomEntranceType.TRIAL_FIRST)
            {
                Debug.LogError("MYROOM_POPUP_TRIAL_FIRST");
                if (MyRoomDao.EntrancePopupTrialName != string.Empty)
                {
                    topLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpNameLabel, MyRoomDao.EntrancePopupTrialName);
                }
                else
                {
                    topLabel.text = Message.MyRoomStatusMessageTrialTitleLabel;
                }
                // The first-trial layout uses a smaller, left-aligned body text (14) than the
                // later trial and reset layouts, which use 18 and centered.
                dateLabel.fontSize = 19;
                dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialFirstDateLabel, month, day);
                label.fontSize = 14;
                label.alignment = NGUIText.Alignment.Left;
                label.text = Message.MyRoomStatusMessageTrialFirstLabel;
            }
            else if (status == (int)MyRoomEntranceType.TRIAL)
            {
                // A non-empty trial name picks the named title and the named date format;
                // otherwise the generic trial texts are used.
                if (MyRoomDao.EntrancePopupTrialName != string.Empty)
                {
                    topLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpNameLabel, MyRoomDao.EntrancePopupTrialName);
                    dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpDateLabel, month, day);
                }
                else
                {
                    topLabel.text = Message.MyRoomStatusMessageTrialTitleLabel;
                    dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialDateLabel, month, day);
                }
                dateLabel.fontSize = 22;
                label.fontSize = 18;
                label.alignment = NGUIText.Alignment.Center;
                label.text = Message.MyRoomStatusMessageTrialLabel;
            }
            else if (status == (int)MyRoomEntranceType.RESET)
            {
                topLabel.text = Message.MyRoomStatusMessageResetTitleLabel;
                dateLabel.fontSize = 22;
                dateLabel.text = string.Format(Message.MyRoomStatusMessageResetDateLabel, month, day);
                label.fontSize = 18;
                label.alignment = NGUIText.Alignment.Center;
                label.text = Message.MyRoomStatusMessageResetLabel;
            }
            else if (status == (int)MyRoomEntranceType.RE_ENROLLMENT)
            {
                topLabel.text = Message.MyRoomStatusMessageReEnrollmentTitleLabel;
                dateLabel.text = Message.MyRoomStatusMessageReEnrollmentDateLabel;
                label.fontSize = 16;
                label.alignment = NGUIText.Alignment.Center;
                label.text = Message.MyRoomStatusMessageReEnrollmentLabel;
                // OKボタンを中央に移動（契約していないと、課金ができないため）
                Transform okBtn = panel.transform.Find("OkButton");
                // Keeps the button's world-space height but sets x and z to 0, so the button sits
                // at world x 0 rather than at a position relative to the panel.
                float posY = okBtn.position.y;
                okBtn.position = new Vector3(0, posY, 0);
                panel.transform.Find("ShopButton").gameObject.SetActive(false);
            }

            // Saves the shown status under a key suffixed with the trial id, so each trial keeps
            // its own record. BEGINNING is never saved.
            if (status != (int)MyRoomEntranceType.BEGINNING)
            {
                VCPermanentData.SetData(string.Format("MYROOM_ENTRANCE_POPUP_FLAG_{0}", MyRoomDao.MyRoomTrialId), status.ToString());
            }
        }
        else if (SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString())
        {
            // The home scene branch ignores the entrance status and always shows the trial layout,
            // using the home data instead.
            if (HomeDao.TrialEndDate != string.Empty)
            {
                DateTime dt = DateTime.Parse(HomeDao.TrialEndDate);
                month = dt.Month;
                day = dt.Day;
            }
            if (HomeDao.TrialName != string.Empty)
            {
                topLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpNameLabel, HomeDao.TrialName);
                dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpDateLabel, month, day);
            }
            else
            {
                topLabel.text = Message.MyRoomStatusMessageTrialTitleLabel;
                dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialDateLabel, month, day);
            }
            dateLabel.fontSize = 22;
            label.fontSize = 18;
            label.alignment = NGUIText.Alignment.Center;
            label.text = Message.MyRoomStatusMessageTrialLabel;
            // Saves the trial id whose end notice was shown in the home scene.
            VCPermanentData.SetData("MYROOM_TRIAL_END_HOME_POPUP_FLAG", HomeDao.TrialId.ToString());
        }
    }

    public void OnTapSubscription()
    {
        // The tab is put into session data before the shop opens, so the shop can read it when it
        // starts.
        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), () =>
        {
            // 購入があった場合は閉じる
            if (0 < UserDao.SubscriptionContinuedMonths)
            {
                OnCloseButton();
            }
        });
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
