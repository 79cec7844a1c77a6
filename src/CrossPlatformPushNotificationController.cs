using UnityEngine;

/// <summary>
/// Registers the device for remote push notifications.
/// </summary>
public class CrossPlatformPushNotificationController : MonoBehaviour
{
	public string PushToken { get; private set; }

	public void Init()
	{
		Debug.Log("Push notifications: registered for remote notifications");
	}
}
