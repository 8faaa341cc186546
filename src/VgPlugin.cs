/*
 * Static Android-only bridges to two Java classes through Unity's JNI wrappers. CheckFraudInfo
 * creates an instance of one class and calls its instance method e, while the Prefs* methods
 * create an instance of the other class but invoke its static methods, passing the current
 * Activity first and returning the Java result. Each method nests the plugin proxy, the
 * UnityPlayer class and the activity in using blocks, so all three are disposed when the method
 * ends.
 */
using UnityEngine;

//Android限定(Androidプロジェクト含める)

//For Android
public class VgPlugin
{
	public static void CheckFraudInfo(string dlPath, string errorPath, string keystorePrint)
	{				
		AndroidJavaObject plugin;
		using(plugin = new AndroidJavaObject("com.voltage.vg.u.y")){
			using(AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using(AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")){
					// The argument order, activity then dlPath, errorPath and keystorePrint, must
					// match the Java method's parameters.
					plugin.Call("e", activity, dlPath, errorPath, keystorePrint);
				}
			}
		}		
	}	
        
        public static string PrefsLoad(string key)
	{			
		AndroidJavaObject plugin;
		using(plugin = new AndroidJavaObject("com.voltage.vg.u.vp")){	
			using(AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using(AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")){
					// Returning inside the nested using blocks still disposes all three proxies
					// before the caller receives the string.
					string result = plugin.CallStatic<string>("z", activity, key);
					return result;
				}
			}
		}	
	}
	
	public static bool PrefsSave(string key, string value)
	{			
		AndroidJavaObject plugin;
		using(plugin = new AndroidJavaObject("com.voltage.vg.u.vp")){	
			using(AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using(AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")){
					bool result = plugin.CallStatic<bool>("v", activity, key, value);
					return result;
				}
			}
		}	
	}
	
	public static bool PrefsKeyDelete(string key)
	{			
		AndroidJavaObject plugin;
		using(plugin = new AndroidJavaObject("com.voltage.vg.u.vp")){	
			using(AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using(AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")){
					bool result = plugin.CallStatic<bool>("b", activity, key);
					return result;
				}
			}
		}	
	}
	
	public static bool PrefsAllDelete()
	{			
		AndroidJavaObject plugin;
		using(plugin = new AndroidJavaObject("com.voltage.vg.u.vp")){	
			using(AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using(AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity")){
					// Only the activity is passed; no key is involved.
					bool result = plugin.CallStatic<bool>("x", activity);
					return result;
				}
			}
		}	
	}
}
