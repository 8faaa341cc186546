/*
 * Reads an event's active status and vote ID from a parsed response dictionary; both keys are
 * required, and with a standard Dictionary a missing key throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

public class VoteEventDto {
    //イベント開催かどうか確認Dto
    private int activeStatus;
    private int mVoteId;
	public VoteEventDto(IDictionary<string, object> data)
	{
        //イベント開催のステータス取得
        activeStatus = Convert.ToInt32(data["active_status"]);
        mVoteId = Convert.ToInt32(data["m_vote_id"]);
	}

    /// <summary>
    /// イベント開催状況
    /// </summary>
    public int ActiveStatus
    {
        get { return activeStatus; }
    }

    public int MVoteId
    {
        get { return mVoteId; }
    }

}
