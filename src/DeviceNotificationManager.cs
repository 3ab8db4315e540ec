/*
 * Schedules local notifications for unfinished crafting at the furnace, cauldron and anvil of
 * every saved world when the app pauses or this component is destroyed. It cancels them all on
 * start or resume. Finish times come from PlayerPrefs strings keyed by world folder name plus
 * station type. Both paths do nothing when the worlds folder under persistent data is missing.
 */
using System;
using System.IO;
using UnityEngine;

public class DeviceNotificationManager : MonoBehaviour
{
	private void Awake()
	{
		string worldPath = Path.Combine(Application.persistentDataPath, "worlds");

		if ( !Directory.Exists( worldPath ))
			return;

		UM_NotificationController.instance.CancelAllLocalNotifications();
	}

	private void OnDestroy()
	{
		string worldPath = Path.Combine(Application.persistentDataPath, "worlds");

		if ( !Directory.Exists( worldPath ))
			return;

		foreach ( var subdir in Directory.GetDirectories( worldPath ))
		{
			string name = Path.GetFileName( subdir );
			AddNotification(name, "Furnace");
			AddNotification(name, "Cauldron");
			AddNotification(name, "Anvil");
		}
	}

	private void OnApplicationPause(bool paused)
	{
		// Pausing reuses the destroy path and resuming reuses Awake, so notifications are set on
		// the way into the background and cleared on return.
		if (paused) OnDestroy();
		else Awake();
	}

	private void AddNotification(string subdir, string type)
	{
		string timeStr = PlayerPrefs.GetString( subdir + type, string.Empty );

		if ( !string.IsNullOrEmpty( timeStr ))
		{
			// A time 90 seconds ahead schedules a notification 90 seconds out, while a past or
			// empty value has its key deleted instead.
			DateTime time = DateTime.Parse( timeStr );

			if ( time > DateTime.Now )
			{
				TimeSpan span = time - DateTime.Now;
				Debug.Log( "NOTIFICATION: Add " + subdir + type );

				UM_NotificationController.instance.ScheduleLocalNotification(
					"Block Story", type + " crafting complete in " + subdir + "!", (int) span.TotalSeconds );
			}
			else PlayerPrefs.DeleteKey( subdir + type );
		}
		else PlayerPrefs.DeleteKey( subdir + type );
	}
}
