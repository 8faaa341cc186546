/*
 * Static bridges from Unity C# to the Android Java class VLinkManager through Unity's JNI
 * wrappers. Every method follows the same sequence: create a proxy for VLinkManager, create one
 * for com.unity3d.player.UnityPlayer, read its static currentActivity field, call one static Java
 * method with that activity as the first argument, then dispose the VLinkManager proxy. The
 * Access*, OpenStoreLink and Delete* methods return nothing, while the Get* methods return the
 * Java string from the call. No state is kept in C#; each call looks the classes up again, and
 * GetVdaqVID forwards to GetVIDv3.
 */
using UnityEngine;
using System;

/// <summary>
/// Derives from MonoBehaviour, yet every member except the empty Start is static, so callers reach
/// the bridge without a scene instance.
/// </summary>
public class VLinkPlugin: MonoBehaviour {
	void Start()
	{
	}
	
	//getUniqueID関数の呼び出し
	public static void AccessGetUniqueIdAPI(string platformID = "", string contentID = "")
	{
		// The class is located by its fully qualified Java name, which must match the name in the
		// Android library exactly.
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		// currentActivity is the Activity running the Unity player; each Java method called here
		// takes it as its first parameter.
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// Both IDs default to empty strings, which are passed through to Java as they are; the
		// argument order must match the Java method's parameters.
		pluginClass.CallStatic("accessGetUniqueID", activity, platformID, contentID);
		
		// Dispose releases the JNI reference held by the VLinkManager proxy.
		pluginClass.Dispose();
   }
	
	//ストア遷移
	public static void OpenStoreLink(string url, string platformID, string contentID, string appliUID)
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// Unlike the measurement calls, this one also passes the destination url ahead of the two
		// IDs and appliUID.
		pluginClass.CallStatic("openStoreLink", activity, url, platformID, contentID, appliUID);
               pluginClass.Dispose();
        }
	
	//vlink計測の呼び出し
	public static void AccessVLinkAPI(string platformID, string contentID, string appliUID)
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		pluginClass.CallStatic("accessVLinkAPI", activity, platformID, contentID, appliUID);
		
		pluginClass.Dispose();
   }
	
	 /// <summary>
	 /// Same shape as AccessVLinkAPI, with the same three arguments, but invokes accessResultAPI.
	 /// </summary>
	 public static void AccessResultAPI(string platformID, string contentID, string appliUID)
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		pluginClass.CallStatic("accessResultAPI", activity, platformID, contentID, appliUID);
		
		pluginClass.Dispose();		
    }
	
	//ユニークIDの取得
	public static String GetUniqueID()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// The generic CallStatic<string> form is needed so Unity converts the Java return value
		// into a C# string; the non-generic form used by the void methods gives back nothing.
		string message = pluginClass.CallStatic<string>("getUniqueID", activity);
		
		pluginClass.Dispose();
		
		return message;
	}
	
	//Vlink Accdの取得
	public static String GetVLinkAccd()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		string message = pluginClass.CallStatic<string>("getVLinkAccd", activity);
		
		pluginClass.Dispose();
		
		return message;
	}

	//VIDの取得
	public static String GetVID()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		string message = pluginClass.CallStatic<string>("getVID", activity);
		
		pluginClass.Dispose();
		
		return message;
	}

	//TerminalKeyの取得
	public static String GetTerminalKey()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		string message = pluginClass.CallStatic<string>("getTerminalKey", activity);
		
		pluginClass.Dispose();
		
		return message;
	}

	//VIDv3の取得
	public static String GetVIDv3()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		string message = pluginClass.CallStatic<string>("getVIDv3", activity);
		
		pluginClass.Dispose();
		
		return message;
	}
	
	//GooglePlayAdIDの取得
	public static String GetGooglePlayAdID()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		string message = pluginClass.CallStatic<string>("getGooglePlayAdID", activity);
		
		pluginClass.Dispose();
		
		return message;
	}
	
	//StorageIDの取得
	public static String GetStorageID()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		string message = pluginClass.CallStatic<string>("getStorageID", activity);
		
		pluginClass.Dispose();
		
		return message;
	}
	
	//getVLinkAccessAPIResultデータの削除
	public static void DeleteAccessVLinkAPIResult()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// Only the activity is passed; this delete call takes no IDs.
		pluginClass.CallStatic("deleteAccessVLinkAPIResult", activity);
		
		pluginClass.Dispose();
	}
	
	//VlinkAccdデータの削除
	public static void DeleteVLinkAccd()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.voltage.vlink.sdk.VLinkManager");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		pluginClass.CallStatic("deleteVLinkAccd", activity);
		
		pluginClass.Dispose();
	}
	
	//VIDv3の取得（V-DAQ互換用）
	public static String GetVdaqVID()
	{
		// Returns exactly what GetVIDv3 returns, through the same single Java call.
		return GetVIDv3();
	}
}
