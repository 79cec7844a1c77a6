/*
 * Runs the shop card for the player's current special offer. Init fills in the icon, the price and
 * a description built from the offer's items, and Update reloads the card when the stored offer id
 * changes or switches it between the active and sold-out looks. A click locks the shop UI, shows
 * the overlay, subscribes to the purchase events and buys the product. The complete and failed
 * handlers unsubscribe and unlock, and a returned reward popup holds the unlock back until it
 * finishes. m_inBuyingProcess pauses the availability refresh for the whole purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using DG.Tweening;

using Boomlagoon.JSON;
using QuickType;
using DarkTonic.MasterAudio;

public class SpecialOfferItem : MonoBehaviour
{
	private Button m_buyButton;
	private Image m_background;
	private Image m_icon;
	private Image m_btnIcon;
	private Image m_soldOut;
	private Text m_text;
	private Text m_unactiveText;
	private Text m_price;
	private Text m_unactivePrice;

    private IAPStoreItem m_specialOfferItem;

    /// <summary>
    /// This is true from the click until the purchase is settled; while it is set, Update leaves
    /// the card's state alone.
    /// </summary>
    private bool m_inBuyingProcess;
    /// <summary>
    /// Holds the last availability applied to the visuals, so UpdateState redraws only when it
    /// changes or when forced.
    /// </summary>
    private bool m_isAvailable;

    private int m_currentTimeLeft = int.MaxValue;
    private float m_spinsAmountY = -0.17f;

	private void Awake()
	{
		m_buyButton = GetComponent<Button>();
		m_background = transform.Find("Back").GetComponent<Image>();
		m_icon = transform.Find("Icon").GetComponent<Image>();
		m_btnIcon = transform.Find("btn").GetComponent<Image>();
		m_soldOut = transform.Find("SoldOut").GetComponent<Image>();
		m_text = transform.Find("Text").GetComponent<Text>();
        m_unactiveText = transform.Find("UnactiveText").GetComponent<Text>();
		m_price = transform.Find("Price").GetComponent<Text>();
        m_unactivePrice = transform.Find("UnactivePrice").GetComponent<Text>();
	}

	public virtual void Init(IAPStoreItem specialOfferItem)
	{
		m_specialOfferItem = specialOfferItem;
		m_icon.sprite = CommonAnimations.ShopAtlas[m_specialOfferItem.storeItemConfig.iconName];
		m_price.text = m_specialOfferItem.Price;
        m_unactivePrice.text = m_specialOfferItem.Price;

		string description = string.Empty;
        // Each item adds one chunk to the description: an Upgrades item with amount 1 gives "LEVEL
        // UP" and one with amount 3 gives "3 LEVEL UPS"; any other item gives its amount followed
        // by its product type name. Chunks are joined by a "+" on its own line.
        foreach (StoreItemConfig item in m_specialOfferItem.storeItemConfig.items)
        {
            if (item.productType == ProductType.Upgrades)
            {
                description += item.amount == 1 ? "LEVEL UP" : $"{item.amount} LEVEL UPS";
            }
            else
            {
                description += $"{item.amount} {item.productType.ToString()}";
            }

            // The item is checked against the list's last entry so that no separator trails the
            // text. An earlier entry that compares equal to the last one would also get no
            // separator.
            if (item != m_specialOfferItem.storeItemConfig.items[m_specialOfferItem.storeItemConfig.items.Count - 1])
            {
                description += "\n+\n";
            }
        }

		m_text.text = description;
		m_unactiveText.text = description;

        // Each of the three images gets a GrayScale component here, switched off for now, because
        // UpdateState fetches it with no null check.
        foreach (Image image in new Image[] { m_background, m_icon, m_btnIcon })
        {
            GrayScale grayscale = image.GetComponent<GrayScale>();
            if (grayscale == null)
            {
                grayscale = image.gameObject.AddComponent<GrayScale>();
            }
            grayscale.enabled = false;
        }

        // Forcing the update applies the visuals even when the availability matches the default
        // value false.
        UpdateState(true);
	}

    private void ReloadSpecialOfferItem()
    {
        // Rebuilds the card from the store config entry whose key is the offer id held in the
        // player state.
        Init(new IAPStoreItem(GameConfig.Instance.storeItems[UserState.CurrentPlayer.specialOffer.GetString("id")]));
    }

	private void Start()
	{
		m_buyButton.onClick.AddListener(OnClick);
	}

	private void OnDestroy()
	{
		// A purchase that ends after the card is gone is not handled by it.
		Purchaser.Instance.PurchaseCompleteWithResponse -= OnPurchaseComplete;
		Purchaser.Instance.PurchaseFailed -= OnPurchaseFailed;
	}

	/// <summary>
	/// Handlers are subscribed just before BuyProductID, so they are in place however soon the
	/// purchaser reports back. Pressing the card disables its button until a handler releases it.
	/// </summary>
	private void OnClick()
	{
        SetPressed(true);
        m_inBuyingProcess = true;

		// Disable UI interactions
		UIManager.Instance.DisableUIInteractions(UIInteractionDisableKey.Shop);
		UIManager.Instance.DisableAutomaticUIUpdates();

		// Show overlay loading UI (to prevent collection etc.)
		UIManager.Instance.ShowOverlayUI(false);

		// Hook up Purchase callbacks
		Purchaser.Instance.PurchaseCompleteWithResponse += OnPurchaseComplete;
        Purchaser.Instance.PurchaseFailed += OnPurchaseFailed;

		// Call Purchase API
		Purchaser.Instance.BuyProductID(m_specialOfferItem.ProductID);
	}

	/// <summary>
	/// Both events are unsubscribed in either handler, so a later purchase that ends does not reach
	/// this card again.
	/// </summary>
	private void OnPurchaseComplete(string productId, NetworkResponse response)
	{
		// Release Purchase callbacks
		Purchaser.Instance.PurchaseCompleteWithResponse -= OnPurchaseComplete;
		Purchaser.Instance.PurchaseFailed -= OnPurchaseFailed;

		// Hide overlay UI
		UIManager.Instance.HideOverlayUI();

        // Check if Buy Action returned a reward
        if (response.ResponseData.ContainsKey("reward"))
        {
            ComboReward comboReward = AssetUtils.GetGameObject("UI/ComboUpgrade/ComboReward").GetComponent<ComboReward>();
            comboReward.Init(response.ResponseData.GetObject("reward"), "2");
            comboReward.Show(animate: false);
            // The unlock waits for the reward popup's Finished event. m_inBuyingProcess stays true
            // until then, so Update can't change the card under the popup.
            comboReward.Finished += () =>
            {
                // Enable UI interactions after finished animation
                UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Shop);
                SetPressed(false);
                m_inBuyingProcess = false;
            };
        }
        else
        {
            // Enable UI interactions
            UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Shop);
            SetPressed(false);
            m_inBuyingProcess = false;
        }
	}

	private void OnPurchaseFailed(string productId)
	{
		// Release Purchase callbacks
		Purchaser.Instance.PurchaseCompleteWithResponse -= OnPurchaseComplete;
		Purchaser.Instance.PurchaseFailed -= OnPurchaseFailed;

        SetPressed(false);
        m_inBuyingProcess = false;

		// Enable UI interactions
		UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Shop);
		UIManager.Instance.EnableAutomaticUIUpdates();
		
		// Enable Shop UI & hide overlay
		UIManager.Instance.HideOverlayUI();
	}

    private void SetPressed(bool pressed)
    {
        m_buyButton.interactable = !pressed;
    }

    /// <summary>
    /// The offer is active when the player state has an "id", and available only if
    /// HaveSpecialOffer also agrees. Availability swaps the normal and grey text/price pairs, greys
    /// the three images, shows the sold-out badge, sets the button and reports to the shop.
    /// </summary>
    protected void UpdateState(bool force = false)
    {
        bool isSpecialOfferActive = UserState.CurrentPlayer.specialOffer.ContainsKey("id");
        bool isSpecialOfferAvailable = isSpecialOfferActive && UserState.CurrentPlayer.HaveSpecialOffer();
        if (m_isAvailable != isSpecialOfferAvailable || force)
        {
            m_isAvailable = isSpecialOfferAvailable;

            m_text.gameObject.SetActive(isSpecialOfferAvailable);
            m_price.gameObject.SetActive(isSpecialOfferAvailable);

            m_unactiveText.gameObject.SetActive(!isSpecialOfferAvailable);
            m_unactivePrice.gameObject.SetActive(!isSpecialOfferAvailable);

            foreach (Image image in new Image[] { m_background, m_icon, m_btnIcon })
            {
                GrayScale grayscale = image.GetComponent<GrayScale>();
                grayscale.enabled = !isSpecialOfferAvailable;
            }

            m_soldOut.gameObject.SetActive(!isSpecialOfferAvailable);

            // This also sets the button that SetPressed controls. Update skips this method during
            // a purchase, so a pressed button is not re-enabled mid-purchase.
            m_buyButton.interactable = m_isAvailable;
            Shop.Instance.SetInFactActive(isSpecialOfferAvailable);
        }
    }

    /// <summary>
    /// A changed offer id reloads the whole card; otherwise, and with no id at all, availability is
    /// only refreshed while no purchase is in flight.
    /// </summary>
    private void Update()
    {
        // The offer id is compared with the loaded item's ProductID, so Init must have run before
        // the first Update.
        if (UserState.CurrentPlayer.specialOffer.ContainsKey("id") && UserState.CurrentPlayer.specialOffer.GetString("id") != m_specialOfferItem.ProductID)
        {
            ReloadSpecialOfferItem();
        }
        else
        {
            if (!m_inBuyingProcess)
            {
                UpdateState(false);
            }
        }
    }
}
