/*
 * Holds one character's entry in a vote ranking, read from a parsed response dictionary, and works
 * out whether the rank moved up, down or stayed the same.
 */
using System;
using System.Collections.Generic;

public class VoteCharaRankingDto {
    //順位を受け取るDto
    private int currentRank;
    private int previousRank;
    private int mVoteId;
    private int mVoteCharaId;
    private int mVoteGroupId;
    private int mVoteTitleId;
    private int summaryTotalCount;

	/// <summary>
	/// Each key is optional: when it is missing, the field keeps its default of 0, because the
	/// fallback is the field itself. A key that is present with a null value also gives 0, since
	/// Convert.ToInt32(null) returns 0.
	/// </summary>
	public VoteCharaRankingDto(IDictionary<string, object> data)
	{
        currentRank = data.ContainsKey("current_rank") ? Convert.ToInt32(data["current_rank"]) : currentRank;
        previousRank = data.ContainsKey("previous_rank") ? Convert.ToInt32(data["previous_rank"]) : previousRank;
        mVoteId = data.ContainsKey("m_vote_id") ? Convert.ToInt32(data["m_vote_id"]) : mVoteId;
        mVoteCharaId = data.ContainsKey("m_vote_chara_id") ? Convert.ToInt32(data["m_vote_chara_id"]) : mVoteCharaId;
        mVoteGroupId = data.ContainsKey("m_vote_group_id") ? Convert.ToInt32(data["m_vote_group_id"]) : mVoteGroupId;
        mVoteTitleId = data.ContainsKey("m_vote_title_id") ? Convert.ToInt32(data["m_vote_title_id"]) : mVoteTitleId;
        summaryTotalCount = data.ContainsKey("summary_total_count") ? Convert.ToInt32(data["summary_total_count"]) : summaryTotalCount;
    }

    /// <summary>
    /// 順位取得
    /// </summary>
    public int CurrentRank
    {
        get { return currentRank; }
    }

    /// <summary>
    /// 前回の順位取得
    /// </summary>
    public int PreviousRank
    {
        get { return previousRank; }
    }

    /// <summary>
    /// 投票イベントマスタID取得
    /// </summary>
    public int MVoteId
    {
        get { return mVoteId; }
    }

    /// <summary>
    /// 投票キャラクタのマスタID取得
    /// </summary>
    public int MVoteCharaId
    {
        get { return mVoteCharaId; }
    }

    /// <summary>
    /// 投票グループのマスタID取得
    /// </summary>
    public int MVoteGroupId
    {
        get { return mVoteGroupId; }
    }

    /// <summary>
    /// 称号ID取得
    /// </summary>
    public int MVoteTitleId
    {
        get { return mVoteTitleId; }
    }

    /// <summary>
    /// 総投票数取得
    /// </summary>
    public int SummaryTotalCount
    {
        get { return summaryTotalCount; }
    }

    /// <summary>
    /// ランキングの順位状態を取得
    /// </summary>
    public RANK_TYPE RankType
    {
        // A lower number is a better rank, so a smaller current rank counts as UP. For example,
        // current 3 and previous 5 gives UP, current 5 and previous 3 gives DOWN, and 4 and 4
        // gives KEEP.
        get
        {
            // A previous rank of 0 (missing from the data or sent as 0) always reports UP,
            // whatever the current rank is.
            if (previousRank == 0) { return RANK_TYPE.UP; }

            if (currentRank < previousRank)
            {
                return RANK_TYPE.UP;
            }

            if (currentRank > previousRank)
            {
                return RANK_TYPE.DOWN;
            }
            return RANK_TYPE.KEEP;
        }
    }

    /// <summary>
    /// 順位の変動種別
    /// </summary>
    public enum RANK_TYPE
    {
        UP,
        DOWN,
        KEEP
    }

}
