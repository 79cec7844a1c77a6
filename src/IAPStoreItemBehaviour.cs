using System;



using System.Linq;

using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Purchasing;

using DarkTonic.MasterAudio;

using DG.Tweening;

using Calvavo;



public class IAPStoreItemBehaviour : MonoBehaviour {



   // service

   private Button m_buyButton;



   // view

   private Image m_background;

   protected Image m_icon;

   private Text m_title;

   private Text m_price;



   private int m_index;

   private IAPStoreItem m_iapStoreItem;

   private UnityEngine.Events.UnityAction m_clickCallback;

   private UnityEngine.Events.UnityAction m_purchaseCompleteCallback;

   private UnityEngine.Events.UnityAction m_purchaseFailedCallback;

   static private int restoredProductAmount = -1;

   static private int restoredProductIndex = -1;

   static private ProductType? restoredProductType;



   public virtual void Init(IAPStoreItem iapStoreItem, int index, UnityEngine.Events.UnityAction onClick = null, UnityEngine.Events.UnityAction onPurchaseComplete = null, UnityEngine.Events.UnityAction onPurchaseFailed = null)

   {

       this.m_iapStoreItem = iapStoreItem;

       this.m_index = index;



       this.m_background.sprite = CommonAnimations.ShopAtlas[m_iapStoreItem.storeItemConfig.backgroundIconName];

       this.m_icon.sprite = CommonAnimations.ShopAtlas[m_iapStoreItem.storeItemConfig.iconName];

       this.m_title.text = string.Format(Localize.Get("x_spins"), m_iapStoreItem.Amount * UserState.CurrentPlayer.SpinsMax);



       this.m_buyButton.onClick.AddListener(this.OnClick);



       this.m_price.text = m_iapStoreItem.Price;



       m_clickCallback = onClick;

       m_purchaseCompleteCallback = onPurchaseComplete;

       m_purchaseFailedCallback = onPurchaseFailed;

   }



   private void OnClick()

   {

       this.SetPressed(true);



       if(m_clickCallback != null) m_clickCallback();



       if (BootManager.IsPlinga)

       {

#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE

#else

            Application.ExternalCall("PlingaWrapper.initCoins", this.m_iapStoreItem.ProductID);

#endif

       }

       else

       {

           Purchaser.Instance.PurchaseCompleteWithResponse += this.OnPurchaseComplete;

           Purchaser.Instance.PurchaseFailed += this.OnPurchaseFailed;

            

           Purchaser.Instance.BuyProductID(this.m_iapStoreItem.ProductID);

       }        

   }



   public static ParticleSystem.Burst[] GetSpinsBursts(int index)

   {

       ParticleSystem.Burst[] bursts;

       if (index == 0)

       {

           bursts = new ParticleSystem.Burst[] { new ParticleSystem.Burst(0.0f, 30) };

       }

       else if (index == 1)

       {

           bursts = new ParticleSystem.Burst[] { new ParticleSystem.Burst(0.0f, 50), new ParticleSystem.Burst(0.2f, 50) };

       }

       else

       {

           bursts = new ParticleSystem.Burst[] { new ParticleSystem.Burst(0.0f, 50), new ParticleSystem.Burst(0.2f, 50), new ParticleSystem.Burst(0.4f, 70) };

       }



       return bursts;

   }



   private void OnPurchaseComplete(string productId, NetworkResponse response)

   {

       ErrorHandler.Instance.IncrementCounter(DebugInfoCounter.shop_purchases_count);



       Purchaser.Instance.PurchaseCompleteWithResponse -= this.OnPurchaseComplete;

       Purchaser.Instance.PurchaseFailed -= this.OnPurchaseFailed;



       ProductType _productType = (ProductType)Enum.Parse(typeof(ProductType), response.ResponseData.GetString("productType"));

       int _productAmount = response.ResponseData.GetInt("productAmount");



       if (_productType == ProductType.SpinsPack)

       {

           CommonAnimations.ReceiveSpinPacks(_productAmount, true, false, delegate

           {

               this.SetPressed(false);



               if (m_purchaseCompleteCallback != null) m_purchaseCompleteCallback();

           });

       }

       else

       {

           string[] _itemNames = GameConfig.Instance.storeItems.Keys.ToArray();

           int _index = Array.IndexOf(_itemNames, productId);



           PlayAnimation(_productType, _productAmount, _index, delegate

           {

               this.SetPressed(false);



               if (m_purchaseCompleteCallback != null) m_purchaseCompleteCallback();

           });

       }

   }



   private void OnPurchaseFailed(string productId)

   {

       Purchaser.Instance.PurchaseCompleteWithResponse -= this.OnPurchaseComplete;

       Purchaser.Instance.PurchaseFailed -= this.OnPurchaseFailed;



       this.SetPressed(false);



       if (m_purchaseFailedCallback != null) m_purchaseFailedCallback();

   }



   private void SetPressed(bool pressed)

   {

       this.m_buyButton.interactable = !pressed;

   }



   public static void SetRestoredProduct(ProductType productType, int productAmount, int productIndex)

   {

       restoredProductType = productType;

       restoredProductAmount = productAmount;

       restoredProductIndex = productIndex;

   }



   static public bool ShouldDisplayRestoredAnimation()

   {

       return restoredProductType != null;

   }



   static public void DisplayRestoredAnimation()

   {       

       GameObject _fakeForOverlay = new GameObject();

       _fakeForOverlay.name = "FakeForOverlay";



       UIManager.Instance.PushPopupUI(_fakeForOverlay);



       PlayAnimation((ProductType) restoredProductType, restoredProductAmount, restoredProductIndex, delegate 

       {

           restoredProductAmount = -1;

           restoredProductType = null;

           restoredProductIndex = -1;



           GameManager.Instance.ShowNextPopup();



           UIManager.Instance.PopPopupUI(_fakeForOverlay);

           Utils.Destroy(_fakeForOverlay, 0.0f);

       });

   }



   static public void PlayAnimation(ProductType productType, int productAmount, int index, System.Action callback = null)

   {

       ParticleSystem.Burst[] _bursts = GetSpinsBursts(index);  

       float _particlesDelay = 0.2f * _bursts.Length;



       CommonAnimations.ShowKidGivesParticlesAnimation(productType, productAmount, _bursts, _particlesDelay);



       if(callback != null)

       {

           DOVirtual.DelayedCall(_particlesDelay + 1.5f, delegate

           {

               callback();

           });

       }

   }



   private void Awake()

   {

       this.m_buyButton = this.GetComponent<Button>();



       this.m_background = this.transform.Find("Back").GetComponent<Image>();

       this.m_icon = this.transform.Find("Icon").GetComponent<Image>();

       this.m_title = this.transform.Find("Title").GetComponent<Text>();

       this.m_price = this.transform.Find("Price").GetComponent<Text>();

   }

   void Start () {

   }



   private void OnDestroy()

   {

       // A purchase that ends after the item is gone is not handled by it.

       Purchaser.Instance.PurchaseCompleteWithResponse -= this.OnPurchaseComplete;

       Purchaser.Instance.PurchaseFailed -= this.OnPurchaseFailed;

   }

}
