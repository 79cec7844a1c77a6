using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Local notifications of the game. Each id has at most one scheduled notification: scheduling an
/// id again replaces it. Scheduled lists which ids the device would show and when (UTC).
/// </summary>
public class PushNotifications : Singleton<PushNotifications>
{
	public static readonly int COME_BACK_24H_ID = 1;
	public static readonly int SPINS_REFILL_ID = 2;
	public static readonly int RESOURCE_IS_READY = 3;

	public class ScheduledNotification
	{
		public int id;
		public DateTime fireTime;
	}

	public List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

	/// <summary>
	/// At launch the reminders of the last session are dropped; the game schedules fresh ones.
	/// </summary>
	public void Init()
	{
		Scheduled.Clear();
	}

	public void ScheduleNotification(int id, string title, string body, int delaySeconds)
	{
		CancelLocalNotification(id);
		ScheduledNotification notification = new ScheduledNotification();
		notification.id = id;
		notification.fireTime = DateTime.UtcNow.AddSeconds(delaySeconds);
		Scheduled.Add(notification);
		Debug.Log(string.Format("Notification {0} scheduled in {1}s: {2} - {3}", id, delaySeconds, title, body));
	}

	public void CancelLocalNotification(int id)
	{
		Scheduled.RemoveAll(notification => notification.id == id);
	}

	/// <summary>
	/// The token the push service gave this device; null when it has none.
	/// </summary>
	public string GetPushToken()
	{
		CrossPlatformPushNotificationController controller = GetComponent<CrossPlatformPushNotificationController>();
		return controller != null ? controller.PushToken : null;
	}
}
