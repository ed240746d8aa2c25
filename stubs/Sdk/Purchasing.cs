// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in. The store builds the
// catalogue the game asks for with the prices the host gives it; every purchase answers unpaid.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider { }

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }

		public Product WithID(string id)
		{
			foreach (Product p in all) if (p.definition.id == id) return p;
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore.Initialize(listener, builder);
		}
	}

	/// <summary>The store's side: prices set by the host from its store configuration; what the
	/// account owns. Purchases answer unpaid; only test code may set <see cref="Paid"/>.</summary>
	public static class StandInStore
	{
		public static Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
		public static string CurrencyCode = "USD";
		public static bool Paid;
		public static List<string> Owned = new List<string>();

		static int transactions;

		class Controller : IStoreController, IExtensionProvider
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product)
			{
				if (!Paid)
				{
					Debug.Log("[store] purchase " + product.definition.id + ": unpaid, declined");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				Debug.Log("[store] purchase " + product.definition.id + ": paid");
				if (product.definition.type == ProductType.NonConsumable && !Owned.Contains(product.definition.id))
					Owned.Add(product.definition.id);
				Deliver(listener, product);
			}
		}

		internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var all = new List<Product>();
			foreach (ProductDefinition d in builder.products)
			{
				decimal price;
				bool priced = Prices.TryGetValue(d.id, out price);
				all.Add(new Product
				{
					definition = d,
					metadata = new ProductMetadata { localizedPrice = price, isoCurrencyCode = CurrencyCode },
					availableToPurchase = priced
				});
			}
			var controller = new Controller { listener = listener, products = new ProductCollection { all = all.ToArray() } };
			listener.OnInitialized(controller, controller);
			foreach (Product p in all)
				if (p.definition.type == ProductType.NonConsumable && Owned.Contains(p.definition.id))
					Deliver(listener, p);
		}

		static void Deliver(IStoreListener listener, Product product)
		{
			product.transactionID = "STANDIN." + (++transactions);
			string purchase = JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "orderId", product.transactionID },
				{ "productId", product.definition.id },
				{ "purchaseState", 0 }
			});
			string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", purchase }, { "signature", "" } });
			product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
			{
				{ "Store", "GooglePlay" }, { "TransactionID", product.transactionID }, { "Payload", payload }
			});
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}
}
