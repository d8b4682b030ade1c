// Stand-in for Unity IAP: a store product, its definition and its shop data (UnityEngine.Purchasing).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// This stub has only Consumable. Unity IAP also defines NonConsumable and Subscription.
	/// </summary>
	public enum ProductType
	{
		Consumable
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string isoCurrencyCode { get; private set; }

		public ProductMetadata(string localizedPriceString, string isoCurrencyCode)
		{
			this.localizedPriceString = localizedPriceString;
			this.isoCurrencyCode = isoCurrencyCode;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		// Set by a paid purchase, kept until the purchase is confirmed.
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt { get { return receipt != null; } }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		readonly Dictionary<string, Product> byID = new Dictionary<string, Product>();

		internal void Add(Product product)
		{
			byID[product.definition.id] = product;
		}

		public Product WithID(string id)
		{
			Product product;
			return byID.TryGetValue(id, out product) ? product : null;
		}
	}
}
