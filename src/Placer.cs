using System.Collections;
using UnityEngine;
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using Blocksters.Terrain.RayTracer;

// Base of the tools that put blocks into the world, driven by the game's input messages "Pressed"(Ray)
// and "Releasing". A press shows the selector (this object, with its renderer) on the target; a short
// press places there at the end of the frame, unless a use of a block or object took the press.
public class Placer : MonoBehaviour
{
	public static bool isUsing;

	public TerrainLoader terrain;
	public GameObject handTool;
	public InvEquipment equipment;
	public InventoryCollector collector;
	public int reach = 5;
	public float selectorTimer = 0.5f;

	protected float pressStart;
	protected Ray lastRay;
	protected bool canPlace;
	protected Vector3i selected;
	protected int selFace;

	public virtual void OnEnable()
	{
		terrain = terrain ?? MasterDatabase.instance.terrain;
		equipment.OnItemEquipped += ItemEquipped;
	}

	void OnDisable()
	{
		equipment.OnItemEquipped -= ItemEquipped;
	}

	protected virtual void ItemEquipped(ItemSlot slot)
	{
	}

	protected virtual void Pressed(Ray ray)
	{
		isUsing = false;
		pressStart = Time.time;
		lastRay = ray;
		HitBlocks(ray.origin, ray.direction);
	}

	protected virtual void Releasing()
	{
		Placing();
	}

	protected virtual void Placing()
	{
		StartCoroutine(AttemptPlace());
	}

	protected virtual IEnumerator AttemptPlace()
	{
		yield return new WaitForEndOfFrame();
		if (!isUsing && Time.time - pressStart <= selectorTimer) {
			HitBlocks(lastRay.origin, lastRay.direction);
			if (canPlace || (renderer != null && renderer.enabled))
				PlaceBlock();
		}
		if (renderer != null)
			renderer.enabled = false;
		isUsing = false;
	}

	// Selects the target of the first block within reach that the ray can hit.
	protected virtual void HitBlocks(Vector3 pos, Vector3 dir)
	{
		canPlace = false;
		IWorld world = terrain.world;
		foreach (Hit hit in RayTracer.trace(pos, dir)) {
			float x = hit.x + 0.5f - pos.x, y = hit.y + 0.5f - pos.y, z = hit.z + 0.5f - pos.z;
			if (x * x + y * y + z * z > reach * reach)
				break;
			Block block = world[hit.x, hit.y, hit.z];
			if (RayCanHit(block)) {
				selected = GetSelected(hit);
				selFace = hit.face;
				canPlace = true;
				transform.position = new Vector3(selected.X + 0.5f, selected.Y + 0.5f, selected.Z + 0.5f);
				break;
			}
			if (!ContinueRay(block))
				break;
		}
		if (renderer != null)
			renderer.enabled = canPlace;
	}

	protected virtual bool RayCanHit(Block block)
	{
		return block.type.diggable;
	}

	protected virtual bool ContinueRay(Block block)
	{
		return block.id != BlockTypes.Unknown.id;
	}

	// The cell in front of the face the ray hit.
	protected virtual Vector3i GetSelected(Hit hit)
	{
		return new Vector3i(hit.x, hit.y, hit.z) + BlockFace.normal[hit.face];
	}

	// Nothing is placed into the player's body.
	protected virtual void PlaceBlock()
	{
		GameObject player = GameObject.FindWithTag("Player");
		AABBCharacterController controller = player.GetComponent<AABBCharacterController>();
		Vector3 overlap;
		if (controller != null && controller.GetBounds().IntersectVoxel(selected, out overlap))
			return;
		if (handTool != null)
			handTool.BroadcastMessage("PlaceAnim", SendMessageOptions.DontRequireReceiver);
		PlaceBlock(terrain.world, selected, player);
	}

	protected virtual void PlaceBlock(IWorld world, Vector3i placePos, GameObject player)
	{
		world[placePos.X, placePos.Y, placePos.Z] = TakeEquippedBlock();
	}

	// Uses up one of the equipped (weapon-slot) item and gives its block.
	protected Block TakeEquippedBlock()
	{
		InvGameItem item = equipment.GetItem(InvBaseItem.Slot.Weapon);
		var block = new Block(BlockTypes.GetByName(item.baseItem.name), item.data);
		collector.Consume();
		return block;
	}
}
