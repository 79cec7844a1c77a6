/*
 * Runs a shop button that grows into view once a configured time has passed since the first island
 * was completed, shrinks away on Hide, and opens the shop when clicked. The `Visible`,
 * `startTutorialOnShow` and `displaySpecialOfferBubbleOnShow` flags let callers ask for the
 * tutorial step or the special offer bubble before the button is shown, and `Show` acts on them
 * later. The bubble starts at the button's local Y with zero scale, pops up to its authored Y,
 * wobbles twice and hides itself after 20 s. `SetBadge` shows a count from the shop.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShopButton : MonoBehaviour {
    [SerializeField] Button m_button;
    [SerializeField] Image m_badge;
    [SerializeField] Text m_badgeText;

    [SerializeField] GameObject m_specialOfferBubble;
    /// <summary>
    /// The bubble's authored local Y, read in Awake before the bubble is moved.
    /// </summary>
    float m_specialOfferBubbleShownY;
    /// <summary>
    /// The button's local Y as read in Awake; `HideSpecialOfferBubble` moves the bubble back to it.
    /// </summary>
    float m_specialOfferBubbleHiddenY;

    public bool displaySpecialOfferBubbleOnShow;
    public bool startTutorialOnShow;
    bool m_isDisplayStarted;

    public static ShopButton Instance { get; private set; }
    public bool Visible { get; private set; }

    void Awake () {
        Instance = this;

        Visible = false;
        transform.localScale = Vector3.zero;

        // Must be read before the next lines move the bubble, or the authored position would be
        // lost.
        m_specialOfferBubbleShownY = m_specialOfferBubble.transform.localPosition.y;
        m_specialOfferBubble.SetActive(false);
        // The two-argument Vector3 sets z to 0.
        m_specialOfferBubble.transform.localPosition = new Vector3(m_specialOfferBubble.transform.localPosition.x, transform.localPosition.y);
        m_specialOfferBubble.transform.localScale = Vector3.zero;
        m_specialOfferBubbleHiddenY = transform.localPosition.y;

        // If the bubble is showing, the shop is told to scroll to its special offer section on
        // opening.
        m_button.onClick.AddListener(() => {
            if (m_specialOfferBubble != null && m_specialOfferBubble.activeSelf) {
                Shop.Instance.onShowScrollTo = Shop.Instance.specialOfferSection;
            }
            Shop.Instance.Show();
        });
    }
    void Start () {
        // Passing false keeps the local position and scale values unchanged under the new parent.
        transform.SetParent(GameObject.Find("UIRoot").transform, false);
        GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
    }

    void Update () {
        // The button comes once the configured time has passed since the first island was
        // completed: the first time through its tutorial step, which shows it.
        UserState player = UserState.CurrentPlayer;
        // A zero completion time means the first island is not done. For example, completion at
        // 1000 with a configured gap of 300 shows the button once the estimated server time
        // reaches 1300. `m_isDisplayStarted` makes this run only once.
        if (m_isDisplayStarted || player.firstIslandCompleteTime == 0
            || GameState.Instance.EstimatedServerTime < player.firstIslandCompleteTime + GameConfig.Instance.timeBetweenFirstIslandCompleteAndShopButtonDisplay) return;

        m_isDisplayStarted = true;
        if (TutorialManager.Instance.IsTutorialStepCompleted(TutorialStep.ShopButton)) {
            Show();
        } else {
            StartTutorial();
        }
    }

    public void Show () {
        // Repeated calls do nothing once Visible. Visible is set before any animation runs.
        if (Visible) return;

        Visible = true;

        transform.localScale = Vector3.zero;
        gameObject.SetActive(true);

        // Passing true completes running tweens on the transform, such as a Hide shrink, so they
        // cannot fight the scale-in.
        transform.DOKill(true);

        if (startTutorialOnShow) {
            startTutorialOnShow = false;
            // The tutorial step's end shows the button, so it is not Visible until then.
            Visible = false;
            StartTutorial();
        } else {
            transform.DOScale(1f, 0.7f).SetEase(Ease.OutElastic, 0.5f, 0.5f).OnComplete(() => {
                if (displaySpecialOfferBubbleOnShow) {
                    displaySpecialOfferBubbleOnShow = false;
                    ShowSpecialOfferBubble();
                }
            });
        }
    }

    public void Hide () {
        if (!Visible) return;

        Visible = false;

        transform.DOKill(true);

        transform.DOScale(0f, 0.3f).SetEase(Ease.InSine);
        // The 0.4 s delay outlasts the 0.3 s shrink, so the object is deactivated only after it
        // reaches zero, unless Show has come in between.
        DOVirtual.DelayedCall(0.4f, () => {
            if (!Visible) gameObject.SetActive(false);
        }, false);
    }

    public void SetBadge () {
        // A count of zero or less hides the badge.
        int badgeNumber = Shop.Instance.CalcBadgeNumber();
        if (badgeNumber > 0) {
            m_badgeText.text = badgeNumber.ToString();
            m_badge.gameObject.SetActive(true);
        } else {
            m_badge.gameObject.SetActive(false);
        }
    }

    public void Nudge () {
        // Four yoyo loops take 0.6 s in all: up to 1.3, back, up and back, ending at the scale
        // held when the call began.
        transform.DOScale(1.3f, 0.15f).SetEase(Ease.InOutSine).SetLoops(4, LoopType.Yoyo);
    }

    public void ShowSpecialOfferBubble () {
        // While hidden, the request is kept, and the end of Show's scale-in calls this again.
        if (!Visible) {
            displaySpecialOfferBubbleOnShow = true;
            return;
        }
        // Records the showing in the error counter, on the server and in the player's offer state.
        ErrorHandler.Instance.IncrementCounter(DebugInfoCounter.special_offer_bubble);

        NetworkManager.Instance.SetSpecialOfferShown();

        UserState.CurrentPlayer.specialOffer["is_shown"] = true;

        m_specialOfferBubble.SetActive(true);
        // A zero-length rotate clears any tilt left by an earlier wobble.
        m_specialOfferBubble.transform.DORotate(Vector3.zero, 0);

        // Timeline: it rises and grows from 0 s to 1 s, wobbles at 1.2 s and again at 10 s, and
        // hides at 20 s.
        DOTween.Sequence()

            .Insert(0f, m_specialOfferBubble.transform.DOLocalMoveY(m_specialOfferBubbleShownY, 1f).SetEase(Ease.OutElastic, 0.5f, 0.5f))
            .Insert(0f, m_specialOfferBubble.transform.DOScale(1f, 1f).SetEase(Ease.OutElastic, 0.5f, 0.5f))
            .Insert(1.2f, rotateSpecialOfferBubble())
            .Insert(10f, rotateSpecialOfferBubble())
            .InsertCallback(20f, new TweenCallback(HideSpecialOfferBubble));
    }

    /// <summary>
    /// Nine rotations alternate sides with shrinking angles, from -4 down to 0 degrees. The steps
    /// shorten from 0.1 s to 0.02 s, for 0.54 s in all, and end upright.
    /// </summary>
    DG.Tweening.Sequence rotateSpecialOfferBubble () {
        return DOTween.Sequence()
            .Append(
                m_specialOfferBubble.transform.DOLocalRotate(
                    new Vector3(0, 0, -4f),
                    0.1f
                ).SetEase(Ease.OutBack, 0.5f, 0.5f)
            )
            .Append(
                m_specialOfferBubble.transform.DOLocalRotate(
                    new Vector3(0, 0, 3.5f),
                    0.09f
                ).SetEase(Ease.OutBack, 0.5f, 0.5f)
            )
            .Append(
                m_specialOfferBubble.transform.DOLocalRotate(
                    new Vector3(0, 0, -3f),
                    0.08f
                ).SetEase(Ease.OutBack, 0.5f, 0.5f)
            )
            .Append(
                m_specialOfferBubble.transform.DOLocalRotate(
                    new Vector3(0, 0, 2.5f),
                    0.07f
                ).SetEase(Ease.OutBack, 0.5f, 0.5f)
            )
            .Append(
                m_specialOfferBubble.transform.DOLocalRotate(
                    new Vector3(0, 0, -2f),
                    0.06f
                ).SetEase(Ease.OutBack, 0.5f, 0.5f)
            )
            .Append(
                m_specialOfferBubble.transform.DOLocalRotate(
                    new Vector3(0, 0, 1.5f),
                    0.05f
                ).SetEase(Ease.OutBack, 0.5f, 0.5f)
            )
            .Append(
                m_specialOfferBubble.transform.DOLocalRotate(
                    new Vector3(0, 0, -1f),
                    0.04f
                ).SetEase(Ease.OutBack, 0.5f, 0.5f)
            )
            .Append(
                m_specialOfferBubble.transform.DOLocalRotate(
                    new Vector3(0, 0, 0.5f),
                    0.03f
                ).SetEase(Ease.OutBack, 0.5f, 0.5f)
            )
            .Append(
                m_specialOfferBubble.transform.DOLocalRotate(
                    new Vector3(0, 0, 0f),
                    0.02f
                ).SetEase(Ease.OutBack, 0.5f, 0.5f)
            )
            ;
    }

    public void HideSpecialOfferBubble () {
        m_specialOfferBubble.transform.DOLocalMoveY(m_specialOfferBubbleHiddenY, 0.5f).SetEase(Ease.OutElastic, 0.5f, 0.5f);
        // The bubble is deactivated only when the 0.5 s shrink completes.
        m_specialOfferBubble.transform.DOScale(0, 0.5f).SetEase(Ease.OutElastic, 0.5f, 0.5f).OnComplete(() => {
            m_specialOfferBubble.SetActive(false);
        });
    }

    public void StartTutorial () {
        // The callback runs when the tutorial step ends. The 1.3 s delay before Nudge outlasts
        // Show's 0.7 s scale-in.
        TutorialManager.Instance.StartTutorialStep(TutorialStep.ShopButton, () => {
            Instance.Show();
            Utils.DelayedCall(transform, 1.3f, Nudge);
        });
    }
}
