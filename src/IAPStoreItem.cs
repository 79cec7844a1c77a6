/*
 * Joins one configured store item with the platform store's product record, copying its ID, type,
 * title, the localized price and the amount.
 */
using UnityEngine.Purchasing;



public class IAPStoreItem

{

   public bool IsInitiatedFromStore = false;

   public string GemsBottom = null;

   public int GemsIconNumber;



   public StoreItemConfig storeItemConfig;



   public IAPStoreItem(StoreItemConfig p_storeItemConfig)

   {

       this.storeItemConfig = p_storeItemConfig;



       this.ProductID = this.storeItemConfig.productId;

       this.ProductType = this.storeItemConfig.productType;

       this.Title = this.storeItemConfig.title;



       // When the store has no product for the ID, an error is logged, Price becomes "0" and
       // Amount 0, and IsInitiatedFromStore stays false.
       Product product = Purchaser.Instance.GetProduct(this.storeItemConfig.productId);

       if(product != null)

       {

           this.Price = product.metadata.localizedPriceString;

           this.Amount = this.storeItemConfig.amount;



           this.IsInitiatedFromStore = true;

       }

       else

       {

           UnityEngine.Debug.LogError(string.Format("{0} could not be found in store!", this.ProductID));

           this.Price = "0";

           this.Amount = 0;



           this.IsInitiatedFromStore = false;

       }

   }



   // ProductID.

   public string ProductID { get; private set; }



   // Price.

   public string Price { get; private set; }



   // Title.

   public string Title { get; private set; }



   // Product type.

   public ProductType ProductType { get; private set; }



   // Amount of product.

   public int Amount { get; private set; }

}
