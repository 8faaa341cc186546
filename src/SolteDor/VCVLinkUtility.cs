/*
 * Static helpers around VLinkPlugin. Start and GetBanner both need a stored UID and stop with a
 * log message when it is missing. The ID getters turn a null or empty plugin result into
 * string.Empty, so callers always get a non-null string. GetBanner fills in default uid and
 * link_id GET parameters and fetches banner data with a plain request. It then turns a JSON array
 * or single object into a list of VCVLinkBanner and passes that list to the callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolteDor
{
	/// <summary>
	/// V-Linkユーティリティ.
	/// </summary>
	public class VCVLinkUtility {

		/// <summary>
		/// V-Linkプロセス開始
		/// </summary>
		public static void Start()
		{
			string uid = VCPermanentData.GetData( VCPermanentData.KEY.UID );
			if( true == string.IsNullOrEmpty( uid ) ) {
				Debug.LogError("【SOLTEDOR】UID Not Found");
				return;
			}
			// The two fixed values are sent as strings. VCVLinkBanner.Click passes the same pair.
			VLinkPlugin.AccessVLinkAPI(25.ToString(), 182.ToString(), uid);
		}

		/// <summary>
		/// VIDを取得
		/// </summary>
		/// <returns>VID</returns>
		public static string GetVID()
		{
			// Maps null to string.Empty. A non-empty ID is returned unchanged.
			string vid = VLinkPlugin.GetUniqueID();
			if( true == string.IsNullOrEmpty( vid ) ) {
				return string.Empty;
			}
			return vid;
		}
		/// <summary>
		/// vdaq用VIDを取得
		/// </summary>
		/// <returns></returns>
		public static string GetVdaqVID()
		{
			string vid = VLinkPlugin.GetVdaqVID();
			if( true == string.IsNullOrEmpty( vid ) ) {
				return string.Empty;
			}
			return vid;
		}
		/// <summary>
		/// AdID
		/// </summary>
		/// <returns>AdID</returns>
		public static string GetAdID()
		{
			string adid = VLinkPlugin.GetVLinkAccd();
			if( true == string.IsNullOrEmpty( adid ) ) {
				return string.Empty;
			}
			return adid;
		}

		/// <summary>
		/// バナーデータを取得
		/// </summary>
		/// <returns>バナーデータの追加、取得に必要なパラメータ</returns>
		/// <param name="getParam">GETパラメータ.</param>
		/// <param name="callback">コールバック.</param>
		public static IEnumerator GetBanner(Dictionary<string, object> getParam, Action<List<VCVLinkBanner>> callback)
		{
			if( null == callback ) {
				Debug.LogError("【SOLTEDOR】Action is null");
				yield break;
			}

			if( null == getParam ) {
				getParam = new Dictionary<string, object>();
			}

			string uid = VCPermanentData.GetData( VCPermanentData.KEY.UID );
			if( true == string.IsNullOrEmpty( uid ) ) {
				Debug.LogError("【SOLTEDOR】UID Not Found");
				yield break;
			}
			// A uid or link_id supplied by the caller is kept, and only missing keys get defaults.
			// A passed-in dictionary is modified in place.
			if( false == getParam.ContainsKey( "uid" ) ) {
				getParam.Add( "uid", uid );
			}
			if( false == getParam.ContainsKey( "link_id" ) ) {
				getParam.Add( "link_id", 182 );
			}

			VCHttpWebRequest webRequest = new VCHttpWebRequest();
			webRequest.SetURL( "https://adv.example/lead/app/get_so_lead_link.php" );
			webRequest.SetRequestParam( null, getParam );

			// ApiResponseInfo を取得
			string responseData = string.Empty;
			// The handler only records the body on success. Otherwise it logs whether the failure
			// was a timeout or another error.
			for( IEnumerator process = webRequest.PlainConnectStartAsync( (ApiResponseInfo response) => {
					if( true == response.result ) {
						responseData = response.data;
					} else {
						switch( response.errorInfo.errorStatus ) {
							case VCHttpWebRequest.ErrorStatus.Timeout:
							Debug.LogError("【SOLTEDOR】AD_BANNER_API Timeout");
							break;
						default:
							Debug.LogError("【SOLTEDOR】AD_BANNER_API Error");
							break;
						}
					}
				}); process.MoveNext(); ) {
				yield return null;
			}

			// A failed request or an empty body ends the coroutine without calling back, so the
			// callback only runs after a non-empty response.
			if( true == string.IsNullOrEmpty(responseData) ) {
				yield break;
			}

			// ApiResponseInfo をデシリアライズ
			List<VCVLinkBanner> bannerList = new List<VCVLinkBanner>();
			try {
				object deserialize = MiniJson.Deserialize( responseData );
				// An array gives one banner per element and a single object gives a one-item list.
				// Any other JSON gives an empty list, which is still passed on. An array element
				// that is not a dictionary throws in the foreach cast and is caught below.
				if( deserialize is List<object> ) {
					foreach( Dictionary<string, object> row in deserialize as List<object> ) {
						bannerList.Add( new VCVLinkBanner( row ) );
					}
				} else if( deserialize is Dictionary<string, object> ) {
					bannerList.Add( new VCVLinkBanner( deserialize as Dictionary<string, object> ) );
				}
			} catch( Exception e ) {
				Debug.LogError("【SOLTEDOR】API Response can not Deserialize[" + e.Message + "]");
				yield break;
			}

			// コールバック
			callback(bannerList);
		}
	}
}
