/*
 * Builds the login bonus set dialog from a LoginBonusSalesDto. Awake caches the child components
 * that ShowPopup later writes to, so ShowPopup needs Awake to have run. ShowPopup sorts the bonus
 * items by ItemType into normal, total and complete text blocks, joins them with a trailing fixed
 * message, and picks the countdown and footer text. It then sets the header icon and colour
 * depending on whether any heart reward is present.
 */
using System;

using UnityEngine;

/// <summary>
/// ログインボーナスセットダイアログ
/// </summary>
public class LoginBonusSetPopup : MonoBehaviour
{
    /// <summary>
    /// These are the item type values; the switch below matches the same numbers as literals 1, 2
    /// and 3.
    /// </summary>
    private const int LOGIN_BONUS_SET_ITEM_TYPE_LOGIN    = 1;
    private const int LOGIN_BONUS_SET_ITEM_TYPE_TOTAL    = 2;
    private const int LOGIN_BONUS_SET_ITEM_TYPE_COMPLETE = 3;

    /// <summary>
    /// This is the local Y position the footer label moves to when a complete bonus exists and the
    /// next-bonus label is hidden.
    /// </summary>
    private const float COMPLETE_MESSAGE_POSITION_Y = -87;

    private const string HEADER_ICON_HEART_SPRITE_NAME = "info_icon_heart";
    private const string HEADER_ICON_POINT_SPRITE_JPN  = "info_icon_point";
    private const string HEADER_ICON_POINT_SPRITE_EHG  = "info_icon_point_en";

    // ヘッダーのスプライト
    private UISprite headerSprite;
    // ヘッダーのアイコン
    private UISprite headerIconSprite;
    // 期間ラベル
    private UILabel termLabel;
    // ラベル
    private UILabel label;
    // 次回ボーナスラベル
    private GameObject nextLabelObject;
    // フッターラベル
    private GameObject footerLabelObject;
    // 表示するラベル
    private string displayLabel;

    /// <summary>
    /// Awake生成時
    /// </summary>
    void Awake()
    {
        headerSprite   = transform.Find("ContentHeader").GetComponent<UISprite>();
        headerIconSprite = transform.Find("ContentHeader/Icon").GetComponent<UISprite>();

        transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = Message.LoginBonusSet;

        termLabel   = transform.Find("TermLabel").GetComponent<UILabel>();
        // 表示するログインボーナスはロケールによって異なるので、ここはプレハブを整えていない。
        label       = transform.Find("Label").GetComponent<UILabel>();
		nextLabelObject = transform.Find("NextLabel").gameObject;
		footerLabelObject = transform.Find("FooterLabel").gameObject;

        label.fontSize = 25;
        // The text is cleared so nothing from the prefab shows before ShowPopup fills it.
        label.text  = String.Empty;
    }

    /// <summary>
    /// ポップアップ表示
    /// </summary>
    public void ShowPopup(LoginBonusSalesDto dto)
    {
        bool hasPoint = false; // 表示するログインボーナスにポイントが含まれるかどうか
        bool hasHeart = false; // 表示するログインボーナスに素材が含まれるかどうか
        bool isComplete = false; // コンプリートの有無
        int completeCount = 0; // コンプリート本数

        // 期間テキスト
        termLabel.text = string.Format(
            Message.LoginBonusSetTerm, 
            StringUtility.GetFormattedAmericanStyleDate(dto.StartDate), 
            StringUtility.GetFormattedAmericanStyleDate(dto.EndDate));

		// 表示するログインボーナス取得
        displayLabel = String.Empty;
        // A null or empty list skips all item text, leaving only Message.LoginBonusSetGet in the
        // label.
        if (dto.LoginBonusSetItemList != null && dto.LoginBonusSetItemList.Count > 0)
        {
			// Locale.Stringでは文字数に制限があるため組み合わせで表示する
			string normalLoginText   = string.Empty;
			string totalLoginText    = string.Empty;
			string completeLoginText = string.Empty;

			// 通常ログイン
			foreach (LoginBonusSetItemlDto setItem in dto.LoginBonusSetItemList) 
			{
				// One item can add both a point line and a heart line. An item with both amounts
				// zero, or with any other type, adds nothing.
				switch(setItem.ItemType)
				{
					case 1:
						if (setItem.AddPoint > 0) 
						{
							normalLoginText += String.Format(Message.LoginBonusSetNormalLoginGetPoint, 
								setItem.LoginCount, 
								setItem.AddPoint);
							hasPoint = true;
						}
						if (setItem.AddHeart > 0) 
						{
							normalLoginText += String.Format(Message.LoginBonusSetNormalLoginGetHeart, 
								setItem.LoginCount, 
								setItem.AddHeart);
							hasHeart = true;
						}
						break;
					case 2:
						if (setItem.AddPoint > 0)
						{
							totalLoginText += String.Format(Message.LoginBonusSetTotalLoginGetPoint, 
								setItem.LoginCount, 
								setItem.AddPoint);
							hasPoint = true;
						}
						if (setItem.AddHeart > 0)
						{
							totalLoginText += String.Format(Message.LoginBonusSetTotalLoginGetHeart, 
								setItem.LoginCount, 
								setItem.AddHeart);
							hasHeart = true;
						}
						break;
					case 3:
						if (setItem.AddPoint > 0)
						{
							completeLoginText += String.Format(Message.LoginBonusSetCompleteLoginGetPoint, 
								setItem.AddPoint);
							hasPoint = true;
							isComplete = true;
							// If several complete items have rewards, completeCount keeps the
							// LoginCount of the last one in list order.
							completeCount = setItem.LoginCount;
						}
						if (setItem.AddHeart > 0)
						{
							completeLoginText += String.Format(Message.LoginBonusSetCompleteLoginGetHeart, 
								setItem.AddHeart);
							hasHeart = true;
							isComplete = true;
							completeCount = setItem.LoginCount;
						}
						break;
				}
			}
			
			// Blocks are always joined in the order normal, total, complete, whatever order the
			// items came in. Each non-empty block ends with a newline.
			if (!string.IsNullOrEmpty(normalLoginText))
			{
				displayLabel += normalLoginText + "\n";
			}
			if (!string.IsNullOrEmpty(totalLoginText)) 
			{
				displayLabel += totalLoginText + "\n";
			}
			if (!string.IsNullOrEmpty(completeLoginText)) 
			{
				displayLabel += completeLoginText + "\n";
			}
        }

        // This message is always added last, so the label is never empty.
        displayLabel += Message.LoginBonusSetGet;
        label.text = displayLabel;

        // 次回ボーナスまでのカウントダウン
        if (dto.CountDownTotalBonus > 0)
        {
            // The total-bonus countdown wins. The complete-bonus countdown shows only when the
            // total countdown is zero or less.
            nextLabelObject.GetComponent<UILabel>().text = 
                String.Format(Message.LoginBonusSetCountDownTotalBonus, dto.CountDownTotalBonus);
        }
        else if (dto.CountDownCompleteBonus > 0)
        {
            nextLabelObject.GetComponent<UILabel>().text =
                String.Format(Message.LoginBonusSetCountDownCompleteBonus, dto.CountDownCompleteBonus);
        }
        else
        {
            nextLabelObject.GetComponent<UILabel>().text = String.Empty;
        }

        // コンプリート有の場合
        if (isComplete)
        {
            // completeCount comes from the item loop above and fills the footer's complete
            // message.
            footerLabelObject.GetComponent<UILabel>().text = String.Format(Message.LoginBonusSetCompleteLogin, completeCount);
            // 通常のログインメッセージは非表示とし、位置も調整する
            nextLabelObject.SetActive(false);
            // Only Y changes; X and Z keep the footer's current values.
            footerLabelObject.transform.localPosition = new Vector3(
                footerLabelObject.transform.localPosition.x,
                COMPLETE_MESSAGE_POSITION_Y,
                footerLabelObject.transform.localPosition.z);
        }
        // 通常の場合
        else
        {
            // Without a complete bonus, the next label stays active and the footer keeps its
            // prefab position.
            footerLabelObject.GetComponent<UILabel>().text = Message.LoginBonusSetTommorowLogin;
        }

        // ハートが付与される場合
        if (hasHeart)
        {
            // When any item grants hearts, the heart icon is used and the header is tinted.
            // Otherwise the header colour is left as it was.
            headerIconSprite.spriteName = HEADER_ICON_HEART_SPRITE_NAME;
            Color headerColor = GetColor("#FFC332FF");
            headerSprite.color = headerColor;
        }
        // それ以外
        else
        {
            // Without hearts, the _en point sprite is chosen.
            headerIconSprite.spriteName = HEADER_ICON_POINT_SPRITE_EHG;
        }
    }

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// HTMLカラーコードをColorに変換する
    /// </summary>
    /// <returns>Color</returns>
    /// <param name="colorCode">HTMLカラーコード</param>
    private Color GetColor(string colorCode)
    {
        Color color;
        // The bool result of TryParseHtmlString is not checked. The only caller here passes a
        // fixed #RRGGBBAA string.
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }
}
