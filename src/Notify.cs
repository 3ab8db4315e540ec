using System;
using System.Collections.Generic;
using UnityEngine;
using Blocksters.MathLib;

// On-screen notices, shown one at a time on the label of the Notify object of the scene (and
// logged), and notices due at a later time, shown when their time comes.
public class Notify : MonoBehaviour
{
	// A notice that shows at most once per its time, however often it is sent.
	public class TimedMessage
	{
		private string text;
		private Color color;
		private float secs;
		private float nextTime;

		public TimedMessage(string text, Color color, float secs)
		{
			this.text = text;
			this.color = color;
			this.secs = secs;
		}

		public void Send()
		{
			if (Time.time < this.nextTime)
				return;
			this.nextTime = Time.time + this.secs;
			Notification(this.text, this.color, this.secs);
		}
	}

	public class DelayedMessage
	{
		public string text;
		public Color color;
		public float secs;
	}

	// The station (furnace, cauldron, anvil) whose window is open.
	public static Vector3i location;
	public static SortedList<DateTime, DelayedMessage> message = new SortedList<DateTime, DelayedMessage>();

	public UILabel label;

	private static Notify current;
	private float hideTime;

	public static void Notification(string text, Color color, float secs)
	{
		Debug.Log("NOTIFY: " + text);
		if (current == null)
			return;
		current.label.text = text;
		current.label.color = color;
		current.label.gameObject.SetActive(true);
		current.hideTime = Time.time + secs;
	}

	public static DelayedMessage DelayedNotification(DateTime time, string text, Color color, float secs)
	{
		DelayedMessage delayed = new DelayedMessage();
		delayed.text = text;
		delayed.color = color;
		delayed.secs = secs;
		while (message.ContainsKey(time))
			time = time.AddTicks(1);
		message.Add(time, delayed);
		return delayed;
	}

	public static void RemoveDelayedNotification(DelayedMessage delayed)
	{
		int index = message.IndexOfValue(delayed);
		if (index >= 0)
			message.RemoveAt(index);
	}

	private void Awake()
	{
		current = this;
	}

	private void Update()
	{
		while (message.Count > 0 && message.Keys[0] <= DateTime.Now)
		{
			DelayedMessage due = message.Values[0];
			message.RemoveAt(0);
			Notification(due.text, due.color, due.secs);
		}
		if (this.label.gameObject.activeSelf && Time.time >= this.hideTime)
			this.label.gameObject.SetActive(false);
	}
}
