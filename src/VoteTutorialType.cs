/// <summary>
/// 総選挙チュートリアル種別。値はtutorial_typeとしてサーバへ送られる
/// </summary>
public enum VoteTutorialType {
	VoteFirstTime = 1,
	VoteHomeFirstTime,
}
