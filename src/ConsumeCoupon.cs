/*
 * Redeems a typed coupon code through the network manager and shows the prize it grants. Editing
 * the input clears the sent flag and hides the error, Update enables the main button only for
 * non-empty text that has not been sent yet, and Consume sends the code and then either closes
 * with a prize animation or reveals the error.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsumeCoupon : Popup {
    private GameObject m_error;
    private Button m_fbLinkBtn;
    private InputField m_input;
    private bool m_currentCodeSent;
    private bool m_currentIsValid = true;

    protected override void Awake() {
        base.Awake();
        AddOnMainBtnClick(Consume);

        m_fbLinkBtn = transform.Find("Canvas/Frame/FBLink").GetComponent<Button>();
        m_fbLinkBtn.onClick.AddListener(() => {
            m_fbLinkBtn.enabled = false;
            UIManager.Instance.OpenFacebookPage();
            Close();
        });

        m_error = transform.Find("Canvas/Frame/ErrorText").gameObject;
        m_error.SetActive(false);

        m_input = transform.Find("Canvas/Frame/InputField").GetComponent<InputField>();
        m_input.onValueChanged.AddListener((string v) => {
            m_currentCodeSent = false;
            m_error.SetActive(false);
        });
    }

    private bool Validate() {
        return m_input.text.Length > 0;
    }

    private void Consume() {
        // Set before the request so Update disables the button at once; after a failure it stays
        // off until the text changes.
        m_currentCodeSent = true;

        Singleton<NetworkManager>.Instance.ConsumeCoupon(m_input.text, delegate(NetworkResponse r) {
            if (r.IsSuccessful) {
                Close();
                int amount = r.ResponseData.GetInt("productAmount");
                // Enum.Parse throws if the server's product type string matches no PrizeType name.
                PrizeType type = (PrizeType)System.Enum.Parse(typeof(PrizeType), r.ResponseData.GetString("productType"));
                CommonAnimations.PlayAnimationByPrize(amount, type);
            }
            else {
                m_error.SetActive(true);
            }
        });
    }

    private void Update() {
        m_mainButton.interactable = !m_currentCodeSent && m_input.text.Length > 0;
    }
}
