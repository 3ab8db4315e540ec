using System.IO;
using UnityEngine;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.generator;

// The worlds on this device, each a folder <persistentDataPath>/worlds/<name>.
public class WorldManager : MonoBehaviour
{
	public static string loadedWorldName;

	public IWorldPersistence Load(string name)
	{
		var persistence = new FileWorldPersistence(WorldPath(name));
		loadedWorldName = name;
		GeneratorVersion.version = persistence.LoadString("version");
		return persistence;
	}

	public void Delete(string name)
	{
		string path = WorldPath(name);
		if (Directory.Exists(path))
			Directory.Delete(path, true);
	}

	// The worlds folder, made if missing, since a fresh install has none yet.
	public static string WorldsFolder()
	{
		return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "worlds")).FullName;
	}

	static string WorldPath(string name)
	{
		return Path.Combine(Path.Combine(Application.persistentDataPath, "worlds"), name);
	}
}
