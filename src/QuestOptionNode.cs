/// <summary>
/// Base of quest option nodes: its hooks do nothing, and Verify returns true.
/// </summary>
public class QuestOptionNode
{
	public virtual void Start()
	{
	}

	public virtual void OnDestroy()
	{
	}

	public virtual void Activate()
	{
	}

	public virtual bool Verify()
	{
		return true;
	}
}
