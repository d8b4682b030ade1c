/*
 * Wraps Unity Purchasing in a lazily created singleton. The first ProcessProducts call builds the
 * manager, which registers its product list and starts initialization, and queued handlers run
 * once initialization succeeds or fails. Buy starts one purchase at a time behind a static busy
 * flag. ProcessPurchase validates receipts, grants the product and saves, while OnPurchaseFailed
 * clears the flag and logs.
 */
using DB.IAP.Products;
using LanteTra;
using LanteTra.Develop;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using DB.Environments;
using DB.Progress;

namespace DB.IAP{
public class StoreManager : IStoreListener{
	/// <summary>
	/// Stays at its default value until OnInitialized or OnInitializeFailed sets success or failed;
	/// ProcessProducts treats any other value as still pending.
	/// </summary>
	static StoreInitializationState storeInitState;
	static event Action<StoreInitializationState> onIAPInited;
	
	private static StoreManager manager = null;
	
	ConfigurationBuilder confugBuilder;
	
	List<StoreProduct> products;
	Dictionary<string, StoreProduct> produtByID;
	CrossPlatformValidator validator;
	
	private StoreManager () {
		this.confugBuilder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		this.products = new List<StoreProduct>(30);
		this.produtByID = new Dictionary<string, StoreProduct>(30);

		RegisterProduct(new Products.Gold_1_0());
		RegisterProduct(new Products.Gold_1_1());
		RegisterProduct(new Products.Gold_1_2());
		RegisterProduct(new Products.Gold_1_3());
		RegisterProduct(new Products.Gold_1_4());
		RegisterProduct(new Products.Gold_2_0());
		RegisterProduct(new Products.Gold_2_1());
		RegisterProduct(new Products.Gold_2_2());
		RegisterProduct(new Products.Gold_2_3());
		RegisterProduct(new Products.Gold_3_1());
		RegisterProduct(new Products.Gold_3_2());
		RegisterProduct(new Products.Gold_3_3());
		RegisterProduct(new Products.Gold_4_1());
		RegisterProduct(new Products.Gold_4_2());
		RegisterProduct(new Products.Gold_4_3());
		RegisterProduct(new Products.Gold_5_1());
		RegisterProduct(new Products.Gold_5_2());
		RegisterProduct(new Products.Gold_6_0());
		RegisterProduct(new Products.Gold_6_1());
		RegisterProduct(new Products.Gold_6_2());
		RegisterProduct(new Products.Gold_6_3());
		RegisterProduct(new Products.Package_Beginner());
		RegisterProduct(new Products.Package_Driver());
		RegisterProduct(new Products.Package_Boosters_0());
		RegisterProduct(new Products.Package_Boosters_1());
		RegisterProduct(new Products.Package_Boosters_2());
		RegisterProduct(new Products.Package_Boosters_3());
		RegisterProduct(new Products.Package_Boosters_4());
		RegisterProduct(new Products.Package_Boosters_5());
		RegisterProduct(new Products.Package_Boosters_6());
				
		UnityPurchasing.Initialize (this, this.confugBuilder);
		
		//At Start
		this.validator = new CrossPlatformValidator(
			GooglePlayTangle.Data(),
			AppleTangle.Data(),
			UnityEngine.Application.bundleIdentifier
		);
	}
	/// <summary>
	/// Once initialization has finished, successfully or not, this calls the handler at once and
	/// returns true. Otherwise it queues the handler, creates the manager on the first call, and
	/// returns false.
	/// </summary>
	public static bool ProcessProducts(Action<StoreInitializationState> handler){
		switch(storeInitState){
		case StoreInitializationState.success: case StoreInitializationState.failed:
			handler(storeInitState);
			return true;
		default:
			onIAPInited += handler;
			if(manager == null)
				manager = new StoreManager();
			return false;
		}
	}	
	
	/// <summary>
	/// Returns the first registered product assignable to T, so registration order decides:
	/// GetProduct&lt;Gold&gt;() yields Gold_1_0. The manager must already have been created through
	/// ProcessProducts.
	/// </summary>
	public static T GetProduct<T> () where T: StoreProduct {
		foreach(StoreProduct product in manager.products)
			if(product is T) return product as T;
		throw new Exception("Product unregistred " + typeof(T));
	}
	/// <summary>
	/// Among consumables with this unify name, picks the first one whose definition is missing or
	/// has no receipt; if every match has a receipt, the last match is returned. For example, with
	/// a receipt on Gold_1_0 only, Gold.Set_1 yields Gold_1_1. Throws when no consumable has the
	/// name.
	/// </summary>
	public static ConsumableProduct GetReadyConsumable(string unifyName){
		ConsumableProduct fail = null;
		foreach(StoreProduct product in manager.products){
			ConsumableProduct cur = product as ConsumableProduct;
			if(cur == null || product.unifyName != unifyName) continue;
			fail = cur;
			if(cur._definition == null || !cur._definition.hasReceipt) break;
		}
		if(fail == null)
			throw new Exception("Consumable Not Found "+unifyName);
		return fail;
	}
	/// <summary>
	/// Looks a product up by store id and returns null for an id that was never registered;
	/// ProcessPurchase handles that case.
	/// </summary>
	public static StoreProduct GetProduct(string storeId){
		if(manager.produtByID.ContainsKey(storeId))
			return manager.produtByID[storeId];
		return null;
	}
	
	static int requestID;
	static Action onTransactionComplited;
	static bool requestBuisy = false;
	static IStoreController storeController;
	/// <summary>
	/// Calls made while a purchase is in flight are silently ignored. This needs storeController
	/// from OnInitialized. The callback is kept statically and run by ProcessPurchase or
	/// OnPurchaseFailed, and requestID only tags error reports.
	/// </summary>
	public static void Buy (StoreProduct product, Action onTransactionComplited) {
		if(requestBuisy) return;
			
		StoreManager.onTransactionComplited = onTransactionComplited;
			
		requestBuisy = true;
		requestID++;
		storeController.InitiatePurchase(product._definition);
		// log request
		Metrics.LogEvent("payment", 
          new MetricEventParam("IAP", 
              new MetricEventParam("getInfo", product.unifyName)));
	}
	/// <summary>
	/// Dictionary.Add throws on a repeated store id, so each product needs its own id.
	/// </summary>
	void RegisterProduct(StoreProduct product){
		this.products.Add(product);
		this.produtByID.Add(product.storeId, product);
		this.confugBuilder.AddProduct (product.storeId, product.type);
	}

	static IExtensionProvider extensionsProvider;
	/// <summary>
	/// Purchases still holding a receipt at start-up are confirmed without running BuyAction. The
	/// definition setter throws on a second assignment, so this must run only once for the product
	/// list. Queued handlers are called after the current update and then dropped.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions){
		storeController = controller;
		StoreManager.extensionsProvider = extensions;
		var pc = controller.products;
		foreach(StoreProduct product in this.products){
			Product def = pc.WithID(product.storeId);
			product.definition=def;
			if(product.definition.hasReceipt)
				storeController.ConfirmPendingPurchase(product.definition);
		}
		
		storeInitState = StoreInitializationState.success;
		
		LanteTra.Application.ExecuteAfterUpdate(()=>{
			if(onIAPInited != null) onIAPInited(storeInitState);
			onIAPInited = null;
		});
	}
	
	/// <summary>
	/// Handlers are still notified, with the failed state, so callers waiting on ProcessProducts
	/// are not left pending.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error){
		DevTools.Report("Store Manager init failed", "Reason : "+error, ReportLevel.error);
		
		storeInitState = StoreInitializationState.failed;
		
		LanteTra.Application.ExecuteAfterUpdate(()=>{
			if(onIAPInited != null) onIAPInited(storeInitState);
			onIAPInited = null;
		});
	}
	
	/// <summary>
	/// The transaction id comes from the last validated receipt. On platforms other than Android,
	/// iOS and macOS no validation runs and the id stays "invalid", so the purchase takes the
	/// invalid branch below.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args) {
		Product product = args.purchasedProduct;
		StoreProduct storeProduct = StoreManager.GetProduct(product.definition.id);
		
		bool isSecure = true;
		string transactionID = "invalid";
		if(UnityEngine.Application.platform == RuntimePlatform.Android 
		|| UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer 
		|| UnityEngine.Application.platform == RuntimePlatform.OSXPlayer) {
			try {
				IPurchaseReceipt[] result = validator.Validate (product.receipt);
				foreach (IPurchaseReceipt receipt in result) {
					transactionID = receipt.transactionID ?? "null";
					GooglePlayReceipt google = receipt as GooglePlayReceipt;
					if (null != google) {
					}

					AppleInAppPurchaseReceipt apple = receipt as AppleInAppPurchaseReceipt;
					if (null != apple) {
					}
				}
			} catch (IAPSecurityException ex) {
				isSecure = false;
				DevTools.Report("Validation secure Exception. "+ex.ToString() + " Message:"+ex.Message, string.Empty, ReportLevel.warning);
			} catch (Exception ex) {
				isSecure = false;
				DevTools.Report("Validation Exception. "+ex.ToString() + " Message:"+ex.Message, string.Empty, ReportLevel.warning);
			}
		}
		
		// A purchase counts as valid only if validation threw nothing and produced a real
		// transaction id.
		isSecure &= transactionID != "invalid" && transactionID != "null" && transactionID != null;
		
		if(isSecure){
			try{
				Metrics.LogEvent("payment", 
				new MetricEventParam("IAP", 
				new MetricEventParam("valid", 
				new MetricEventParam("milestone", DB.Progress.MetaData.GameMetaData.milestones.lastAchived))));
				Metrics.LogEvent("payment",
				new MetricEventParam("IAP", 
				new MetricEventParam("valid", 
				new MetricEventParam("product", storeProduct.unifyName))));
			}catch{}
		}else{
			// log invalid purchase
			Metrics.LogEvent("payment", 
			new MetricEventParam("IAP", 
			new MetricEventParam("invalid")));
			DevTools.Report("Signature check fail. Hack detected", string.Empty, ReportLevel.warning);
			// An invalid purchase is completed without BuyAction, so the store does not deliver it
			// again and nothing is granted.
			requestBuisy = false;
			return PurchaseProcessingResult.Complete;
		}
		
		
		// The caller's callback runs before the reward is granted and is then cleared, so it fires
		// once.
		if(onTransactionComplited != null) {
			onTransactionComplited();
			onTransactionComplited = null;
		}
		requestBuisy = false;
		if(storeProduct != null){
			// Progress is saved right after granting; confirming the purchase and requesting a
			// cloud save wait two seconds on a timer.
			storeProduct.BuyAction();
			GameProgress.ImmediatelySave();
			new Timer(2, ()=>{
				storeController.ConfirmPendingPurchase(product);
				OwnerGarage.current.CloudSaveRequest();
			}, "StoreManager.ProcessPurchase");
			return PurchaseProcessingResult.Complete;
		}else{
			Metrics.LogEvent("payment", 
			new MetricEventParam("shop.NOT_FOUND", product.definition.storeSpecificId));
			DevTools.Report("---product not found"+requestID, string.Empty, ReportLevel.error);
			return PurchaseProcessingResult.Complete;
		}	
	}
	
	/// <summary>
	/// Clears the busy flag so Buy works again. User cancellations are not reported as errors but
	/// are still logged, once under the product's store id and once under _common.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason){
		if(onTransactionComplited != null) {
			onTransactionComplited();
			onTransactionComplited = null;
		}
		requestBuisy = false;
		if(failureReason != PurchaseFailureReason.UserCancelled)
			DevTools.Report("PurchaseFailed #"+requestID + " : "+product.transactionID, String.Format("product {0} Reason: {1}", product.definition.storeSpecificId, failureReason), ReportLevel.error);
		// log failed info
		Metrics.LogEvent("payment", 
		new MetricEventParam("IAP", 
		new MetricEventParam("failure",
		new MetricEventParam(product.definition.storeSpecificId,failureReason.ToString()))));
		
		Metrics.LogEvent("payment", 
		new MetricEventParam("IAP", 
		new MetricEventParam("failure",
		new MetricEventParam("_common",failureReason.ToString()))));
		
	}
}
}
