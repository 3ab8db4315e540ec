/*
 * A placer that summons the Summoner's creature instead of placing a block. A press and a release
 * both go through Placing, which does nothing while the summoner has a prefab or can revive and
 * otherwise defers to the base placer. AttemptPlace first tries a normal placement on the last
 * ray. If that fails, it spawns the creature at reach along the ray from the player's position,
 * and when that spot is solid it first retries placement one block further. PlaceBlock checks any
 * spawn inside the player's own cell against the blocks above the player.
 */
using UnityEngine;
using System.Collections;
using Blocksters.MathLib;

public class SpawnPlacer : Placer
{
    public Summoner summoner;

    public override void OnEnable()
    {
        base.OnEnable();
        // Keeps a summoner assigned in the inspector and falls back to one on this object only
        // when none is set.
        summoner = summoner ?? GetComponent<Summoner>();
    }

    protected override void Releasing()
    {
        // A release is treated the same as a press, so both pass through the summoner checks in
        // Placing.
        Placing();
    }

    protected override void Placing()
    {
        if (summoner.prefab != null)
        {
            return;
        }
        if (summoner.canRevive)
        {
            return;
        }
        base.Placing();
    }

    private IEnumerator Unsummon()
    {
        yield return new WaitForEndOfFrame();
        if (!isUsing && !summoner.isDead)
        {
            summoner.UseButton();
        }
    }

    protected override IEnumerator AttemptPlace()
    {
        yield return new WaitForEndOfFrame();
        // Waits a frame so isUsing, set by a use action this frame, can cancel the spawn. A press
        // longer than selectorTimer counts as a hold and only hides the preview.
        if (!isUsing)
        {
            if (Time.time - pressStart > selectorTimer)
            {
                if (renderer != null)
                {
                    renderer.enabled = false;
                }
                yield break;
            }
            if (!Place())
            {
                // When the ray gives no placement, the spawn point is reach units from the
                // player's position along the last ray's direction.
                Transform player = GameObject.FindWithTag("Player").transform;
                Vector3 pos = player.position + lastRay.direction * reach;
                if (terrain.world[Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y), Mathf.FloorToInt(pos.z)].IsSolid)
                {
                    // A solid target cell gets one extra block of reach for a second Place
                    // attempt, and reach is restored afterwards either way.
                    reach++;
                    if (!Place())
                    {
                        Spawn(pos, player.rotation);
                    }
                    reach--;
                }
                else
                {
                    Spawn(pos, player.rotation);
                }
            }
        }
        if (renderer != null)
        {
            renderer.enabled = false;
        }
        isUsing = false; 
    }

    private bool Place()
    {
        // Re-runs the block trace on the last ray. The result counts as placed when canPlace is
        // set or the preview renderer is still visible.
        HitBlocks(lastRay.origin, lastRay.direction);
        if (canPlace || (renderer != null && renderer.enabled))
        {
            PlaceBlock();
            return true;
        }
        return false;
    }

    private void Spawn(Vector3 pos, Quaternion rot)
    {
        // The coroutine runs on MasterDatabase.instance, so its lifetime is tied to that object
        // rather than to this placer. The y is set to the cell floor plus 1.5, so pos.y 3.7 spawns
        // at 4.5.
        MasterDatabase.instance.StartCoroutine(
            summoner.Spawn(new Vector3(pos.x, Mathf.Floor(pos.y) + 1.5f, pos.z), rot)
        );
    }

    protected override void PlaceBlock()
    {
        Vector3i selectedCoord = selected;
        Blocksters.Terrain.chunk.IWorld world = terrain.world;
        GameObject player = GameObject.FindWithTag("Player");
        AABBCharacterController controller = player.GetComponent<AABBCharacterController>();
        Bounds bounds = controller.GetBounds();
        Vector3 playerPosition = player.transform.position;
        Vector3 hitPosition;
        // A spawn that overlaps the player's bounds is allowed only when the player's feet are on
        // the selected cell's level and the cells two above are clear over every column the player
        // overlaps.
        if (bounds.IntersectVoxel(selectedCoord, out hitPosition))
        {
            int bottomY = Mathf.FloorToInt(playerPosition.y);
            if (bottomY == selectedCoord.Y)
            {
                int y = selectedCoord.Y + 2;
                if (world[selectedCoord.X, y, selectedCoord.Z].IsSolid)
                {
                    return; //hit in spot above player
                }
                // offset.y holds the z offset. With eRadius.x 0.3, radius.x is 0.2, so a player
                // 0.35 to the right of the cell centre overlaps column X + 1, and that column is
                // checked too.
                Vector2 offset = new Vector3(playerPosition.x - (selectedCoord.X + 0.5f), playerPosition.z - (selectedCoord.Z + 0.5f));
                Vector2 radius = new Vector2(0.5f - controller.eRadius.x, 0.5f - controller.eRadius.z);
                int ox = 0;
                if (offset.x > radius.x)
                {
                    ox = 1;
                }
                else if (offset.x < -radius.x)
                {
                    ox = -1;
                }
                if (world[selectedCoord.X + ox, y, selectedCoord.Z].IsSolid)
                {
                    return; //hit in spot above x
                }
                int oz = 0;
                if (offset.y > radius.y)
                {
                    oz = 1;
                }
                else if (offset.y < -radius.y)
                {
                    oz = -1;
                }
                if (world[selectedCoord.X, y, selectedCoord.Z + oz].IsSolid)
                {
                    return; //hit in spot above z
                }
                // The diagonal column is checked too, because a player shifted on both axes
                // overlaps it.
                if (world[selectedCoord.X + ox, y, selectedCoord.Z + oz].IsSolid)
                {
                    return; //hit in spot above xz
                }
            }
            else
            {
                // Overlapping the cell from any other height cancels the spawn.
                return;
            }
        }
        if (handTool != null)
        {
            handTool.BroadcastMessage(
                "PlaceAnim",
                SendMessageOptions.DontRequireReceiver
            );
        }
        // Spawns at the selected cell's centre, using the player's rotation.
        MasterDatabase.instance.StartCoroutine(
            summoner.Spawn(new Vector3(selectedCoord.X + 0.5f, selectedCoord.Y + 0.5f, selectedCoord.Z + 0.5f), player.transform.rotation)
        );
    }
}
