/*
 * Keeps a static, process-wide cache of vote ranking data: the event status, the character, group
 * and title master tables, the total ranking and the per-group rankings. The Using coroutine
 * fetches and parses everything once, and later calls do nothing until Reset clears the flag. The
 * collection properties create empty collections on demand, so they never return null. The Get
 * lookups read the fields directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteRankingMasterDao
{
    /// <summary>
    /// 開催ステータス
    /// </summary>
    private static int activeStatus;

    /// <summary>
    /// 開催ステータス取得
    /// </summary>
    public static int ActiveStatus
    {
        get { return activeStatus; }
    }

    /// <summary>
    /// 投票ID
    /// </summary>
    private static int voteId;
    
    /// <summary>
    /// 投票ID取得
    /// </summary>
    public static int VoteId
    {
        get { return voteId; }
    }

    /// <summary>
    /// 前回のアップデート日時
    /// </summary>
    private static string latestUpdateDate;

    /// <summary>
    /// This is the raw string from the response and is never parsed as a date. It is null until a
    /// response contains the key.
    /// </summary>
    public static string LatestUpdateDate
    {
        get { return latestUpdateDate; }
    }

    /// <summary>
    /// 更新状況のフラグ
    /// </summary>
    public static bool isDone = false;

    //キャラDAO
    private static IDictionary<int, VoteRankingCharaDto> mVoteCharaDtoDic;

    /// <summary>
    /// キャラDao取得
    /// </summary>
    public static IDictionary<int, VoteRankingCharaDto> MVoteCharaDtoDic
    {
        get
        {
            // Lazily fills in any null collection with an empty one, so readers get an empty
            // result rather than null before the first successful fetch.
            init();
            return mVoteCharaDtoDic;
        }
    }

    //１票グループDAO
    private static IDictionary<int, VoteRankingGroupDto> mVoteGroupDtoDic;
    /// <summary>
    /// 1票グループDao取得
    /// </summary>
    public static IDictionary<int, VoteRankingGroupDto> MVoteGroupDtoDic
    {
        get
        {
            init();
            return mVoteGroupDtoDic;
        }
    }

    //称号DAO
    private static IDictionary<int, VoteRankingTitleDto> mVoteTitleDtoDic;
    /// <summary>
    /// 部Dao取得
    /// </summary>
    public static IDictionary<int, VoteRankingTitleDto> MVoteTitleDtoDic
    {
        get
        {
            init();
            return mVoteTitleDtoDic;
        }
    }

    // 総合ランキングリスト
    private static IList<VoteCharaRankingDto> totalRankingList;
    /// <summary>
    /// ランキングリスト取得
    /// </summary>
    public static IList<VoteCharaRankingDto> TotalRankingList
    {
        get
        {
            init();
            return totalRankingList;
        }
    }

    /// <summary>
    /// グループランキング
    /// </summary>
    private static IDictionary<int, IList<VoteCharaRankingDto>> groupRankingDic;
    /// <summary>
    /// グループランキング取得
    /// </summary>
    public static IDictionary<int, IList<VoteCharaRankingDto>> GroupRankingDic
    {
        get
        {
            init();
            return groupRankingDic;
        }
    }

    /// <summary>
    /// キャラのマスタ取得
    /// </summary>
    /// <param name="voteCharaId">キャラのマスタID</param>
    /// <returns></returns>
    public static VoteRankingCharaDto GetVoteCharaDto(int voteCharaId)
    {
        // This does not call init, so the dictionary must already exist, either from a collection
        // property or from a completed Using. An unknown ID returns null rather than throwing.
        if (mVoteCharaDtoDic.ContainsKey(voteCharaId))
        {
            return mVoteCharaDtoDic[voteCharaId];
        }

        return null;
    }

    /// <summary>
    /// 1票グループマスタ取得
    /// </summary>
    /// <param name="voteGroupId">1票グループのマスタID</param>
    /// <returns></returns>
    public static VoteRankingGroupDto GetVoteGroupDto(int voteGroupId)
    {
        if (mVoteGroupDtoDic.ContainsKey(voteGroupId))
        {
            return mVoteGroupDtoDic[voteGroupId];
        }

        return null;
    }

    /// <summary>
    /// 称号マスタ取得
    /// </summary>
    /// <param name="voteTitleId">称号ID</param>
    /// <returns></returns>
    public static VoteRankingTitleDto GetVoteTitleDto(int voteTitleId)
    {
        if (mVoteTitleDtoDic.ContainsKey(voteTitleId))
        {
            return mVoteTitleDtoDic[voteTitleId];
        }

        return null;
    }

    /// <summary>
    /// Only replaces collections that are null. It never clears or overwrites data that has already
    /// been loaded.
    /// </summary>
    private static void init()
    {
        if (mVoteCharaDtoDic == null)
        {
            mVoteCharaDtoDic = new Dictionary<int, VoteRankingCharaDto>();
        }
        if (mVoteGroupDtoDic == null)
        {
            mVoteGroupDtoDic = new Dictionary<int, VoteRankingGroupDto>();
        }
        if (mVoteTitleDtoDic == null)
        {
            mVoteTitleDtoDic = new Dictionary<int, VoteRankingTitleDto>();
        }
        if (totalRankingList == null)
        {
            totalRankingList = new List<VoteCharaRankingDto>();
        }
        if (groupRankingDic == null)
        {
            groupRankingDic = new Dictionary<int, IList<VoteCharaRankingDto>>();
        }
    }

    /// <summary>
    /// 投票ランキング取得処理
    /// </summary>
    /// <param name="sendDic">api取得用に送るパラメーター</param>
    /// <returns></returns>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // Once a fetch has completed, later calls return at once with the cached data, until Reset
        // is called.
        if (isDone) { yield break; }

        string responseData = string.Empty;
        // The callback copies the response body into the local variable, which is read after the
        // request enumerator finishes.
        IEnumerator process = CommonWebRequest.Api("/api/get_vote_ranking_api.php", sendDic, response => {
            responseData = response;
        }, true, null);
        // Steps the request by hand and yields null once per step, so each step waits one frame.
        // Whatever the inner enumerator yields is not passed on.
        while (process.MoveNext())
        {
            yield return null;
        }
        
        // An empty body keeps all cached data and leaves isDone false, so the next call tries the
        // request again.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        IDictionary<string, object> responseDataDic =
            SolteDor.MiniJson.Deserialize(responseData) as IDictionary<string, object>;
        // Each known key replaces only its own section. Keys that are missing from the response
        // leave that section as it was, and unknown keys are ignored.
        foreach (KeyValuePair<string, object> pair in responseDataDic)
        {
            if (pair.Key == "active_status" && pair.Value != null)
            {
                activeStatus = Convert.ToInt32(pair.Value);
            }
            else if (pair.Key == "m_vote_id")
            {
                // Unlike active_status, this has no null check. A null value becomes 0 through
                // Convert.ToInt32.
                voteId = Convert.ToInt32(pair.Value);
            }
            else if (pair.Key == "latest_update_date")
            {
                latestUpdateDate = (string)pair.Value;
            }
            else if (pair.Key == "m_vote_chara" && pair.Value != null)
            {
                // A new dictionary replaces the old one instead of merging into it. If the value
                // is not a JSON object, the table ends up empty.
                mVoteCharaDtoDic = new Dictionary<int, VoteRankingCharaDto>();
                IDictionary<string, object> dictionary = pair.Value as IDictionary<string, object>;

                if (dictionary != null)
                {
                    foreach (KeyValuePair<string, object> data in dictionary)
                    {
                        // JSON object keys are strings and are converted to integer IDs, so "12"
                        // becomes 12. Two keys that convert to the same number, such as "012" and
                        // "12", would make Add throw ArgumentException.
                        int key = Convert.ToInt32(data.Key);

                        IDictionary<string, object> rankList = data.Value as IDictionary<string, object>;

                        mVoteCharaDtoDic.Add(key, new VoteRankingCharaDto(rankList));
                    }
                }
            }
            else if (pair.Key == "m_vote_group" && pair.Value != null)
            {
                mVoteGroupDtoDic = new Dictionary<int, VoteRankingGroupDto>();
                IDictionary<string, object> dictionary = pair.Value as IDictionary<string, object>;

                if (dictionary != null)
                {
                    foreach (KeyValuePair<string, object> data in dictionary)
                    {
                        int key = Convert.ToInt32(data.Key);

                        IDictionary<string, object> rankList = data.Value as IDictionary<string, object>;

                        mVoteGroupDtoDic.Add(key, new VoteRankingGroupDto(rankList));
                    }
                }
            }
            else if (pair.Key == "m_vote_title" && pair.Value != null)
            {
                mVoteTitleDtoDic = new Dictionary<int, VoteRankingTitleDto>();
                IDictionary<string, object> dictionary = pair.Value as IDictionary<string, object>;

                if (dictionary != null)
                {
                    foreach (KeyValuePair<string, object> data in dictionary)
                    {
                        int key = Convert.ToInt32(data.Key);

                        IDictionary<string, object> rankList = data.Value as IDictionary<string, object>;

                        mVoteTitleDtoDic.Add(key, new VoteRankingTitleDto(rankList));
                    }
                }
            }
            else if (pair.Key == "total_ranking" && pair.Value != null)
            {
                totalRankingList = new List<VoteCharaRankingDto>();
                IList list = pair.Value as IList;

                totalRankingList = new List<VoteCharaRankingDto>(list.Count);

                // Each element is cast to a dictionary, and the list keeps the response's order,
                // so index 0 is the first entry the server sent.
                foreach (IDictionary<string, object> dictionary in list)
                {
                    totalRankingList.Add(new VoteCharaRankingDto(dictionary));
                }
            }
            else if (pair.Key == "group_ranking" && pair.Value != null)
            {
                groupRankingDic = new Dictionary<int, IList<VoteCharaRankingDto>>();
                IDictionary<string, object> dictionary = pair.Value as IDictionary<string, object>;

                if (dictionary != null)
                {
                    foreach (KeyValuePair<string, object> data in dictionary)
                    {
                        // The outer keys are group IDs. Each one maps to that group's ranking
                        // list, built in the order the server sent it.
                        int key = Convert.ToInt32(data.Key);
                        IList list = data.Value as IList;

                        List<VoteCharaRankingDto> groupList = new List<VoteCharaRankingDto>(list.Count);

                        foreach (IDictionary<string, object> rankData in list)
                        {
                            groupList.Add(new VoteCharaRankingDto(rankData));
                        }
                        groupRankingDic.Add(key, groupList);
                    }
                }
            }
        }

        // The flag is set only after the whole loop finishes. If a section throws partway through,
        // isDone stays false while the sections parsed before it have already been replaced.
        isDone = true;
        yield break;
    }

    /// <summary>
    /// 破棄処理
    /// </summary>
    public static void Reset()
    {
        // Only clears the flag. The cached data stays readable until the next successful Using
        // replaces it section by section.
        isDone = false;
    }
}
