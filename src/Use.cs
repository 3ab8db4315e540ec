/*
 * Handles a tap that uses something in the world. Pressed records the ray and the time. Releasing
 * ignores drags and long holds, then sends OnClick to a physics object hit within reach. When
 * terrain is solid in front of that object, or nothing is hit, it passes the first diggable block
 * along the ray to UseBlock.
 */
using UnityEngine;

public class Use : MonoBehaviour
{
    public TerrainLoader terrain;
    public bool onlyLeftClick;
    private float pressStart;
    public int reach = 10;
    public LayerMask hitLayers = 537919488;
    protected Ray pressRay;

    protected virtual void Pressed(Ray ray)
    {
        // Cleared on each press, and set again only when an object or block is actually used.
        Placer.isUsing = false;
        pressStart = Time.time;
        pressRay = ray;
        terrain = terrain ?? MasterDatabase.instance.terrain;
    }

    protected virtual void Releasing()
    {
        UICamera.MouseOrTouch touchInfo = UICamera.currentTouch;
        // Compared squared: with a threshold of 5, a total movement of length 5 or more cancels
        // the use.
        if ((touchInfo != null) && (touchInfo.totalDelta.SqrMagnitude() >= (UICamera.current.touchDragThreshold * UICamera.current.touchDragThreshold)))
        {
            return;
        }
        if (Time.time - pressStart > 1f)
        {
            return;
        }
        RaycastHit hitInfo;
        if (Physics.Raycast(pressRay, out hitInfo, reach, hitLayers))
        {
            // A solid block between the ray origin and the physics hit takes priority over the
            // object behind it.
            if (terrain.RayCastForSolid(pressRay.origin, hitInfo.point))
            {
                ActivateBlock();
            }
            else
            {
                ActivateObject(hitInfo.collider.gameObject);
            }
        }
        else
        {
            ActivateBlock();
        }
    }

    protected void ActivateBlock()
    {
        BlockHit block = HitBlocks(pressRay.origin, pressRay.direction);
        if (block != null)
        {
            UseBlock.instance.Use(block);
        }
    }

    protected virtual void ActivateObject(GameObject go)
    {
        Placer.isUsing = true;
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    protected BlockHit HitBlocks(Vector3 pos, Vector3 dir)
    {
        Blocksters.Terrain.chunk.IWorld world = terrain.world;
        foreach (Blocksters.Terrain.RayTracer.Hit hit in Blocksters.Terrain.RayTracer.RayTracer.trace(pos, dir))
        {
            // Distance is measured squared from the ray origin to the voxel centre, so with reach
            // 10 the walk stops past 100.
            double x = (hit.x + 0.5) - pos.x;
            double y = (hit.y + 0.5) - pos.y;
            double z = (hit.z + 0.5) - pos.z;
            double dist = x * x + y * y + z * z;
            if (dist > reach * reach)
            {
                break;
            }
            // Returns the first diggable block with its coordinates, or null if the walk leaves
            // reach first.
            if (world[hit.x, hit.y, hit.z].type.diggable)
            {
                Blocksters.Terrain.chunk.Block block = world[hit.x, hit.y, hit.z];                
                Blocksters.MathLib.Vector3i coord = new Blocksters.MathLib.Vector3i(hit.x, hit.y, hit.z);
                return new BlockHit(block, coord);
            }
        }
        return null;
    }
}
