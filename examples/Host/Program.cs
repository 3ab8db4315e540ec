// The engine's part of the game's start: builds in code what the scene holds for the world (the
// terrain loader with its worker and structure loader, the player with its touch input and view,
// the scene registry), runs frames until the chunks around the player are in, and prints what the
// game did.
using System;
using System.Threading;
using UnityEngine;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;

static class Program
{
	static void Main()
	{
		new GameObject("MOBManager").tag = "MOBManager";
		var database = new GameObject("MasterDatabase");
		database.SetActive(false);
		var master = database.AddComponent<MasterDatabase>();

		var player = new GameObject("Player");
		player.tag = "Player";
		player.SetActive(false);
		var spawner = player.AddComponent<TerrainAwareSpawner>();
		player.AddComponent<TouchControl>().equipment = player.AddComponent<InvEquipment>();
		// The view that the presses on the world are cast through.
		var view = new GameObject("Main Camera");
		view.tag = "MainCamera";
		view.AddComponent<Camera>().transform.parent = player.transform;

		var chunkPrefab = new GameObject("Chunk");
		chunkPrefab.SetActive(false);

		var terrainObject = new GameObject("Terrain");
		terrainObject.tag = "Terrain";
		terrainObject.SetActive(false);
		var structures = terrainObject.AddComponent<StructureLoader>();
		structures.Structures = new StructureLoader.StructureSpec[0];
		var terrain = terrainObject.AddComponent<TerrainLoader>();
		terrain.horDistance = 32;
		terrain.verDistance = 24;
		terrain.chunkPrefab = chunkPrefab.AddComponent<ChunkLoader>();
		terrain.player = player.transform;
		terrain.structureLoader = structures;
		terrain.manager = terrainObject.AddComponent<WorldManager>();

		master.terrain = terrain;
		spawner.terrain = terrain;
		database.SetActive(true);
		terrainObject.SetActive(true);
		player.SetActive(true);

		int chunks = -1, steady = 0;
		for (int frame = 0; frame < 2000 && steady < 25; frame++) {
			Engine.RunFrame();
			Thread.Sleep(5);
			int loaded = 0;
			foreach (Transform child in terrainObject.transform)
				if (child.gameObject.activeSelf)
					loaded++;
			steady = loaded == chunks ? steady + 1 : 0;
			chunks = loaded;
		}

		Vector3 position = player.transform.position;
		var cell = Vector3i.Floor(position) - new Vector3i(0, 1, 0);
		while (terrain.world[cell].type == BlockTypes.None)
			cell = cell - new Vector3i(0, 1, 0);
		Console.WriteLine("Chunks loaded: " + chunks);
		Console.WriteLine("Block under the player: " + terrain.world[cell].type.name + " at " + cell);
		Console.WriteLine("Player spawn: " + position);
		terrain.world.Stop();
	}
}
