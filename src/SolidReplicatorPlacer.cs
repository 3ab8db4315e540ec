/*
 * A placer that copies the selected block outward from the chosen face into up to count non-solid
 * cells in a straight line, spending one equipped item for the whole run.
 */
using System.Collections.Generic;
using UnityEngine;
using Blocksters.Terrain.RayTracer;
using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

public class SolidReplicatorPlacer : Placer
{
    public int count = 10;

    protected override bool RayCanHit(Block block)
    {
        return block.type.scoopable || block.type.diggable;
    }

    protected override Vector3i GetSelected(Hit hit)
    {
        // Selects the hit block itself, because that block is the one being copied.
        return new Vector3i(hit.x, hit.y, hit.z);
    }

    protected override void PlaceBlock(IWorld world, Vector3i placePos, GameObject player)
    {
        Block block = world[placePos.X, placePos.Y, placePos.Z];
        Vector3i normal = BlockFace.normal[selFace];
        var delta = new Dictionary<Vector3i, Block>(new Vector3iEqualityComparer());
        int copyAmount = count;
        while (copyAmount > 0)
        {
            // Cells already holding the same block id are passed over without using up count, and
            // a solid or Unknown cell ends the run. With count 10 and three open cells before
            // stone, three copies are made.
            placePos += normal;
            Block otherBlock = world[placePos];
            if (otherBlock.id == block.id)
            {
                continue;
            }
            if (otherBlock.IsSolid)
            {
                break;
            }
            if (otherBlock.id == BlockTypes.Unknown.id)
            {
                break;
            }
            copyAmount--;
            delta[placePos] = block;
        }
        // Nothing is spent or changed when no cell could be filled.
        if (delta.Count > 0)
        {
            TakeEquippedBlock();            
            world.Modify(delta);
        }
    }
}
