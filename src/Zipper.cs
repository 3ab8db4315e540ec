using System.IO;
using System.IO.Compression;

public static class Zipper
{
	public static void ZipFolder(string zipPath, string folder)
	{
		// A zip left by a failed upload would make CreateFromDirectory throw.
		if (File.Exists(zipPath))
			File.Delete(zipPath);
		ZipFile.CreateFromDirectory(folder, zipPath);
	}

	public static void UnzipFolder(string zipPath, string folder)
	{
		ZipFile.ExtractToDirectory(zipPath, folder);
	}
}
