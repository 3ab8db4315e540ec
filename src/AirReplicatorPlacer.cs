/*
 * Turns up to count non-air blocks into air along a line into the selected block. The walk goes
 * against the normal of the chosen face and passes air cells without counting them. All removals
 * go to the world in one batch, and the equipped block is taken only if at least one cell changed.
 */
using System;
using System.Collections.Generic;

using Blocksters.MathLib;
using Blocksters.Terrain;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.RayTracer;
using Blocksters.Terrain.renderer;

using UnityEngine;

using Vector3 = UnityEngine.Vector3;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


public class AirReplicatorPlacer : Placer
{
    public int count = 10;

    protected override bool RayCanHit(Block block)
    {
        return block.type.scoopable || block.type.diggable;
    }

    protected override Vector3i GetSelected(Hit hit)
    {
        // Returns the hit cell itself, so the walk starts at the aimed block rather than beside
        // it.
        return new Vector3i(hit.x,hit.y, hit.z);
    }

    protected override void PlaceBlock(IWorld world, Vector3i placePos, GameObject player)
    {
        var air = new Block(BlockTypes.None);

        var face = BlockFace.normal[selFace];

        var replaced = new Dictionary<Vector3i, Block>(new Vector3iEqualityComparer());

        var i = count;
        while (i > 0)
        {
            var block = world[placePos];
            if (block.id == air.id)
            {
                placePos -= face;
            }
            else
            {

                // A cell of the Unknown type ends the walk early, keeping whatever was collected
                // so far.
                if(block.id == BlockTypes.Unknown.id)
                    break;

                i--;
                replaced[placePos] = air;

                placePos -= face;
            }
        }

        if (replaced.Count > 0)
        {
            TakeEquippedBlock();

            world.Modify(replaced);
        }
    }
}
