using System.Collections.Generic;
using UnityEngine;

namespace Blocksters.Terrain.renderer
{
	// What the renderer made of a chunk, for ChunkLoader to show on the main thread.
	public class MeshBuilder
	{
		// The texture atlas's tiles by id (column, row), set by AtlasLoader.
		public static Rect[] textureUv;

		public readonly List<SurfaceProperties> faces = new List<SurfaceProperties>();
	}
}
