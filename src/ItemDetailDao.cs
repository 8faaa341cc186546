/*
 * Fetches one obtained item's details from the server by its ID and keeps them in static fields
 * that the item detail screen reads afterwards. Using is a coroutine that posts the ID, steps the
 * web request frame by frame, parses the JSON reply and copies the known keys into those fields.
 * The URL getters then build image and download URLs from the stored values. Because all state is
 * static, only one item's details are held at a time and each call overwrites the previous ones.
 */
using SolteDor;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイテム詳細画面用
/// </summary>
public class ItemDetailDao : MonoBehaviour
{

	public ItemDetailDao()
	{

	}

	/// <summary>
	/// Using sets this to false at its start and to true after parsing. It stays false when the
	/// reply is empty, so it shows whether the latest fetch produced data.
	/// </summary>
	public static bool isDone = false;


	#region メンバ変数
	static string itemName;//アイテム名
	static string itemImage;//アイテム画像
	static string itemDetails;//アイテム詳細説明
	static int itemType; //アイテム種別
	static int mGstoryId; //物語ID
	static string downloadFileName;//声・BGMのダウンロードリンク
	#endregion


	#region プロパティ
	public static string ItemName
	{
		get
		{
			return itemName;
		}
	}
	public static string ItemImage
	{
		get
		{
			return itemImage;
		}
	}
	public static string ItemDetails
	{
		get
		{
			return itemDetails;
		}
	}
	public static int ItemType
	{
		get
		{
			return itemType;
		}
	}
	public static int MGstoryId
	{
		get
		{
			return mGstoryId;
		}
	}
	public static string DownloadFileName
	{
		get
		{
			return downloadFileName;
		}
	}
	/// <summary>
	/// アイテム画像URL取得
	/// </summary>
	public static string GetItemImageUrl
	{
		get
		{
			if (itemType == 1)
			{ // 物語表紙の場合、キャッシュからURL取得
				return MasterDao.MGstoryDao.GetDto(mGstoryId).ImgUrl;
			}
			else
			{
				return MasterDao.SetPathUrl(itemImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
			}
		}
	}
	/// <summary>
	/// ダウンロードURL取得
	/// </summary>
	public static string GetDownloadFileUrl
	{
		get
		{
			if (itemType == 8)
			{ // バイナリファイルは、キャッシュに登録できないのでそのままURLを利用する
				return downloadFileName;
			}
			else
			{
				return MasterDao.SetPathUrl(downloadFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
			}
		}
	}
	#endregion

	#region メソッド
	/// <summary>
	/// 画面生成
	/// </summary>
	public static IEnumerator Using(int mGetItemId)
	{
		isDone = false;
		if (isDone)
		{
			yield break;
		}

		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		sendDic.Add("m_get_item_id", mGetItemId);

		string responseData = string.Empty;

        // アイテム詳細データ取得
        IEnumerator process = CommonWebRequest.Api("/api/get_item_detail_api.php", sendDic, (string response) =>
        {
            responseData = response;
        });
        // The request is driven by stepping its enumerator here and waiting one frame per step,
        // and whatever the inner enumerator yields is ignored. Once the loop ends, responseData
        // holds whatever the callback set.
        while (process.MoveNext())
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		try
		{
			// Only the six known keys are copied. A key missing from the reply leaves that static
			// field holding the value from the previously fetched item.
			foreach (KeyValuePair<string, object> item in responseDataDic)
			{
                if (item.Key == "item_name")
                {
                    itemName = (string)item.Value;
                }
                else if (item.Key == "item_image")
                {
                    itemImage = (string)item.Value;
                }
                else if (item.Key == "item_details")
                {
                    itemDetails = (string)item.Value;
                }
                else if (item.Key == "item_type")
                {
                    // Convert.ToInt32 accepts a boxed long, double or numeric string from the JSON
                    // parser, where an (int) cast would throw on a boxed long.
                    itemType = System.Convert.ToInt32(item.Value);
                }
                else if (item.Key == "m_gstory_id")
                {
                    mGstoryId = System.Convert.ToInt32(item.Value);
                }
                else if (item.Key == "download_file_name")
                {
                    downloadFileName = (string)item.Value;
                }

            }
            isDone = true;
        }
		catch (KeyNotFoundException e)
		{
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}

        isDone = true;
	}
	#endregion
}
