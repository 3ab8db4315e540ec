/*
 * Tracks one quest's current step in its parsed XML. Advance destroys the old step's options,
 * picks the next step by id or by order, then builds and starts the new step's options and redraws
 * the quest window if it is showing.
 */
using System;
using System.Collections.Generic;

public class Quest
{
	public string title;
	public string StepID;

	private QuestXml xml;
	private QuestXml.Step step;
	private List<QuestOption> options = new List<QuestOption>();

	public Quest(QuestXml xml)
	{
		this.xml = xml;
		title = xml.title;
	}

	public string Text()
	{
		return step != null ? step.text : null;
	}

	public void Advance(string to)
	{
		// An auto option leaves to null: it goes on to the next step. Past the last step the quest is over.
		int index = to == null ? Array.IndexOf(xml.steps, step) + 1 : Array.FindIndex(xml.steps, s => s.id == to);
		foreach (QuestOption option in options)
			option.OnDestroy();
		options.Clear();

		// FindIndex gives -1 for an id that no step has, so an unknown target also ends the quest
		// and clears StepID.
		step = index >= 0 && index < xml.steps.Length ? xml.steps[index] : null;
		StepID = step != null ? step.id : null;
		if (step != null && step.options != null)
		{
			foreach (QuestXml.Option optionXml in step.options)
			{
				QuestOption option = new QuestOption(optionXml, this);
				options.Add(option);
				option.Start();
			}
		}

		QuestManager manager = QuestManager.instance;
		if (manager.showWindow)
			manager.Show();
	}

	public void ActivateOptions()
	{
		foreach (QuestOption option in options)
			option.Activate();
	}
}
