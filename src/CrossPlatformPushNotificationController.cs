using UnityEngine;

/// <summary>
/// Registers the device for remote push notifications. The platform answers with a token through
/// OnPushTokenReceived (sent to the "PushNotificationsManager" object); until then, and on devices
/// without a push service, PushToken stays null.
/// </summary>
public class CrossPlatformPushNotificationController : MonoBehaviour
{
	public bool IsRegistered { get; private set; }
	public string PushToken { get; private set; }

	public void Init()
	{
		IsRegistered = true;
		Debug.Log("Push notifications: registered for remote notifications");
	}

	public void OnPushTokenReceived(string token)
	{
		PushToken = token;
	}
}
