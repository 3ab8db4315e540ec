/*
 * Teleports the player to a chosen bed in exchange for mana: UseButton opens the bed list, and the
 * selection comes back through TeleportToBed. A paid teleport plays an effect and sound, makes the
 * player unhittable, fades and shakes the screen, respawns the player at the bed, then restores
 * hittability and uses up one item. Enabling and disabling the tool show and hide its button and
 * staff, and disabling also clears the effect, the shaking and the unhittability.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeleportTool : MonoBehaviour
{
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
        inventory.ShowBedList();
    }


    public void TeleportToBed(Blocksters.Terrain.Bed bed)
    {
        inventory.GameMode();

        // Exactly needMana is enough; with less, only a notice is shown.
        if (mana.value >= needMana)
        {
            // StartCoroutine runs the effect and the unhittability at once, up to the first wait,
            // before any mana is taken.
            StartCoroutine(UseTeleport(bed));

            mana.value -= needMana;

            Debug.Log("Teleporting to bed " + bed.name);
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
		// Parented so the effect moves with the player.
		effect.transform.parent = player.transform;
		
		if (!NGUITools.mute)
        {
            soundSource.audio.clip = teleportSounds[UnityEngine.Random.Range(0, teleportSounds.Length)];
            soundSource.audio.Play();
        }
	}

    private System.Collections.IEnumerator UseTeleport(Blocksters.Terrain.Bed bed)
    {
		StartEffect();
		
        var health = player.GetComponent<PlayerHealth>();
        health.hittable = false;

        yield return new WaitForSeconds(1);
        
        guiShaking.enabled = true;
        guiShaking.shake = true;

        // The respawn comes half a second into the fade.
        Fade.DoFade(Color.black, 0.5f, 0.5f, 1.0f, null);
        yield return new WaitForSeconds(0.5f);
        player.SendMessage("RespawnAt", bed);
        yield return new WaitForSeconds(0.5f);
        guiShaking.shake = false;
        guiShaking.enabled = false;

        player.SendMessage("Hittable");

        // The effect lasts two more seconds, and the item is consumed only when the whole sequence
        // finishes.
        yield return new WaitForSeconds(2);
		
		Destroy(effect);

        inventoryCollector.Consume();
    }

    private void OnEnable()
    {
        if(useButton != null)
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
