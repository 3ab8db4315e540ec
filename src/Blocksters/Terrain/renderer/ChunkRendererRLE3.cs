using Blocksters.Terrain.chunk;

namespace Blocksters.Terrain.renderer
{
	// Stand-in for the game's chunk mesher (a renderer, not rebuilt): instead of run-length encoded
	// mesh data it lists the visible faces of the chunk's blocks, a face showing where the cell beside
	// it is not solid and holds another type, or lies outside the chunk.
	public class ChunkRendererRLE3 : IChunkRenderer
	{
		public MeshBuilder Render(Chunk chunk)
		{
			MeshBuilder mesh = null;
			const int size = Chunk.Size;
			for (int ly = 0; ly < size; ly++) {
				for (int lz = 0; lz < size; lz++) {
					for (int lx = 0; lx < size; lx++) {
						var block = chunk[Chunk.Index(lx, ly, lz)];
						if (block.type.shape == BlockType.Shape.Empty)
							continue;
						for (byte face = 0; face < 6; face++) {
							var n = BlockFace.normal[face];
							int nx = lx + n.X, ny = ly + n.Y, nz = lz + n.Z;
							if (nx >= 0 && ny >= 0 && nz >= 0 && nx < size && ny < size && nz < size) {
								var next = chunk[Chunk.Index(nx, ny, nz)];
								if (next.IsSolid || next.type == block.type)
									continue;
							}
							if (mesh == null)
								mesh = new MeshBuilder();
							mesh.faces.Add(new SurfaceProperties { id = block.id, data = block.data, face = face });
						}
					}
				}
			}
			return mesh;
		}
	}
}
