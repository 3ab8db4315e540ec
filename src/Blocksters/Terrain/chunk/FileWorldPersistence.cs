/*
 * Loads world.txt into the inherited values at construction and rewrites the whole file on every
 * Save. Each chunk's edits go to a file of their own, read back raw, or as null when the file is
 * absent.
 */
using System.IO;
using System.Text;
using Blocksters.MathLib;

namespace Blocksters.Terrain.chunk
{
	// A world folder: world.txt holds one "key=value" a line, chunks/<x>_<y>_<z>.dat the edits of a chunk.
	public class FileWorldPersistence : MemoryWorldPersistence
	{
		readonly string folder;

		public FileWorldPersistence(string folder) : base(null)
		{
			this.folder = folder;
			string file = Path.Combine(folder, "world.txt");
			if (File.Exists(file)) {
				foreach (string line in File.ReadAllLines(file)) {
					int eq = line.IndexOf('=');
					// Lines with no '=' or a leading '=' are skipped; the value is everything
					// after the first '=', and a later line with the same key wins.
					if (eq > 0)
						values[line.Substring(0, eq)] = line.Substring(eq + 1);
				}
			}
		}

		public override void Save(string key, string value)
		{
			base.Save(key, value);
			var text = new StringBuilder();
			foreach (var pair in values)
				text.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "world.txt"), text.ToString());
		}

		public override void SaveChunk(Vector3i origin, byte[] edits)
		{
			string chunks = Path.Combine(folder, "chunks");
			Directory.CreateDirectory(chunks);
			File.WriteAllBytes(ChunkFile(origin), edits);
		}

		public override byte[] LoadChunk(Vector3i origin)
		{
			string file = ChunkFile(origin);
			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		string ChunkFile(Vector3i origin)
		{
			// For example, origin (16, -32, 0) maps to chunks/16_-32_0.dat.
			return Path.Combine(Path.Combine(folder, "chunks"), origin.X + "_" + origin.Y + "_" + origin.Z + ".dat");
		}
	}
}
