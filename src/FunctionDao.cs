/*
 * Keeps the server's on/off switches for app features and answers whether each feature is enabled.
 * Large items and small items sit in two lists on one lazily created shared instance.
 * SetFunctionLData and SetFunctionSData merge newly received rows into these lists, and each
 * isEnable method looks up a fixed ID. A feature whose row has not been received reads as
 * disabled.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

public class FunctionDao
{

    #region 有効化設定する項目
    public const int FUNCTION_L_ALBUM                        = 1;     // アルバムの有効化
    public const int FUNCTION_L_SKIN                         = 2;     // スキンの有効化
    public const int FUNCTION_L_GIFT                         = 3;     // プレゼントBOXの有効化
    public const int FUNCTION_L_REVIEW                       = 4;     // レビューの有効化
    public const int FUNCTION_L_COUPON                       = 5;     // クーポンの有効化
    public const int FUNCTION_L_TITLE_GENRE                  = 6;     // タイトルジャンルの有効化
    public const int FUNCTION_L_TAMA                         = 7;     // 全部のメニューに表示するたま子がいる機能の全体制御
    public const int FUNCTION_L_REWARD                       = 8;     // 動画再生すると報酬もらえる機能-全体-

    /// <summary>
    /// Small-item IDs reuse the numbers 1 to 3 but are looked up only in the small-item list, so
    /// they never collide with the large-item IDs above.
    /// </summary>
    public const int FUNCTION_L_REWARD_S_STORY               = 1;     // 動画再生すると報酬もらえる機能-リワードメニュー-
    public const int FUNCTION_L_REWARD_S_ROULETTE            = 2;     // 動画再生すると報酬もらえる機能-ルーレット-
    public const int FUNCTION_L_REWARD_S_CANDY               = 3;     // 動画再生すると報酬もらえる機能-たまきの反動-


    #endregion 有効化設定する項目


    public List<MFunctionLDto> functionLDtoList = new List<MFunctionLDto>();
    public List<MFunctionSDto> functionSDtoList = new List<MFunctionSDto>();

    static FunctionDao _Instance = null;

    public FunctionDao() { }
    /// <summary>
    /// Created on first call and then reused; the constructor is public, so an instance made with
    /// new would not share these lists.
    /// </summary>
    public static FunctionDao Singleton()
    {
        if (_Instance == null)
        {
            _Instance = new FunctionDao();
        }
        return _Instance;
    }

    /// <summary>
    /// Function大枠を追加
    /// </summary>
    /// <param name="dataList"></param>
    public void SetFunctionLData(IList dataList)
    {
		if (functionLDtoList == null) {
			functionLDtoList = new List<MFunctionLDto> ();
		}

        List<MFunctionLDto> refreshData_List = new List<MFunctionLDto>();
        List<MFunctionLDto> newData_List = new List<MFunctionLDto>();
        foreach (IDictionary<string, object> data in dataList)
        {
            refreshData_List.Add(new MFunctionLDto(data));
        }
        // Existing rows whose ID appears in the new data are dropped and all new rows are
        // appended, e.g. stored IDs 1, 2, 3 merged with incoming 2, 5 give 1, 3, 2, 5.
        foreach (MFunctionLDto dto in functionLDtoList)
        {
			bool delDto = false;
            foreach (MFunctionLDto refreshDto in refreshData_List)
            {
                if (dto.FunctionLId == refreshDto.FunctionLId)
                {
					delDto = true;
                    break;
                }
            }

			if (!delDto) {
				newData_List.Add (dto);
			}
        }

		// New rows are appended even if the same ID occurs twice in one batch; lookups then use
		// the first.
		foreach (MFunctionLDto refreshDto in refreshData_List) {
			newData_List.Add (refreshDto);
		}
        functionLDtoList = newData_List;
    }
    /// <summary>
    /// Function中部を設定
    /// </summary>
    /// <param name="dataList"></param>
    public void SetFunctionSData(IList dataList)
    {
        if (functionSDtoList == null)
        {
            functionSDtoList = new List<MFunctionSDto>();
        }

        List<MFunctionSDto> refreshData_List = new List<MFunctionSDto>();
        List<MFunctionSDto> newData_List = new List<MFunctionSDto>();
        foreach (IDictionary<string, object> data in dataList)
        {
            refreshData_List.Add(new MFunctionSDto(data));
        }
        foreach (MFunctionSDto dto in functionSDtoList)
        {
			bool delDto = false;
            foreach (MFunctionSDto refreshDto in refreshData_List)
            {
                // Matching is by FunctionLId, so an incoming small row removes every stored small
                // row of the same large group, even those with other FunctionSIds; e.g. stored S1
                // and S2 under group 8 plus incoming S1 under group 8 leave only the new S1.
                if (dto.FunctionLId == refreshDto.FunctionLId)
                {
					delDto = true;
                    break;
                }
            }

			if (!delDto) {
				newData_List.Add (dto);
			}
        }
			
        foreach (MFunctionSDto refreshDto in refreshData_List) {
			newData_List.Add (refreshDto);
		}
		functionSDtoList = newData_List;
    }

    /// <summary>
    /// Functionでの大項目を取得
    /// </summary>
    /// <param name="functionLId"></param>
    /// <returns></returns>
    public bool GetFunctionLDto(int functionLId)
    {
        // Returns the flag of the first matching row; an ID with no row gives false.
        foreach (MFunctionLDto dto in functionLDtoList)
        {
            if (dto.FunctionLId == functionLId)
            {
                return dto.EnableFlag;
            }
        }
        return false;
    }
    /// <summary>
    /// Functionでの中項目を取得
    /// </summary>
    /// <param name="functionSId"></param>
    /// <returns></returns>
    public bool GetFunctionSDto(int functionSId)
    {
        // Matches on FunctionSId alone, whatever large group the row belongs to.
        foreach (MFunctionSDto dto in functionSDtoList)
        {
            if (dto.FunctionSId == functionSId)
            {
                return dto.EnableFlag;
            }
        }
        return false;
    }

    /// <summary>
    /// アルバムの有効化確認
    /// </summary>
    public bool isEnableAlbum()
    {
        return GetFunctionLDto(FUNCTION_L_ALBUM);
    }

    /// <summary>
    /// スキンの有効化確認
    /// </summary>
    public bool isEnableSkin()
    {
        return GetFunctionLDto(FUNCTION_L_SKIN);
    }

    /// <summary>
    /// プレゼントボックスの有効化確認
    /// </summary>
    public bool isEnableGift()
    {
        return GetFunctionLDto(FUNCTION_L_GIFT);
    }

    /// <summary>
    /// レビューの有効化確認
    /// </summary>
    public bool isEnableReview()
    {
        return GetFunctionLDto(FUNCTION_L_REVIEW);
    }

    /// <summary>
    /// タイトルジャンルの有効化確認
    /// </summary>
    public bool isEnableTitleGenre()
    {
        return GetFunctionLDto(FUNCTION_L_TITLE_GENRE);
    }

    /// <summary>
    /// たま子さんの有効化確認
    /// </summary>
    public bool isEnableTama()
    {
        return GetFunctionLDto(FUNCTION_L_TAMA);
    }

    /// <summary>
    /// 報酬付与UIの大項目の有効化確認
    /// </summary>
    public bool isEnableReward()
    {
        return GetFunctionLDto(FUNCTION_L_REWARD);
    }

    /// <summary>
    /// クーポン有効化確認
    /// </summary>
    public bool isEnableCoupon()
    {
        return GetFunctionLDto(FUNCTION_L_COUPON);
    }

    /// <summary>
    /// リワードメニューの有効化確認
    /// </summary>
    public bool isEnableRewardStory()
    {
        // Only the small-item flag is read; whether FUNCTION_L_REWARD is on is a separate check
        // through isEnableReward.
        return GetFunctionSDto(FUNCTION_L_REWARD_S_STORY);
    }

    /// <summary>
    /// ルーレットの有効化確認
    /// </summary>
    public bool isEnableRewardRoulette()
    {
        return GetFunctionSDto(FUNCTION_L_REWARD_S_ROULETTE);
    }

    /// <summary>
    /// たまきの飴玉の有効化確認
    /// </summary>
    public bool isEnableRewardCandy()
    {
        return GetFunctionSDto(FUNCTION_L_REWARD_S_CANDY);
    }


}
