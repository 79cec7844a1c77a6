/*
 * Applies a button's colour tint to every Graphic under it, not only to the target graphic. The
 * list is gathered once on first use and cached, with the target graphic appended if it is not a
 * child. Each state change picks the matching colour from the colour block and cross-fades all
 * cached graphics to it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MultiImageButton : Button {
    private List<Graphic> m_graphics;

    protected List<Graphic> Graphics {
        get {
            if (m_graphics == null) {
                // Children added after this first call are never picked up, because the list is
                // not rebuilt.
                m_graphics = new List<Graphic>(transform.GetComponentsInChildren<Graphic>());
                if (!m_graphics.Contains(targetGraphic)) {
                    m_graphics.Add(targetGraphic);
                }
            }
            return m_graphics;
        }
    }

    protected override void DoStateTransition(SelectionState state, bool instant) {
        Color color;
        switch (state) {
            case SelectionState.Normal:
                color = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                color = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                color = colors.pressedColor;
                break;
            case SelectionState.Disabled:
                color = colors.disabledColor;
                break;
            default:
                color = Color.black;
                break;
        }
        if (gameObject.activeInHierarchy) {
            // Only ColorTint is handled; other transition modes change nothing here.
            switch (transition) {
                case Transition.ColorTint:
                    ColorTween(color * colors.colorMultiplier, instant, state);
                    break;
            }
        }
    }

    private void ColorTween(Color targetColor, bool instant, SelectionState state) {
        if (targetGraphic == null) {
            return;
        }

        foreach (Graphic graphic in Graphics) {
            // Instant transitions use zero duration; fades ignore time scale and include alpha.
            graphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        }
    }
}
