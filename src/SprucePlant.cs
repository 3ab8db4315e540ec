/*
 * Grows a spruce tree from a sapling block at this object's position. GrowCheck reads the block
 * there each second: a known block type starts the Growing coroutine and an Unknown one stops it.
 * A sapling that is no longer a Spruce Plant before any growth destroys the object. Growing adds
 * one trunk block every growEvery seconds and, over the top steps, adds leaf layers that narrow
 * upward, then destroys the object once the crown is complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

public class SprucePlant : MonoBehaviour
{
    private Transform tr;
    private int step;
    
    private TerrainLoader terrain;
    private IWorld world;
    private BlockType type;
    private bool canGrow;
    private bool growing;
    public float growEvery;
    private int height;
    private int radius;
    private int radius2;

    public void Start()
    {
        tr = gameObject.transform;
        terrain = MasterDatabase.instance.terrain;
        world = terrain.world;
        // Integer Random.Range excludes its maximum, so the trunk is 6, 7 or 8 blocks tall.
        height = Random.Range(6, 9);
        growing = false;
        StartCoroutine(GrowCheck());
    }

    IEnumerator<YieldInstruction> GrowCheck()
    {
        yield return new WaitForSeconds(2);
        while (true)
        {
            int x = Mathf.FloorToInt(tr.position.x);
            int y = Mathf.FloorToInt(tr.position.y);
            int z = Mathf.FloorToInt(tr.position.z);
            type = world[x, y, z].type;
            canGrow = !(type.name == "Unknown");
            if (canGrow && !growing)
            {
                // Started and stopped by name, because StopCoroutine with a string only stops
                // coroutines that were started with a string.
                StartCoroutine("Growing");
                growing = true;
            }
            else if (!canGrow && growing)
            {
                StopCoroutine("Growing");
                growing = false;
            }
            // Checked only before the first step, so a tree that has started growing is not
            // removed by later changes to its base block.
            if (step == 0 && (type.name != "Spruce Plant"))
            {
                Destroy(gameObject);
            }
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator Growing()
    {
        while (true)
        {
            yield return new WaitForSeconds(growEvery);
            int x = Mathf.FloorToInt(tr.position.x);
            int y = Mathf.FloorToInt(tr.position.y + step);
            int z = Mathf.FloorToInt(tr.position.z);
            if (step < height)
            {
                world[x, y, z] = GetBarkBlock();
            }
            // Leaf layers span steps height - 5 to height + 1. With height 7 that is steps 2 to 8,
            // and the last two sit above the trunk top.
            if (step <= height + 1 && step >= height - 5)
            {
                var delta = new Dictionary<Vector3i, Blocksters.Terrain.chunk.Block>(new Vector3iEqualityComparer());
                if (step == height - 5)
                {
                    radius = 5;
                    radius2 = radius * radius + 2;
                }
                else if (step == height - 4)
                {
                    radius = 4;
                    radius2 = radius * radius + 1;
                }
                else if (step == height - 3)
                {
                    radius = 3;
                    radius2 = radius * radius + 3;
                }
                else if (step == height - 2)
                {
                    radius = 2;
                    radius2 = radius * radius + 4;
                }
                else if (step == height - 1)
                {
                    radius = 2;
                    radius2 = radius * radius + 1;
                }
                else if (step == height)
                {
                    radius = 1;
                    radius2 = radius * radius + 1;
                }
                else if (step == height + 1)
                {
                    radius = 1;
                    radius2 = radius * radius;
                }
                // radius2 is an exclusive bound on squared horizontal distance. At radius 5 it is
                // 27, so (5, 1) at 26 becomes leaves and (5, 2) at 29 does not; at step height,
                // radius2 2 leaves a plus shape.
                for (int px = -radius; px <= radius; px++)
                {
                    for (int pz = -radius; pz <= radius; pz++)
                    {
                        float sqrMag = new Vector3(px, 0, pz).sqrMagnitude;
                        if (sqrMag < radius2)
                        {
                            // Below the trunk top the centre column is left to the bark; from step
                            // height upward the centre becomes leaves too.
                            if ((px + x != x || pz + z != z) && step < height)
                            {
                                delta.Add(new Vector3i(px + x, y, pz + z), GetLeavesBlock());
                                continue;
                            }
                            if (step >= height)
                            {
                                delta.Add(new Vector3i(px + x, y, pz + z), GetLeavesBlock());
                            }
                        }
                    }
                }
                // All leaves of one layer go into a single Modify call, while bark is written one
                // cell at a time through the indexer.
                world.Modify(delta);
            }
            step++;
            // After the layer at height + 1 the tree is complete and the object removes itself.
            if (step >= height + 2)
            {
                Destroy(gameObject);
            }
            Debug.Log("Spruce tree is growed up");
        }
    }

    protected Block GetBarkBlock()
    {
        // Falls back to an empty None block if creating the bark block throws.
        try
        {
            return new Block(BlockTypes.Bark);
        }
        catch (System.Exception)
        {
            return new Block(BlockTypes.None);
        }
    }

    protected Block GetLeavesBlock()
    {
        try
        {
            return new Block(BlockTypes.PineLeaves);
        }
        catch (System.Exception)
        {
            return new Block(BlockTypes.None);
        }
    }
}
