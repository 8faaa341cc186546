using Xunit;

namespace Game.Tests
{
	public class PlayerHostTests
	{
		[Fact]
		public void TopSceneStartsAndAnswersShowAndScene()
		{
			using var p = PlayerSession.Start("TopScene");
			Assert.Contains("started TopScene", p.StartOutput);
			Assert.Equal("TopScene", p.Run("scene").Trim());
			string shown = p.Run("show");
			Assert.Contains("UIRoot", shown);
			Assert.Contains("Controller", shown);
		}
	}
}
