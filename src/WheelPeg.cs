/*
 * Drives the win effects of one wheel peg through two child sprites, LitUp and Glow; Awake finds
 * both and hides them, Blink flashes LitUp, and Glow fades its sprite in and out.
 */
using UnityEngine;
using DG.Tweening;

public class WheelPeg : MonoBehaviour
{
    private SpriteRenderer litUpSprite;     // sprite that lights up when win
    private SpriteRenderer glowSprite;      // glow sprite

	void Awake()
    {
        litUpSprite = transform.Find("LitUp").GetComponent<SpriteRenderer>();
        litUpSprite.gameObject.SetActive(false);

        glowSprite = transform.Find("Glow").GetComponent<SpriteRenderer>();
        glowSprite.gameObject.SetActive(false);     // hide by default
    }

    public void Blink()     // sparkle effect (lit up / back)
    {
        litUpSprite.gameObject.SetActive(true);
        litUpSprite.color = new Color (1f, 1f, 1f, 0f);

        // Fourteen 0.1s yoyo loops take 1.4s, and with an even count LitUp ends at alpha 0 before
        // the 2s call deactivates it.
        litUpSprite.DOFade(1f, 0.1f).SetLoops(14, LoopType.Yoyo);

        Utils.DelayedCall(transform, 2f, () => {
            litUpSprite.gameObject.SetActive(false);
        });
    }

    public void Glow()
    {
        glowSprite.gameObject.SetActive(true);
        glowSprite.color = new Color(1f, 1f, 1f, 0f);
        glowSprite.DOFade(1f, 0.7f);
        // Fades in over 0.7s, holds until 1.7s, fades out over 0.4s and is deactivated at about
        // 2.1s.
        glowSprite.DOFade(0f, 0.4f).SetDelay(1.7f).OnComplete(() => {
            glowSprite.gameObject.SetActive(false);
        });
    }
}
