using UnityEngine;

// A message window with up to three buttons; the window shows what was set when it opens, and a
// button's click ("OnAccept", "OnCancel", "OnOk") sends its function to its target.
public class MessageWindowModifier : MonoBehaviour
{
	[System.Serializable]
	public class Option
	{
		public GameObject button;
		public UILabel label;
		public bool visible;
		public string text;
		public GameObject target;
		public string function;

		public void Show()
		{
			if (this.button != null)
				this.button.SetActive(this.visible);
			if (this.label != null)
				this.label.text = this.text;
		}

		public void Click()
		{
			if (this.target != null)
				this.target.SendMessage(this.function, SendMessageOptions.DontRequireReceiver);
		}
	}

	public Option accept = new Option();
	public Option cancel = new Option();
	public Option ok = new Option();
	public UILabel messageLabel;
	public string message;

	private void OnEnable()
	{
		if (this.messageLabel != null)
			this.messageLabel.text = this.message;
		this.accept.Show();
		this.cancel.Show();
		this.ok.Show();
	}

	private void OnAccept()
	{
		this.accept.Click();
	}

	private void OnCancel()
	{
		this.cancel.Click();
	}

	private void OnOk()
	{
		this.ok.Click();
	}
}
