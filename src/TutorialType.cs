/// <summary>
/// チュートリアル種別。値はtutorial_idとしてサーバへ送られ、u_tutorialのtutorial_idと照合される
/// </summary>
public enum TutorialType {
	/// <summary>
	/// Members after FirstLaunchApp count up by one, so TitleSceneFirstTime is 2 and SelectPay is
	/// 24. Inserting or reordering members changes the ids sent.
	/// </summary>
	FirstLaunchApp = 1,
	TitleSceneFirstTime,
	TitleSceneSelectChara,
	TitleSceneRegistTitle,
	TitleSceneBanner,
	TitleSceneSpinOff,
	StoryDetailPopupFirstTime,
	StoryDetailPopupPlayLimitFirstTime,
	StoryDetailPopupPlayLimitReadAfter,
	PurchasePopupFirstTime,
	BookshelfSceneFirstTime,
	ReadingStory,
	DailyFreePopupFirstTime,
	DailyFreePopupFirstHeartChange,
	UnlimitedTicketFirstTime,
	UseUnlimitedTicketFirstTime,
	UnlimitedTicketListFirstTime,
	MyRoomFirstTime,
	MyRoomGachaFirstTime,
	MissionFirstTime,
	FooterVipButton,
	FooterTitleListButton,
	BirthdayRegistration,
	SelectPay,
}
