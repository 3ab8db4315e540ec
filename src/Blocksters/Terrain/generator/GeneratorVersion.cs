namespace Blocksters.Terrain.generator
{
	public static class GeneratorVersion
	{
		// The loaded world's "version" (WorldManager.Load); "2" selects ChunkGeneratorV2.
		public static string version;
	}
}
