/*
 * Wraps Android Java calls for device details, memory stats, free storage, the push token, local
 * notifications and a lighting flag behind static methods. Most public getters share one pattern:
 * they look in a static dictionary keyed by CACHE_KEY and call a private helper that reaches into
 * Java only on a miss or when isUpdateCache is true, then store the result. The cache belongs to
 * the class rather than to an instance, so every caller in the process sees the same values.
 * Screen sizes are cached as text and parsed back to float. Lighting state is remembered in a
 * static field so that a repeated identical request skips the Java call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolteDor
{
	public class VCPlugin
	{
		/// <summary>
		/// Snapshot copied field by field from the Java object that getMemoryInfo returns; the
		/// over-threshold flags are computed on the Java side from the ratios passed in.
		/// </summary>
		public struct MemoryData
		{
			public float TotalUse;		//メモリ総使用量(Byte)
			public float Threshold;		//メモリ総使用量の閾値(Byte)
			public float VmMemoryTotal;	//VMヒープサイズ(対象)(Byte)
			public float VmMemoryKeep;	//VMヒープサイズ(対象)の使用中データサイズ(Byte)
			public bool  IsMemoryOver;	//メモリ総使用量が閾値以上か
			public bool  IsVmOver;		//VMヒープ使用中データサイズが閾値以上か
		}

		private const string MEMORY_PLUGIN 	   = "com.voltage.soltedor.MemoryPlugin";
		private const string PLUGIN_PACKAGE    = "com.voltage.soltedor.SolteDorPlugin";
		private const string FCM_PUSH_PLUGIN   = "com.voltage.soltedor.fcm.VCPushNotification";
		private const string UNITY_PACKAGE     = "com.unity3d.player.UnityPlayer";
		private const string UNITY_ACTIVITY_NAME = "currentActivity";
		private const string NOTIFICATION_CLASS = "com.voltage.soltedor.localpush.AlertSender";

		/// <summary>
		/// One key per cached value, so each getter reads and writes only its own dictionary slot.
		/// </summary>
		private enum CACHE_KEY
		{
			AppliVersion,
			AppliVersionCode,
			Model,
			Device,
			OsVersion,
			NetworkCarrier,
			TimeZone,
			PushToken,
			ScreenWhidth,
			ScreenHeight,
			SecureUDID,
			Idfv,
			OldVID,
			VdaqVID,
		}
		/// <summary>
		/// Never cleared here, so a cached value lasts for the life of the process unless a getter
		/// is called with isUpdateCache set to true.
		/// </summary>
		private static Dictionary<VCPlugin.CACHE_KEY, string> cacheDic = new Dictionary<VCPlugin.CACHE_KEY, string>();

		/// <summary>
		/// A stored null or empty string counts as a miss: the out value is still set to it, but
		/// false is returned, so the caller goes back to Java. For example, a stored "" yields
		/// value "" and false.
		/// </summary>
		private static bool GetCache( VCPlugin.CACHE_KEY key, out string value )
		{
			if( ( cacheDic != null ) && ( cacheDic.ContainsKey( key ) ) )
			{
				value = cacheDic[ key ];
				return ( ! string.IsNullOrEmpty( value ) );
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Overwrites any earlier entry for the key; an empty value can be stored, but GetCache
		/// will never report it as a hit.
		/// </summary>
		private static void SetCache( VCPlugin.CACHE_KEY key, string value )
		{
			if( cacheDic != null )
			{
				cacheDic[ key ] = value;
			}
		}

		/// <summary>
		/// Passes the three arguments straight to the Java getMemoryInfo and reads the six fields
		/// back by their Java names, which must match exactly.
		/// </summary>
		private static VCPlugin.MemoryData getMemoryInfo( int bufferSize, float useRatio, float vmRatio )
		{
			using( AndroidJavaObject pluginObject = new AndroidJavaObject( VCPlugin.MEMORY_PLUGIN ) )
			{
				AndroidJavaObject memoryData = pluginObject.Call<AndroidJavaObject>( "getMemoryInfo", bufferSize, useRatio, vmRatio );
				
				VCPlugin.MemoryData ret;
				ret.TotalUse       = memoryData.Get<float>( "totalUse" );
				ret.Threshold      = memoryData.Get<float>( "threshold" );
				ret.VmMemoryTotal  = memoryData.Get<float>( "vmMemoryTotal" );
				ret.VmMemoryKeep   = memoryData.Get<float>( "vmMemoryKeep" );
				ret.IsMemoryOver   = memoryData.Get<bool>( "isMemoryOver" );
				ret.IsVmOver       = memoryData.Get<bool>( "isVmOver" );
				return ret;
			}
		}

		/// <summary>
		/// The Java method name is spelled "outputMemoryinfo" with a lower-case i, and the call
		/// must use that exact spelling.
		/// </summary>
		private static void outputMemoryInfo( int allocSize )
		{
			using( AndroidJavaObject pluginObject = new AndroidJavaObject( VCPlugin.MEMORY_PLUGIN ) )
			{
				pluginObject.Call( "outputMemoryinfo", allocSize );
			}
		}

		private static string getAppliVersion()
		{
			using( AndroidJavaObject pluginObject = new AndroidJavaObject( VCPlugin.PLUGIN_PACKAGE ) ){
				string ret = pluginObject.CallStatic<string>( "getAppliVersion" );
				return ret;
			}
		}

		private static string getTimeZone()
		{
			using( AndroidJavaClass pluginClass = new AndroidJavaClass( VCPlugin.PLUGIN_PACKAGE ) ){
				string ret = pluginClass.CallStatic<string>( "getTimeZone" );
				return ret;
			}
		}

		private static string getNetworkCarrier()
		{
			using( AndroidJavaObject pluginObject = new AndroidJavaObject( VCPlugin.PLUGIN_PACKAGE ) ){
				string ret = pluginObject.CallStatic<string>( "getNetworkCarrier" );
				return ret;
			}
		}

		/// <summary>
		/// Walks UnityPlayer.currentActivity, then getFilesDir(), then getAbsolutePath(); each
		/// intermediate Java reference is disposed by its own using block.
		/// </summary>
		private static string getPersistentDataPath()
		{
			using( AndroidJavaClass playerClass = new AndroidJavaClass( VCPlugin.UNITY_PACKAGE ) ){
				using( AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>( VCPlugin.UNITY_ACTIVITY_NAME ) ){
					using( AndroidJavaObject file = activity.Call<AndroidJavaObject>( "getFilesDir" ) ){
						string ret = file.Call<string>( "getAbsolutePath" );
						return ret;	
					}
				}
			}
		}

		private static string getModel()
		{
		 	return GetString( "ro.product.model" );
		}

		private static string getOsVersion()
		{
			return GetString( "ro.build.version.release" );
		}

		/// <summary>
		/// Calls android.os.SystemProperties.get(key, "unknown"), so a missing property comes back
		/// as "unknown" rather than empty, and the caching getters store it as a normal hit.
		/// </summary>
		private static string GetString( string key )
		{
			using( AndroidJavaClass playerClass = new AndroidJavaClass( "android.os.SystemProperties" ) ){
				string ret = playerClass.CallStatic<string>( "get", new string[]{ key, "unknown" } );
				return ret;
			}
		}

		/// <summary>
		/// Builds a java.io.File for the path and returns its free space in bytes;
		/// File.getFreeSpace returns 0 when the path does not name a partition.
		/// </summary>
		private static long getFreeSpace( string path )
		{
			using( AndroidJavaObject pluginObject = new AndroidJavaObject( "java.io.File", path ) )
			{
				return pluginObject.Call<long>( "getFreeSpace" );
			}
		}

		/// <summary>
		/// Screen.width is an int in pixels, widened here to float for the cached getter.
		/// </summary>
		private static float getScreenWidth()
		{
			return Screen.width;
		}

		private static float getScreenHeight()
		{
			return Screen.height;
		}

		private static int getPlatformID()
		{
			return 25;
		}

		private static void doNotBackupDownloadDirectory()
		{
		}

		/// <summary>
		/// The current activity is passed to the static Java getRegisterId; the FCM object serves
		/// only as the handle for CallStatic.
		/// </summary>
		private static string getPushToken()
		{
			using( AndroidJavaObject fcmObject = new AndroidJavaObject( VCPlugin.FCM_PUSH_PLUGIN ) ){
				using( AndroidJavaClass playerClass = new AndroidJavaClass( VCPlugin.UNITY_PACKAGE ) ){
					using( AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>( VCPlugin.UNITY_ACTIVITY_NAME ) ){
						string ret = fcmObject.CallStatic<string>( "getRegisterId", activity );
						return ret;
					}
				}
			}
		}

		/// <summary>
		/// time is in seconds and is multiplied by 1000L, so the product is a long in milliseconds:
		/// 3600 becomes 3600000 with no int overflow even for large values.
		/// </summary>
		private static void reserveLocalPush( string message, int time, int tag, string tickerMessages, string title )
		{
			using( AndroidJavaObject notification_object = new AndroidJavaObject( VCPlugin.NOTIFICATION_CLASS ) ){
				using( AndroidJavaClass playerClass = new AndroidJavaClass( VCPlugin.UNITY_PACKAGE ) ){
					using( AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>( VCPlugin.UNITY_ACTIVITY_NAME ) ){
						notification_object.Call( "localPushInJava", activity, "com.voltage.g.hykoi.en", string.Empty, title, "app_icon", tickerMessages, message, time * 1000L, tag, string.Empty, true );
					}
				}
			}
		}

		private static void cancelLocalPush( int tag )
		{
			using( AndroidJavaObject notification_object = new AndroidJavaObject( VCPlugin.NOTIFICATION_CLASS ) ){
				using( AndroidJavaClass playerClass = new AndroidJavaClass( VCPlugin.UNITY_PACKAGE ) ){
					using( AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>( VCPlugin.UNITY_ACTIVITY_NAME ) ){
						notification_object.Call( "localPushCancelInJava", activity, tag );
					}
				}
			}
		}

		/// <summary>
		/// 以前のVIDを取得
		/// </summary>
		private static string getOldVID()
		{
			return VLinkPlugin.GetTerminalKey();
		}
		
		/// <summary>
		/// 最新のVIDを取得
		/// </summary>
		private static string getVdaqVID()
		{
			return VLinkPlugin.GetVdaqVID();
		}

		/// <summary>
		/// Forwards directly to Java; SetLightingUp is the entry point that skips calls which would
		/// not change the state.
		/// </summary>
		private static void setLightingUp(bool isLightingUp)
		{
			using( AndroidJavaObject pluginObject = new AndroidJavaObject( VCPlugin.PLUGIN_PACKAGE ) ){
				pluginObject.CallStatic( "setLightingUp", isLightingUp );
			}
		}

		/// <summary>
		/// With isUpdateCache false, the first call fetches from Java and caches the result, and
		/// later calls return the cached string; passing true always refetches and overwrites the
		/// entry.
		/// </summary>
		public static string GetAppliVersion( bool isUpdateCache = false )
		{
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.AppliVersion, out ret ) )
			{
				return ret;
			}
			ret = getAppliVersion();
			SetCache( VCPlugin.CACHE_KEY.AppliVersion, ret );
			return ret;
		}

		public static string GetModel( bool isUpdateCache = false )
		{
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.Model, out ret ) )
			{
				return ret;
			}
			ret = getModel();
			SetCache( VCPlugin.CACHE_KEY.Model, ret );
			return ret;
		}

		public static string GetOSVersion( bool isUpdateCache = false )
		{
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.OsVersion, out ret ) )
			{
				return ret;
			}
			ret = getOsVersion();
			SetCache( VCPlugin.CACHE_KEY.OsVersion, ret );
			return ret;
		}

		public static string GetNetworkCarrier( bool isUpdateCache = false )
		{
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.NetworkCarrier, out ret ) )
			{
				return ret;
			}
			ret = getNetworkCarrier();
			SetCache( VCPlugin.CACHE_KEY.NetworkCarrier, ret );
			return ret;
		}

		public static string GetTimeZone( bool isUpdateCache = false )
		{
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.TimeZone, out ret ) )
			{
				return ret;
			}
			ret = getTimeZone();
			SetCache( VCPlugin.CACHE_KEY.TimeZone, ret );
			return ret;
		}


		public static void SetPushToken()
		{
		}

		/// <summary>
		/// Unlike the other getters, a null or empty token is returned to the caller but never
		/// stored, so each call asks Java again until it returns a real token.
		/// </summary>
		public static string GetPushToken( bool isUpdateCache = false )
		{
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.PushToken, out ret ) )
			{
				return ret;
			}
			ret = getPushToken();
			if( ( ret != null ) && ( ret != string.Empty ) )
			{
				SetCache( VCPlugin.CACHE_KEY.PushToken, ret );
			}
			return ret;
		}

		/// <summary>
		/// A width of 1080 is cached as the text "1080" and parsed back to 1080f on every hit.
		/// </summary>
		public static float GetScreenWidth( bool isUpdateCache = false )
		{
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.ScreenWhidth, out ret ) )
			{
				return float.Parse( ret );
			}
			ret = getScreenWidth().ToString();
			SetCache( VCPlugin.CACHE_KEY.ScreenWhidth, ret );
			return float.Parse( ret );
		}

		public static float GetScreenHeight( bool isUpdateCache = false )
		{
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.ScreenHeight, out ret ) )
			{
				return float.Parse( ret );
			}
			ret = getScreenHeight().ToString();
			SetCache( VCPlugin.CACHE_KEY.ScreenHeight, ret );
			return float.Parse( ret );
		}

		/// <summary>
		/// Cancelling the same tag first means that rescheduling replaces the pending notification
		/// instead of adding a second one.
		/// </summary>
		public static void ReserveLocalPush( string message, int time, int tag, string tickerMessages = "", string title = "" )
		{
			VCPlugin.cancelLocalPush( tag );
			VCPlugin.reserveLocalPush( message, time, tag, tickerMessages, title );
		}

		public static void CancelLocalPush( int tag )
		{
			VCPlugin.cancelLocalPush( tag );
		}

		public static int GetPlatformID()
		{
			return getPlatformID();
		}

		public static string GetPersistentDataPath()
		{
			return getPersistentDataPath();
		}

		public static VCPlugin.MemoryData GetMemoryInfo( int bufferSize, float useRatio, float vmRatio )
		{
			return getMemoryInfo( bufferSize, useRatio, vmRatio );
		}

		public static void OutputMemoryInfo( int allocSize )
		{
			outputMemoryInfo( allocSize );
		}

		public static void DoNotBackupDownloadDirectory()
		{
			doNotBackupDownloadDirectory();
		}

		public static long GetFreeSpace( string path )
		{
			return getFreeSpace( path );
		}

		/// <summary>
		/// Same cache pattern as the other getters, with the value read through getOldVID.
		/// </summary>
		public static string GetOldVID( bool isUpdateCache = false )
		{
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.OldVID, out ret ) )
			{
				return ret;
			}
			ret = getOldVID();
			SetCache( VCPlugin.CACHE_KEY.OldVID, ret );
			return ret;
		}

		/// <summary>
		/// The last state sent to Java; it starts at false, so calling SetLightingUp(false) before
		/// any call with true sends nothing to Java.
		/// </summary>
		private static bool _isLightingUp = false;
		public static void SetLightingUp( bool isLightingUp )
		{
			if( _isLightingUp == isLightingUp ){
				return;
			}
			_isLightingUp = isLightingUp;
			setLightingUp( isLightingUp );
			Debug.Log("Lighting state:" + isLightingUp);
		}

		/// <summary>
		/// 最新のVIDを取得
		/// </summary>
		public static string GetVdaqVID( bool isUpdateCache = false )
		{
			// Same cache pattern as GetOldVID, but under its own VdaqVID key, so the two values
			// are cached and refreshed on their own.
			string ret = string.Empty;
			if( ( ! isUpdateCache ) && GetCache( VCPlugin.CACHE_KEY.VdaqVID, out ret ) )
			{
				return ret;
			}
			ret = getVdaqVID();
			SetCache( VCPlugin.CACHE_KEY.VdaqVID, ret );
			return ret;
		}
	}
}
