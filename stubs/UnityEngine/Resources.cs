// Stand-in for Unity's Resources (engine, not rebuilt): assets that Engine.RegisterAsset put under a path.
namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			Object asset;
			Engine.assets.TryGetValue(path, out asset);
			return asset;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return new ResourceRequest(Load(path));
		}
	}
}
