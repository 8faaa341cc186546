using UnityEngine;
using System;
using System.Collections;
using SolteDor;

namespace SolteDor{
	public class PurchasePlugin : MonoBehaviour {
		bool isWaitResponse = false;
		bool isWaitRestoreResponse = false;

		Action<string, bool> callbackResponse = null;

#if UNITY_ANDROID
		const string CLASS_NAME = "com.voltage.purchase.unity.PurchasePlugin";
#elif UNITY_IOS
#endif

		public static void CallPluginInitPurchase(bool showAlert)
		{
#if UNITY_EDITOR || UNITY_IOS
#elif UNITY_ANDROID
			using (var pluginClass = new AndroidJavaObject(CLASS_NAME)) {
				pluginClass.Call("initPurchase", showAlert);
			}
#endif
		}

		public void CallPluginGetProducts(IList productIds, Action<string,bool> callback)
		{
			string jsonProductIds = MiniJson.Serialize(productIds);
			if(isWaitResponse)
			{
				this.Response("{\"errorCode\":-998}", false);
				return;
			}
			isWaitResponse = true;
			callbackResponse = callback;

#if UNITY_EDITOR || UNITY_IOS
#elif UNITY_ANDROID
			using (var pluginClass = new AndroidJavaObject(CLASS_NAME)) {
				pluginClass.Call("getProducts", jsonProductIds, this.gameObject.name);
			}
#endif
		}

		public void CallPluginCheckPurchased(IList productIds, bool isRestore, Action<string,bool> callback)
		{
			string jsonProductIds = MiniJson.Serialize(productIds);
			if(isWaitResponse)
			{
				Response("{\"errorCode\":-998}", false);
				return;
			}
			isWaitResponse = true;
			callbackResponse = callback;

#if UNITY_EDITOR || UNITY_IOS
#elif UNITY_ANDROID
			using (var pluginClass = new AndroidJavaObject(CLASS_NAME)) {
				pluginClass.Call("checkPurchased", jsonProductIds, this.gameObject.name);
			}
#endif
		}

		public void CallPluginStartPurchase(string productId, string uid, Action<string,bool> callback)
		{
			if(isWaitResponse)
			{
				Response("{\"errorCode\":-998}", false);
				return;
			}
			isWaitResponse = true;
			callbackResponse = callback;

#if UNITY_EDITOR || UNITY_IOS
#elif UNITY_ANDROID
			using (var pluginClass = new AndroidJavaObject(CLASS_NAME)) {
				pluginClass.Call("startPurchase", productId, uid, this.gameObject.name);
			}
#endif
		}

		public void CallPluginFinishPurchase(string productId, bool consumable)
		{
#if UNITY_EDITOR || UNITY_IOS
#elif UNITY_ANDROID
			using (var pluginClass = new AndroidJavaObject(CLASS_NAME)) {
				pluginClass.Call("finishPurchase", productId, consumable);
			}
#endif
		}

		public void CallPluginStartRestore(Action<string,bool> callback)
		{
			if(isWaitRestoreResponse)
			{
				Response("{\"errorCode\":-998}", false);
				return;
			}
			isWaitRestoreResponse = true;
			callbackResponse = callback;
			Response(string.Empty, true);
			
		}

		private void Response(string responseData, bool success)
		{
			if(callbackResponse != null) callbackResponse(responseData, success);
			isWaitResponse = false;
		}

		public void CallBackGetProducts(string resultJson)
		{
			Response(resultJson, true);
		}

		public void CallBackCheckPurchased(string resultJson)
		{
			Response(resultJson, true);
		}

		public void CallBackPurchased(string resultJson)
		{
			Response(resultJson, true);
		}

		public void CallBackFailed(string resultJson)
		{
			Response(resultJson, false);
		}

		public void CallBackRestoreCompleted(string resultJson)
		{
			isWaitRestoreResponse = false;
			Response(resultJson, true);
		}
	}
}
