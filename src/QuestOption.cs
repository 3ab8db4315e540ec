/*
 * Builds a quest choice from XML, holding its label, target and a list of action nodes. Activate
 * first tries to show the choice as a button in the manager's window. Only when no button applies
 * and every action verifies does it run the actions and advance the quest to the target. Advancing
 * runs through a coroutine on the manager that clears the shared activateOptions flag until frame
 * end. Start and OnDestroy pass through to each action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestOption {
	protected string text;
	protected string to;
	protected Quest quest;
	protected List<QuestOptionNode> actions = new List<QuestOptionNode>();

	public QuestOption (string to, Quest quest) {
		this.to = to;
		this.quest = quest;
	}

	public QuestOption(QuestXml.Option optionsXml, Quest quest) {
		text = optionsXml.text;
		this.quest = quest;
		// When auto is set, to stays null, so Advance later receives null.
		if (string.IsNullOrEmpty(optionsXml.auto)) {
			to = optionsXml.to;
		}
		
		if (optionsXml.nodes != null) {
			foreach (QuestXml.NodeOption node in optionsXml.nodes) {
				AddAction(node.Create(quest));
			}
		}
	}

	protected void AddAction(QuestOptionNode action) {
		if (action != null) {
			actions.Add(action);
		}
	}
	
	public virtual void Start() {
		foreach (QuestOptionNode action in actions) {
			action.Start();
		}
	}
	
	public virtual void OnDestroy() {
		foreach (QuestOptionNode action in actions) {
			action.OnDestroy();
		}
	}
	
	public bool ActivateButton() {
		QuestManager manager = QuestManager.instance;
		if (!string.IsNullOrEmpty(text)) {
			if (manager.showWindow) {
				// Claims the next pooled button by bumping the manager's shared optionIndex.
				GameObject obj = manager.options[manager.optionIndex]; manager.optionIndex++;
				obj.SetActive(true);
				QuestOptionMessage m = obj.GetComponent<QuestOptionMessage>();
				m.label.text = T.UI(text);
				m.quest = quest;
				m.option = this;
				m.to = to;
				UIButtonMessage b = obj.GetComponent<UIButtonMessage>();
				b.target = obj;
				b.functionName = "AdvanceQuest";
			}
			return true;
		}
		// A textless option returns showWindow, so while the window is open it runs no actions.
		return manager.showWindow;
	}
	
	public virtual bool ActivateActions() {
		bool valid = Verify();
		if (valid) {
			foreach (QuestOptionNode action in actions) {
				action.Activate();
			}
		}
		return valid;
	}
	
	public virtual void Activate() {
		if (!ActivateButton() && ActivateActions()) {
			AdvanceQuest(to);
		}
	}
	
	/// <summary>
	/// Checks every action without stopping early, so each Verify call runs.
	/// </summary>
	public bool Verify() {
		bool valid = true;
		foreach (QuestOptionNode action in actions) {
			if (!action.Verify()) {
				valid = false;
			}
		}
		return valid;
	}

	protected void AdvanceQuest(string to) {
		QuestManager manager = QuestManager.instance;
		if (manager.activateOptions) {
			manager.StartCoroutine(_AdvanceQuest(to));
		}
	}
	
	IEnumerator _AdvanceQuest(string to) {
		QuestManager manager = QuestManager.instance;
		// While false, further AdvanceQuest calls start no coroutine until this frame ends.
		manager.activateOptions = false;
		yield return new WaitForEndOfFrame();
		manager.activateOptions = true;

		quest.Advance(to);
	}
}
