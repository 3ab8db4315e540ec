/*
 * Grows a poplar straight up from the object's block, one layer per tick, then removes the object.
 * GrowCheck polls the base block each second and starts, stops or cancels Growing, checking for
 * the Poplar Plant name. Growing writes a bark column and small leaf tufts beside it on four
 * steps. On its last step it adds a tall noise-shaped crown, sending each tick's leaves through
 * world.Modify in one batch.
 */
using System.Collections.Generic;
using System.Collections;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using UnityEngine;

public class PoplarPlant : MonoBehaviour
{
    /// <summary>
    /// One noise field shared by every poplar, seeded with the current date and time as a string;
    /// it is sampled at world coordinates, so crowns vary with position.
    /// </summary>
    protected static Noise3D noise = new Noise3D(new Prng(System.DateTime.Now.ToString()));
	Transform tr;                     
    Blocksters.Terrain.chunk.IWorld world;           
    Blocksters.Terrain.chunk.BlockType type;
    bool canGrow, growing;
    public float growEvery;  //Each x second, tree grows up

    int height;

    /// <summary>
    /// Half-extents of the crown box: 2 cells across x and z, and 9 along y.
    /// </summary>
    const int widthLeafRadius = 2;
    const int heightLeafRadius = 9;
    
    public void Start () 
	{              
        tr = gameObject.transform;   
        terrain = MasterDatabase.instance.terrain;
        world = terrain.world;   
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
         

            if(step == 0)
            {
                if(type.name != "Poplar Plant")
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
            Dictionary<Blocksters.MathLib.Vector3i, Block> delta = new Dictionary<Blocksters.MathLib.Vector3i, Block>(new Vector3iEqualityComparer());

            int x = Mathf.FloorToInt(tr.position.x);        //Poplar x coordinate
            int y = Mathf.FloorToInt(tr.position.y + step);       //Poplar y coordinate
            int z = Mathf.FloorToInt(tr.position.z);       //Poplar z coordinate

            // Bark on steps 0 to height, height+1 blocks; step 0 overwrites the plant block at the
            // base, after which GrowCheck's step==0 test no longer applies.
            if(step <= height)
            {
                world[x, y, z] = GetBarkBlock();
            }                  
            
            // Tufts on steps height-7, -5, -3 and -1 put two or three leaves beside the trunk,
            // switching between the lower-x/z and higher-x/z sides.
            if(step == height-7)
            {
                delta.Add(new Vector3i(x-1,y,z-1),GetLeavesBlock());
                delta.Add(new Vector3i(x-1,y,z),GetLeavesBlock());
            }
            if(step == height-5)
            {
                delta.Add(new Vector3i(x,y,z+1),GetLeavesBlock());
                delta.Add(new Vector3i(x+1,y,z),GetLeavesBlock());
                delta.Add(new Vector3i(x+1,y,z+1),GetLeavesBlock());
            }
            if(step == height-3)
            {
                delta.Add(new Vector3i(x,y,z-1),GetLeavesBlock());
                delta.Add(new Vector3i(x-1,y,z),GetLeavesBlock());
                delta.Add(new Vector3i(x-1,y,z-1),GetLeavesBlock());
            }
            if(step == height-1)
            {
                delta.Add(new Vector3i(x-1,y,z+1),GetLeavesBlock());
                delta.Add(new Vector3i(x,y,z+1),GetLeavesBlock());
            }
            // The crown centres one layer above the top bark. With |dx| and |dz| at most 2, dy ±9
            // gives at least 81 and is dropped, while dy ±8 gives at most 72 and is kept, leaving
            // a 5 by 17 by 5 box. Noise above zero picks leaf cells; the 0.1 scale on y against
            // 0.3 stretches clumps vertically. The box reaches down to height-7 above the base, so
            // trunk cells there can become leaves.
            if(step == height+1)
            {
                for(int dx = -widthLeafRadius; dx <= widthLeafRadius; dx ++)
                {
                    int px = dx + x;
                    for(int dy = -heightLeafRadius; dy <= heightLeafRadius; dy++)
                    {
                        int py = dy + y;    
                        for(int dz = -widthLeafRadius; dz <= widthLeafRadius; dz++)
                        {
                            int pz = dz + z;   
                            if(dx*dx+dy*dy+dz*dz < 81)
                            {
                                if(noise.Noise(px*0.3f, py*0.1f, pz*0.3f) > 0)
                                {
                                    // Indexer assignment overwrites a repeated key instead of
                                    // throwing as Add would.
                                    delta[new Vector3i(px, py, pz)] = GetLeavesBlock();

                                }
                            }
                        }
                    }
                }
            }

            // Modify runs every tick, with an empty batch on steps that add no leaves.
            world.Modify(delta);

            step++;

            // The crown step is height+1, so the counter then reaches height+2 and the object
            // removes itself.
            if(step >= (height+2))
            {
                Destroy(gameObject);
            }

            Debug.Log("Poplar tree is growed up");       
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
			return new Block(BlockTypes.PoplarLeaves);
		}
		catch(System.Exception)
		{
			return new Block(BlockTypes.None);
		}
	}
}
