/// <summary>
/// マイルーム入室時ポップアップ区分（MyRoomDao.EntrancePopupStatus の値）
/// </summary>
public enum MyRoomEntranceType
{
    BEGINNING = 0,                                          // 表示なし
    TRIAL = MyRoomDao.MYROOM_POPUP_TRIAL_END,               // お試し終了報告
    RESET = MyRoomDao.MYROOM_POPUP_DATA_ERASE,              // データ消去報告
    RE_ENROLLMENT = MyRoomDao.MYROOM_POPUP_RE_ENROLLMENT,   // 購入終了報告
    TRIAL_FIRST = MyRoomDao.MYROOM_POPUP_TRIAL_FIRST,       // 初回入室
}
