/*
 * Teleports the player to another world in exchange for mana: UseButton opens the world list, and
 * the chosen name comes back through TeleportTo. The sequence matches the bed teleport, but it
 * loads the named world through terrain and respawns the player there instead of at a bed.
 * Enabling and disabling the tool show and hide its button and staff, and disabling also clears
 * the effect, the shaking and the unhittability.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldTeleportTool : MonoBehaviour
{
    public TerrainLoader terrain;

    public float needMana;

    public InventoryCollector inventoryCollector;
    public InvEquipment equipment;
    public CharacterAttributeScaled mana;
    public GUIShaking guiShaking;
    public GameObject useButton;
    public GameObject player;
    public GameObject soundSource;
    public AudioClip[] teleportSounds;

    public Inventory inventory;
	public GameObject staffObj;
	public GameObject teleportEffect;
	public float effectOffset;
	private GameObject effect;

    public void UseButton()
    {
        inventory.ShowWorldList();
    }


    public void TeleportTo(string world)
    {
        inventory.GameMode();

        if (mana.value >= needMana)
        {
            // Mana is taken before the coroutine starts; exactly needMana is enough.
            mana.value -= needMana;
            StartCoroutine(UseTeleport(world));
            Debug.Log("Teleporting to world " + world);
        }
        else
        {
            Debug.Log("Not enough mana");
            Notify.Notification(T.UI("Not enough Mana..."), Color.red, 2.0f);
        }
    }

	private void StartEffect()
	{
		// Any effect still running is destroyed first, so repeated use never stacks them.
		if(effect != null)
		{
			Destroy(effect);
		}
		effect = (GameObject)Instantiate(teleportEffect, new Vector3(player.transform.position.x, player.transform.position.y + effectOffset, player.transform.position.z), player.transform.rotation);
		effect.transform.parent = player.transform;
		
		if (!NGUITools.mute)
        {
            // Random.Range with ints excludes the upper bound, so any of the clips can be picked.
            soundSource.audio.clip = teleportSounds[UnityEngine.Random.Range(0, teleportSounds.Length)];
            soundSource.audio.Play();
        }
	}

    private System.Collections.IEnumerator UseTeleport(string world)
    {   
		StartEffect();
		
        var health = player.GetComponent<PlayerHealth>();
        // Set directly here; the later Hittable message, or OnDisable, undoes it.
        health.hittable = false;
		
        yield return new WaitForSeconds(1);

        guiShaking.enabled = true;
        guiShaking.shake = true;

        Fade.DoFade(Color.black, 0.5f, 0.5f, 1.0f, null);
        yield return new WaitForSeconds(0.5f);
        // The world loads half a second into the fade, before the player respawns in it.
        terrain.LoadWorld(world);
        player.SendMessage("Respawn");
        yield return new WaitForSeconds(0.5f);
        guiShaking.shake = false;
        guiShaking.enabled = false;

        player.SendMessage("Hittable");
        yield return new WaitForSeconds(2);
		
		// The item is consumed only after the full sequence, about four seconds after it begins.
		Destroy(effect);

        inventoryCollector.Consume();
    }

    private void OnEnable()
    {
        if (useButton != null)
            useButton.SetActiveRecursively(true);
		
		if(staffObj != null)
		{
			staffObj.SetActiveRecursively(true);
			staffObj.SendMessage("Enable", SendMessageOptions.DontRequireReceiver);
		}
    }


    private void OnDisable()
    {
		if(effect != null)
		{
			Destroy(effect);
		}
		
        if(useButton != null)
            useButton.SetActiveRecursively(false);
		
		if(staffObj != null)
		{
			staffObj.SendMessage("Disable", SendMessageOptions.DontRequireReceiver);
		}
        if (guiShaking != null)
        {
            guiShaking.shake = false;
            guiShaking.enabled = false;
        }
        if (player != null)
        {
            player.SendMessage("Hittable");
        }
    }
}
