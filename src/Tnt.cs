/*
 * Arms a placed TNT block. Three seconds after start, TntCheck reads the block each second and
 * creates the selection marker once. While the block type is known it runs the fuse and the
 * blinking, and an Unknown type stops both. After delay seconds, PrepareToBlow clears a sphere of
 * blocks, shows a random explosion prefab with sound, damages nearby colliders and destroys the
 * object. If the block becomes anything other than TNT before the blast, the object destroys
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

public class Tnt : MonoBehaviour
{
    private Transform tr;

    private TerrainLoader terrain;
    private IWorld world;
    private BlockType type;
    private bool canBlow;
    private bool preparing;
    private GameObject sel;
    private MeshRenderer renderer;
    private bool blowed;

    public GameObject selection;
    public GameObject[] explotions;
    public float delay;
    public float explosionRadius = 5f;
    public float explosionDamage = 100f;

    public void Start()
    {
        tr = gameObject.transform;
        terrain = MasterDatabase.instance.terrain;
        world = terrain.world;
        preparing = false;
        StartCoroutine(TntCheck());
    }

    IEnumerator<YieldInstruction> TntCheck()
    {
        yield return new WaitForSeconds(3);
        while (true)
        {
            int x = Mathf.FloorToInt(tr.position.x);
            int y = Mathf.FloorToInt(tr.position.y);
            int z = Mathf.FloorToInt(tr.position.z);
            if (sel == null && selection != null)
            {
                // Centred on the block and parented to this object, so it is destroyed together
                // with it.
                sel = (GameObject) Instantiate(selection, new Vector3(x + 0.5f, y + 0.5f, z + 0.5f), transform.rotation);
                sel.transform.parent = transform;
                renderer = sel.GetComponent<MeshRenderer>();
            }
            type = world[x, y, z].type;
            canBlow = !(type.name == "Unknown");
            if (canBlow && !preparing)
            {
                StartCoroutine("PrepareToBlow");
                StartCoroutine("Bloom");
                preparing = true;
            }
            else if (!canBlow && preparing)
            {
                // Stopping resets the fuse: when the block type is known again, PrepareToBlow
                // starts over with the full delay.
                StopCoroutine("PrepareToBlow");
                StopCoroutine("Bloom");
                preparing = false;
            }
            // blowed keeps this check from removing the object after the blast clears the TNT
            // block itself, which would cut off the effects and the final wait.
            if (canBlow && type.name != "TNT" && !blowed)
            {
                Destroy(gameObject);
            }
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator Bloom()
    {
        // With no selection prefab there is no renderer to blink.
        while (renderer != null)
        {
            // Hides and shows the marker every 0.7 seconds.
            yield return new WaitForSeconds(0.7f);
            renderer.enabled = false;
            yield return new WaitForSeconds(0.7f);
            renderer.enabled = true;
        }
    }

    IEnumerator PrepareToBlow()
    {
        yield return new WaitForSeconds(delay);
        int x = Mathf.FloorToInt(tr.position.x);
        int y = Mathf.FloorToInt(tr.position.y);
        int z = Mathf.FloorToInt(tr.position.z);
        var delta = new Dictionary<Vector3i, Block>(new Vector3iEqualityComparer());
        int radius = Mathf.FloorToInt(explosionRadius);
        // With explosionRadius 5, radius2 is 27, so (5, 1, 0) at 26 is cleared and (5, 1, 1) at 27
        // is kept.
        int radius2 = radius * radius + 2;
        for (int px = -radius; px <= radius; px++)
        {
            for (int py = -radius; py <= radius; py++)
            {
                for (int pz = -radius; pz <= radius; pz++)
                {
                    float sqrMag = new Vector3(px, py, pz).sqrMagnitude;
                    if (sqrMag < radius2)
                    {
                        delta.Add(new Vector3i(px + x, py + y, pz + z), Helper.NoneBlock);
                    }
                }
            }
        }
        world.Modify(delta);
        blowed = true;
        StopCoroutine("Bloom");
        if (renderer != null)
        {
            renderer.enabled = false;
        }
        // The sound plays from the marker, so without a marker there is neither explosion prefab
        // nor sound.
        if (explotions.Length > 0 && sel != null)
        {
            Instantiate(explotions[Random.Range(0, explotions.Length)], new Vector3(x + 0.5f, y, z + 0.5f), transform.rotation);
            if (!NGUITools.mute)
            {
                sel.audio.Play();
            }
        }
        Hit();
        // The wait lets the marker's sound play before the object, and the marker with it, is
        // destroyed.
        yield return new WaitForSeconds(3);
        Destroy(gameObject);
        Debug.Log("TNT blowed up");
    }

    void Hit()
    {
        Vector3 explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, explosionRadius);
        foreach (Collider hit in colliders)
        {
            Vector3 closestPoint = hit.ClosestPointOnBounds(explosionPos);
            float distance = Vector3.Distance(closestPoint, explosionPos);
            // Damage falls off linearly to zero at explosionRadius: radius 5, damage 100 and a
            // closest point 2 away give 60.
            float hitPoints = 1.0f - Mathf.Clamp01(distance / explosionRadius);
            hitPoints *= explosionDamage;

            Health mobHealth = hit.GetComponent<Health>();
            PlayerHealth playerHealth = hit.GetComponent<PlayerHealth>();

            // A collider with both health components takes both hits, and the amount is passed as
            // a negative value.
            if (mobHealth != null)
            {
                mobHealth.Attacked(-hitPoints, true, InvEffect.Identifier.Bleed);
            }
            if (playerHealth != null)
            {
                playerHealth.GetAttacked(-hitPoints, false);
            }            
        }
    }
}
