/*
 * Turns mouse presses on this object into events. Unity calls the handlers on press and release,
 * and OnClick fires on a release only if the press lasted at most 0.5 s.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

public class UIItem : MonoBehaviour
{
    private const float ShortPressDuration = 0.5f;

    private float m_pressTime = float.NegativeInfinity;
    private float m_releaseTime = float.PositiveInfinity;

    private bool IsShortPress
    {
        get
        {
            bool isShortPress = false;
            // This is checked inside OnMouseUp, so the release is within 0.1 s of now. For
            // example, down at 2.0 and up at 2.4 is a click, while up at 2.6 is not. The infinite
            // starting values keep it false before any press.
            if (Time.time - m_releaseTime <= 0.1f && m_releaseTime - m_pressTime <= ShortPressDuration)
            {
                isShortPress = true;
            }

            return isShortPress;
        }
    }

    private void OnMouseDown()
    {
        m_pressTime = Time.time;

        if (OnMouseDownAction != null)
        {
            OnMouseDownAction.Invoke(this);
        }
    }

    private void OnMouseUp()
    {
        m_releaseTime = Time.time;

        if (OnMouseUpAction != null)
        {
            OnMouseUpAction.Invoke(this);
        }

        if (IsShortPress && OnClick != null)
        {
			OnClick.Invoke(this);
        }
    }

    public event Action<UIItem> OnMouseDownAction;
    public event Action<UIItem> OnMouseUpAction;
	public event Action<UIItem> OnClick;
}
