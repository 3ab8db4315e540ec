/*
 * Shows a confirm window with a text and runs the given action once, when the OK button closes it.
 */
using System;
using UnityEngine;

public class MenuActions : MonoBehaviour
{
	public GameObject confirmWindow;
	public UILabel confirmLabel;

	private Action onClose;

	public void Confirm(string text, Action onClose)
	{
		confirmLabel.text = text;
		this.onClose = onClose;
		confirmWindow.SetActive(true);
	}

	// Sent by the OK button of the confirm window.
	private void CloseConfirm()
	{
		confirmWindow.SetActive(false);
		// Cleared before running, so an action that opens a new confirm keeps its own callback.
		Action close = onClose;
		onClose = null;
		if (close != null)
			close();
	}
}
