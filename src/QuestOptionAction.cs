/// <summary>
/// Base of option actions that keeps its quest and the ignore and reset flags.
/// </summary>
public class QuestOptionAction : QuestOptionNode
{
	protected Quest quest;
	protected bool ignore;
	protected bool reset;

	public QuestOptionAction(QuestXml.Action actionXml, Quest quest)
	{
		this.quest = quest;
		ignore = actionXml.ignore;
		reset = actionXml.reset;
	}
}
