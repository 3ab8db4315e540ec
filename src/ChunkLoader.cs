using UnityEngine;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.renderer;

// Stand-in for the game's chunk object (its mesh is a renderer, not rebuilt): it sits at the chunk's
// origin and keeps the chunk with the faces ChunkRendererRLE3 found, where the game builds a Mesh.
public class ChunkLoader : MonoBehaviour
{
	public Chunk chunk;
	public MeshBuilder mesh;

	public void Load(int x, int y, int z, Chunk chunk, MeshBuilder mesh)
	{
		this.chunk = chunk;
		this.mesh = mesh;
		transform.position = new Vector3(x, y, z);
	}

	public void Clear()
	{
		chunk = null;
		mesh = null;
	}
}
