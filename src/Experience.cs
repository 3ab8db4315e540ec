/*
 * Tracks a character's level and experience, loading both from the current character prefs on
 * Awake and saving them after each nonzero change. AddjustCurrentExperience is the entry point: it
 * adds or removes experience and rolls any excess over the cap into level ups that award diamonds
 * and skill points. It then reports progress through OnExperience. LvlDown reverses a level and
 * claws back its skill points, taking them from stat bases when unspent points run short.
 */
using UnityEngine;

using Blocksters.MathLib;
using Blocksters.Terrain.chunk;

public class Experience : MonoBehaviour
{
    private static int BASE_MAX_EXP = 40;

    public int curLvl;
    public int curExp;

    public int maxExp
    {
        get;
        protected set;
    }
    /// <summary>
    /// The highest level; progress stops here and experience is pinned to the cap.
    /// </summary>
    public int maxLvl = 200 - 1;
    public StatsCollector stats;

    public GameObject levelUpSoundSource;
    public AudioClip levelUpSound;
    public GameObject levelUpEffect;
    public float effectOffset;
    private GameObject effect;

    public int diamondAward;

    public event System.Action<int> OnLevelUp;
    public event System.Action<int, int> OnExperience;
    public event System.Action LvlUpAction;

    void Awake()
    {
        curLvl = CharPrefs.Current().GetInt("Current Level", curLvl);
        curExp = CharPrefs.Current().GetInt("Current Experience", curExp);
        maxExp = CalculateMaxExp(curLvl);

        // Every level change, up or down, then reruns the stats collector.
        LvlUpAction += stats.CollectStats;

        // Only handlers attached before this Awake hear this first report.
        if (OnLevelUp != null) OnLevelUp(curLvl);
        // A zero change does not save, but it still raises OnExperience so displays get their
        // first values.
        AddjustCurrentExperience(0);
    }

    /// <summary>
    /// Grows 5% a level up to level 10, 10% a level for levels 11 to 29, then 15% a level. Level 10
    /// gives 40 times 1.05^10, about 65, and level 12 gives about 79.
    /// </summary>
    private int CalculateMaxExp(int lvl)
    {
        float exp = BASE_MAX_EXP;
        exp *= Mathf.Pow(1.05f, lvl < 10 ? lvl : 10);
        exp *= Mathf.Pow(1.10f, lvl < 29 ? Mathf.Max(0, lvl - 10) : 19);
        exp *= Mathf.Pow(1.15f, Mathf.Max(0, lvl - 29));
        return Mathf.RoundToInt(exp);
    }

    public void Save()
    {
        CharPrefs.Current().SetInt("Current Level", curLvl);
        CharPrefs.Current().SetInt("Current Experience", curExp);
    }

    public void AddjustCurrentExperience(int adj)
    {
        // In test mode nothing changes and no event is raised.
        if (TerrainLoader.Mode == WorldMode.TEST)
            return;

        curExp += adj;
        if (curExp < 0)
        {
            curExp = 0;
        }
        if (adj != 0)
        { //don't log when adj == 0
            Debug.Log("EXPERIENCE: Gained " + adj + " XP");
        }

        // The sound plays once even when one gain spans several levels.
        if (curExp > maxExp && curLvl < maxLvl)
        {
            NGUITools.PlaySound(levelUpSound);
        }
        // The strict comparison means experience exactly at the cap does not level up. Each pass
        // subtracts the current cap before LvlUp raises it.
        while (curExp > maxExp && curLvl < maxLvl)
        {
            curExp = curExp - maxExp;

            DiamondManager.Award(diamondAward);

        	// Points follow the level being left: 1 below 10, 2 below 29, 3 up to two below the
        	// top, and 20 for the last step.
        	if(curLvl<10) 
        		stats.skillPoints++;
        	else if(curLvl<29)
        		stats.skillPoints+=2;
        	else if(curLvl<maxLvl - 1)
        		stats.skillPoints+=3;
        	else if(curLvl<maxLvl)
        		stats.skillPoints+=20;

            if (curLvl < maxLvl)
                LvlUp();
		}
        if (curLvl > maxLvl)
        {
            curLvl = maxLvl;
        }
        // At the top level experience is held at the cap, so the loop never runs again.
        if (curLvl == maxLvl)
        {
            curExp = maxExp;
        }
        if (OnExperience != null) OnExperience(curExp, maxExp);

        // The zero call made from Awake skips writing prefs.
        if (adj != 0)
        {
            Save();
            CharPrefs.Current().Save();
        }
    }

    public void LvlUp()
    {
        effect = (GameObject)Instantiate(levelUpEffect, new Vector3(transform.position.x, transform.position.y + effectOffset, transform.position.z), transform.rotation);
        effect.transform.parent = transform;
        // The cap is recomputed right after the level rises and before handlers run, so they see
        // the new cap.
        curLvl++;
        maxExp = CalculateMaxExp(curLvl);
        
		if (OnLevelUp != null) OnLevelUp(curLvl);
        if (LvlUpAction != null) LvlUpAction();
        Analytics.LogEvent("LvlUp", "lvl:" + curLvl);
    }

    public void LostExp()
    {
        // The cast truncates toward zero: 7 experience loses 3 and keeps 4.
        AddjustCurrentExperience((int)(-curExp * .5f));
    }

    public void LvlDown()
    {
        if (curLvl > 0)
        {
        	// Refunds mirror the gain that reached this level: reaching 11 earned 2, reaching 30
        	// earned 3, and reaching the top earned 20.
        	if(curLvl<=10) 
        		ReduceStat(1);
        	else if(curLvl<=29)
        		ReduceStat(2);
        	else if(curLvl<maxLvl)
        		ReduceStat(3);
            else
                ReduceStat(20);
        	
            curLvl--;
 			maxExp = CalculateMaxExp(curLvl);

            if (OnLevelUp != null) OnLevelUp(curLvl); 
            if (LvlUpAction != null) LvlUpAction();
		}
        // Experience resets even when already at level 0.
        curExp = 0;
        Save();
        CharPrefs.Current().Save();
    }

    public void ReduceStat(int count)
    {
        // Unspent points are taken first, and the shortfall comes from stat bases. With a count of
        // 3 and 1 point left, two stat steps are removed.
        int reduce = count - stats.skillPoints;

        if (reduce <= 0)
        {
            stats.skillPoints -= count;
            // This path does not call stats.Save.
            return;
        }

        stats.skillPoints = 0;

        // Holds the stats still above their floor, so only those can be drawn.
        System.Collections.Generic.List<InvStat.Identifier> list = new System.Collections.Generic.List<InvStat.Identifier>();

        AddStatMax(ref list, InvStat.Identifier.Health, 100);
        AddStatMax(ref list, InvStat.Identifier.Mana, 100);
        AddStatMax(ref list, InvStat.Identifier.Breath, 30);
        AddStatMax(ref list, InvStat.Identifier.SwordDamage, 0);
        AddStatMax(ref list, InvStat.Identifier.MagicDamage, 0);
        AddStatMax(ref list, InvStat.Identifier.BowForce, 0);
        AddStatMax(ref list, InvStat.Identifier.BowDamage, 0);
        AddStatMax(ref list, InvStat.Identifier.GunDamage, 0);
        AddStatMax(ref list, InvStat.Identifier.LootDistance, 0);
        AddStatMax(ref list, InvStat.Identifier.Speed, 0);
        AddStatMax(ref list, InvStat.Identifier.FlySpeed, 0);
        AddStatMin(ref list, InvStat.Identifier.DigSpeed, 1);

        for (int i = 0; i < reduce; i++)
        {
            // When every stat is at its floor, the remaining shortfall is dropped.
            if (list.Count == 0)
                break;
            InvStat.Identifier id = list[Random.Range(0, list.Count)];
            Debug.Log("EXPERIENCE: Reducing skill " + id);
            switch (id)
            {
                case InvStat.Identifier.Health:
                case InvStat.Identifier.Mana:
                    ReduceStatMax(ref list, id, 10, 100);
                    break;
                case InvStat.Identifier.Breath:
                    ReduceStatMax(ref list, id, 5, 30);
                    break;
                case InvStat.Identifier.SwordDamage:
                case InvStat.Identifier.MagicDamage:
                case InvStat.Identifier.BowDamage:
                case InvStat.Identifier.GunDamage:
                    ReduceStatMax(ref list, id, 1, 0);
                    break;
                case InvStat.Identifier.BowForce:
                    ReduceStatMax(ref list, id, 10, 0);
                    break;
                case InvStat.Identifier.FlySpeed:
                case InvStat.Identifier.LootDistance:
                    ReduceStatMax(ref list, id, 0.1f, 0);
                    break;
                case InvStat.Identifier.Speed:
                    ReduceStatMax(ref list, id, 0.05f, 0);
                    break;
                case InvStat.Identifier.DigSpeed:
                    // Dig speed counts in reverse: it is eligible below 1, and each step raises it
                    // toward 1.
                    ReduceStatMin(ref list, id, 0.01f, 1);
                    break;
            }
        }

        stats.Save();
    }

    void AddStatMax(ref System.Collections.Generic.List<InvStat.Identifier> list, InvStat.Identifier id, float value)
    {
        CharacterAttribute stat = stats[id];
        if (stat.baseMaxValue > value)
        {
            list.Add(id);
        }
    }
    void ReduceStatMax(ref System.Collections.Generic.List<InvStat.Identifier> list, InvStat.Identifier id, float amount, float value)
    {
        CharacterAttribute stat = stats[id];
        stat.baseMaxValue -= amount;
        // A stat leaves the pool once it is at or below the floor, and one step can carry it past:
        // breath 33 falls to 28.
        if (stat.baseMaxValue <= value)
        {
            list.Remove(id);
        }
    }

    void AddStatMin(ref System.Collections.Generic.List<InvStat.Identifier> list, InvStat.Identifier id, float value)
    {
        CharacterAttribute stat = stats[id];
        if (stat.baseMaxValue < value)
        {
            list.Add(id);
        }
    }
    void ReduceStatMin(ref System.Collections.Generic.List<InvStat.Identifier> list, InvStat.Identifier id, float amount, float value)
    {
        CharacterAttribute stat = stats[id];
        stat.baseMaxValue += amount;
        if (stat.baseMaxValue >= value)
        {
            list.Remove(id);
        }
    }
}
