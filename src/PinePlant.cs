/*
 * Grows a pine straight up from the object's block, one layer per tick, then removes the object.
 * GrowCheck polls the base block each second, starts or stops Growing by name, and destroys the
 * object if the base is not a pine plant before the first step. Growing writes bark below height
 * and a round leaf layer on each of the six steps from height-4 to height+1, then destroys the
 * object.
 */
using System.Collections.Generic;
using System.Collections;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using UnityEngine;

public class PinePlant : MonoBehaviour
{
	Transform tr;                    
    Blocksters.Terrain.chunk.IWorld world;            
    Blocksters.Terrain.chunk.BlockType type;
    bool canGrow, growing;
    public float growEvery;  //Each x second, tree grows up

    int height;
    int radius;
    int radius2;

    public void Start () 
	{              
        tr = gameObject.transform;   
        terrain = MasterDatabase.instance.terrain;
        world = terrain.world;   
        // Integer Random.Range excludes the top, so height is 10 to 13.
        height = Random.Range(10, 14);
        growing = false;
        StartCoroutine(GrowCheck());   
	}

    IEnumerator<YieldInstruction> GrowCheck ()
    {
        yield return new WaitForSeconds(2f);     //Because when a tree is first spawned, the type.name is Unknown. To avoid tree self destroy, we check later.
        while(true)
        {
            int x = Mathf.FloorToInt(tr.position.x);
            int y = Mathf.FloorToInt(tr.position.y);
            int z = Mathf.FloorToInt(tr.position.z);
            type = world[x,y,z].type;

            canGrow = (type.name != "Unknown") ? true : false;
            if(canGrow == true && growing == false)
            {
                StartCoroutine("Growing");
                growing = true;
               
            }
            else if(canGrow == false && growing == true)
            {
                StopCoroutine("Growing");
                growing = false;
               
            }
         
            // Step 0 writes bark into this base cell and advances step in the same tick, so this
            // check only applies before any bark exists.
            if(step == 0)
            {
                if(type.name != "Pine Plant")
                {
                    Destroy(gameObject);
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
    private int step;
    private TerrainLoader terrain;

    IEnumerator Growing()   //When has bean correctly planted, tree starts to grow
    {                 
        while(true)
        {
            yield return new WaitForSeconds(growEvery);     //Each x second plant grows up
            int x = Mathf.FloorToInt(tr.position.x);        //Pine x coordinate
            int y = Mathf.FloorToInt(tr.position.y + step);       //Pine y coordinate
            int z = Mathf.FloorToInt(tr.position.z);       //Pine z coordinate
   
            // Bark on steps 0 to height-1, leaving the centre of the top two leaf layers free for
            // leaves.
            if(step < height)
            {
                world[x, y, z] = GetBarkBlock();
            }                  
            
            if(step <= (height+1) && step >= (height-4))
            {
                Dictionary<Blocksters.MathLib.Vector3i, Block> delta = new Dictionary<Blocksters.MathLib.Vector3i, Block>(new Vector3iEqualityComparer());
                // A cell is kept when dx²+dz² < radius2. At height-4 the limit is 17, so (4,0) at
                // 16 is kept and (4,1) at 17 is not. At height-1 the limit is 5, a plus of arm 2
                // with (1,1) corners; at height it is 2, a plus of arm 1; at height+1 it is 1, the
                // centre alone.
                if(step == (height-4))
                {
                    radius = 4;
                    radius2 = (radius * radius) + 1;
                }
                else if(step == (height-3))
                {
                    radius = 3;
                    radius2 = (radius * radius) + 3;
                }
                else if(step == (height-2))
                {
                    radius = 2;
                    radius2 = (radius * radius) + 4;
                }
                else if(step == (height-1))
                {
                    radius = 2;
                    radius2 = (radius * radius) + 1;
                }
                else if(step == height)
                {
                    radius = 1;
                    radius2 = (radius * radius) + 1;
                }
                else if(step == (height+1))
                {
                    radius = 1;
                    radius2 = (radius * radius);
                }
                 
                for(int dx = -radius; dx <= radius; dx++)
                {
                    for(int dz = -radius; dz <= radius; dz++)
                    {
                        float sqrMag = new Vector3(dx,0f,dz).sqrMagnitude;
                        if(sqrMag < radius2)
                        {
                            // Off-centre cells get leaves on every leaf step, but the centre only
                            // from step height on, because below that it holds bark. Each (dx,dz)
                            // is visited once, so Add never sees a repeat.
                            if(dx+x != x || dz+z != z)
                            {
                                if(step < height)
                                {
                                    delta.Add(new Vector3i(dx+x,y,dz+z),GetLeavesBlock());
                                }
                                else if(step >= height)
                                {
                                    delta.Add(new Vector3i(dx+x,y,dz+z),GetLeavesBlock());
                                }
                            }  
                            else if(step >= height)
                            {
                                delta.Add(new Vector3i(dx+x,y,dz+z),GetLeavesBlock());
                            }
                        }
                    }
                }
                world.Modify(delta);
            }
            step++;

            // The last leaf step is height+1, so the counter then reaches height+2 and the object
            // removes itself.
            if(step >= (height+2))
            {
                Destroy(gameObject);
            }

            Debug.Log("Pine tree is growed up");       
        }      
    }

    /// <summary>
    /// Returns a BlockTypes.None block if building the bark block throws; GetLeavesBlock does the
    /// same for leaves.
    /// </summary>
    protected Block GetBarkBlock()
	{
		try
		{
			return new Block(BlockTypes.Bark);
		}
		catch(System.Exception)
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
		catch(System.Exception)
		{
			return new Block(BlockTypes.None);
		}
	}
}
