using System;
using UnityEngine;

/// <summary>
/// Runs its action once when the scaled game time reaches fireTime, then destroys its own object.
/// Destroying the object before then cancels the call. Made by Utils.DelayedCall.
/// </summary>
public class DelayedCall : MonoBehaviour
{
	public float fireTime;
	public Action action;

	void Update()
	{
		if (Time.time < fireTime)
			return;

		// Removed first, so the action runs only once even if it throws.
		Action pending = action;
		action = null;
		Destroy(gameObject);
		if (pending != null)
			pending();
	}
}
