/*
 * Places the player at start by restoring the position saved as last.pos, and respawns if loading
 * throws. A respawn uses the last bed in the world's list, two blocks above it. Without a bed, it
 * climbs column (0, 0) from the generator's terrain height to the first clear two-cell gap. Each
 * respawn path tells the world to follow the player's new block coordinates.
 */
using UnityEngine;
using Blocksters.MathLib;
using Blocksters.Terrain;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.generator;

public class TerrainAwareSpawner : MonoBehaviour
{
    public TerrainLoader terrain;
    public int spawnOffset;
    public PlayerStateSave state;
    public GameObject bedNamePanel;
    public UILabel bedNameLable;

    private Vector3i GetSpawnPoint()
    {
        var beds = terrain.world.GetBeds();
        IChunkGenerator gen = terrain.generator;
        int x = 0, z = 0, y = 0;

        if (beds.Count > 0)
        {
            // When there are several beds, the last entry in the list wins.
            Bed lastBed = beds[beds.Count - 1];
            x = lastBed.coord.X;
            y = lastBed.coord.Y;
            z = lastBed.coord.Z;
            return new Vector3i(x, y + 2, z);
        }

        // Column (0, 0) is read from the generator rather than from the loaded world.
        float terrainHeight = gen.GetTerrainHeight(x, z);
        y = Mathf.FloorToInt(terrainHeight);
        Block block = gen.get(x, y, z);
        y++;
        Block block2 = gen.get(x, y, z);
        // Climbs until cells y - 1 and y are both non-solid, then returns y: with height 12.4,
        // stone at 12 and air at 13 and 14, the result is 14.
        while (block.IsSolid || block2.IsSolid)
        {
            y++;
            block = block2;
            block2 = gen.get(x, y, z);
        }
        return new Vector3i(x, y, z);
    }

    private void Respawn()
    {
        Vector3i spawnPoint = GetSpawnPoint();
        // Centres the player on the block in x and z; y is the block's base.
        transform.position = new Vector3(spawnPoint.X + 0.5f, spawnPoint.Y, spawnPoint.Z + 0.5f);
        terrain.world.FollowPlayer(
            new Vector3i(
                Mathf.FloorToInt(transform.position.x), 
                Mathf.FloorToInt(transform.position.y), 
                Mathf.FloorToInt(transform.position.z)
            )
        );
    }

    private void RespawnAt(Bed bed)
    {
        Vector3i respawnCoord = bed.coord;
        Vector3 respawnPosition = new Vector3(respawnCoord.X + 0.5f, respawnCoord.Y + 2f, respawnCoord.Z + 0.5f);
        if (PlayerMounted.isMounted)
        {
            PlayerMounted.mounted.transform.position = respawnPosition;
        }
        else
        {
            transform.position = respawnPosition;
        }
        terrain.world.FollowPlayer(
            new Vector3i(
                Mathf.FloorToInt(transform.position.x), 
                Mathf.FloorToInt(transform.position.y), 
                Mathf.FloorToInt(transform.position.z)
            )
        );
    }

    private void Start()
    {
        try
        {
            // Any exception while loading falls back to a fresh respawn.
            Vector3 last = terrain.world.persistence.Load("last.pos");
            transform.position = last;
        }
        catch (System.Exception)
        {
            Respawn();
        }
    }

    public void SaveLastPos()
    {
        if (terrain != null && terrain.world != null)
        {
            terrain.world.persistence.Save("last.pos", transform.position);
        }
    }
}
