using UnityEngine;

public class QuestOptionMessage : MonoBehaviour
{
	public UILabel label;

	[HideInInspector]
	public Quest quest;
	[HideInInspector]
	public QuestOption option;
	[HideInInspector]
	public string to;

	// Sent by this button's UIButtonMessage, which QuestOption.ActivateButton points here.
	private void AdvanceQuest()
	{
		if (option.ActivateActions())
			quest.Advance(to);
	}
}
