/*
 * Fetches a title's album lists from the album list API once and keeps them in static fields that
 * the getters read. Using is a coroutine that steps the request itself, parses the JSON reply and
 * sets isDone, so later calls return at once until Reset clears the flag.
 */
using System;
using System.Collections;
using SolteDor;
using System.Collections.Generic;
using UnityEngine;

public class AlbumDao : MonoBehaviour
{
	static bool isDone = false;
	private static List<AlbumListDto> mainAlbumList;
	private static List<AlbumListDto> subAlbumList;

	public static IEnumerator Using(Dictionary<string, object> sendDic)
	{
		if (isDone)
		{
			yield break;
		}
		// Fresh lists are made before the request, so the getters return empty lists while loading
		// or after an empty reply.
		mainAlbumList = new List<AlbumListDto>();
		subAlbumList = new List<AlbumListDto>();

		mainAlbumList.Clear ();
		subAlbumList.Clear ();

		string responseData = string.Empty;

		IEnumerator process = CommonWebRequest.Api("/api/get_album_list_by_title_api.php", sendDic, response =>
		{
			responseData = response;
		});
		while (process.MoveNext())
		{
			yield return null;
		}
		// isDone is not set on this path, so the next call requests again.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}
		IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		try
		{
			// A reply that lacks this key or is not a JSON object throws here and is caught, and
			// isDone is still set below.
			IDictionary<string, object> mainAlbumListDic = responseDataDic ["main_album_list"] as Dictionary<string, object>;

			if(mainAlbumListDic!=null){
				foreach (KeyValuePair<string, object> mainAlbumListPair in mainAlbumListDic)
				{
					var mainAlbumListDto = new AlbumListDto(mainAlbumListPair.Value as IList);

					mainAlbumList.Add(mainAlbumListDto);
				}
			}

			foreach (KeyValuePair<string, object> subAlbumListPair in responseDataDic)
			{
				if (subAlbumListPair.Key == "sub_album_list")
				{
					var subAlbumListDto = new AlbumListDto(subAlbumListPair.Value as IList);

					subAlbumList.Add(subAlbumListDto);
				}
			}
			isDone = true;

		}catch(Exception e){
			Debug.LogError("何かしらエラーしてます。");
			Debug.LogError(e.StackTrace);
		}

		isDone = true;
	}

	public static void Reset()
	{
		isDone = false;
	}
		
	public static List<AlbumListDto> GetMainAlbumList()
	{
		return mainAlbumList;
	}

	public static List<AlbumListDto> GetSubAlbumList()
	{
		return subAlbumList;
	}
}
