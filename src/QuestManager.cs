using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
	public static QuestManager instance;

	public Inventory settings;
	public TextAsset[] quests;
	public UILabel text;
	// Pooled option buttons of the quest window, each with a QuestOptionMessage and a UIButtonMessage.
	public GameObject[] options;

	[HideInInspector]
	public int optionIndex;
	// True while the window shows the current step: text options then fill buttons. The others run
	// while it is closed.
	[HideInInspector]
	public bool showWindow;
	[HideInInspector]
	public bool activateOptions = true;

	private List<Quest> running = new List<Quest>();

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		XmlSerializer serial = new XmlSerializer(typeof(QuestXml));
		foreach (TextAsset asset in quests)
		{
			QuestXml xml = (QuestXml) serial.Deserialize(new StringReader(asset.text));
			Quest quest = new Quest(xml);
			running.Add(quest);
			quest.Advance(xml.steps[0].id);
		}
	}

	private void Update()
	{
		if (!WindowOpen())
		{
			showWindow = false;
			foreach (Quest quest in running)
				quest.ActivateOptions();
		}
		else if (!showWindow)
			Show();
	}

	public bool WindowOpen()
	{
		return settings.questGameObject.activeInHierarchy || settings.questNPCGameObject.activeInHierarchy;
	}

	// Lays the first unfinished quest's step out in the window.
	public void Show()
	{
		showWindow = true;
		optionIndex = 0;
		foreach (GameObject option in options)
			option.SetActive(false);
		text.text = string.Empty;
		foreach (Quest quest in running)
		{
			if (quest.StepID != null)
			{
				text.text = T.Quests(quest.Text());
				quest.ActivateOptions();
				return;
			}
		}
	}
}
