/*
 * Grows a palm into the voxel world one layer per tick, starting at the object's own block, then
 * removes the object. Start picks a random trunk height and lean direction and launches GrowCheck.
 * GrowCheck polls the base block once a second and starts or stops the Growing coroutine by name,
 * depending on whether that block reads as Unknown. It also destroys the object if the base is not
 * a palm plant before any growth. Growing writes bark and leaf batches keyed by the shared step
 * counter, which only Growing advances, so a stopped and restarted growth resumes where it left
 * off.
 */
using System.Collections.Generic;
using System.Collections;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using UnityEngine;

public class PalmPlant : MonoBehaviour
{
	Transform tr;                    
    Blocksters.Terrain.chunk.IWorld world;             
    Blocksters.Terrain.chunk.BlockType type;
    bool canGrow, growing;
    public float growEvery;  //Each x second, tree grows up

    /// <summary>
    /// Trunk gets bark on steps 0 through height, so it is height+1 blocks tall, and the crown is
    /// tied to steps height through height+4.
    /// </summary>
    int height;
    /// <summary>
    /// Lean direction from 0 to 3: 1 leans toward +x, 2 toward -x, 3 toward +z and 0 toward -z,
    /// each by two columns.
    /// </summary>
    int orientation;
    /// <summary>
    /// Offset of the crown centre from the base column. It is set on step 0 to match the lean, so
    /// it equals the column of the top trunk block, and every crown step reads it.
    /// </summary>
    int croneCenterX;
    int croneCenterZ;

    public void Start () 
	{              
        tr = gameObject.transform;   
        terrain = MasterDatabase.instance.terrain;
        world = terrain.world;   
        // Integer Random.Range excludes its upper bound, so height is 5 to 11 and orientation is 0
        // to 3.
        height = Random.Range(5, 12);
        orientation = Random.Range(0, 4);
        growing = false;
        StartCoroutine(GrowCheck());   
	}

    IEnumerator<YieldInstruction> GrowCheck()
    {
        yield return new WaitForSeconds(2f);     //Because when a tree is first spawned, the type.name is Unknown. To avoid tree self destroy, we check later.
        while(true)
        {
            // Flooring maps the world position to the block cell it sits in; negative values round
            // down, so -0.5 becomes -1.
            int x = Mathf.FloorToInt(tr.position.x);
            int y = Mathf.FloorToInt(tr.position.y);
            int z = Mathf.FloorToInt(tr.position.z);
            type = world[x,y,z].type;

            canGrow = (type.name != "Unknown") ? true : false;
            if(canGrow == true && growing == false)
            {
                // Started by name because StopCoroutine with a string only stops a coroutine
                // started with that string; the growing flag keeps the next poll from starting a
                // second copy.
                StartCoroutine("Growing");
                growing = true;
               
            }
            else if(canGrow == false && growing == true)
            {
                StopCoroutine("Growing");
                growing = false;
               
            }
         
            // Step 0 of Growing writes bark into this very base cell and advances step in the same
            // tick without yielding. That means this check can only remove the object before any
            // bark exists, never because of the tree's own trunk.
            if(step == 0)
            {
                if(type.name != "Palm Plant")
                {
                    Destroy(gameObject);
                }
            }

            yield return new WaitForSeconds(1f);
        }

    }
    /// <summary>
    /// Growth counter shared by both coroutines: Growing uses it as the layer above the base and as
    /// the stage selector, while GrowCheck only tests it for zero.
    /// </summary>
    private int step;
    private TerrainLoader terrain;

    IEnumerator Growing()   //When has bean correctly planted, tree starts to grow
    {                 
        while(true)
        {
            yield return new WaitForSeconds(growEvery);     //Each x second plant grows up
            int x = Mathf.FloorToInt(tr.position.x);        //Palm x coordinate
            // Each step builds one layer higher, because y is the base y plus step.
            int y = Mathf.FloorToInt(tr.position.y + step);       //Palm y coordinate
            int z = Mathf.FloorToInt(tr.position.z);       //Palm z coordinate
  
            // The four orientation branches mirror one pattern. Steps 0 and 1 stack bark on the
            // base column, step 2 adds one column over, step 3 continues there, step 4 adds two
            // columns over, and later steps up to height stay on that column. For orientation 1
            // and height 7, bark goes at x on layers 0 to 2, at x+1 on layers 2 to 4, and at x+2
            // on layers 4 to 7.
            if(orientation == 1)
            {
                // height-height is 0 and height-(height-1) is 1, and so on, so these tests are
                // just step == 0 to 4 for any height.
                if(step == height-height)
                {
                    croneCenterX = 2; croneCenterZ = 0;
                    world[x, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-1))
                {
                    world[x, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-2))
                {
                    world[x, y, z] = GetBarkBlock();
                    world[x+1, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-3))
                {
                    world[x+1, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-4))
                {
                    world[x+1, y, z] = GetBarkBlock();
                    world[x+2, y, z] = GetBarkBlock();
                }
                else if(step <= height)
                {
                    world[x+2, y, z] = GetBarkBlock();
                }
            }
            else if(orientation == 2)
            {
                if(step == height-height)
                {
                    croneCenterX = -2; croneCenterZ = 0;
                    world[x, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-1))
                {
                    world[x, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-2))
                {
                    world[x, y, z] = GetBarkBlock();
                    world[x-1, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-3))
                {
                    world[x-1, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-4))
                {
                    world[x-1, y, z] = GetBarkBlock();
                    world[x-2, y, z] = GetBarkBlock();
                }
                else if(step <= height)
                {
                    world[x-2, y, z] = GetBarkBlock();
                }
            }
            else if(orientation == 3)
            {
                if(step == height-height)
                {
                    croneCenterX = 0; croneCenterZ = 2;
                    world[x, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-1))
                {
                    world[x, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-2))
                {
                    world[x, y, z] = GetBarkBlock();
                    world[x, y, z+1] = GetBarkBlock();
                }
                else if(step == height-(height-3))
                {
                    world[x, y, z+1] = GetBarkBlock();
                }
                else if(step == height-(height-4))
                {
                    world[x, y, z+1] = GetBarkBlock();
                    world[x, y, z+2] = GetBarkBlock();
                }
                else if(step <= height)
                {
                    world[x, y, z+2] = GetBarkBlock();
                }
            }
            else if(orientation == 0)
            {
                if(step == height-height)
                {
                    croneCenterX = 0; croneCenterZ = -2;
                    world[x, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-1))
                {
                    world[x, y, z] = GetBarkBlock();
                }
                else if(step == height-(height-2))
                {
                    world[x, y, z] = GetBarkBlock();
                    world[x, y, z-1] = GetBarkBlock();
                }
                else if(step == height-(height-3))
                {
                    world[x, y, z-1] = GetBarkBlock();
                }
                else if(step == height-(height-4))
                {
                    world[x, y, z-1] = GetBarkBlock();
                    world[x, y, z-2] = GetBarkBlock();
                }
                else if(step <= height)
                {
                    world[x, y, z-2] = GetBarkBlock();
                }
            }
       
            // The crown is built around (x+croneCenterX, z+croneCenterZ), the top trunk column.
            // This first layer, level with the last bark block, puts leaves on the four cells
            // beside it. Dictionary.Add throws on a repeated key, so every coordinate in a batch
            // must be distinct.
            if(step == height)
            {
                Dictionary<Blocksters.MathLib.Vector3i, Block> delta = new Dictionary<Blocksters.MathLib.Vector3i, Block>(new Vector3iEqualityComparer());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ-1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y, z+croneCenterZ),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ+1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y, z+croneCenterZ),GetPalmLeavesBlock());
                world.Modify(delta);
            }
            // One layer above the top bark: a full 3 by 3 square of leaves centred on the crown
            // column.
            if(step == height+1)
            {
                Dictionary<Blocksters.MathLib.Vector3i, Block> delta = new Dictionary<Blocksters.MathLib.Vector3i, Block>(new Vector3iEqualityComparer());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ-1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y, z+croneCenterZ),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y, z+croneCenterZ-1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y, z+croneCenterZ+1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ+1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y, z+croneCenterZ),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y, z+croneCenterZ-1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y, z+croneCenterZ+1),GetPalmLeavesBlock());
                world.Modify(delta);
            }
            // The same 3 by 3 square, two layers above the top bark.
            if(step == height+2)
            {
                Dictionary<Blocksters.MathLib.Vector3i, Block> delta = new Dictionary<Blocksters.MathLib.Vector3i, Block>(new Vector3iEqualityComparer());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ-1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y, z+croneCenterZ),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y, z+croneCenterZ-1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y, z+croneCenterZ+1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ+1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y, z+croneCenterZ),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y, z+croneCenterZ-1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y, z+croneCenterZ+1),GetPalmLeavesBlock());
                world.Modify(delta);
            }
            // Top layer, three above the top bark, 35 cells in all. It has a plus of five leaves
            // at this level and six fronds that drop one, then two layers as they reach up to four
            // cells out. Their lowest cells land on the level of the first 3 by 3 square.
            if(step == height+3)
            {
                Dictionary<Blocksters.MathLib.Vector3i, Block> delta = new Dictionary<Blocksters.MathLib.Vector3i, Block>(new Vector3iEqualityComparer());
                delta.Add(new Vector3i(x+croneCenterX+2, y, z+croneCenterZ-1), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+2, y-1, z+croneCenterZ-1), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+2, y-1, z+croneCenterZ-2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+3, y-2, z+croneCenterZ-3), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+3, y-1, z+croneCenterZ-1), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+4, y-2, z+croneCenterZ-1), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ-2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y-1, z+croneCenterZ-2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y-1, z+croneCenterZ-3), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y-2, z+croneCenterZ-4), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y-2, z+croneCenterZ-4), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+2, y, z+croneCenterZ+2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+2, y-1, z+croneCenterZ+2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+3, y-1, z+croneCenterZ+3), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+4, y-2, z+croneCenterZ+2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+2, y-2, z+croneCenterZ+4), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y, z+croneCenterZ+2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y-1, z+croneCenterZ+2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y-1, z+croneCenterZ+3), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-2, y-2, z+croneCenterZ+4), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y-2, z+croneCenterZ+4), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-2, y, z+croneCenterZ+1), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-2, y-1, z+croneCenterZ+1), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-3, y-1, z+croneCenterZ+1), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-4, y-2, z+croneCenterZ+1), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-2, y, z+croneCenterZ-2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-2, y-1, z+croneCenterZ-2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-3, y-1, z+croneCenterZ-3), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-4, y-2, z+croneCenterZ-2), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-2, y-2, z+croneCenterZ-4), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ), GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ-1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y, z+croneCenterZ),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX, y, z+croneCenterZ+1),GetPalmLeavesBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y, z+croneCenterZ),GetPalmLeavesBlock());
                world.Modify(delta);
            }
            // Here y-4 is base y plus height, the level of the four-leaf ring. The coconuts fill
            // that ring's diagonal cells, right under the corners of the square above.
            if(step == height+4)
            {
                Dictionary<Blocksters.MathLib.Vector3i, Block> delta = new Dictionary<Blocksters.MathLib.Vector3i, Block>(new Vector3iEqualityComparer());
                delta.Add(new Vector3i(x+croneCenterX+1, y-4, z+croneCenterZ+1),GetCoconutBlock());
                delta.Add(new Vector3i(x+croneCenterX+1, y-4, z+croneCenterZ-1),GetCoconutBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y-4, z+croneCenterZ+1),GetCoconutBlock());
                delta.Add(new Vector3i(x+croneCenterX-1, y-4, z+croneCenterZ-1),GetCoconutBlock());
                world.Modify(delta);
            }
            
            step++;

            // The coconut step is height+4, so the counter then reaches height+5 and the object
            // removes itself; with height 5 that is ten ticks, steps 0 to 9.
            if(step >= (height+5))
            {
                Destroy(gameObject);
            }

            Debug.Log("Palm tree is growed up");       
        }      
    }

    /// <summary>
    /// If building the bark block throws, a BlockTypes.None block is returned instead, so callers
    /// always get a Block to write.
    /// </summary>
    protected Block GetBarkBlock()
	{
		try
		{
			return new Block(BlockTypes.CocoBark);
		}
		catch(System.Exception)
		{
			return new Block(BlockTypes.None);
		}
	}

    /// <summary>
    /// Same fallback as GetBarkBlock, for every crown leaf.
    /// </summary>
    protected Block GetPalmLeavesBlock()
	{
		try
		{
			return new Block(BlockTypes.CocoLeaves);
		}
		catch(System.Exception)
		{
			return new Block(BlockTypes.None);
		}
	}

    /// <summary>
    /// Same fallback, for the coconuts of the last step.
    /// </summary>
    protected Block GetCoconutBlock()
	{
		try
		{
			return new Block(BlockTypes.CocoBean);
		}
		catch(System.Exception)
		{
			return new Block(BlockTypes.None);
		}
	}
}
