/// <summary>
/// Stores, as session values, which story or scenario to continue and whether it is shown as comic
/// or chat.
/// </summary>
public class StoryHelper
{	
	public StoryHelper()
	{
	}
	/// <summary>
	/// Continue用SessionにIDを設定
	/// </summary>
	/// <param name="gstoryId">Gstory identifier.</param>
	/// <param name="scenarioId">Scenario identifier.</param>
	public static void SetContinueSession( int gstoryId, int scenarioId )
	{
		// A positive scenario ID wins; zero or below stores only the gstory ID.
		if( scenarioId > 0 )
		{
			SessionData.Set (SessionDataKey.STORY_SCENARIO_ID, scenarioId);

			// 小説のみ
			if (MasterDao.MNovelDao != null && MasterDao.MNovelDao.isNovel (gstoryId)) {
				// Set only when the novel master is loaded and lists this gstory.
				SessionData.Set (SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.novel);
			}
		}
		else
		{
			SessionData.Set (SessionDataKey.STORY_GSTORY_ID, gstoryId);
		}
	}

	/// <summary>
	/// 特殊ストーリーセッション設定
	/// </summary>
	/// <param name="storyType">Story type.</param>
	/// <param name="chapterStoryType">Chapter story type.</param>
	public static void SetSpecialStorySession( int storyType, int chapterStoryType  )
	{
		// Comic is tested first, so storyType 6 with chapterStoryType 1 sets only the comic flag;
		// no flag is cleared here.
		if( storyType == 6 || chapterStoryType == 2 )
		{
			SessionData.Set( SessionDataKey.COMIC_STORY_FLAG, true );
		}
		else
		if( storyType == 4 || chapterStoryType == 1 ) 
		{
			SessionData.Set (SessionDataKey.CHAT_STORY_FLAG, true);
		}
	}
}
