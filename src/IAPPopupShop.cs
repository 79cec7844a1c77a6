/*
 * Fills a popup with purchase tiles for every configured store item of one product type that the
 * store knows. The tiles are stacked in a column, and each reports its click, completion and
 * failure back to the popup. A placeholder GameObject sits on the UI popup stack while a purchase
 * runs, and interactions are off until it ends.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Events;



public class IAPPopupShop : Popup {

   private Transform m_frame;

   private Text m_title;



   private GameObject m_fakeForOverlay;



   protected override void Awake()

   {

       base.Awake();



       m_frame = m_canvas.transform.Find("Frame");

       m_title = m_frame.Find("Title").GetComponent<Text>();



       // Empty object that stands for the purchase on the popup stack; OnDestroy destroys it with
       // the popup.
       m_fakeForOverlay = new GameObject();

       m_fakeForOverlay.name = "FakeForOverlay";

   }



   private void OnDestroy()

   {

       Utils.Destroy(m_fakeForOverlay, 0.0f);

   }



   public void Init(ProductType productType)

   {

       m_title.text = Localize.Get("spins_shop");



       int _index = 0;

       foreach (StoreItemConfig _storeItem in GameConfig.Instance.storeItems.Values)

       {

           if(_storeItem.productType == productType)

           {

               IAPStoreItem _item = new IAPStoreItem(_storeItem);

               // Items the store couldn't resolve are skipped and take no slot index.
               if (_item.IsInitiatedFromStore)

               {

                   IAPStoreItemBehaviour _itemBehaviour = AssetUtils.GetGameObject(string.Format("UI/Shop/{0}Item", productType)).GetComponent<IAPStoreItemBehaviour>();

                   _itemBehaviour.name = _item.ProductID;

                   _itemBehaviour.transform.SetParent(m_frame);

                   _itemBehaviour.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                   // Three slots, 421 apart: index 0 at y 383, 1 at -38, 2 at -459; index 3 wraps
                   // back to 383.
                   _itemBehaviour.transform.localPosition = new Vector3(0.0f, 383 - (421 * (_index % 3)), 0.0f);



                   _itemBehaviour.Init(_item, _index, this.OnIAPClick, this.OnIAPComplete, this.OnIAPDone);



                   _index++;

               }

           }

       }

   }



   private void OnIAPClick()

   {

       UIManager.Instance.DisableUIInteractions(UIInteractionDisableKey.Shop);

       UIManager.Instance.PushPopupUI(m_fakeForOverlay);

   }



   private void OnIAPDone()

   {

       UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Shop);

       UIManager.Instance.PopPopupUI(m_fakeForOverlay);

   }



   /// <summary>
   /// A finished purchase ends the interaction lock and the overlay, then closes the popup; a
   /// failure only runs OnIAPDone.
   /// </summary>
   private void OnIAPComplete()

   {

       this.OnIAPDone();

       this.Close();

   }

}
