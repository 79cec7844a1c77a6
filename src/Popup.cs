/*
 * Base behaviour for popup windows. Awake finds the canvas and the optional main and close buttons
 * under Frame, wires their default click handling and records the open position. If a closed
 * position is set before Start, the popup animates from that point at zero scale to its open
 * position, and Close plays the reverse before destroying; otherwise Close destroys at once.
 * IsDestroyed is shared with subclasses so delayed callbacks can tell that the popup is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class Popup : MonoBehaviour
{
    protected Button m_closeButton;
    protected Button m_mainButton;
    protected Canvas m_canvas;
    protected Vector3 m_openPosition;
    /// <summary>
    /// Null means no open or close animation; set through SetClosedPosition.
    /// </summary>
    protected Vector3? m_closedPosition;
	protected bool IsDestroyed;

    public bool closeOnBackgroundClick;

    protected virtual void Awake()
    {
        m_canvas = GetComponentInChildren<Canvas>();

        // The main button is optional, but AddOnMainBtnClick needs it, so subclasses that add
        // listeners need a Frame/Button child.
        Transform mainButtonTransform = m_canvas.transform.Find("Frame/Button");
        if (mainButtonTransform != null)
        {
            m_mainButton = mainButtonTransform.GetComponent<Button>();
            // Registered first, so it runs before any listener added by subclasses.
            AddOnMainBtnClick(() =>
            {
                m_mainButton.interactable = false;
                MasterAudio.PlaySoundAndForget("ui_popup_close");
            });
        }

        Transform closeButtonTransform = m_canvas.transform.Find("Frame/CloseButton");
        if (closeButtonTransform != null)
        {
            m_closeButton = closeButtonTransform.GetComponent<Button>();
            m_closeButton.onClick.AddListener(Close);
        }

        if (UIManager.Instance != null)
            MasterAudio.PlaySoundAndForget("ui_open_very_short");

        // Captured in Awake, before Start moves the popup to the closed position.
        m_openPosition = transform.position;
    }

    public void Close()
    {
        // IsDestroyed, set by the first Close, makes repeated Close calls do nothing.
        if (IsDestroyed)
            return;
        IsDestroyed = true;

        if (UIManager.Instance != null)
            UIManager.Instance.PopPopupUI(gameObject);

        if (m_closedPosition != null)
            CloseAnimation();
        else         
            Utils.Destroy(gameObject);

        MasterAudio.PlaySoundAndForget("ui_popup_close");
    }

    protected virtual void Start()
    {
        if (GameManager.Instance != null)
            GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;

        // Only a closed position set before Start produces the opening animation.
        if (m_closedPosition != null)
        {
            transform.localScale = Vector3.zero;
            transform.position = m_closedPosition.Value;
            OpenAnimation();
        }
    }

    void OnDestroy()
    {
		// Also marks popups destroyed without Close, so later Close calls and pending callbacks
		// return early.
		IsDestroyed = true;
    }

    public void SetSortingOrder(int order)
    {
        m_canvas.sortingOrder = order;
    }

    public void AddOnMainBtnClick(UnityAction action)
    {
        m_mainButton.onClick.AddListener(action);
    }

    public void AddOnCloseBtnClick(UnityAction action)
    {
        // Removing and re-adding Close keeps it last, so the new action runs before the popup
        // closes.
        m_closeButton.onClick.RemoveListener(Close);

        m_closeButton.onClick.AddListener(action);
        m_closeButton.onClick.AddListener(Close);
    }

    public bool IsCloseBtnExists()
    {
        return m_closeButton != null;
    }

    public void ClickCloseBtn()
    {
        // Runs every close listener, custom actions included, the same as a real click.
        m_closeButton.onClick.Invoke();
    }

    public void SetMainButtonText(string key)
    {
        // Only changes the LocalizedText key; the shown text follows from that component.
        m_mainButton.GetComponentInChildren<LocalizedText>().key = key;
    }

    public void SetClosedPosition(Vector3 closedPos)
    {
        m_closedPosition = closedPos;
    }

    void OpenAnimation()
    {
        transform.DOScale(1, 0.5f).SetEase(Ease.OutElastic, 0.5f, 0.5f);
        transform.DOMove(m_openPosition, 0.5f).SetEase(Ease.OutElastic, 0.5f, 0.5f);
    }

    void CloseAnimation(float timeMultiplier = 1)
    {
        transform.DOScale(0, 0.2f * timeMultiplier).SetEase(Ease.InSine);
        transform.DOMove(m_closedPosition.Value, 0.2f * timeMultiplier).SetEase(Ease.InSine).OnComplete(() =>
        {
            Utils.Destroy(gameObject);
        });
    }
}
