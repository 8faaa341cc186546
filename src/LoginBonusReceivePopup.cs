/*
 * Shows the login bonus prize and, when the player accepts, sends the receive request and then
 * closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoginBonusReceivePopup : MonoBehaviour
{
    public LoginBonusReceivePopup()
    {
    }

    public void Awake()
    {
        string type;
        string rank;
        string name;
        string cheer;
        // When LoginBonusDao has no item id (0) and UserDao's bonus item has a name key, all four
        // values come from that dictionary; otherwise they come from LoginBonusDao.
        if (( LoginBonusDao.ItemId == 0 ) && UserDao.LoginBonusItem.ContainsKey("name"))
        {
            type = UserDao.LoginBonusItem["bonus_type"].ToString();
            rank = UserDao.LoginBonusItem["bonus_rank"].ToString();
            name = UserDao.LoginBonusItem["name"].ToString();
            cheer = UserDao.LoginBonusItem["cheer"].ToString();
        }
        else
        {
            type = LoginBonusDao.Type.ToString();
            rank = LoginBonusDao.Rank.ToString();
            name = LoginBonusDao.Name;
            cheer = LoginBonusDao.Cheer;
        }

        UISprite sprite = transform.Find("PrizeImage").gameObject.GetComponent<UISprite>();
        // Example: type 2 and rank 3 select the sprite prize_2_3.
        sprite.spriteName = string.Format("prize_{0}_{1}", type, rank);

        UILabel cheerLabel = transform.Find("CheerLabel").gameObject.GetComponent<UILabel>();
        cheerLabel.text = cheer;

        UILabel prizeLabel = transform.Find("PrizeLabel").gameObject.GetComponent<UILabel>();
        prizeLabel.text = name;
    }

    public void OnClickReceive()
    {
        StartCoroutine(this.LoginBonusReceiveTask());
    }

    private IEnumerator LoginBonusReceiveTask()
    {
        // The popup closes only after the receive request coroutine has finished.
        yield return StartCoroutine(LoginBonusDao.Using("/api/receive_login_bonus_api.php"));
        CommonPopupManager.ClosePopup();
    }
}
