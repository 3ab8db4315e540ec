using UnityEngine;
using System.Collections;

using Blocksters.MathLib;
using Blocksters.Terrain.chunk;

/// <summary>
/// Burns the mob once a second whenever the light at its voxel falls outside MinLight..MaxLight,
/// and withholds its experience reward while it burns.
/// </summary>
public class DieAtNight : MonoBehaviour
{
    IWorld world;
    DayTimeManager timeManager;
    GameObject burnEffect;
    Health health;
    public GameObject fireEffect;
    BehaviourController controller;
    int exp;

    public Color32 MinLight = new Color32(0, 0, 0, 255);
    public Color32 MaxLight = new Color32(255, 255, 255, 255);

    public float damage = 10;

    void Start()
    {
        world = GameObject.FindGameObjectWithTag("Terrain").GetComponent<TerrainLoader>().world;
        timeManager = GameObject.Find("DaynightCycleMobile").GetComponent<DayTimeManager>();
        controller = gameObject.GetComponent<BehaviourController>();
        // Keeps the original reward so StopBurn can restore it after burning has set it to zero.
        exp = controller.experienceGain;
        health = gameObject.GetComponent<Health>();

        StartCoroutine(CustomUpdate());
    }

    IEnumerator CustomUpdate()
    {
        while (true)
        {

            Vector3i voxel = Vector3i.Floor(transform.position);

            Block block = world[voxel];

            Color32 light = toRGB(block.light);
            // Dead mobs are never burned, so they never lose their reward after death.
            if (!InRange(MinLight, MaxLight, light) && !health.IsDead())
            {

                BurnMob();
            }
            else
            {
                StopBurn();
            }
            // Checks once a second, so fire damage and the effect toggle follow that rate rather
            // than the frame rate.
            yield return new WaitForSeconds(1);
        }
    }

    void BurnMob()
    {
        // Only one fire effect per mob; it is parented so it moves with the mob.
        if (burnEffect == null)
        {
            burnEffect = (GameObject)Instantiate(fireEffect, transform.position, transform.rotation);
            burnEffect.transform.parent = transform;
        }
        // Damage is passed as a negative adjustment, which Health adds to its current health.
        health.Attacked(-damage, false, InvEffect.Identifier.Fire);

        if (controller.experienceGain > 0)
            controller.experienceGain = 0;

    }

        void StopBurn()
        {
            Destroy(burnEffect);

        // The reward is kept while it stands (MobLvl may scale it after Start) and restored only
        // while the mob is alive, so one killed while burning keeps a reward of zero.
        if (controller.experienceGain > 0)
            exp = controller.experienceGain;
        else if (!health.IsDead())
            controller.experienceGain = exp;
        }

        Color32 toRGB(BlockLight light)
        {
        Color sun = timeManager.realSun;
        // Block light plus the sun scaled by the S channel, times 16, clamped to 255.
        return new Color32((byte)Mathf.Min(255, (light.R + sun.r * light.S) * 16), (byte)Mathf.Min(255, (light.G + sun.g * light.S) * 16), (byte)Mathf.Min(255, (light.B + sun.b * light.S) * 16), 255);
        }


        /// <summary>
        /// When min is greater than max the range wraps, so a value counts as in range if it is at
        /// or above min or at or below max.
        /// </summary>
        bool InRange(float min, float max, float value)
        {
            if (min <= max)
                return (min <= value && value <= max);
            else
                return (value >= min || value <= max);
        }
        /// <summary>
        /// Alpha is ignored; all three colour channels must be in range.
        /// </summary>
        public bool InRange(Color32 minLight, Color32 maxLight, Color32 light)
        {
            return InRange(minLight.r, maxLight.r, light.r) &&
                    InRange(minLight.g, maxLight.g, light.g) &&
                    InRange(minLight.b, maxLight.b, light.b);
        }

    }
