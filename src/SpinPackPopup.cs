/*
 * Lets the player use a stored spin pack. With none left, the art is greyed out and the main
 * button opens the spins shop. Otherwise the button spends one pack through the server and plays
 * the prize. Both paths end by clicking the close button, so any close listeners run.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinPackPopup : Popup
{
    [SerializeField]
    GrayScale m_grayScale;

    [SerializeField]
    Text m_amountText;

    protected override void Awake()
    {
        base.Awake();

        m_amountText.text = string.Format("X{0}", UserState.CurrentPlayer.spinPacks);

        if (UserState.CurrentPlayer.spinPacks == 0)
        {
            m_grayScale._EffectAmount = 1;
            SetMainButtonOpenSpinsShop();
        }
        else
        {
            m_grayScale._EffectAmount = 0;
            SetMainButtonText("use_spin_pack");
            AddOnMainBtnClick(UseSpinPack);
        }
    }

    void UseSpinPack()
    {
        Singleton<NetworkManager>.Instance.UseSpinPack(response =>
        {
            if (response.IsSuccessful)
            {
                // An empty object pushed as a popup keeps the overlay up during the prize
                // animation; the animation's callback pops it and destroys it.
                GameObject fakeForOverlay = new GameObject();
                fakeForOverlay.name = "FakeForOverlay";
                UIManager.Instance.PushPopupUI(fakeForOverlay);

                // The local roulette count drops only after the server reports success.
                GameManager.Instance.roulette.spinPack.Amount--;

                int amount = response.ResponseData.GetInt("productAmount");
                var productType = (PrizeType)System.Enum.Parse(typeof(PrizeType), response.ResponseData.GetString("productType"));
                CommonAnimations.PlayAnimationByPrize(amount, productType, () =>
                {
                    UIManager.Instance.PopPopupUI(fakeForOverlay);
                    Utils.Destroy(fakeForOverlay);
                });
            }

            // Closes whether or not the request succeeded.
            ClickCloseBtn();
        }); 
    }

    void SetMainButtonOpenSpinsShop()
    {
        SetMainButtonText("get_more_spin_packs");
        // Opens the shop before closing this popup.
        AddOnMainBtnClick(() =>
        {
            UIManager.Instance.ShowSpinsShopPopup();
            ClickCloseBtn();
        });
    }
}
