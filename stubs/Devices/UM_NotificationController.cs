// Stand-in for the phone's local notifications (device service, not rebuilt): nothing is shown; scheduled notifications are
// kept in a list until cancelled. The instance lives on a scene object, so a scene reset starts it anew.
using System.Collections.Generic;
using UnityEngine;

public class UM_NotificationController : MonoBehaviour
{
	public class Notification
	{
		public string message;
		public int seconds;
	}

	static UM_NotificationController s_Instance;

	public List<Notification> scheduled = new List<Notification>();
	int lastId;

	public static UM_NotificationController instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new GameObject("UM_NotificationController").AddComponent<UM_NotificationController>();
			return s_Instance;
		}
	}

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		Notification n = new Notification();
		n.message = message;
		n.seconds = seconds;
		scheduled.Add(n);
		return ++lastId;
	}

	public void CancelAllLocalNotifications()
	{
		scheduled.Clear();
	}
}
