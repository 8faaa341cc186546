/*
 * Holds vote event display data built from a response dictionary, or a default placeholder when
 * the dictionary is null. Both image names are resolved to URLs through MasterDao.SetPathUrl using
 * the vote id.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// ホーム画面の総選挙情報画像、半額画像表示判別
/// </summary>
public class MVoteEventDto  {
    private int activeStatusId;
    private int mVoteId;
    private string voteName;
    private int feverOdds;
    private string feverImgUrl;
    private string imgUrl;
    private int homeButtonFlag;

    public MVoteEventDto(IDictionary<string, object> data){
        if( data != null ){
            activeStatusId = System.Convert.ToInt32( data ["active_status"]);
            mVoteId = System.Convert.ToInt32( data ["m_vote_id"]);
            voteName = (string)data ["vote_name"];
            imgUrl = (string)data ["image_file_name"];
            homeButtonFlag = data.ContainsKey ("home_button_flag") ? System.Convert.ToInt32 (data ["home_button_flag"]) : homeButtonFlag;
            // If fever_info is null or not a dictionary, feverOdds stays 0 and feverImgUrl stays
            // null, whereas the null-data branch sets it to an empty string.
            var feverInfo = data ["fever_info"] as Dictionary<string, object>;
            if(feverInfo != null){
                feverOdds = System.Convert.ToInt32( feverInfo ["fever_odds"]);
                feverImgUrl = (string)feverInfo ["fever_image_file_name"];
            }
        }
        else{
            // A null dictionary yields a placeholder with zero ids, empty image names and the name
            // from Message.VoteHomeSceneName.
            activeStatusId = 0;
            mVoteId = 0;
            feverOdds = 0;
            voteName = Message.VoteHomeSceneName;
            feverImgUrl = string.Empty;
            imgUrl = string.Empty;
            homeButtonFlag = 0;
        }
    }

    public int ActiveStatusId{ get { return activeStatusId; } }
    public int MVoteId{ get { return mVoteId; } }
    public string VoteName{ get { return voteName; } }
    public int FeverOdds{ get { return feverOdds; } }
    /// <summary>
    /// mVoteId is passed as the last SetPathUrl argument for both the fever image and the main
    /// image.
    /// </summary>
    public string FeverImgUrl{ get { return MasterDao.SetPathUrl( feverImgUrl, MasterDao.KEY.m_vote_fever, MasterDao.SUB_KEY.image_file_name, 0, 0, mVoteId); } }
    public string ImgUrl{ get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_vote, MasterDao.SUB_KEY.image_file_name, 0, 0, mVoteId); } }
    public int HomeButtonFlag{ get { return homeButtonFlag; } }
}
