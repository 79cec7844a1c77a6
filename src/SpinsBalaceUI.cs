/*
 * Shows the player's spin balance, the maximum and the refill countdown. Init sets the maximum
 * label and then pulls the balance from the player state through SpinsCount. AnimateSpinCount
 * tweens that property, so the label counts up or down step by step. NextRefill turns seconds into
 * a localized countdown or a "full" label. The roulette's plus button opens the spins shop only
 * while the roulette is idle or out of spins.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Boomlagoon.JSON;
using TMPro;

public class SpinsBalaceUI : MonoBehaviour
{
    private TextMeshProUGUI spinsCount = default;
    private TextMeshProUGUI maxSpins = default;
    private Button plusButton = default;
    private TextMeshProUGUI spinsRefill = default;

    private int currNextRefill;
    private int currSpinsCount;
    private int defaultMaxSpins;

	private void Awake()
    {
        spinsCount = transform.Find("Canvas/SpinsCount").GetComponent<TextMeshProUGUI>();
        maxSpins = transform.Find("Canvas/SpinsMax").GetComponent<TextMeshProUGUI>();
        spinsRefill = transform.Find("Canvas/SpinsRefill").GetComponent<TextMeshProUGUI>();
    }

    private void Start()
    {
        plusButton = GameManager.Instance.roulette.rouletteUI.transform.Find("Canvas/PlusButton").GetComponent<Button>();
        plusButton.onClick.AddListener(() => {
            if (GameManager.Instance.roulette.state == Roulette.State.Idle
                || GameManager.Instance.roulette.state == Roulette.State.NoSpins)
            {
                UIManager.Instance.ShowSpinsShopPopup();
            }
        });
    }

    public void Init(int maxSpins)
    {
        // Setting the cached value to -1 makes the setter below see a change and write the label,
        // even when the balance equals the previous cached count.
        currSpinsCount = -1;
        defaultMaxSpins = maxSpins;
        this.maxSpins.text = maxSpins.ToString();
        SpinsCount = UserState.CurrentPlayer.spinsBalance;
    }

    public void AnimateSpinCount(int target)
    {
        // The int tween assigns each in-between value through the setter over 1 s, so the text
        // updates as the value moves.
        DOTween.To(() => SpinsCount, x => SpinsCount = x, target, 1f);
    }

    public int SpinsCount
    {
        get
        {
            return currSpinsCount;
        }
        set
        {
            if (value != currSpinsCount)
            {
                spinsCount.text = value.ToString();
                currSpinsCount = value;

                // A balance at or above the default maximum also replaces the maximum label; for
                // example, 60 with a default of 50 shows 60 for both. Dropping back below the
                // default does not restore that label; only Init does.
                if (currSpinsCount >= defaultMaxSpins)
                {
                    maxSpins.text = currSpinsCount.ToString();
                }
            }
        }
    }

    public int NextRefill
    {
        set
        {
            if (value != currNextRefill)
            {
                currNextRefill = value;
                    
                // A non-negative value is a number of seconds: 125 gives minutes 2 and seconds 5,
                // shown as "02:05". A negative value means no refill is pending and shows "full".
                if (value > -1)
                {
                    int minutes = value / 60;
                    int seconds = value - (minutes * 60);
                    string youWillGetXSpinsIn = string.Format(Localize.Get("x_spins_in"), GameConfig.Instance.spinsRefillAmount);
                    // Right-to-left languages put the time before the phrase instead of after it.
                    if (Localize.IsRTL())
                    {
                        spinsRefill.text = string.Format("{0:00}:{1:00}", minutes, seconds) + " " + youWillGetXSpinsIn;
                    }
                    else
                    {
                        spinsRefill.text = youWillGetXSpinsIn + " " + string.Format("{0:00}:{1:00}", minutes, seconds);
                    }
                }
                else
                {
                    spinsRefill.text = Localize.Get("full");
                }
            }
        }
    }
}
