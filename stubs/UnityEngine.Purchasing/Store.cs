// Stand-in for Unity IAP: the store (UnityEngine.Purchasing): initialisation, purchase, the listener's
// interfaces. No store can be reached from here, so every purchase fails unpaid, except one that a
// test has set paid with StandardPurchasingModule.SetPaidForTest.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum PurchaseProcessingResult
	{
		Complete
	}

	public enum PurchaseFailureReason
	{
		UserCancelled,
		PaymentDeclined
	}

	public enum InitializationFailureReason
	{
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class StandardPurchasingModule
	{
		static StandardPurchasingModule instance;
		// product ids whose next purchase is paid (set by tests only)
		internal readonly HashSet<string> paid = new HashSet<string>();

		public static StandardPurchasingModule Instance()
		{
			if (instance == null)
				instance = new StandardPurchasingModule();
			return instance;
		}

		/// <summary>
		/// Test hook: the next purchase of this product is paid.
		/// </summary>
		public static void SetPaidForTest(string productId)
		{
			Instance().paid.Add(productId);
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly StandardPurchasingModule module;
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		ConfigurationBuilder(StandardPurchasingModule module)
		{
			this.module = module;
		}

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder(module);
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, builder.module);
			foreach (ProductDefinition definition in builder.products)
				// no price list can be had here: the shop data is empty
				store.products.Add(new Product(definition, new ProductMetadata(string.Empty, string.Empty)));
			listener.OnInitialized(store, store);
		}
	}

	// The store has no extensions: it gives itself as the (empty) extension provider.
	class Store : IStoreController, IExtensionProvider
	{
		readonly IStoreListener listener;
		readonly StandardPurchasingModule module;
		readonly ProductCollection _products = new ProductCollection();

		public Store(IStoreListener listener, StandardPurchasingModule module)
		{
			this.listener = listener;
			this.module = module;
		}

		public ProductCollection products { get { return _products; } }

		public void InitiatePurchase(Product product)
		{
			if (!module.paid.Remove(product.definition.id))
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.transactionID = Guid.NewGuid().ToString("N");
			product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"ProductID\":\"" + product.definition.id + "\"}";
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public void ConfirmPendingPurchase(Product product)
		{
			product.receipt = null;
			product.transactionID = null;
		}
	}
}
