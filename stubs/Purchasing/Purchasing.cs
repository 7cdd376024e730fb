// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in that answers unpaid. Products load with a price but are not owned;
// every purchase fails as unavailable unless a test has called BillingStandIn.ApproveNextPurchase for that product.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		void OnInitializeFailed(InitializationFailureReason error, string message);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class ProductDefinition
	{
		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public string localizedTitle { get; }
		public string localizedDescription { get; }
		public string isoCurrencyCode { get; }
		public decimal localizedPrice { get; }

		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			localizedPrice = price;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool availableToPurchase { get; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt => !string.IsNullOrEmpty(receipt);

		internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
		{
			this.definition = definition;
			this.metadata = metadata;
			this.availableToPurchase = availableToPurchase;
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; }

		internal ProductCollection(Product[] all) { this.all = all; }

		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public class ConfigurationBuilder : IPurchasingBinder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		internal readonly Dictionary<Type, IStoreExtension> extensions = new Dictionary<Type, IStoreExtension>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			ConfigurationBuilder builder = new ConfigurationBuilder();
			first.Configure(builder);
			foreach (IPurchasingModule m in rest)
				m.Configure(builder);
			return builder;
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, type));
			return this;
		}

		public void RegisterExtension<T>(T instance) where T : IStoreExtension => extensions[typeof(T)] = instance;
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable, "no products were added");
				return;
			}
			// This stub calls OnInitialized before Initialize returns and reaches no store; Unity
			// IAP fetches the products from the store and calls the listener later.
			StandInStore store = new StandInStore(listener, builder);
			listener.OnInitialized(store, store);
		}
	}

	// The test-only switch of the billing stand-in: nothing in the game or the stand-in calls it.
	public static class BillingStandIn
	{
		public const decimal Price = 0.99m;

		static readonly List<string> approved = new List<string>();

		public static void ApproveNextPurchase(string productId) => approved.Add(productId);

		public static void Reset() => approved.Clear();

		internal static bool TakeApproval(string productId) => approved.Remove(productId);
	}

	class StandInStore : IStoreController, IExtensionProvider
	{
		readonly IStoreListener listener;
		readonly Dictionary<Type, IStoreExtension> extensions;

		public ProductCollection products { get; }

		public StandInStore(IStoreListener listener, ConfigurationBuilder builder)
		{
			this.listener = listener;
			extensions = new Dictionary<Type, IStoreExtension>(builder.extensions);
			// Every product gets the fixed price 0.99 as a US dollar string, its id as title and
			// an empty description; Unity IAP takes this metadata from the store.
			string price = BillingStandIn.Price.ToString("C", CultureInfo.GetCultureInfo("en-US"));
			products = new ProductCollection(builder.products
				.Select(d => new Product(d, new ProductMetadata(price, d.id, "", "USD", BillingStandIn.Price), true)).ToArray());
		}

		public T GetExtension<T>() where T : IStoreExtension => extensions.TryGetValue(typeof(T), out IStoreExtension e) ? (T)e : default;

		public void InitiatePurchase(string productId) =>
			InitiatePurchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable), null, false));

		public void InitiatePurchase(Product product)
		{
			if (!product.availableToPurchase)
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!BillingStandIn.TakeApproval(product.definition.id))
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
				return;
			}
			product.transactionID = Guid.NewGuid().ToString("N");
			product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
			// The PurchaseProcessingResult is ignored here; in Unity IAP, Pending keeps the
			// transaction open until ConfirmPendingPurchase is called.
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}
}

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingBinder
	{
		void RegisterExtension<T>(T instance) where T : IStoreExtension;
	}

	public interface IPurchasingModule
	{
		void Configure(IPurchasingBinder binder);
	}
}
