/*
 * Saves a story's identifiers as strings in permanent data under RESUME_ keys, so that story can
 * be picked up again later.
 */
using System.Collections.Generic;
using SolteDor;

public static class ShortCutStoryHelper
{
	public static void SetStory(Dictionary<string, object> dic)
	{
		// Each key must be in the dictionary, or the indexer throws before the later keys are
		// written.
		VCPermanentData.SetData("RESUME_SCENARIO_ID", dic["m_scenario_id"].ToString());
		VCPermanentData.SetData("RESUME_STORY_ID", dic["gstory_id"].ToString());
		VCPermanentData.SetData("RESUME_TITLE_ID", dic["title_id"].ToString());
		VCPermanentData.SetData("RESUME_TYPE_ID", dic["story_type_id"].ToString());
		VCPermanentData.SetData("RESUME_CHAPTER_TYPE_ID", dic["chapter_story_type_id"].ToString());
	}

	public static void RemoveStory()
	{
	}
}
