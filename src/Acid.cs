/*
 * Runs a falling acid column from a placed cell. A one-second poll starts the descent only while
 * the cell at the object's position has a known type, and stops it otherwise. Each descent tick
 * writes acid one cell lower and erases the cell three above. Glass or other acid ends the
 * descent, after which the trail is erased and the object destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

public class Acid : MonoBehaviour
{
    Transform tr;
    /// <summary>
    /// Descent depth, zero or negative. It is a field, so a paused and restarted descent resumes at
    /// the same depth while its local stop flag, counter and batch start over.
    /// </summary>
    int step;

    IWorld world;
    BlockType type;
    bool canGrow;
    bool growing;

    public float acidSpeed;

    public void Start()
    {
        tr = gameObject.transform;
        world = MasterDatabase.instance.terrain.world;
        growing = false;
        StartCoroutine(AcidCheck());
    }

    IEnumerator<YieldInstruction> AcidCheck()
    {
        yield return new WaitForSeconds(1.0f);
        while (true)
        {
            int x = Mathf.FloorToInt(tr.position.x);
            int y = Mathf.FloorToInt(tr.position.y);
            int z = Mathf.FloorToInt(tr.position.z);

            type = world[x, y, z].type;
            canGrow = type.name != "Unknown";
            if (canGrow && !growing)
            {

                // Started by name because StopCoroutine with a string only stops coroutines that
                // were started with that same string.
                StartCoroutine("AcidAction");
                growing = true;
            }
            else if (!canGrow && growing)
            {

                StopCoroutine("AcidAction");
                growing = false;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    IEnumerator AcidAction()
    {
        var acidBlocks = new Dictionary<Vector3i, Block>(new Vector3iEqualityComparer());
        bool stop = false;
        int i = 0;
        while (true)
        {
            yield return new WaitForSeconds(acidSpeed);

            int x = Mathf.FloorToInt(tr.position.x);
            int y = Mathf.FloorToInt(tr.position.y + step);
            int z = Mathf.FloorToInt(tr.position.z);

            BlockType wayType = world[x, y, z].type;

            // Acid at step zero is the block the placer put at the start cell, so only acid met
            // lower down ends the descent. Nothing in this run clears stop once it is set.
            if (wayType.name == "Glass" || (wayType.name == "Acid" && step != 0))
                stop = true;

            if (!stop && step > -7)
            {
                var delta = new Dictionary<Vector3i, Block>(new Vector3iEqualityComparer());
                delta.Add(new Vector3i(x, y, z), Helper.AcidBlock);

                // From step -3 on, the cell three above is erased. At step -4, acid goes to
                // start-4 and start-1 is cleared, leaving acid at start-2 through start-4.
                if (step <= -3)
                    delta.Add(new Vector3i(x, y + 3, z), Helper.NoneBlock);

                world.Modify(delta);
            }
            else
            {
                // After stopping, each of three ticks clears the next trail block from the top, so
                // the whole column goes; cells above the start were never acid and are skipped.
                if (i <= 2 && step <= -3)
                {
                    acidBlocks.Add(new Vector3i(x, y + 3, z), Helper.NoneBlock);
                    world.Modify(acidBlocks);
                }
                i++;
            }

            step -= 1;

            if (step <= -7 && !stop)
            {
                var delta = new Dictionary<Vector3i, Block>(new Vector3iEqualityComparer());
                delta.Add(new Vector3i(x, y + 3, z), Helper.NoneBlock);
                world.Modify(delta);
            }

            // After a full run of ten ticks (steps 0 to -9) the object is destroyed, which also
            // ends its coroutines.
            if (step <= -10)
            {
                Destroy(gameObject);
            }
            Debug.Log("Acid moved down");
        }
    }
}
