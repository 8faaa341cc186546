using Xunit;

namespace Game.Tests
{
	public class PlayTests
	{
		/// <summary>
		/// Top (master data) -> StoryScene (get_script_api: the prologue, play_mode novel; script download) -> name
		/// input -> PlaySceneNovelMode: the story's lines show in the novel dialog, its background and BGM are fetched.
		/// </summary>
		[Fact]
		public void NovelModeShowsTheStoryLines()
		{
			using var p = PlayerSession.Start("TopScene");
			p.Run("wait");
			p.Run("call DebugPanel.OnTapSceneButton StoryScene");
			p.Run("wait");
			p.Run("wait 300");
			p.Run("wait");
			Assert.Contains("NameInputPopup", p.Run("show"));
			p.Run("call NameInputPopup.OnPressSampleButton");
			Assert.Contains("called", p.Run("call NameInputPopup.OnPressOkButton"));
			p.Run("wait");
			p.Run("wait");
			Assert.Equal("PlaySceneNovelMode", p.Run("scene").Trim());
			string shown = p.Run("show");
			Assert.Contains("Leon「Good morning. Did ", shown);
			Assert.Contains("[GameServer] get_script_api ok", p.Log);
			Assert.Contains("[GameServer] story_start_api ok", p.Log);
			Assert.Contains("[GameServer] file /contents/t001/gstory/101/scripts/1011.bytes", p.Log);
		}
	}
}
