/*
 * Pours a block of the type named by blocktype into the aimed cell, using up the equipped item,
 * then hands the player one lootname item.
 */
using Vector3 = UnityEngine.Vector3;

using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

using UnityEngine;

public class BucketPlacer : Placer
{
    public string blocktype;
    public string lootname;

    protected override void PlaceBlock(IWorld world, Vector3i placePos, GameObject player)
    {
        collector.Consume();

        var block = new Block(BlockTypes.GetByName(blocktype));

        world[placePos.X, placePos.Y, placePos.Z] = block;

        CollectBucket(placePos);
    }


    protected override bool RayCanHit(Block block)
    {
        return block.type.diggable || block.type.scoopable;
    }

    /// <summary>
    /// Shared with AcidPlacer. The returned item goes into the inventory, or lies as loot at the
    /// poured cell when there is no room.
    /// </summary>
    protected void CollectBucket(Vector3i placePos)
    {
        if (collector.CanCollect(lootname, 0, 1))
        {
            collector.Collect(lootname, 0, 1);
        }
        else
        {
            collector.DropLoot(placePos, lootname, 0, 1, true);
        }
    }
}
