/*
 * Holds one home layout banner row. The layout, title and gstory ids are required integers. The
 * end date, reward flag and scenario choice data are read only when their keys exist. When a key
 * is missing, the end date stays null, the reward flag stays 0 and the scenario choice object
 * stays null.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class MHomeLayoutBannerDto{
    private int homeLayoutId;
    private int titleId;
    private int gstoryId;
    private int rewardFlag;
    private string endDate;
    private ScenarioChoiceStoryDto scenarioChoiceDto;

    public MHomeLayoutBannerDto(IDictionary<string, object> data){
        // A missing key in these first three lines throws KeyNotFoundException before any optional
        // key is examined.
        homeLayoutId = Convert.ToInt32(data["hlid"]);
        titleId = Convert.ToInt32(data["tid"]);
        gstoryId = Convert.ToInt32(data["gsid"]);
        if(data.ContainsKey("end_date")){
            endDate = (string)data["end_date"];
        }
        
        if( data.ContainsKey("reward_flag")){
        	rewardFlag = Convert.ToInt32(data["reward_flag"]);
        }
        
        if(data.ContainsKey("scenario_choice_data")){
			// A value that is not an IDictionary becomes null through as and is still passed to
			// the ScenarioChoiceStoryDto constructor.
			IDictionary<string, object> scenarioDataDic = data["scenario_choice_data"] as IDictionary<string, object>;
			scenarioChoiceDto = new ScenarioChoiceStoryDto( scenarioDataDic );
		}
    }

    public int HomeLayoutId
    {
        get { return homeLayoutId; }
    }
    public int TitleId
    {
        get { return titleId; }
    }
    public int GstoryId
    {
        get { return gstoryId; }
    }
    public int RewardFlag
    {
        get { return rewardFlag; }
    }
    public string EndDate
    {
        get { return endDate; }
    }
    /// <summary>
    /// Null when the row had no scenario_choice_data key, so callers must check before use.
    /// </summary>
    public ScenarioChoiceStoryDto ScenarioChoiceDto{
		get{return scenarioChoiceDto;}
	}
}
