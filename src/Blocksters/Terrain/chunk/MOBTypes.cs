namespace Blocksters.Terrain.chunk
{
	// Named like the mob prefabs; 0 stands for "not set" (Health) and 255 for "Any" (AchieveKill).
	public enum MOBTypes : byte
	{
		Dragon = 1, Spider, Alien_Dog, Dog, Cat
	}
}
