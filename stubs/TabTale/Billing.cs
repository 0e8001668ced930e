// Stand-in for the publisher's billing and store: nothing is ever paid. The store's purchase
// attempts ask billing and end as failed results on PurchasedIAPSignal; IAP ids are the item
// config ids. Only a test's own call (BillingService.MarkPurchased) makes an item count as paid.
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	public class InAppPurchasableItem { public string id; }

	public enum PurchaseResult { Ok, Failed, Cancelled }

	public static class OperationResult { public const PurchaseResult Success = PurchaseResult.Ok; }

	public class PurchaseIAPResult
	{
		public PurchaseResult result;
		public InAppPurchasableItem purchasedItem;
	}

	public class PurchasedIAPSignal : Signal<PurchaseIAPResult> { }

	public interface IBillingService
	{
		bool IsPurchased(string iapId);
		bool IsConsumable(string iapId);
		string GetLocalizedPriceString(string iapId);
	}

	/// <summary>Answers unpaid; no store is reachable, so no price is known.</summary>
	public class BillingService : IBillingService
	{
		readonly HashSet<string> purchased = new HashSet<string>();
		public bool IsPurchased(string iapId) { return iapId != null && purchased.Contains(iapId); }
		public bool IsConsumable(string iapId) { return false; }
		public string GetLocalizedPriceString(string iapId) { return string.Empty; }
		public void MarkPurchased(string iapId) { purchased.Add(iapId); }
	}

	public class IAPConfigModel
	{
		public string GetIAPId(string iapConfigId) { return iapConfigId; }
	}

	public enum CurrencyType { AutoDetect }

	/// <summary>A purchase attempt: logged, then reported failed unless billing has it paid.</summary>
	public class StoreManager
	{
		[Inject] public PurchasedIAPSignal purchasedIAPSignal { get; set; }
		[Inject] public IBillingService billingService { get; set; }

		public void BuyItem(string itemId, CurrencyType currency)
		{
			var result = billingService.IsPurchased(itemId) ? PurchaseResult.Ok : PurchaseResult.Failed;
			Debug.Log("store buy " + itemId + (result == PurchaseResult.Ok ? " paid" : " failed (no payment)"));
			purchasedIAPSignal.Dispatch(new PurchaseIAPResult { result = result, purchasedItem = new InAppPurchasableItem { id = itemId } });
		}
	}

	public class NetworkCheck
	{
		public bool HasInternetConnection() { return Application.internetReachability != NetworkReachability.NotReachable; }
		public void ShowNoConnectionPopup() { Debug.Log("no internet connection"); }
	}

	public class ModelSyncService { }
}
