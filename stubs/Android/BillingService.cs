// Stand-in for the game's Google Play billing plug-in (the Java "billingController" reached through
// the Android bridge). It answers like the plug-in did, with Unity messages to the "Main Model"
// object, and is always unpaid: items are listed as not owned and every buy is refused. Only a
// test's own call to BillingService.MarkOwnedForTest makes an item owned.
using System.Collections.Generic;
using UnityEngine;

public static class BillingService
{
	const string Receiver = "Main Model";
	static readonly object sync = new object();
	static readonly HashSet<string> owned = new HashSet<string>();
	static bool ready;
	static AndroidJavaObject controller;

	/// <summary>Makes the sku owned (token "test-token") for the rest of the process or until Reset.</summary>
	public static void MarkOwnedForTest(string sku)
	{
		lock (sync) owned.Add(sku);
	}

	/// <summary>Forgets owned items and the controller's initialization.</summary>
	public static void Reset()
	{
		lock (sync)
		{
			owned.Clear();
			ready = false;
		}
	}

	/// <summary>The one billing controller of the process.</summary>
	internal static AndroidJavaObject Controller
	{
		get
		{
			lock (sync)
			{
				if (controller == null)
				{
					controller = new AndroidJavaObject("BillingController")
						.Method("initialize", args => { lock (sync) ready = true; return null; })
						.Method("isReady", args => { lock (sync) return (object)ready; })
						.Method("requestItems", args => { RequestItems(AndroidJavaObject.Arg<string>(args, 0, "requestItems")); return null; })
						.Method("buyItem", args => { BuyItem(AndroidJavaObject.Arg<string>(args, 0, "buyItem")); return null; });
				}
				return controller;
			}
		}
	}

	static void RequestItems(string skus)
	{
		var items = new List<string>();
		bool isReady;
		lock (sync)
		{
			isReady = ready;
			foreach (string sku in skus.Split(';'))
			{
				if (sku.Length == 0)
				{
					continue;
				}
				bool isOwned = owned.Contains(sku);
				items.Add(sku + ":" + sku + ":" + (isOwned ? "true" : "false") + ":" + (isOwned ? "test-token" : ""));
			}
		}
		Send("OnBillingItemsResult", isReady ? "true;" + string.Join(";", items) : "false;billing not initialized");
	}

	static void BuyItem(string sku)
	{
		bool isReady;
		lock (sync) isReady = ready;
		Send("OnBillingBuyResult", "false;" + sku + (isReady ? ";purchase refused" : ";billing not initialized"));
	}

	static void Send(string message, string payload)
	{
		var receiver = GameObject.Find(Receiver);
		if (receiver == null)
		{
			Debug.LogWarning("Billing: " + message + " not delivered, no object named '" + Receiver + "'");
			return;
		}
		receiver.SendMessage(message, payload);
	}
}
