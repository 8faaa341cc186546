/*
 * Holds one API request's URL, GET and POST parameters, uid, key choice and plain flag, and turns
 * its parameters into wire form. GET pairs become an escaped query suffix that continues any query
 * already in url, and POST pairs become JSON through MiniJson.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace SolteDor
{
	/// <summary>
	/// APIのリクエスト情報が入ったクラス
	/// </summary>
	public class ApiRequestInfo
	{
		public string						url;			// リクエストURL(暗号化時は相対パス)
		public Dictionary<string, object>	postDataMap;	// POSTパラメータ
		public Dictionary<string, object>	getDataMap;		// GETパラメータ
		public string						uid;			// dlap_uid
		public string						aesKey;			// AESキー(空なら既定キー)
		public bool							isPlain;		// 平打ち(暗号化しない)

		public ApiRequestInfo()
		{
			url		= string.Empty;
			uid		= string.Empty;
			aesKey	= string.Empty;
			isPlain	= false;
		}

		/// <summary>
		/// GETパラメータを "?key=value&..." にする. 無ければ空文字.
		/// </summary>
		public string GetParameterToString()
		{
			if (getDataMap == null || getDataMap.Count == 0)
			{
				return string.Empty;
			}

			var sb = new StringBuilder();
			foreach (KeyValuePair<string, object> param in getDataMap)
			{
				if (sb.Length == 0)
				{
					// The first pair starts with & when url already carries a query, so {a:1}
					// after "x?y=2" gives "&a=1".
					sb.Append(url != null && url.Contains("?") ? "&" : "?");
				}
				else
				{
					sb.Append("&");
				}
				// A null value is sent as an empty value, "k=", rather than being dropped.
				string value = param.Value == null ? string.Empty : param.Value.ToString();
				sb.Append(Uri.EscapeDataString(param.Key)).Append("=").Append(Uri.EscapeDataString(value));
			}
			return sb.ToString();
		}

		/// <summary>
		/// POSTパラメータをJSONにする.
		/// </summary>
		public string PostParameterToJson()
		{
			return MiniJson.Serialize(postDataMap);
		}
	}
}
