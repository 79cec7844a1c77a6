// Stand-in for Unity IAP (UnityEngine.Purchasing): the store — initialization, purchases, pending transactions
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		/// <summary>
		/// No store is contacted: the product definitions are copied now and matched against a
		/// local catalog on a later frame.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<ProductDefinition> definitions = new List<ProductDefinition>(builder.products);
			PlayerLoop.RunOnMainThread(() => StandInStore.CompleteInitialize(listener, definitions));
		}
	}

	/// <summary>
	/// The billing side: answers unpaid unless a test switches it to pay. Purchases left Pending
	/// by the game are kept (in memory, for the process) until confirmed.
	/// </summary>
	public static class StandInStore
	{
		class PendingPurchase
		{
			public string productId;
			public string transactionID;
			public string receipt;
		}

		static bool pay;
		static readonly List<PendingPurchase> pending = new List<PendingPurchase>();

		static StandInStore()
		{
			PlayerLoop.Resetting += () => {
				pay = false;
				pending.Clear();
			};
		}

		/// <summary>Stand-in only, for tests: true makes purchases succeed, false declines them.</summary>
		public static void PayForTests(bool pay)
		{
			StandInStore.pay = pay;
		}

		internal static void CompleteInitialize(IStoreListener listener, List<ProductDefinition> definitions)
		{
			Dictionary<string, KeyValuePair<decimal, string>> catalog = ReadCatalog();
			List<Product> products = new List<Product>();
			bool anyAvailable = false;
			foreach (ProductDefinition d in definitions) {
				KeyValuePair<decimal, string> price;
				if (catalog.TryGetValue(d.id, out price)) {
					string priceString = string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1}", price.Key, price.Value);
					products.Add(new Product(d, new ProductMetadata(priceString, price.Key, price.Value), true));
					anyAvailable = true;
				}
				else {
					products.Add(new Product(d, new ProductMetadata("", 0m, ""), false));
				}
			}
			if (!anyAvailable) {
				Debug.Log("[Purchasing] initialize failed: no products available");
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			Controller controller = new Controller(listener, new ProductCollection(products));
			Debug.Log("[Purchasing] initialized with " + products.Count + " products");
			listener.OnInitialized(controller, new Extensions());
			foreach (PendingPurchase p in pending.ToArray()) {
				Product product = controller.products.WithID(p.productId);
				if (product == null) {
					continue;
				}
				product.transactionID = p.transactionID;
				product.receipt = p.receipt;
				Debug.Log("[Purchasing] re-delivering pending purchase " + p.productId + " " + p.transactionID);
				if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) {
					pending.Remove(p);
				}
			}
		}

		/// <summary>
		/// Expects a JSON object keyed by product id, each entry with a price and a currency. For
		/// example, an entry "coins" with price 0.99 and currency "USD" gives the price string
		/// "0.99 USD". A missing file gives an empty catalog, and so initialization fails with
		/// NoProductsAvailable.
		/// </summary>
		static Dictionary<string, KeyValuePair<decimal, string>> ReadCatalog()
		{
			Dictionary<string, KeyValuePair<decimal, string>> catalog = new Dictionary<string, KeyValuePair<decimal, string>>();
			string path = Path.Combine(AppContext.BaseDirectory, "Purchasing", "catalog.json");
			if (!File.Exists(path)) {
				Debug.LogWarning("[Purchasing] no catalog at " + path);
				return catalog;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) {
				foreach (JsonProperty item in doc.RootElement.EnumerateObject()) {
					catalog[item.Name] = new KeyValuePair<decimal, string>(
						item.Value.GetProperty("price").GetDecimal(),
						item.Value.GetProperty("currency").GetString());
				}
			}
			return catalog;
		}

		static void Purchase(IStoreListener listener, Product product)
		{
			if (product == null || !product.availableToPurchase) {
				Debug.Log("[Purchasing] purchase failed: product unavailable");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			string id = product.definition.id;
			if (pending.Exists(p => p.productId == id)) {
				Debug.Log("[Purchasing] purchase failed: existing purchase pending for " + id);
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
				return;
			}
			// The SDK shows the platform's payment dialog; here the pay flag alone decides.
			if (!pay) {
				Debug.Log("[Purchasing] purchase of " + id + " declined (billing answers unpaid)");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			string transactionID = Guid.NewGuid().ToString("N");
			product.transactionID = transactionID;
			product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> {
				{ "Store", "StandInStore" },
				{ "TransactionID", transactionID },
				{ "Payload", id }
			});
			Debug.Log("[Purchasing] purchase of " + id + " paid, transaction " + transactionID);
			if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) {
				pending.Add(new PendingPurchase { productId = id, transactionID = transactionID, receipt = product.receipt });
			}
		}

		static void Confirm(Product product)
		{
			if (product == null) {
				return;
			}
			// Only the entry with this product id and transaction id is removed, and no billing
			// call is made as a real store would.
			int removed = pending.RemoveAll(p => p.productId == product.definition.id && p.transactionID == product.transactionID);
			if (removed > 0) {
				Debug.Log("[Purchasing] confirmed pending purchase " + product.definition.id + " " + product.transactionID);
			}
		}

		class Extensions : IExtensionProvider { }

		class Controller : IStoreController
		{
			readonly IStoreListener listener;

			public ProductCollection products { get; private set; }

			public Controller(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public void InitiatePurchase(Product product)
			{
				PlayerLoop.RunOnMainThread(() => Purchase(listener, product));
			}

			public void ConfirmPendingPurchase(Product product)
			{
				Confirm(product);
			}
		}
	}
}
