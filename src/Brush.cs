/*
 * Repaints the aimed-at cube or flat block, using the equipped item's data as its color, and tints
 * the brush material to match. The equipped item is cached whenever the tool is enabled or the
 * equipment changes, and PlaceBlock uses that cached item. HitBlocks moves the brush marker onto
 * the first block the ray may hit within reach, and hides the marker otherwise.
 */
using System;

using Blocksters.MathLib;
using Blocksters.Terrain;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.RayTracer;
using Blocksters.Terrain.renderer;

using UnityEngine;

using Vector3 = UnityEngine.Vector3;


using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class Brush : Placer
{
    public Material brushMaterial;

    private String blockName;
    private InvGameItem item;

    public override void OnEnable()
    {
        base.OnEnable();
        SetBrushColor();
    }

    protected override void ItemEquipped(ItemSlot obj)
    {
        SetBrushColor();
    }

    private void SetBrushColor()
    {
        item = equipment.GetItem(InvBaseItem.Slot.Weapon);

        if (item != null)
        {
            brushMaterial.SetColor("_Color", RYBUtil.ToColor(item.data));
        }
    }

    protected override void PlaceBlock(IWorld world, Vector3i placePos, GameObject player)
    {
        if (item == null)
            return;

        var colorId = item.data;

        var target = world[placePos.X, placePos.Y, placePos.Z];
        var targetType = BlockTypes.GetByName(target.type.name);
        if ((targetType.shape == BlockType.Shape.Cube || targetType.shape == BlockType.Shape.Flat))
        {

            var block = new Block(targetType, colorId);

            world[placePos.X, placePos.Y, placePos.Z] = block;

            // Repainting a block with its current color, or painting a spawner, uses nothing up.
            if (colorId != target.data && !target.type.spawner)
                collector.Consume();
        }
    }

    protected override bool RayCanHit(Block block)
    {
        return block.type.diggable || block.type.scoopable;
    }

    protected override void HitBlocks(Vector3 pos, Vector3 dir)
    {
        var world = terrain.world;

        foreach (var hit in RayTracer.trace(pos, dir))
        {
            // Offsets are measured to the cell's center. A ray from (0,0,0) hitting cell (2,0,0)
            // gives 2.5, 0.5 and 0.5, a squared distance of 6.75, which is compared with reach
            // squared so no square root is needed.
            var x = hit.x + 0.5 - pos.x;
            var y = hit.y + 0.5 - pos.y;
            var z = hit.z + 0.5 - pos.z;

            var distance = x * x + y * y + z * z;
            if (distance > reach * reach)
            {
                renderer.enabled = false;
				return;
            }
            var block = world[hit.x, hit.y, hit.z];
            
			// A block the ray cannot pass hides the brush and ends the trace.
			if(!ContinueRay(block))
			{
				renderer.enabled = false;
				break;
			}
			
			if (RayCanHit(block))
            {
                // The same cell is already shown, so only the position is refreshed.
                if (this.selected.X == hit.x && this.selected.Y == hit.y && this.selected.Z == hit.z && renderer.enabled)
                {
                    this.transform.position = new Vector3(hit.x + 0.5f, hit.y + 0.5f, hit.z + 0.5f);
                    return;
                }

                this.selected = new Vector3i(hit.x, hit.y, hit.z);
                this.transform.position = new Vector3(hit.x + 0.5f, hit.y + 0.5f, hit.z + 0.5f);
                renderer.enabled = true;
                return;
            }
        }
    }
}
