/*
 * Loads the My Room closet in one API call and keeps it in static fields shared by every caller.
 * The reply carries a released count and a total count for each of four categories (dress, comment
 * pack, background image and BGM), plus one item list per category built from ClosetItemDto. Using
 * returns at once once isDone is set, so a refetch needs Reset first. The list properties return
 * empty lists instead of null before any load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using UnityEngine;

public class MyRoomClosetDao
{
    #region Static Methods

    /// <summary>
    /// Public and writable, so other code can clear or set the repeat guard directly as well as
    /// through Reset.
    /// </summary>
    public static bool isDone = false;

    #endregion

    #region Static Fields
    /// <summary>
    /// Paired counts per category: released items and all items. Each pair comes from two separate
    /// reply keys and can update independently.
    /// </summary>
    private static Int32 dressReleaseCount;
    private static Int32 dressAllCount;
    private static Int32 commentPackReleaseCount;
    private static Int32 commentPackAllCount;
    private static Int32 bgImageReleaseCount;
    private static Int32 bgImageAllCount;
    private static Int32 bgmReleaseCount;
    private static Int32 bgmAllCount;
    /// <summary>
    /// Null until init or Using assigns them. Using replaces a list with a new instance, so a
    /// reference obtained earlier keeps pointing at the old items.
    /// </summary>
    private static IList<ClosetItemDto> dressList;
    private static IList<ClosetItemDto> commentPackList;
    private static IList<ClosetItemDto> bgImageList;
    private static IList<ClosetItemDto> bgmList;

    #endregion

    #region Constructors

    public MyRoomClosetDao()
    {
    }

    #endregion

    #region Static Properties
    public static Int32 DressReleaseCount
    {
        get
        {
            return dressReleaseCount;
        }
    }

    public static Int32 DressAllCount
    {
        get
        {
            return dressAllCount;
        }
    }

    public static Int32 CommentPackReleaseCount
    {
        get
        {
            return commentPackReleaseCount;
        }
    }

    public static Int32 CommentPackAllCount
    {
        get
        {
            return commentPackAllCount;
        }
    }

    public static Int32 BgImageReleaseCount
    {
        get
        {
            return bgImageReleaseCount;
        }
    }

    public static Int32 BgImageAllCount
    {
        get
        {
            return bgImageAllCount;
        }
    }

    public static Int32 BgmReleaseCount
    {
        get
        {
            return bgmReleaseCount;
        }
    }

    public static Int32 BgmAllCount
    {
        get
        {
            return bgmAllCount;
        }
    }

    /// <summary>
    /// Calls init first, so the result is never null. Unlike the character list, reading before
    /// Using logs nothing.
    /// </summary>
    public static IList<ClosetItemDto> DressList
    {
        get
        {
            init();
            return dressList;
        }
    }

    public static IList<ClosetItemDto> CommentPackList
    {
        get
        {
            init();
            return commentPackList;
        }
    }

    public static IList<ClosetItemDto> BgImageList
    {
        get
        {
            init();
            return bgImageList;
        }
    }
    
    public static IList<ClosetItemDto> BgmList
    {
        get
        {
            init();
            return bgmList;
        }
    }
    #endregion

    #region Static Methods

    /// <summary>
    /// Creates an empty list for each category still null. Lists already loaded are left untouched.
    /// </summary>
    private static void init()
    {
        if (dressList == null)
        {
            dressList = new List<ClosetItemDto>();
        }
        
        if (commentPackList == null)
        {
            commentPackList = new List<ClosetItemDto>();
        }
        
        if (bgImageList == null)
        {
            bgImageList = new List<ClosetItemDto>();
        }
        
        if (bgmList == null)
        {
            bgmList = new List<ClosetItemDto>();
        }
    }

    //API
    public static IEnumerator Using(Dictionary<string, object> sendDic = null)
    {
        //取得済みの場合は返す
        if (MyRoomClosetDao.isDone)
        {
            yield break;
        }
        
        string responseData = string.Empty;
        // The caller's payload, possibly null, is sent as is, and the lambda captures the reply
        // text.
        IEnumerator process = CommonWebRequest.Api ("/api/myroom_closet_api.php", sendDic, (response) =>
        {
            responseData = response;
        }, true);
        
        // Steps the request once per frame, discarding whatever the inner enumerator yields.
        while (process.MoveNext()) {
            yield return null;
        }
        
        //カラの場合は終わり
        if (string.IsNullOrEmpty(responseData))
        {
            // An empty reply leaves isDone false and every count and list unchanged, so the next
            // Using retries.
            yield break;
        }
        
        //デシリアライズ
        Dictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;;

        //Apiデータからマスタを生成
        try
        {
            // If the reply is not a JSON object the cast yields null. Nothing is read, but isDone
            // is still set below.
            if (responseDataDic != null)
            {
                //差分データがない場合に略式データが入ってくるのでそれ以外の場合のみ読み込む
                if(responseDataDic.ContainsKey("dress_release_count") && responseDataDic["dress_release_count"] != null)
                {
                    // Each count changes only when its key is present and non-null. Example: a
                    // reply with "dress_release_count":3 but no "dress_all_count" gives
                    // DressReleaseCount 3 while DressAllCount keeps its earlier value.
                    dressReleaseCount = Convert.ToInt32(responseDataDic["dress_release_count"]);
                }
                
                //差分データがない場合に略式データが入ってくるのでそれ以外の場合のみ読み込む
                if(responseDataDic.ContainsKey("dress_all_count") && responseDataDic["dress_all_count"] != null)
                {
                    dressAllCount = Convert.ToInt32(responseDataDic["dress_all_count"]);
                }
                
                //差分データがない場合に略式データが入ってくるのでそれ以外の場合のみ読み込む
                if(responseDataDic.ContainsKey("comment_pack_release_count") && responseDataDic["comment_pack_release_count"] != null)
                {
                    commentPackReleaseCount = Convert.ToInt32(responseDataDic["comment_pack_release_count"]);
                }
                
                //差分データがない場合に略式データが入ってくるのでそれ以外の場合のみ読み込む
                if(responseDataDic.ContainsKey("comment_pack_all_count") && responseDataDic["comment_pack_all_count"] != null)
                {
                    commentPackAllCount = Convert.ToInt32(responseDataDic["comment_pack_all_count"]);
                }
                
                //差分データがない場合に略式データが入ってくるのでそれ以外の場合のみ読み込む
                if(responseDataDic.ContainsKey("bg_image_release_count") && responseDataDic["bg_image_release_count"] != null)
                {
                    bgImageReleaseCount = Convert.ToInt32(responseDataDic["bg_image_release_count"]);
                }
                
                //差分データがない場合に略式データが入ってくるのでそれ以外の場合のみ読み込む
                if(responseDataDic.ContainsKey("bg_image_all_count") && responseDataDic["bg_image_all_count"] != null)
                {
                    bgImageAllCount = Convert.ToInt32(responseDataDic["bg_image_all_count"]);
                }
                
                //差分データがない場合に略式データが入ってくるのでそれ以外の場合のみ読み込む
                if(responseDataDic.ContainsKey("bgm_release_count") && responseDataDic["bgm_release_count"] != null)
                {
                    bgmReleaseCount = Convert.ToInt32(responseDataDic["bgm_release_count"]);
                }
                
                //差分データがない場合に略式データが入ってくるのでそれ以外の場合のみ読み込む
                if(responseDataDic.ContainsKey("bgm_all_count") && responseDataDic["bgm_all_count"] != null)
                {
                    bgmAllCount = Convert.ToInt32(responseDataDic["bgm_all_count"]);
                }

                if(responseDataDic.ContainsKey("dress_list") && responseDataDic["dress_list"] != null)
                {
                    IList dressListApi = responseDataDic["dress_list"] as IList;
                    if (dressListApi != null)
                    {
                        // The list is replaced as a whole, with capacity preset to the reply's
                        // length. An empty array gives an empty list, while a missing key keeps
                        // the old one.
                        dressList = new List<ClosetItemDto>(dressListApi.Count);

                        // Elements must be Dictionary objects; any other type throws
                        // InvalidCastException, which is not caught below.
                        foreach (Dictionary<string, object> data in dressListApi)
                        {
                            dressList.Add(new ClosetItemDto(data));
                        }
                    }
                }
                
                // Categories are read in order: dress, comment pack, background image, BGM. If an
                // item throws KeyNotFoundException in the comment pack list, the dress list is
                // already replaced. The comment pack list then holds only the items added before
                // the failure, and the background and BGM lists keep their old contents.
                if(responseDataDic.ContainsKey("comment_pack_list") && responseDataDic["comment_pack_list"] != null)
                {
                    IList commentPackListApi = responseDataDic["comment_pack_list"] as IList;
                    if (commentPackListApi != null)
                    {
                        commentPackList = new List<ClosetItemDto>(commentPackListApi.Count);

                        foreach (Dictionary<string, object> data in commentPackListApi)
                        {
                            commentPackList.Add(new ClosetItemDto(data));
                        }
                    }
                }
                
                if(responseDataDic.ContainsKey("bg_image_list") && responseDataDic["bg_image_list"] != null)
                {
                    IList bgImageListApi = responseDataDic["bg_image_list"] as IList;
                    if (bgImageListApi != null)
                    {
                        bgImageList = new List<ClosetItemDto>(bgImageListApi.Count);

                        foreach (Dictionary<string, object> data in bgImageListApi)
                        {
                            bgImageList.Add(new ClosetItemDto(data));
                        }
                    }
                }
                
                if(responseDataDic.ContainsKey("bgm_list") && responseDataDic["bgm_list"] != null)
                {
                    IList bgmListApi = responseDataDic["bgm_list"] as IList;
                    if (bgmListApi != null)
                    {
                        bgmList = new List<ClosetItemDto>(bgmListApi.Count);

                        foreach (Dictionary<string, object> data in bgmListApi)
                        {
                            bgmList.Add(new ClosetItemDto(data));
                        }
                    }
                }
            }
            isDone = true;
        }
        catch(KeyNotFoundException e)
        {
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
        // Reached after a caught KeyNotFoundException as well, so partial data is treated as
        // loaded until Reset.
        isDone = true;
    }

    /// <summary>
    /// Clears only the guard; counts and lists stay until a later load overwrites them.
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }
    #endregion Static Methods
}
