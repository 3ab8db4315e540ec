/*
 * Tracks a mob's health, drives its floating bar, hit labels and name tag, and handles what
 * follows a kill. Attacked records who hit, angers the mob on player damage, applies per-type
 * resistance effects and passes the result to AddjustCurrentHealth. That method clamps the value,
 * shows the change and triggers death, while Heal adds recovery once a second until the mob is
 * killed. NotifyDeath then tells the spawner, credits player kills, disables the controller and
 * drops loot.
 */
using UnityEngine;
using System.Collections;

using Blocksters.MathLib;
using Blocksters.Terrain.chunk;

public class Health : HealthBase
{
    public float curHealth;
    public float maxHealth;
    public float healthRecoverySpeed;

    public GameObject hitLable;
    GameObject objSpawn;
    public int SpawnerID;
    public byte mobID;
    public GameObject barObject;
    public UILabel HPLabel;
    public UILabel NameLabel;

    float barObjectSize = 400;
    float healthBarLength;
    bool killed;
    public bool angry;
    // Whether the last hit was the player's, so a death knows who made the kill.
    public bool hitByPlayer;
    UIWidget widget;
    public Color goodHealthLvl = new Color(0.6f, 1.0f, 0.2f, 1.0f);
    public Color normalHealthLvl = new Color(0.6f, 1.0f, 0.2f, 1.0f);
    public Color lowHealthLvl = new Color(0.6f, 1.0f, 0.2f, 1.0f);
    Color nameColor;

    public InvEffect[] effects = new InvEffect[0];

    protected override void Start()
    {
        base.Start();
        objSpawn = GameObject.FindWithTag("Spawner");
        // The bar's starting width counts as full health.
        barObjectSize = barObject.transform.localScale.x;
        widget = barObject.GetComponent<UIWidget>();
        widget.color = goodHealthLvl;
        nameColor = NameLabel.color;
        StartCoroutine(Heal());
        UpdateBars();

        string mobName = gameObject.name.Replace("(Clone)", string.Empty);

        try
        {
            // A zero mobID is filled by parsing the cleaned object name as a mob type; if parsing
            // or the name lookup throws ArgumentException, the raw name is shown instead.
            if (mobID == 0)
            {
                mobID = (byte)Helper.ParseEnum<MOBTypes>(mobName);
            }
            NameLabel.text = T.Mobs(mobName);
        }
        catch (System.ArgumentException ex)
        {
            Debug.LogWarning("Expected Warning:\n" + ex.Message);
            NameLabel.text = mobName;
        }
    }

    public override float GetHealth()
    {
        return curHealth;
    }

    public override float GetMaxHealth()
    {
        return maxHealth;
    }

    public string GetName()
    {
        return NameLabel.text;
    }

    public IEnumerator Heal()
    {
        while (!killed)
        {
            yield return new WaitForSeconds(1);
            // The check is repeated after the wait, since the mob may have died during it.
            if (curHealth < maxHealth && !killed)
            {
                AddjustCurrentHealth(healthRecoverySpeed);
            }
        }
    }

    /// <summary>
    /// Undoes the anger when the player dies, and stops listening to this mob's own death.
    /// </summary>
    void RemoveAngry()
    {
        angry = false;
        NameLabel.color = nameColor;
        OnDeath -= AngryDeath;
    }
    void AngryDeath()
    {
        // A dead mob stops listening for the player's death.
        GameObject.FindWithTag("Player").GetComponent<PlayerHealth>().OnDeath -= RemoveAngry;
    }

    public override bool IsDead()
    {
        return killed;
    }

    public override void Attacked(float adj, bool player, InvEffect.Identifier type = InvEffect.Identifier.NormalDamage)
    {
        hitByPlayer = player;
        // Only a damaging player hit angers the mob, and only once; the two subscriptions end the
        // anger at whichever death comes first.
        if (player && !angry && adj < 0)
        {
            GameObject.FindWithTag("Player").GetComponent<PlayerHealth>().OnDeath += RemoveAngry;
            OnDeath += AngryDeath;
            angry = true;
            NameLabel.SendMessage("ChangeNameColor", SendMessageOptions.DontRequireReceiver);
        }

        // Matching effects apply in array order, a constant added and a percent multiplied: -10
        // with +4 and then times 0.5 gives -3.
        if (effects.Length > 0)
        {
            foreach (InvEffect effect in effects)
            {
                if (effect.id == type)
                {
                    if (effect.modifier == InvEffect.Modifier.Constant)
                    {
                        adj += effect.amount;
                    }
                    else if (effect.modifier == InvEffect.Modifier.Percent)
                    {
                        adj *= effect.amount;
                    }
                }
            }
        }

        AddjustCurrentHealth(adj);
    }

    public override void AddjustCurrentHealth(float adj)
    {
        // Changes are ignored while the mob is inactive or after death, so a dead mob cannot be
        // healed or killed twice.
        if (gameObject.activeInHierarchy && !killed)
        {
            curHealth += adj;
            if (hitLable != null)
            {
                GameObject myLable = Instantiate(hitLable, 
                    new Vector3(transform.position.x + Random.Range(-0.5f, 0.5f), transform.position.y, transform.position.z + Random.Range(-0.5f, 0.5f)), 
                    transform.rotation) as GameObject;
                myLable.transform.parent = transform;
                if (adj < 0)
                {
                    // Flooring rounds damage away from zero, so -2.5 shows as -3.
                    myLable.SendMessage("SetLable", Mathf.FloorToInt(adj).ToString(), SendMessageOptions.DontRequireReceiver);
                    myLable.SendMessage("SetColor", Color.red, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    // Heals show at half size, with one decimal and a plus sign.
                    myLable.transform.localScale *= 0.5f;
                    myLable.SendMessage("SetLable", "+" + adj.ToString("F1"), SendMessageOptions.DontRequireReceiver);
                    myLable.SendMessage("SetColor", Color.green, SendMessageOptions.DontRequireReceiver);
                }
            }
            if (curHealth >= maxHealth)
            {
                curHealth = maxHealth;
            }
            if (curHealth <= 0)
            {
                SendMessage("UnMount", SendMessageOptions.DontRequireReceiver);
                // killed is set only after the death handlers run, so they still see IsDead as
                // false.
                ActivateOnDeath();
                killed = true;
            }
            UpdateBars();
        }

    }
    
    public void UpdateBars()
    {
        if (barObject != null && widget != null && HPLabel != null)
        {
            healthBarLength = barObjectSize * (curHealth / maxHealth);
            // With a max of 100, health 70 is good, 50 is normal and 33 is low, since the middle
            // band excludes both ends.
            if (curHealth >= maxHealth * 0.66f)
            {
                widget.color = goodHealthLvl;
                HPLabel.color = goodHealthLvl;
            }
            else if (curHealth > maxHealth * 0.33f && curHealth < maxHealth * 0.66f)
            {
                widget.color = normalHealthLvl;
                HPLabel.color = normalHealthLvl;
            }
            else
            {
                widget.color = lowHealthLvl;
                HPLabel.color = lowHealthLvl;
            }
            
            // At zero or below, the bar and label are hidden instead of resized.
            if (healthBarLength > 0f)
            {
                Vector3 sizeAdj = barObject.transform.localScale;
                sizeAdj.x = healthBarLength;
                barObject.transform.localScale = sizeAdj;
                HPLabel.text = Mathf.FloorToInt(curHealth) + "/" + Mathf.FloorToInt(maxHealth);
            }
            else
            {
                //dead so hide
                barObject.SetActiveRecursively(false);
                HPLabel.gameObject.SetActiveRecursively(false);
            }
        }
    }

    public virtual void NotifyDeath(bool isPlayer)
    {
        string mobName = gameObject.name.Replace("(Clone)", string.Empty);

        //Informs Parent of Game Object
        if (objSpawn != null)
        {
            // The spawner object and its children receive killEnemy with this mob's SpawnerID.
            objSpawn.BroadcastMessage("killEnemy", SpawnerID);
        }

        // Only player kills credit the mob type to the master database.
        if (isPlayer)
        {
            //Award Coins
            MasterDatabase.instance.OnKilled(mobID);
        }

        CharacterController controller = GetComponent<CharacterController>();
        if (controller != null)
        {
            controller.enabled = false;
        }

        DropLoot();

        Analytics.LogEvent("Kill Enemy", "type:" + mobName);
    }

    private void setName(int sName)
    {
        SpawnerID = sName;
    }

    public void setID(byte id)
    {
        mobID = id;
    }

    [System.Serializable]
    public class LootDrop
    {
        public GameObject prefab;
        /// <summary>
        /// Upper bound on the random stack size; each drop rolls 1 to count.
        /// </summary>
        public int count = 1;
        //range 0 - 1
        //the lower the %, the greater the chance the reward is not given
        public float probability = 1.0f;
    }

    public LootDrop[] loot = new LootDrop[0];

    /// <summary>
    /// Each entry rolls independently, and afterwards the parents are asked to try a ticket drop
    /// whether or not anything fell.
    /// </summary>
    void DropLoot()
    {
        //Spawn Loot Pickups
        foreach (LootDrop lootDrop in loot)
        {
            // Random.value can reach 1, so a probability of 1 almost always drops, and 0.25 drops
            // about a quarter of the time.
            if (lootDrop.prefab != null && Random.value < lootDrop.probability)
            {
                //create num to drop
                int count = Random.Range(1, lootDrop.count + 1);

                //spawn the pickup
                GameObject droppedLoot = (GameObject)Instantiate(lootDrop.prefab,
                    transform.position + Random.insideUnitSphere * 0.3f,
                    transform.rotation);

                //set the params
                droppedLoot.SendMessage("SetCount", count);
                droppedLoot.SendMessage("SetPickup", true);
            }
        }

        //Hells Keeper Ticket
        SendMessageUpwards("TryDropTicket", transform, SendMessageOptions.DontRequireReceiver);
    }
}
