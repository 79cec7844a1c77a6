// Stand-in for the touch-input library's TouchController, TouchZone and TouchCoordSys (global namespace)
using System.Collections.Generic;
using UnityEngine;

public enum TouchCoordSys { Screen, World }

// One touch area. Drags are in screen pixels. "Just" states and a frame's drag last for one frame.
public class TouchZone
{
	private bool m_pressed;
	private bool m_justPressed;
	private bool m_justReleased;
	private bool m_dragged;
	private Vector2 m_frameDrag;
	private Vector2 m_dragVel;
	private Vector2 m_releasedDragVel;

	public bool UniPressed() { return m_pressed; }
	public bool JustUniPressed() { return m_justPressed; }
	public bool JustUniReleased() { return m_justReleased; }
	public bool UniDragged() { return m_dragged; }

	public Vector2 GetUniDragDelta(TouchCoordSys coordSys)
	{
		return m_frameDrag;
	}

	// Pixels per second of the drag when the touch was released.
	public Vector2 GetReleasedUniDragVel()
	{
		return m_releasedDragVel;
	}

	internal void Press()
	{
		if (m_pressed) {
			return;
		}
		m_pressed = true;
		m_justPressed = true;
		m_dragged = false;
		m_dragVel = Vector2.zero;
	}

	internal void Drag(Vector2 delta)
	{
		m_frameDrag += delta;
		m_dragged = true;
	}

	internal void Release()
	{
		if (!m_pressed) {
			return;
		}
		m_pressed = false;
		m_justReleased = true;
		m_releasedDragVel = m_dragVel;
	}

	// After the frame's updates: the one-frame states end.
	internal void EndFrame()
	{
		if (m_pressed) {
			m_dragVel = Time.unscaledDeltaTime > 0f ? (1f / Time.unscaledDeltaTime) * m_frameDrag : Vector2.zero;
		}
		m_justPressed = false;
		m_justReleased = false;
		m_frameDrag = Vector2.zero;
	}
}

public class TouchController : MonoBehaviour
{
	private readonly List<TouchZone> m_zones = new List<TouchZone>();

	public TouchZone GetZone(int id)
	{
		while (m_zones.Count <= id) {
			m_zones.Add(new TouchZone());
		}
		return m_zones[id];
	}

	// Stand-in only: the finger on zone 0 — press, move by a pixel delta (pressing first if
	// needed), lift. Each takes effect in the next frame's updates.
	public void StandInPress() { GetZone(0).Press(); }

	public void StandInDrag(Vector2 delta)
	{
		GetZone(0).Press();
		GetZone(0).Drag(delta);
	}

	public void StandInRelease() { GetZone(0).Release(); }

	private void OnEnable() { PlayerLoop.AfterUpdate += EndFrame; }

	private void OnDisable() { PlayerLoop.AfterUpdate -= EndFrame; }

	private void OnDestroy() { PlayerLoop.AfterUpdate -= EndFrame; }

	private void EndFrame()
	{
		foreach (TouchZone zone in m_zones) {
			zone.EndFrame();
		}
	}
}
