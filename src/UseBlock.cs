/*
 * A scene-wide table that maps block type names to messages. Use sends each matching message,
 * carrying the BlockHit, to its configured target, and VerifyUsable reports whether any entry
 * matches.
 */
using UnityEngine;

public class UseBlock : MonoBehaviour
{
    public static UseBlock instance;
    public BlockAction[] blockAction;

    private void Awake()
    {
        // The last UseBlock to wake becomes the shared instance.
        instance = this;
    }

    public void Use(BlockHit block)
    {
        string usedBlock = block.target.type.name;
        // Every entry whose name matches fires, not only the first, and each one sets
        // Placer.isUsing.
        foreach (BlockAction action in blockAction)
        {
            if (action.name == usedBlock)
            {
                Placer.isUsing = true;
                Debug.Log("Using block " + usedBlock);
                // includeChildren selects BroadcastMessage, which also reaches the target's
                // children, over SendMessage to the target alone.
                if (action.includeChildren)
                {
                    action.target.BroadcastMessage(
                        action.message, 
                        block,
                        SendMessageOptions.DontRequireReceiver
                    );
                }
                else
                {
                    action.target.SendMessage(
                        action.message, 
                        block,
                        SendMessageOptions.DontRequireReceiver
                    );
                }
            }
        }
    }

    public bool VerifyUsable(BlockHit block)
    {
        // A null hit is reported as not usable.
        if (block == null)
        {
            return false;
        }
        string usedBlock = block.target.type.name;
        foreach (BlockAction action in blockAction)
        {
            if (action.name == usedBlock)
            {
                return true;
            }
        }
        return false;
    }

    [System.Serializable]
    public class BlockAction
    {
        public string name;
        public int data;
        public GameObject target;
        public string message;
        public bool includeChildren;
    }
}
