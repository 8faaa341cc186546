using ScriptEngine;

/// <summary>
/// This app's story config: the engine's, plus the values the story start/end APIs answer
/// (chapter ids, next chapter, popups to show after the story, secret and clear dialogs).
/// </summary>
public class PersonalConfig : Config
{
    public int MScenarioId { get { return GetInt("m_scenario_id"); } set { Set("m_scenario_id", value); } }
    public int GstoryId { get { return GetInt("gstory_id", GetInt(GSTORY_TYPE_PARAM)); } }
    public int ChapterId { get { return GetInt("chapter_id"); } }
    public int NextChapterId { get { return GetInt("next_chapter_id"); } }
    public string NextScriptId { get { return GetString("next_script_id"); } }
    public string NextGstoryTypeId { get { return GetString("next_gstory_id"); } }
    public string NextScenarioId { get { return GetString("next_scenario_id"); } }
    public int ClearDialogNumber { get { return GetInt("clear_dialog_number"); } }
    public int SecretDialogNumber { get { return GetInt("secret_dialog_number"); } }
    public int IsPopupDialogType { get { return GetInt("popup_dialog_type"); } set { Set("popup_dialog_type", value); } }
    public int RatingPopup { get { return GetInt("rating_popup_flag"); } }
    public int NextPopup { get { return GetInt("next_popup_flag"); } }
    public int GstoryPopup { get { return GetInt("gstory_popup_flag"); } }
    public int RecommendCount { get { return GetInt("recommend_count"); } }

    /// <summary>
    /// The story ends here unless the end API answered finish_flag 0.
    /// </summary>
    public bool IsGoingToFinish() {
        return GetInt("finish_flag", 1) != 0;
    }

    /// <summary>
    /// A user who has paid: charged points or hearts, or a running subscription.
    /// </summary>
    public static bool checkPaymentUser() {
        return UserDao.ChargePoint > 0 || UserDao.ChargeHeart > 0
            || (UserDao.EnableSubscription != null && UserDao.EnableSubscription.Count > 0);
    }
}
