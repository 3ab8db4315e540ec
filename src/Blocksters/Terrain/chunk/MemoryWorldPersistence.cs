/*
 * Holds a world's string values and its chunk edit bytes in two dictionaries kept only in memory.
 * Vector3 values are stored as one string of three invariant-culture floats and parsed back by
 * Load. Save and both chunk methods are virtual, so a subclass can add its own storage on top.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Blocksters.MathLib;
using UnityEngine;

namespace Blocksters.Terrain.chunk
{
	// A world kept in memory only: its keys ("seed", "version", "mode", ...) and its chunk edits.
	public class MemoryWorldPersistence : IWorldPersistence
	{
		protected readonly Dictionary<string, string> values = new Dictionary<string, string>();
		readonly Dictionary<Vector3i, byte[]> chunks = new Dictionary<Vector3i, byte[]>(new Vector3iEqualityComparer());

		public MemoryWorldPersistence(string seed)
		{
			if (seed != null)
				values["seed"] = seed;
		}

		public string seed
		{
			get { return LoadString("seed") ?? ""; }
		}

		public WorldMode Mode
		{
			get {
				string mode = LoadString("mode");
				// A world with no "mode" key counts as Story; a stored name that is not a
				// WorldMode member makes Enum.Parse throw.
				return mode == null ? WorldMode.Story : (WorldMode)Enum.Parse(typeof(WorldMode), mode);
			}
		}

		public virtual void Save(string key, string value)
		{
			values[key] = value;
		}

		public void Save(string key, Vector3 value)
		{
			// The R format lets each float come back exact through Load; for example (1.5, -2, 3)
			// is stored as "1.5 -2 3".
			Save(key, string.Format(CultureInfo.InvariantCulture, "{0:R} {1:R} {2:R}", value.x, value.y, value.z));
		}

		public Vector3 Load(string key)
		{
			string[] xyz = values[key].Split(' ');
			return new Vector3(float.Parse(xyz[0], CultureInfo.InvariantCulture), float.Parse(xyz[1], CultureInfo.InvariantCulture), float.Parse(xyz[2], CultureInfo.InvariantCulture));
		}

		public string LoadString(string key)
		{
			string value;
			values.TryGetValue(key, out value);
			return value;
		}

		public virtual void SaveChunk(Vector3i origin, byte[] edits)
		{
			// The array is kept by reference, so changes the caller makes to it later also show in
			// LoadChunk.
			chunks[origin] = edits;
		}

		public virtual byte[] LoadChunk(Vector3i origin)
		{
			byte[] edits;
			chunks.TryGetValue(origin, out edits);
			return edits;
		}
	}
}
