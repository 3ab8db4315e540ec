/*
 * Blocks player movement after activation: a coroutine on the quest manager kills the player
 * controller and unlocks the cursor every frame.
 */
using UnityEngine;
using System.Collections;
using Blocksters.Terrain.chunk;

public class QuestDisableMovement : QuestOptionNode
{
	public QuestDisableMovement()
	{
	}

	override public void Activate()
	{
		QuestManager.instance.StartCoroutine(Disable());
	}

	IEnumerator Disable()
	{
		QuestManager manager = QuestManager.instance;
		
		yield return new WaitForEndOfFrame();
		
		// The do-while runs at least once, even if a window is already open, and stops once the
		// manager reports one open.
		do
		{
			DisableMove(manager);
			yield return new WaitForEndOfFrame();
		} while (!manager.WindowOpen());
	}
	
	void DisableMove(QuestManager manager)
	{
		manager.settings.KillPlayerController();
		UICustomCursor.current.Locked = false;
	}
}
