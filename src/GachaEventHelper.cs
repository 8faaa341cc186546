/*
 * Decides when to show the room bonus chance popup, driven by one-shot integer flags stored in
 * SessionData. Each showing path checks the bonus display flag and resets it to off before loading
 * and showing the popup prefab, so one setting of the flag yields at most one popup. The
 * scene-start coroutine also needs the story play flag to be on, clears it, and waits 0.3 seconds
 * before showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GachaEventHelper : MonoBehaviour {
	/// <summary>
	/// FLAG_OFF keeps its default of 0 and is also the fallback passed to SessionData.Get, so an
	/// unset key reads as off.
	/// </summary>
	int FLAG_OFF;
	int FLAG_ON = 1;

    public IEnumerator ShowBonusChancePopupSceneStart(int gachaSeriesId)
    {
        if (gachaSeriesId == 0){
            yield break;
        }
        // 自サブスク継続中ならチャンス抽選ポップアップ表示は不要
        if (UserDao.SubscriptionContinuedMonths > 0)
        {
            yield break;
        }
        if (SessionData.Get<int>(SessionDataKey.GACHA_ITEM_DETAIL_STORY_PLAY_FLAG, FLAG_OFF) == FLAG_ON)
        {
            // The story flag is cleared whether or not the bonus flag is on, so it is used up once
            // per scene start.
            SessionData.Set<int>(SessionDataKey.GACHA_ITEM_DETAIL_STORY_PLAY_FLAG, FLAG_OFF);
            if (SessionData.Get<int>(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF) == FLAG_ON)
            {
                SessionData.Set<int>(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF);

                // シーン切り替え直後はDialog(dialog_root)がまだ存在せず、正しく表示されないため、
                // 0.3秒後に表示する
                yield return new WaitForSeconds(0.3f);

                GameObject Prefab = (GameObject)Resources.Load("Prefabs/Popup/MyRoom/MyRoomBonusChancePopup");
                GameObject popup = CommonPopupManager.ShowPopup(Prefab);
                popup.GetComponent<MyRoomBonusChancePopup>().ShowPopup(gachaSeriesId);
            }
        }
    }

    public void ShowBonusChancePopupItemClose(int gachaSeriesId, bool getFlag, int itemType)
    {
        if (gachaSeriesId == 0)
        {
            return;
        }
        // Nothing is shown when the item was not obtained or its type is 1.
        if (!getFlag || itemType == 1)
        {
            return;
        }
        // 自サブスク継続中ならチャンス抽選ポップアップ表示は不要
        if (UserDao.SubscriptionContinuedMonths > 0)
        {
            return;
        }

        if (SessionData.Get<int>(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF) == FLAG_ON)
        {
            SessionData.Set<int>(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF);
            GameObject Prefab = (GameObject)Resources.Load("Prefabs/Popup/MyRoom/MyRoomBonusChancePopup");
            GameObject popup = CommonPopupManager.ShowPopup(Prefab);
            popup.GetComponent<MyRoomBonusChancePopup>().ShowPopup(gachaSeriesId);
        }
    }

    /// <summary>
    /// Unlike the other two paths, this one skips the series id and subscription checks, so callers
    /// must make them if they are needed.
    /// </summary>
    public void ShowBonusChancePopup(int gachaSeriesId)
    {
        if (SessionData.Get<int>(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF) == FLAG_ON)
        {
            SessionData.Set<int>(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF);
            GameObject Prefab = (GameObject)Resources.Load("Prefabs/Popup/MyRoom/MyRoomBonusChancePopup");
            GameObject popup = CommonPopupManager.ShowPopup(Prefab);
            popup.GetComponent<MyRoomBonusChancePopup>().ShowPopup(gachaSeriesId);
        }
    }

    public bool CheckShowBonusChancePopup()
    {
        // 自サブスク継続中なら抽選不能とするためチャンス抽選ポップアップ表示不要
        if (UserDao.SubscriptionContinuedMonths > 0)
        {
            return false;
        }
        // ガチャ結果画面またはアイテム一覧画面にいるときはポップアップ表示
        if (SessionData.Get<int>(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF) == FLAG_ON)
        {
            // The flag is only read here, not cleared, so a showing method must still consume it.
            if (SceneManager.GetActiveScene().name == SceneName.GachaEventResultScene.ToString()
                || SceneManager.GetActiveScene().name == SceneName.GachaEventItemListScene.ToString())
            {
                return true;
            }
        }
        return false;
    }
}
