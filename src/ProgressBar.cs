/*
 * Drives a bar made of a front clip sprite, an optional pending sprite and an optional number
 * label. Setting Value jumps at once. Setting AnimatedValue tweens the shown number and the front
 * fill toward a target, then tweens the pending fill after a delay, and when showGradient is set
 * and the value rises it also sweeps a gradient. Every frame UpdateProgress turns the animated
 * values into clip amounts and rewrites the label only when the integer value changes. Clip
 * amounts are recomputed from maxValue each frame, so a MaxValue change shows on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ProgressBar : MonoBehaviour
{
    public float animationDuration;
    public bool showTotal;
    public bool showGradient;
    public int value;
    /// <summary>
    /// Fill amount for the front sprite, kept as a float so tweens move smoothly between integers.
    /// </summary>
    public float animatedValue;
    public int targetValue;

    public bool showPendingAnimation;
    public float pendingAnimationDuration;
    public float pendingAnimationDelay;
    public int maxDigits;
    public bool onYAxis;

    /// <summary>
    /// Trails animatedValue and drives the pending sprite.
    /// </summary>
    float pendingAnimatedValue;
    int maxValue;

    ClippingAndGradients progressSprite;
    ClippingAndGradients pendingProgressSprite;
    TextMeshProUGUI valueText;

    const float epsilon = 0.1f;
    /// <summary>
    /// -1 lies outside the usual clip range, so the first UpdateProgress always writes both clips.
    /// </summary>
    float currAnimationProgress = -1;
    float currPendingAnimationProgress = -1;
    /// <summary>
    /// -1 forces the first label write for any value that is not -1.
    /// </summary>
    int currTextValue = -1;

    void Awake()
    {
        Transform trans = transform.Find("ProgressFront");
        if (trans != null)
            progressSprite = trans.GetComponent<ClippingAndGradients>();

        trans = transform.Find("ProgressMid");
        if (trans != null)
            pendingProgressSprite = trans.GetComponent<ClippingAndGradients>();

        trans = transform.Find("Text");
        if (trans != null)
            valueText = trans.GetComponent<TextMeshProUGUI>();

        // Overwrites any inspector setting with 5.
        maxDigits = 5;

        UpdateProgress();
    }

    public void UpdateProgress()
    {
        if (progressSprite != null)
        {
            // 30 of 120 gives a clip of 1 - 0.25 = 0.75; a maxValue of 0 gives 1, the same as an
            // empty bar, and avoids dividing by zero.
            float newAnimationProgress = maxValue == 0 ? 1 : 1 - animatedValue / maxValue;
            float newPendingAnimationProgress = maxValue == 0 ? 1 : 1 - pendingAnimatedValue / maxValue;
            // Shader properties are written only when a clip amount changes.
            if (newAnimationProgress != currAnimationProgress || newPendingAnimationProgress != currPendingAnimationProgress)
            {
                currAnimationProgress = newAnimationProgress;
                currPendingAnimationProgress = newPendingAnimationProgress;

                if (onYAxis)
                    progressSprite._ClipUp = newAnimationProgress;
                else
                    progressSprite._ClipRight = newAnimationProgress;

                // The pending sprite is found only if a ProgressMid child exists, so
                // showPendingAnimation needs that child.
                if (showPendingAnimation)
                {
                    newAnimationProgress = maxValue == 0 ? 1 : 1 - pendingAnimatedValue / maxValue;
                    if (onYAxis)
                        pendingProgressSprite._ClipUp = newAnimationProgress;
                    else
                        pendingProgressSprite._ClipRight = newAnimationProgress;
                }
            }
        }

        // The label is rewritten only when the integer changes, which happens every frame while
        // value is tweening.
        if (valueText != null && value != currTextValue)
        {
            currTextValue = value;

            // With showTotal, 1500 of 3000 is shown as both numbers joined by a slash, each
            // shortened to maxDigits.
            string text = showTotal ? string.Format("{0}/{1}", Utils.NumberToShortString(value, maxDigits), Utils.NumberToShortString(maxValue, maxDigits)) : string.Format("{0}", Utils.NumberToShortString(value, maxDigits));
            if (valueText != null)
            {
                valueText.text = text;
            }
        }
    }

    void Update()
    {
        UpdateProgress();
    }

    public int MaxValue
    {
        get
        {
            return maxValue;
        }
        set
        {
            maxValue = value;
        }
    }

    /// <summary>
    /// Setting Value jumps at once, stopping the tweens of AnimatedValue: the displayed, target,
    /// animated and pending values all match.
    /// </summary>
    public int Value
    {
        get
        {
            return value;
        }
        set
        {
            // Kills only tweens whose target is this bar; the gradient tweens have no target and
            // keep running.
            this.DOKill();
            this.value = value;
            targetValue = value;
            animatedValue = value;
            pendingAnimatedValue = value;
            UpdateProgress();
        }
    }

    /// <summary>
    /// The getter returns the target, not the value currently shown.
    /// </summary>
    public int AnimatedValue
    {
        get
        {
            return targetValue;
        }
        set
        {
            if (value != targetValue)
            {
                // The gradient sweep plays only on increases, and targetValue is set first because
                // SetGradientAnimation reads it.
                if (showGradient && value > targetValue)
                {
                    targetValue = value;
                    SetGradientAnimation();
                }
                else
                {
                    targetValue = value;
                }

                DOTween.To(() => this.value, x => this.value = x, value, animationDuration).SetEase(Ease.OutCirc).SetTarget(this);
                DOTween.To(() => animatedValue, x => animatedValue = x, value, animationDuration).SetEase(Ease.OutCirc).SetTarget(this);
                // The pending fill starts only after the front tween's duration plus
                // pendingAnimationDelay, so it lags behind the front fill.
                DOTween.To(() => pendingAnimatedValue, x => pendingAnimatedValue = x, value, pendingAnimationDuration).SetEase(Ease.OutCirc).SetDelay(animationDuration + pendingAnimationDelay).SetTarget(this);
                UpdateProgress();
            }
        }
    }

    /// <summary>
    /// Starts the gradient at the shown fraction, with its top halfway to the target: with a clip
    /// of 0.75 and a target of 60 of 120, min is 0.25 and max is 0.375. After 0.2 s the max moves
    /// to 0.75 and the min to 0.5.
    /// </summary>
    private void SetGradientAnimation()
    {
        if (progressSprite != null)
        {
            if (onYAxis)
            {
                progressSprite._MinGrad = 1f - progressSprite._ClipUp;
                progressSprite._MaxGrad = ((float)targetValue / maxValue + progressSprite._MinGrad) / 2;
                DOTween.To(() => progressSprite._MinGrad, x => progressSprite._MinGrad = x, progressSprite._MinGrad, animationDuration).SetEase(Ease.OutCubic);
                DOTween.To(() => progressSprite._MaxGrad, x => progressSprite._MaxGrad = x, (float)targetValue / maxValue + 0.25f, pendingAnimationDuration + animationDuration + pendingAnimationDelay).SetEase(Ease.InExpo).SetDelay(0.2f);
                DOTween.To(() => progressSprite._MinGrad, x => progressSprite._MinGrad = x, (float)targetValue / maxValue, pendingAnimationDuration + animationDuration + pendingAnimationDelay).SetEase(Ease.InExpo).SetDelay(0.2f);
            }
            else
            {
                progressSprite._MinRightGrad = 1f - progressSprite._ClipRight;
                progressSprite._MaxRightGrad = ((float)targetValue / maxValue + progressSprite._MinRightGrad) / 2;
                DOTween.To(() => progressSprite._MinRightGrad, x => progressSprite._MinRightGrad = x, progressSprite._MinRightGrad, animationDuration).SetEase(Ease.OutCubic);
                DOTween.To(() => progressSprite._MaxRightGrad, x => progressSprite._MaxRightGrad = x, (float)targetValue / maxValue + 0.25f, pendingAnimationDuration + animationDuration + pendingAnimationDelay).SetEase(Ease.InExpo).SetDelay(0.2f);
                DOTween.To(() => progressSprite._MinRightGrad, x => progressSprite._MinRightGrad = x, (float)targetValue / maxValue, pendingAnimationDuration + animationDuration + pendingAnimationDelay).SetEase(Ease.InExpo).SetDelay(0.2f);
            }
        }
    }
}
