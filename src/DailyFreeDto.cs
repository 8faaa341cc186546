/*
 * Builds the daily free data from a response dictionary: an optional header (NewDailyFreeInfoDto)
 * and an optional list of DailyFreeListDto entries, each built from one array element. Either part
 * stays null when its key holds null.
 */
using System.Collections;
using System.Collections.Generic;
public class DailyFreeDto
{
    // <summary>
    // コンストラクタ
    // </summary>
    public DailyFreeDto(IDictionary<string, object> data)
    {
        if (data ["new_daily_free_info"] != null) {
            newDailyFreeInfo = new NewDailyFreeInfoDto (data ["new_daily_free_info"] as Dictionary<string, object>);
        }

        // dailyFreeList is only created when the key is non-null, so a null value leaves the
        // property null rather than an empty list.
        if (data ["daily_free_list"] != null) {
            dailyFreeList = new List<DailyFreeListDto> ();
            IList dailyFree = data ["daily_free_list"] as IList;
            foreach (IDictionary<string, object> info in dailyFree) {
                dailyFreeList.Add (new DailyFreeListDto (info));
            }
        }
    }

    //新着デイリーフリー情報
    public NewDailyFreeInfoDto newDailyFreeInfo { get; private set; }

    //デイリーフリー対象フェスステータス一覧
    public IList<DailyFreeListDto> dailyFreeList { get; private set; }
}

public class NewDailyFreeInfoDto
{
    private int dailyFreeId;
    private bool isConfirmFlag;

    public NewDailyFreeInfoDto(IDictionary<string, object> data){
        dailyFreeId = System.Convert.ToInt32 (data ["m_daily_free_id"]);
        // The (bool) cast unboxes the value, so the JSON field must be a boolean; a number such as
        // 0 or 1 throws InvalidCastException.
        isConfirmFlag = (bool)data ["is_confirm_flag"];
    }

    public int DailyFreeId{ get { return dailyFreeId;} }
    public bool IsConfirmFlag{get { return isConfirmFlag;} }
}

public class DailyFreeListDto
{
    private int dailyFreeId;
    private string imgUrl;
    private string name;
    private bool isFirstFlag;
    private bool isCharaUpdateFlag;

    public DailyFreeListDto(IDictionary<string, object> data){
        dailyFreeId = System.Convert.ToInt32 (data ["m_daily_free_id"]);
        name = (string)data ["name"];
        imgUrl = (string)data ["image_file_name"];
        isFirstFlag = (bool)data ["is_first_flag"];
        isCharaUpdateFlag = (bool)data ["is_chara_update_flag"];
    }

    public int DailyFreeId{ get { return dailyFreeId;} }
    /// <summary>
    /// Each read resolves the stored file name through MasterDao.SetPathUrl under the m_daily_free
    /// key and image_file_name sub-key.
    /// </summary>
    public string ImgUrl{ get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_daily_free, MasterDao.SUB_KEY.image_file_name, 0, 0, 0);} }
    public string Name{ get { return name;} }
    public bool IsFirstFlag{get { return isFirstFlag;} }
    public bool IsCharaUpdateFlag{get { return isCharaUpdateFlag;} }
}
