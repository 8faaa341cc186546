/*
 * Fetches the IDs of titles that own albums, once until Reset is called, and publishes them as an
 * AlbumTitleDto. The reply is parsed by hand as a flat bracketed list of numbers, not through a
 * JSON parser.
 */
using System;
using SolteDor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlbumTitleDao : MonoBehaviour
{
	static bool isDone = false;
	private static List<int> titleList;

	private static AlbumTitleDto albumTitleDto;

	public static AlbumTitleDto AlbumtitleDto{
		get {
			return albumTitleDto;
		}
	}

	public static IEnumerator Using()
	{
		if (isDone)
		{
			yield break;
		}

		if (titleList == null) {
			titleList = new List<int> ();
		}
		titleList = new List<int> ();

		string responseData = string.Empty;

		IEnumerator process = CommonWebRequest.Api("/api/get_title_id_list_owns_album_api.php", null, response =>
		{
			responseData = response;
		});
		while (process.MoveNext())
		{
			yield return null;
		}
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		// For example, "[3, 7]" loses its brackets and splits into "3" and " 7"; int.Parse accepts
		// the space, giving 3 and 7. "[]" leaves one blank piece, which is skipped.
		var forTitleDic = responseData;
		char[] removeChar = { '[', ']' };
		foreach (var removeTag in removeChar) {
			forTitleDic = forTitleDic.Replace (removeTag.ToString(), string.Empty);
		}
		var titleId = forTitleDic.Split (',');
		foreach (string id in titleId) {
			if (string.IsNullOrEmpty (id.Trim ())) {
				continue;
			}
			titleList.Add (int.Parse (id));
		}

		albumTitleDto = new AlbumTitleDto (titleList);
		isDone = true;
	}

	public static void Reset()
	{
		isDone = false;
	}
}
