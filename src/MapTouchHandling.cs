/*
 * Lets the player drag the main camera sideways across the map, then lets it coast with decaying
 * velocity after release and springs it back inside soft limits with a tween. Update always moves
 * the camera, but reads touches from zone 0 only while UI interactions are enabled; drags turn
 * pixel deltas into world units at depth 17.4. A touch kills any running spring tween, and
 * HasMoved plus the press and release times let callers tell a tap from a drag.
 */
using DG.Tweening;
using UnityEngine;

public class MapTouchHandling : MonoBehaviour {
	public const int TouchZoneIndex = 0;
	private const float ScrollReferenceZ = 17.4f;
	private const float ShortPressDuration = 0.5f;
	/// <summary>
	/// The infinite starting values make IsShortPress false before any touch.
	/// </summary>
	private float m_pressTime = -Mathf.Infinity;
	private float m_releaseTime = Mathf.Infinity;
	public TouchController Ctrl;
	public float Drag = 0.1f;
	public float SpringConstant = 20f;

	public bool HasMoved { get; private set; }

	public Vector3 LeftHardLimit;
	public Vector3 LeftLimit;
	public Vector3 RightHardLimit;
	public Vector3 RightLimit;

	/// <summary>
	/// A short press means released within the last 0.1 s after being held no more than 0.5 s.
	/// Example: press at 2.0, release at 2.3, checked at 2.35 returns true.
	/// </summary>
	public bool IsShortPress {
		get {
			bool isShortPress = false;
			if (Time.time - m_releaseTime <= 0.1f
			    && m_releaseTime - m_pressTime <= ShortPressDuration) {
				isShortPress = true;
			}
			return isShortPress;
		}
	}

	private Vector2 m_scrollVelocity;

	private void OnJustUniReleased(TouchZone zone) {
		Vector2 uniDragVel = zone.GetReleasedUniDragVel();
		// Release speed in pixels becomes world units; UpdateCamera subtracts it, so the camera
		// coasts opposite to the finger.
		m_scrollVelocity = Camera.main.UnitsPerPixel(ScrollReferenceZ) * uniDragVel;
	}

	private Tween m_cameraTween;

	private void OnUniDrag(Vector2 zoneUniDragDelta) {
		m_scrollVelocity = Vector2.zero;

		var offset = (Vector3) (Camera.main.UnitsPerPixel(ScrollReferenceZ) * zoneUniDragDelta);

		/// objects on the map move 0.01 pixels for each pixel of the camera, to get around this
		/// we have to triple the movement
		var newOffset = offset*3;

		Camera.main.transform.position -= new Vector3(newOffset.x, 0, 0);

		if (Camera.main.transform.position.x < LeftHardLimit.x ) {
			Camera.main.transform.position = new Vector3(LeftHardLimit.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
		}
		if (Camera.main.transform.position.x > RightHardLimit.x) {
			Camera.main.transform.position = new Vector3(RightHardLimit.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
		}

	}

	private void OnUniTouch() {
		if (m_cameraTween != null) {
			m_cameraTween.Kill();
		}
	}

	private void Update() {
		UpdateCamera();
		if (Ctrl != null && UIManager.Instance.IsUIInteractionsEnabled) {
			UpdateTouch();
		}
	}

	private void UpdateCamera() {
		float currentCameraPos = Camera.main.transform.position.x;

		// Because && binds tighter than ||, reaching the hard limit alone triggers the snap. Past
		// the soft limit, the snap waits until no tween is playing and the velocity is not pushing
		// further left by more than 4.
		if (currentCameraPos < LeftLimit.x && ((m_cameraTween == null || !m_cameraTween.IsPlaying()) && m_scrollVelocity.x <= 4) || currentCameraPos <= LeftHardLimit.x)
		{
			m_cameraTween = Camera.main.transform.DOMoveX(LeftLimit.x, 0.8f).OnComplete(delegate() {
				m_scrollVelocity = Vector2.zero;
			});
		}
		else if (currentCameraPos >= RightLimit.x && ((m_cameraTween == null || !m_cameraTween.IsPlaying()) && m_scrollVelocity.x >= -4) || currentCameraPos >= RightHardLimit.x)
		{
			m_cameraTween = Camera.main.transform.DOMoveX(RightLimit.x, 0.8f).OnComplete(delegate() {
				m_scrollVelocity = Vector2.zero;
			});
		}
		if (m_cameraTween == null || !m_cameraTween.IsPlaying()) {
			// Drag 0.1 removes 10% of the velocity each frame, e.g. 10, 9, 8.1, so the slowdown
			// depends on frame rate.
			m_scrollVelocity -= Drag * m_scrollVelocity;
			Camera.main.transform.position -= new Vector3(m_scrollVelocity.x * Time.smoothDeltaTime, 0, 0);
		}
	}

	private void OnDisable() {
		if (m_cameraTween != null) {
			m_cameraTween.Kill();
		}
	}

	private void UpdateTouch() {
		TouchZone zone = Ctrl.GetZone(TouchZoneIndex);

		if (zone.JustUniPressed()) {
			m_scrollVelocity = Vector2.zero;
			m_pressTime = Time.time;
		}

		if (zone.UniPressed()) {
			OnUniTouch();
		}

		if (zone.UniPressed() && zone.UniDragged()) {
			HasMoved = true;

			var zoneUniDragDelta = zone.GetUniDragDelta(TouchCoordSys.World);
			OnUniDrag(zoneUniDragDelta);
		}

		if (zone.JustUniReleased()) {
			OnJustUniReleased(zone);
			m_releaseTime = Time.time;

			HasMoved = false;
		}
	}
}
