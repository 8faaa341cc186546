/*
 * Wraps the list of characters taking part in a vote event, built from the office response's
 * "vote_info_list" array. It answers queries for all characters or for those in one group. Each
 * lookup scans the stored list and returns a new list, leaving the stored one untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// VoteInfoListDaoオブジェクトのJSONレスポンスのDAO
/// </summary>
public class VoteInfoListDao
{
    IList<VoteInfoListDto> mVoteCharaList = new List<VoteInfoListDto>();
    
	/// <summary>
    /// constructor
    /// </summary>
	public VoteInfoListDao(IList dataList)
    {
        mVoteCharaList = new List<VoteInfoListDto>(dataList.Count);
        foreach (Dictionary<string, object> data in dataList)
        {
            mVoteCharaList.Add(new VoteInfoListDto(data));
        }
    }

    /// <summary>
    /// 参加している役者一覧を取得
	/// 総選挙♯61「総選挙機能（ログイン時処理）」と別
    /// </summary>
    public IList<VoteInfoListDto> GetCharaDtoList()
    {
        return mVoteCharaList;
    }

    /// <summary>
    /// 参加している役者一覧を取得
    /// 引数のグループに所属している役者を取得する
    /// グループ指定がなければ、全キャラ取得する。
    /// </summary>
    public IList<VoteInfoListDto> GetCharaGroupDtoList(int groupid = 0)
    {
        IList<VoteInfoListDto> mVoteCharaGroupList = new List<VoteInfoListDto>();
        foreach (var charInfo in mVoteCharaList)
        {
            // グループIDが指定されている場合
            if (groupid != 0)
            {
                var loopFlag = false;

                foreach (var votegroup in charInfo.VoteGroupIdList)
                {
                    var result = Convert.ToInt32(votegroup);

                    // After a match, the next ID in the same character's list is skipped. For
                    // group 5, the IDs [5, 5] add the character once, and [2, 5] add it once at
                    // the second entry.
                    if (loopFlag)
                    {
                        loopFlag = false;
                        continue;
                    }

					if (result == groupid)
					{
						loopFlag = true;
						mVoteCharaGroupList.Add(charInfo);
					}
                }
            }
            else
            {
                // With the default 0, every character is copied in stored order.
                mVoteCharaGroupList.Add(charInfo);
            }
        }
        return mVoteCharaGroupList;
    }
    
}
