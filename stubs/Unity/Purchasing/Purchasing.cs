// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension): a store with no
// billing behind it. It initialises with the products added to the builder, each with plain metadata;
// every purchase fails as unpaid unless a test has set UnityPurchasing.PaidForTest; restoring finds
// nothing to restore.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

	public enum InitializationFailureReason { NoProductsAvailable }

	public interface IStoreExtension { }

	public interface IStoreConfiguration { }

	public interface IAppleExtensions : IStoreExtension {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration {
		void SetPublicKey(string key);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	/// <summary>A product's identifier in each store, written { id, storeName }.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		private readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores) {
			foreach (string store in stores) idByStore[store] = id;
		}

		internal string IdFor(string store) {
			string id;
			return idByStore.TryGetValue(store, out id) ? id : null;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return idByStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ProductDefinition {
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type) {
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public class ProductMetadata {
		public string localizedPriceString { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }

		public ProductMetadata(string priceString, string currencyCode, decimal price) {
			localizedPriceString = priceString;
			isoCurrencyCode = currencyCode;
			localizedPrice = price;
		}
	}

	public class Product {
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata) {
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection {
		public Product[] all { get; private set; }

		internal ProductCollection(Product[] all) { this.all = all; }

		/// <summary>The product with that id (or store id), or null.</summary>
		public Product WithID(string id) {
			return all.FirstOrDefault(p => p.definition.id == id)
				?? all.FirstOrDefault(p => p.definition.storeSpecificId == id);
		}
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public class StandardPurchasingModule : IPurchasingModule {
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder {
		internal readonly Store store = new Store();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) {
			// The modules are ignored here and every builder gets its own store. In Unity IAP, the
			// module decides which store is used.
			return new ConfigurationBuilder();
		}

		public T Configure<T>() where T : IStoreConfiguration {
			return (T)(object)store;
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			store.Add(id, type, storeIDs);
			return this;
		}
	}

	public static class UnityPurchasing {
		/// <summary>
		/// Only a test sets this: while it is true a purchase goes through as paid (ProcessPurchase with
		/// a receipt); otherwise every purchase fails as PaymentDeclined.
		/// </summary>
		public static bool PaidForTest;

		/// <summary>The store answers at once with the products added to the builder.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			builder.store.listener = listener;
			if (builder.store.added.Count == 0) {
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			listener.OnInitialized(builder.store, builder.store);
		}
	}

	/// <summary>The one store behind the controller, its extensions and its configuration.</summary>
	internal class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayConfiguration {
		/// <summary>No store answers here, so every product has this plain placeholder price.</summary>
		private const decimal Price = 0.99m;
		private const string Currency = "USD";

		internal IStoreListener listener;
		internal readonly List<Product> added = new List<Product>();
		private string publicKey;

		public ProductCollection products { get { return new ProductCollection(added.ToArray()); } }

		internal void Add(string id, ProductType type, IDs storeIDs) {
			string storeId = storeIDs.IdFor(StoreName()) ?? id;
			string priceString = Price.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + Currency;
			added.Add(new Product(new ProductDefinition(id, storeId, type), new ProductMetadata(priceString, Currency, Price)));
		}

		public void InitiatePurchase(string productId) {
			Product product = products.WithID(productId);
			if (product == null) {
				listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!UnityPurchasing.PaidForTest) {
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			// The transaction id and receipt are made up here; in Unity IAP they come from the
			// store that took the payment.
			product.transactionID = Guid.NewGuid().ToString("N");
			string payload = JsonSerializer.Serialize(new Dictionary<string, string> {
				{ "json", JsonSerializer.Serialize(new Dictionary<string, string> {
					{ "orderId", product.transactionID }, { "productId", product.definition.storeSpecificId } }) },
				{ "signature", string.Empty },
			});
			product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> {
				{ "Store", StoreName() }, { "TransactionID", product.transactionID }, { "Payload", payload },
			});
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension {
			return (T)(object)this;
		}

		/// <summary>Nothing was ever paid for here, so the restore succeeds with nothing restored.</summary>
		public void RestoreTransactions(Action<bool> callback) {
			callback(true);
		}

		public void SetPublicKey(string key) { publicKey = key; }

		private static string StoreName() {
			switch (Application.platform) {
				case RuntimePlatform.Android: return "GooglePlay";
				case RuntimePlatform.IPhonePlayer: return "AppleAppStore";
				default: return "fake";
			}
		}
	}
}

namespace UnityEngine.Purchasing.Extension {
	public interface IPurchasingModule { }
}
