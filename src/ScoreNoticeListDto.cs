/*
 * Reads a character id, story id and score from a dictionary with Convert.ToInt32; a null
 * dictionary leaves all three at 0.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// スコア通知情報
/// </summary>
public class ScoreNoticeListDto  {
    private int charaId;
    private int gstoryId;
    private int score;
    
    public ScoreNoticeListDto(IDictionary<string, object> data){
        if( data != null ){
            charaId = System.Convert.ToInt32( data ["m_chara_id"]);
            gstoryId = System.Convert.ToInt32( data ["m_gstory_id"]);
            // A present key with a null value also yields 0.
            score = System.Convert.ToInt32( data ["score"]);
        }
    }
    
    public int CharaId{ get { return charaId; } }
    public int GstoryId{ get { return gstoryId; }  }
    public int Score{ get { return score; }  }
}
