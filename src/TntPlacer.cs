/*
 * A placer for TNT. On enable it shows the equipped item as a block in the hand tool. Placing
 * writes that block into the world and attaches a configured Tnt component to a new object at the
 * block.
 */
using UnityEngine;
using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

public class TntPlacer : Placer
{
    public GameObject[] explotions;
    public GameObject selection;
    public float delay = 5f;
    public float explosionRadius = 5f;
    public float explosionDamage = 100f;

    public override void OnEnable()
    {
        base.OnEnable();
        string itemName = equipment.GetItem(InvBaseItem.Slot.Weapon).baseItem.name;
        if (handTool != null)
        {
            // The block type is looked up by the equipped item's name and keeps the item's data
            // value.
            Block block = new Block(BlockTypes.GetByName(itemName), equipment.GetItem(InvBaseItem.Slot.Weapon).data);
            handTool.BroadcastMessage("SelectBlock", block, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void PlaceBlock(IWorld world, Vector3i placePos, GameObject player)
    {
        Block block = TakeEquippedBlock();
        world[placePos.X, placePos.Y, placePos.Z] = block;
        GameObject tnt = new GameObject("Tnt");
        // Placed at the block's minimum corner, so Tnt's floored position lands on this block.
        tnt.transform.position = new Vector3(placePos.X, placePos.Y, placePos.Z);
        Tnt tntc = tnt.AddComponent<Tnt>();
        // Settings are copied right after AddComponent, before the waits that come ahead of Tnt
        // reading any of them.
        tntc.delay = delay;
        tntc.selection = selection;
        tntc.explotions = explotions;
        tntc.explosionRadius = explosionRadius;
        tntc.explosionDamage = explosionDamage;
    }
}
