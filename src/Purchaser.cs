using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through Unity IAP. A bought product is sent to the game server, and the store
/// is told the purchase is done only once the server has accepted it; until then the store keeps
/// it pending and hands it over again at the next start. Such a purchase from an earlier session
/// is given to IAPStoreItemBehaviour to show once the game is up.
/// </summary>
public class Purchaser : Singleton<Purchaser>, IStoreListener
{
	public event Action<string, NetworkResponse> PurchaseCompleteWithResponse;
	public event Action<string> PurchaseFailed;

	private IStoreController storeController;
	private bool isInitializing;

	/// <summary>
	/// The product the player is buying now; a purchase of any other product comes from the store
	/// on its own.
	/// </summary>
	private string purchaseInProgress;

	/// <summary>
	/// On the web portal purchases go through the portal instead.
	/// </summary>
	public static bool IsSupported
	{
		get { return !BootManager.IsPlinga; }
	}

	public bool IsInitialized
	{
		get { return storeController != null; }
	}

	/// <summary>
	/// Registers every given store item (keys of GameConfig.storeItems) as a consumable.
	/// </summary>
	public void InitializePurchasing(string[] productIds)
	{
		if (IsInitialized || isInitializing)
			return;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (string id in productIds)
		{
			builder.AddProduct(GameConfig.Instance.storeItems[id].productId, UnityEngine.Purchasing.ProductType.Consumable);
		}
		isInitializing = true;
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// The store's product, or null before the store is ready or for an unknown id.
	/// </summary>
	public Product GetProduct(string productId)
	{
		if (!IsInitialized)
			return null;
		return storeController.products.WithID(productId);
	}

	public void BuyProductID(string productId)
	{
		Product product = GetProduct(productId);
		if (product == null || !product.availableToPurchase)
		{
			Debug.Log("BuyProductID: product not available: " + productId);
			if (PurchaseFailed != null)
				PurchaseFailed(productId);
			return;
		}
		purchaseInProgress = productId;
		storeController.InitiatePurchase(product);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		isInitializing = false;
		storeController = controller;
		Debug.Log("Purchasing initialized");
	}

	public void OnInitializeFailed(InitializationFailureReason reason)
	{
		isInitializing = false;
		Debug.Log("Purchasing initialization failed: " + reason);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Product product = args.purchasedProduct;
		string productId = product.definition.id;
		bool isBoughtNow = productId == purchaseInProgress;
		if (isBoughtNow)
			purchaseInProgress = null;

		Singleton<NetworkManager>.Instance.Purchased(product, (NetworkResponse response) =>
		{
			if (response.IsSuccessful)
			{
				storeController.ConfirmPendingPurchase(product);

				if (isBoughtNow)
				{
					if (PurchaseCompleteWithResponse != null)
						PurchaseCompleteWithResponse(productId, response);
				}
				else
				{
					ProductType productType = (ProductType)Enum.Parse(typeof(ProductType), response.ResponseData.GetString("productType"));
					int index = Array.IndexOf(GameConfig.Instance.storeItems.Keys.ToArray(), productId);
					IAPStoreItemBehaviour.SetRestoredProduct(productType, response.ResponseData.GetInt("productAmount"), index);
				}
			}
			else if (isBoughtNow)
			{
				// Left pending in the store, so it is sent to the server again at the next start.
				if (PurchaseFailed != null)
					PurchaseFailed(productId);
			}
		});
		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		string productId = product.definition.id;
		Debug.Log(string.Format("Purchase of {0} failed: {1}", productId, reason));
		if (productId == purchaseInProgress)
			purchaseInProgress = null;
		if (PurchaseFailed != null)
			PurchaseFailed(productId);
	}
}
