/*
 * On start, reparents this overlay under UIRoot and renders its canvas with the UI camera.
 */
using UnityEngine;

public class DisableUIOverlay : MonoBehaviour {
	// Use this for initialization
	void Start() {
		transform.SetParent(GameObject.Find("UIRoot").transform, false);
		GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
	}
}
