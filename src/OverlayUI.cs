/*
 * Shows a dimming overlay with an optional spinner. Show activates the object and fades the dim to
 * half alpha; Hide either fades both out and deactivates on completion, or zeroes their alpha and
 * deactivates at once. Each method returns this so calls can be chained, and Awake starts it
 * hidden without animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OverlayUI : MonoBehaviour {
    [SerializeField]
    private Canvas m_canvas;
    [SerializeField]
    private Image m_overlay;
    [SerializeField]
    private Image m_spinner;

    [SerializeField]
    private Button m_button;

    [SerializeField]
    private bool m_isRoot;

    void Awake() {
        Hide(false);
    }

    private void Start() {
        if (m_isRoot) {
            transform.SetParent(GameObject.Find("UIRoot").transform, false);
            GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
        }
    }

    public OverlayUI SetSortingOrder(int order) {
        m_canvas.sortingOrder = order;
        return this;
    }

    public OverlayUI Show(bool showSpinner) {
        gameObject.SetActive(true);
        m_overlay.DOKill();
        // The dim fade ignores time scale, so it still runs at time scale zero; the spinner fade
        // does not.
        m_overlay.DOFade(0.5f, 0.5f).SetEase(Ease.OutExpo).SetUpdate(UpdateType.Normal, true);
        if (showSpinner) {
            m_spinner.DOKill();
            m_spinner.DOFade(1f, 0.5f).SetEase(Ease.OutExpo);
            m_spinner.transform.DOKill();
            // Turns 90 degrees every 0.2 s, relative and incremental, so it spins continuously
            // until killed.
            m_spinner.transform.DORotate(new Vector3(0, 0, -90), 0.2f).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
        return this;
    }

    public OverlayUI Hide(bool animate) {
        m_overlay.DOKill();
        m_spinner.DOKill();
        if (animate) {
            m_spinner.DOFade(0, 0.4f).SetEase(Ease.OutExpo);
            // Deactivation waits for the overlay fade so the fade-out stays visible.
            m_overlay.DOFade(0, 0.5f).SetEase(Ease.OutExpo).OnComplete(() => {
                gameObject.SetActive(false);
            });
        }
        else {
            m_overlay.color = new UnityEngine.Color(m_overlay.color.r, m_overlay.color.g, m_overlay.color.b, 0);
            m_spinner.color = new UnityEngine.Color(m_spinner.color.r, m_spinner.color.g, m_spinner.color.b, 0);
            m_spinner.transform.DOKill();
            gameObject.SetActive(false);
        }
        return this;
    }

    public void AddOnClick(UnityEngine.Events.UnityAction action) {
        m_button.onClick.AddListener(action);
    }
}
