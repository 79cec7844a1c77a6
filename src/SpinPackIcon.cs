/*
 * Runs a spin-pack counter button for the wheel screen that shows the player's pack count, turns
 * gray at zero and opens the spin packs popup when clicked. Create pulls the prefab through
 * AssetUtils, Awake records the button's and label's rest scale and position, and Start docks the
 * icon near the left of the UI camera view. Show and Hide scale the whole icon in and out, and
 * setting Amount plays a short bump that returns to the recorded rest values. While the icon is
 * shown, packs remain and the spin balance is zero, Update pulses the button every four seconds as
 * a hint.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpinPackIcon : MonoBehaviour
{
    [SerializeField] private Button m_button;
    [SerializeField] private TextMeshProUGUI m_amountText;

    /// <summary>
    /// Rest values taken in Awake; every bump and pulse tween returns to these, so they must be
    /// read before any animation runs.
    /// </summary>
    private Vector3 buttonScale;
    private Vector3 textScale;
    private Vector3 textPosition;
    private GrayScale m_grayScale;

    /// <summary>
    /// Time.time after which Update may start the next hint pulse; it starts at 0, so the first
    /// frame that meets the condition pulses at once.
    /// </summary>
    private float nextHintAnimationTime = 0f;

    /// <summary>
    /// Recomputed in Start from the camera width; showPosY stays fixed.
    /// </summary>
    private float showPosX = 0f;
    private float showPosY = -8.5f;
    
    private bool isVisible = false;
    private int amount = 0;

    public bool IsVisible
    {
        get { return isVisible; }
    }

    public int Amount
    {
        get { return amount; }
        set
        {
            this.amount = value;

            m_amountText.text = string.Format("x{0}", amount);

            // Stopping running tweens first means a quick second change does not stack bumps and
            // leave the button or text stuck enlarged.
            m_amountText.transform.DOKill();
            m_button.transform.DOKill();

            // animate text scale
            Vector3 newScale = new Vector3(1.1f * textScale.x, 1.1f * textScale.y, textScale.z);
            // The label grows for 0.1s and then shrinks back over 0.2s; with textScale (1,1,1) it
            // peaks at (1.1,1.1,1), and z is left as it was.
            m_amountText.transform.DOScale(newScale, 0.1f).OnComplete(() => {
                m_amountText.transform.DOScale(textScale, 0.2f);
            });

            // animate text position
            Vector3 newTextPosition = textPosition + 0.2f * Vector3.up;
            m_amountText.transform.DOLocalMove(newTextPosition, 0.1f)
                                  .OnComplete(() => {
                m_amountText.transform.DOLocalMove(textPosition, 0.2f);
            });


            // animate button scale
            newScale = new Vector3(1.1f * buttonScale.x, 1.1f * buttonScale.y, buttonScale.z);
            m_button.transform.DOScale(newScale, 0.1f).OnComplete(() =>
            {
                m_button.transform.DOScale(buttonScale, 0.2f);
            });

            // Gray only at exactly zero packs.
            m_grayScale.enabled = (amount == 0);
        }
    }

    public static SpinPackIcon Create()
    {
        SpinPackIcon spinPackIcon = AssetUtils.GetGameObject("Wheel/SpinPackIcon").GetComponent<SpinPackIcon>();
        spinPackIcon.gameObject.SetActive(false);
        return spinPackIcon;
    }

    void Awake()
    {
        // Reads the count directly, so the first value appears without the bump animation.
        amount = UserState.CurrentPlayer.spinPacks;
        m_amountText.text = string.Format("x{0}", amount);

        buttonScale = m_button.transform.localScale;
        textScale = m_amountText.transform.localScale;
        textPosition = m_amountText.transform.localPosition;

        m_button.onClick.AddListener(UIManager.Instance.ShowSpinPacksPopup);

        m_grayScale = m_button.transform.GetComponent<GrayScale>();
        m_grayScale.enabled = (amount == 0);

        // The icon starts inactive and waits for Show.
        gameObject.SetActive(false);
    }

    void Start()
    {
        // The icon sits 1.2 units to the right of the camera's left edge; with pixelWidth 1080 and
        // 100 pixels per unit it gets x = -5.4 + 1.2 = -4.2.
        showPosX = -0.5f * GameManager.Instance.uiCamera.pixelWidth / GameManager.Instance.UIPixelsPerUnit() + 1.2f;

        // Parent first without keeping the world position, then set the world position, so the new
        // parent cannot shift it.
        transform.SetParent(GameObject.Find("UIRoot").transform, false);
        transform.position = new Vector3(showPosX, showPosY, transform.position.z);

        GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;

        // immediately hide
        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        if (isVisible && amount > 0 && UserState.CurrentPlayer.spinsBalance == 0)
        {
            if (Time.time > nextHintAnimationTime)
            {
                // Set even when the pulse is skipped, so the next check comes four seconds later
                // either way.
                nextHintAnimationTime = Time.time + 4f;

                if (!DOTween.IsTweening(m_button.transform)) // animate only if not already animated
                {
                    Vector3 newScale = new Vector3(1.15f * buttonScale.x, 1.15f * buttonScale.y, buttonScale.z);
                    // Four yoyo loops of 0.2s make two grow-and-shrink pulses in 0.8s, and
                    // OnComplete snaps the button back to exactly buttonScale.
                    m_button.transform.DOScale(newScale, 0.2f).SetLoops(4, LoopType.Yoyo).OnComplete(() => {
                        m_button.transform.localScale = buttonScale;
                    });
                }
            }
        }
    }

    public void Show()
    {
        if (isVisible) return;

        gameObject.SetActive(true);
        transform.DOScale(1f, 0.3f).SetEase(Ease.OutElastic, 0.5f, 0.5f);
        isVisible = true;

        ToVisible();
    }

    public void Hide(bool remainActive = false)
    {
        if (!isVisible) return;

        isVisible = false;
        // isVisible is cleared before the shrink ends, so Show can run again at once; remainActive
        // keeps the object active at zero scale.
        transform.DOScale(0f, 0.2f).OnComplete(() => {
            gameObject.SetActive(remainActive);
        });
    }

    public void ToInvisible()
    {
        // Only fades and blocks clicks; isVisible is left as it is, so Update can still pulse the
        // faded button.
        m_button.interactable = false;
        m_button.GetComponent<Image>().DOFade(0f, 0.1f);
        m_amountText.DOFade(0f, 0.1f);
    }

    public void ToVisible()
    {
        m_button.interactable = true;
        // The 0.15s delay lets a fade-out started by ToInvisible, which takes 0.1s, finish before
        // the fade-in begins.
        m_button.GetComponent<Image>().DOFade(1f, 0.2f).SetDelay(0.15f);
        m_amountText.DOFade(1f, 0.2f).SetDelay(0.15f);
    }
}
