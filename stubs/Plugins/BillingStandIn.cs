// Stand-in for the store billing Java plug-in (the PurchasePlugin class that SolteDor/PurchasePlugin reaches): answers unpaid; only a test's own call to BillingStandIn.TestPaid lets a purchase go through.
using System;
using UnityEngine;
using System.Collections.Generic;

namespace AndroidStandIns
{
	[JavaStandIn("com.voltage.purchase.unity.PurchasePlugin")]
	public class BillingStandIn
	{
		/// <summary>Off: every purchase fails as unpaid. Only a test sets it; no start, setting or file does.</summary>
		public static bool TestPaid;

		/// <summary>The store's answer when no payment can be made (billing unavailable).</summary>
		const int ERROR_BILLING_UNAVAILABLE = 3;

		/// <summary>Product ids paid and not yet finished (consumed).</summary>
		static readonly HashSet<string> unfinished = new HashSet<string>();

		public void initPurchase(bool showAlert)
		{
			Console.WriteLine("[billing] init");
		}

		/// <summary>The store lists no products on this host.</summary>
		public void getProducts(string jsonProductIds, string objectName)
		{
			Answer(objectName, "CallBackGetProducts", new Dictionary<string, object> { { "products", new Dictionary<string, object>() } });
		}

		public void checkPurchased(string jsonProductIds, string objectName)
		{
			var results = new Dictionary<string, object>();
			var ids = MiniJSON.Json.Deserialize(jsonProductIds) as List<object>;
			if (ids != null) {
				lock (unfinished) {
					foreach (object id in ids) {
						results[id.ToString()] = unfinished.Contains(id.ToString());
					}
				}
			}
			Answer(objectName, "CallBackCheckPurchased", new Dictionary<string, object> { { "results", results } });
		}

		public void startPurchase(string productId, string uid, string objectName)
		{
			Console.WriteLine("[billing] purchase " + productId + (TestPaid ? " paid" : " unpaid"));
			if (!TestPaid) {
				Answer(objectName, "CallBackFailed", new Dictionary<string, object> { { "errorCode", ERROR_BILLING_UNAVAILABLE } });
				return;
			}
			string purchase = MiniJSON.Json.Serialize(new Dictionary<string, object> {
				{ "productId", productId },
				{ "orderId", "GPA." + Guid.NewGuid().ToString("N") },
				{ "purchaseToken", Guid.NewGuid().ToString("N") },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "developerPayload", uid },
			});
			lock (unfinished) {
				unfinished.Add(productId);
			}
			UnityPlayer.UnitySendMessage(objectName, "CallBackPurchased", purchase);
		}

		public void finishPurchase(string productId, bool consumable)
		{
			lock (unfinished) {
				unfinished.Remove(productId);
			}
			Console.WriteLine("[billing] finish " + productId);
		}

		static void Answer(string objectName, string method, Dictionary<string, object> answer)
		{
			UnityPlayer.UnitySendMessage(objectName, method, MiniJSON.Json.Serialize(answer));
		}
	}
}
