using Blocksters.Terrain.chunk;

namespace Blocksters.Terrain.renderer
{
	// Runs on the thread that loads the chunk, so it touches no engine object; null when nothing shows.
	public interface IChunkRenderer
	{
		MeshBuilder Render(Chunk chunk);
	}
}
