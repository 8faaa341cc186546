/*
 * Turns home-screen layout master rows, given as string-keyed dictionaries, into MHomeLayoutDto
 * objects and answers lookups on them. The constructor fills three stores: the ordered list, a
 * dictionary keyed by HomeLayoutId, and lists grouped by HomeLayoutType. The lookups by id, by
 * type and by common category scan the list in load order, while GetDtoLayoutType reads the
 * grouped dictionary. SetDtoList later appends only to the list, so the grouped and id-keyed
 * stores hold constructor data alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Dao(マスターデータ)
/// </summary>
public class MHomeLayoutDao
{
    /// <summary>
    /// Category value that GetDtoListCommonCategoryList treats as the common category.
    /// </summary>
    private const int HOME_LAYOUT_COMMON_TYPE = 1;

    /// <summary>
    /// Rows in load order; every linear lookup searches this list and SetDtoList extends it.
    /// </summary>
    private IList<MHomeLayoutDto> mDtoList = new List<MHomeLayoutDto>();

    /// <summary>
    /// Keyed by HomeLayoutId; when two rows share an id, the later row replaces the earlier one.
    /// </summary>
    private IDictionary<int, MHomeLayoutDto> mDtoDic = new Dictionary<int, MHomeLayoutDto>();

    /// <summary>
    /// Rows grouped by HomeLayoutType, in load order within each group; only the constructor fills
    /// it.
    /// </summary>
    private IDictionary<int, IList<MHomeLayoutDto>> mDtoTypeDic = new Dictionary<int, IList<MHomeLayoutDto>>();

    /// <summary>
    /// 指定したレイアウトリストデータを取得.
    /// </summary>
    /// <param name="layoutId">レイアウトID.</param>
    /// <returns></returns>
    public MHomeLayoutDto GetDtoListLayout(int layoutId)
    {
        // With duplicate ids the first row in load order wins; returns null when nothing matches.
        foreach (MHomeLayoutDto listDto in mDtoList)
        {
            if (listDto.HomeLayoutId == layoutId)
            {
                return listDto;
            }
        }

        return null;
    }

    /// <summary>
    /// 未登録のレイアウトデータを追加.
    /// </summary>
    public void SetDtoList(IList<MHomeLayoutDto> setDtoList)
    {
        // A null argument is ignored and adds nothing.
        if (setDtoList != null)
        {
            foreach (MHomeLayoutDto listDto in setDtoList)
            {
                // Each added row is visible to the next check, so duplicates inside setDtoList are
                // dropped too: ids 5, 5 with no 5 present adds only the first.
                if (GetDtoListLayout(listDto.HomeLayoutId) == null)
                {
                    mDtoList.Add(listDto);
                }
            }
        }
    }

    /// <summary>
    /// 指定したレイアウトタイプのレイアウトリストデータを取得.
    /// </summary>
    /// <param name="layoutType">タイプID.</param>
    /// <returns></returns>
    public MHomeLayoutDto GetDtoListLayoutType(int layoutType)
    {
        // Returns only the first row of this type; GetDtoLayoutType returns all of them, but only
        // from constructor data.
        foreach (MHomeLayoutDto listDto in mDtoList)
        {
            if (listDto.HomeLayoutType == layoutType)
            {
                return listDto;
            }
        }

        return null;
    }

	/// <summary>
	/// 共通カテゴリーのレイアウトリストデータを取得.
	/// </summary>
	/// <returns></returns>
	public IList<MHomeLayoutDto> GetDtoListCommonCategoryList()
	{
		// Builds a new list on every call, so callers may change it freely; it is empty when no
		// row has category 1.
		IList<MHomeLayoutDto> setList = new List<MHomeLayoutDto>();
		foreach(MHomeLayoutDto listDto in mDtoList){
			if(listDto.Category == HOME_LAYOUT_COMMON_TYPE){
				setList.Add(listDto);
			}
		}
		
		return setList;
	}

    /// <summary>
    /// レイアウトリストデータを取得.
    /// </summary>
    /// <returns></returns>
    public IList<MHomeLayoutDto> GetDtoList()
    {
        // Returns the internal list itself, so a caller's changes alter what every later lookup
        // sees.
        return mDtoList;
    }

    /// <summary>
    /// 指定したレイアウトタイプのレイアウトリストデータを取得.
    /// </summary>
    public IList<MHomeLayoutDto> GetDtoLayoutType(int layoutType)
    {
        // Returns null, not an empty list, for a type that never appeared.
        return mDtoTypeDic.ContainsKey(layoutType) ? mDtoTypeDic[layoutType] : null;
    }

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public MHomeLayoutDao(IList dataList)
    {
        // The field initializers leave all three stores empty, so lookups return null or empty
        // instead of throwing.
        if (dataList == null || 0 == dataList.Count)
        {
            return;
        }

        mDtoList = new List<MHomeLayoutDto>(dataList.Count);
        mDtoDic = new Dictionary<int, MHomeLayoutDto>();

        // Each element must be an IDictionary<string, object>; any other element type makes the
        // foreach cast throw.
        foreach (IDictionary<string, System.Object> data in dataList)
        {
            mDtoList.Add(new MHomeLayoutDto(data));
            MHomeLayoutDto dto = new MHomeLayoutDto(data);
            mDtoDic[dto.HomeLayoutId] = dto;
            // Creates the group list the first time a type is seen.
            if (!mDtoTypeDic.ContainsKey(dto.HomeLayoutType))
            {
                mDtoTypeDic.Add(dto.HomeLayoutType, new List<MHomeLayoutDto>());
            }
            mDtoTypeDic[dto.HomeLayoutType].Add(dto);
        }
    }
}

/// <summary>
/// Dao(マスターデータ) ホーム画面表示物用
/// </summary>
public class MHomeLayoutDto
{
    private int homeLayoutId; // ホーム画面レイアウトテーブルのID
    private int homeLayoutType; // ホーム画面表示物の種類
    private string name; // 名称管理用
    private int category; // カテゴリー
    private string displayLabel; // 表示ラベル
    private int sortNumber; // 表示順
    private string imagePath; // 背景画像ファイル名
    private string iconImagePath; // アイコン画像ファイル名
    private int popupId; // ポップアップマスタのID
    private string bannerImagePath; // バナー画像ファイル名

    public int HomeLayoutId { get { return homeLayoutId; } }

    public int HomeLayoutType { get { return homeLayoutType; } }

    public string Name { get { return name; } }

    public int Category { get { return category; } }

    public string DisplayLabel { get { return displayLabel; } }

    public int SortNumber { get { return sortNumber; } }

    /// <summary>
    /// An empty file name gives an empty string instead of a bare domain; otherwise the domain is
    /// joined with the name returned by SetCacheType.
    /// </summary>
    public string ImagePath { get { return string.Empty == imagePath ? string.Empty : MasterDao.SRC_DOMAIN + MasterDao.SetCacheType(MasterDao.KEY.m_home_layout, MasterDao.SUB_KEY.background_image_file_name, imagePath); } }

    public string IconImagePath { get { return string.Empty == iconImagePath ? string.Empty : MasterDao.SRC_DOMAIN + MasterDao.SetCacheType(MasterDao.KEY.m_home_layout, MasterDao.SUB_KEY.icon_image_file_name, iconImagePath); } }

    public int PopupId { get { return popupId; } }

    /// <summary>
    /// Null or empty, as when the row had no bnimg, gives an empty string; otherwise domain +
    /// banner source path (ids 0, 0) + cache-typed name, all under the announce-banner key.
    /// </summary>
    public string BannerImagePath { get { return string.IsNullOrEmpty(bannerImagePath) ? string.Empty : (MasterDao.SRC_DOMAIN + MasterDao.GetSrcFilePath(MasterDao.KEY.m_home_announce_banner, MasterDao.SUB_KEY.image_file_name, 0, 0) + MasterDao.SetCacheType(MasterDao.KEY.m_home_announce_banner, MasterDao.SUB_KEY.image_file_name, bannerImagePath)); } }

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public MHomeLayoutDto(IDictionary<string, System.Object> data)
    {
        // A missing key throws KeyNotFoundException; Convert.ToInt32 accepts any numeric type or
        // numeric string, and the direct string casts throw on non-string values.
        homeLayoutId = Convert.ToInt32(data["hlid"]);
        homeLayoutType = Convert.ToInt32(data["type"]);
        name = (string)data["name"];
        category = Convert.ToInt32(data["category"]);
        displayLabel = (string)data["label"];
        sortNumber = Convert.ToInt32(data["sort"]);
        imagePath = (string)data["img"];
        iconImagePath = (string)data["icon"];
        popupId = Convert.ToInt32(data["mpid"]);

        if (data.ContainsKey("bnimg")) // BIパッチ適用前は存在しない
        {
            // When the key is absent, bannerImagePath stays null, and BannerImagePath treats that
            // as empty.
            bannerImagePath = (string)data["bnimg"];
        }
    }
}
