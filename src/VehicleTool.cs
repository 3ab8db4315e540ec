/*
 * A hand tool that summons, dismisses and boards vehicles. UseButton destroys the current vehicle,
 * leaving a summon effect, or, when none exists and no spawn is running, loads a prefab from
 * Resources at Vehicles/ plus this object's name and spawns it summonRange ahead of the player
 * with the effect, both parented to the MOB manager. The coroutines run on
 * MasterDatabase.instance, so deactivating the tool's object does not stop them. Pressed casts a
 * ray: a clear hit on a Vehicle boards it once until Releasing clears pressed, while creatures
 * only get a warning.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class VehicleTool : MonoBehaviour
{
    public GameObject coalCountObj;
    public GameObject summonEffect;
    public GameObject tool;
    public Transform player;
    public float summonRange = 5f;
    public float summonOffset = 1f;
    public float activateDistance = 6f;
    public GameObject useButton;
    public LayerMask attackLayerMask = -68157441;

    [NonSerialized]
    public GameObject vehicle;
    [NonSerialized]
    public bool pressed;

    /// <summary>
    /// Set while Spawn is loading, so further presses of the use button cannot start a second
    /// spawn.
    /// </summary>
    protected bool isSpawning;
    protected static Notify.TimedMessage rideWarning;

    private void Start()
    {
        rideWarning = rideWarning ?? new Notify.TimedMessage(T.UI("Can't use this tool on creatures!"), Color.red, 2f);
    }

    private void OnEnable()
    {
        useButton.SetActiveRecursively(true);
        if (tool != null) {
            tool.SetActiveRecursively(true);
            tool.SendMessage("Enable", SendMessageOptions.DontRequireReceiver);

        }
    }

    private void OnDisable()
    {
        if (tool != null)
            tool.BroadcastMessage("Disable", SendMessageOptions.DontRequireReceiver);
        if (useButton != null)
            useButton.SetActiveRecursively(false);
    }

    protected static string resourceLocation = "Vehicles/";
    /// <summary>
    /// Shared by all tools: Spawn cuts it back to the prefix before appending, so a tool named Boat
    /// loads Vehicles/Boat.
    /// </summary>
    protected static StringBuilder resourceName = new StringBuilder(resourceLocation, 64);
    public virtual void UseButton()
    {
        if (vehicle != null)
        {
            MasterDatabase.instance.StartCoroutine(SpawnEffect(vehicle.transform.position, vehicle.transform.rotation));
            vehicle.SendMessage("UnMount", SendMessageOptions.DontRequireReceiver);
            // UnMount goes out before Destroy, so a rider gets the player's own motor and camera
            // back.
            Destroy(vehicle);
        }
        else if (!isSpawning)
        {
            isSpawning = true;
            MasterDatabase.instance.StartCoroutine(Spawn(player.position + player.forward * summonRange, player.rotation));
        }
    }

    protected IEnumerator SpawnEffect(Vector3 position, Quaternion rotation)
    {
        // The effect is created now and activated after the frame ends.
        GameObject sumgo = (GameObject)Instantiate(summonEffect, position, rotation);
        yield return new WaitForEndOfFrame();
        sumgo.SetActive(true);
    }

    protected IEnumerator Spawn(Vector3 position, Quaternion rotation)
    {
        GameObject manager = GameObject.FindGameObjectWithTag("MOBManager");
        resourceName.Length = resourceLocation.Length;
        resourceName.Append(name);
        ResourceRequest resource = Resources.LoadAsync(resourceName.ToString());
        // Waits for the async load; resource.asset then holds the prefab, which the cast below
        // takes to be a GameObject.
        yield return resource;
        GameObject sumgo = (GameObject)Instantiate(summonEffect, position, rotation);
        sumgo.transform.parent = manager.transform;
        // The effect and the vehicle are created and then activated on separate frame ends, the
        // effect first.
        yield return new WaitForEndOfFrame();
        vehicle = (GameObject)Instantiate(resource.asset, position, rotation);
        vehicle.transform.parent = manager.transform;
        yield return new WaitForEndOfFrame();
        sumgo.SetActive(true);
        yield return new WaitForEndOfFrame();
        vehicle.SetActive(true);
        OnSpawn();
        // Cleared only after the vehicle is live and OnSpawn has run.
        isSpawning = false;
    }

    protected virtual void OnSpawn()
    {
        // A Car vehicle gets the coal counter object when one is assigned.
        Car car = vehicle.GetComponent<Car>();
        if (car != null && coalCountObj != null)
            car.AssignCount(coalCountObj);
    }

    private void Pressed(Ray ray)
    {
        Firing(ray);
    }

    private void Releasing()
    {
        pressed = false;
    }

    private void Firing(Ray ray)
    {
        // Ignores further presses until Releasing clears the flag, so holding the press boards
        // only once.
        if (pressed)
			return;
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, activateDistance, attackLayerMask))
        {
            GameObject go = hit.collider.gameObject;
            // The terrain test rejects a vehicle hidden behind solid blocks.
            bool clear = !MasterDatabase.instance.terrain.RayCastForSolid(ray.origin, hit.point);
            if (go.CompareTag("Vehicle") && clear && !PlayerMounted.isMounted)
            {
                if (!pressed)
                {
                    go.SendMessage("OnMount", SendMessageOptions.DontRequireReceiver);
                    Notify.Notification(T.UI("Driving"), Color.green, 2f);
                    pressed = true;
                }
            }
            else if(go.CompareTag("Enemy") || go.CompareTag("NPC") || go.CompareTag("Animal") || go.CompareTag("Pet"))
            {
                // Creatures with these tags are refused with the shared warning.
                rideWarning.Send();
            }
        }
    }
}
