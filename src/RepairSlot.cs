/*
 * Repairs the item in a linked slot over time by using up the consumable items placed in this
 * slot, where each consumable kind restores a fixed amount per unit. The cost and duration come
 * from the repair item's price and durability, and the total time is split into ticks. Each tick
 * uses one unit and adds durability back to the repair item's count. OnEnable restores the saved
 * start and tick times from storage, then applies ticks that fell due while the slot was inactive,
 * or finishes at once if the end time has passed. After that, Update applies due ticks while the
 * fill timer runs, and a speed-up purchase finishes everything. OnDisable saves the times and
 * schedules a delayed finish notification, keyed by the shared static location, and keeps the
 * latest end time across anvils in PlayerPrefs.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Blocksters.MathLib;

public class RepairSlot : UIStorageSlot
{
    /// <summary>
    /// Matched to the slot's item by name. The repair field is the durability restored for each
    /// unit consumed.
    /// </summary>
    [System.Serializable]
    public class ConsumableItem
    {
        public string name;
        public int repair = 1;
    }
    public List<ConsumableItem> consumables;
    /// <summary>
    /// The entry matching the current item, or null when the slot is empty or the item is not
    /// listed.
    /// </summary>
    ConsumableItem consume;

    public RepairItemSlot repairItemSlot;
    InvGameItem _repairItem;
    /// <summary>
    /// Restarts the repair when the item is cleared, newly set, or swapped for one with a different
    /// baseItem. An item with the same baseItem replaces the reference without touching the timers.
    /// </summary>
    public InvGameItem repairItem
    {
        get { return _repairItem; }
        set 
        { 
            if (value == null || _repairItem == null || (value != null && _repairItem != null && value.baseItem != _repairItem.baseItem))
            {
                _repairItem = value;
                StopRepair();
                ProcessRepair();
            }
            else _repairItem = value;
        }
    }
    public PurchaseSpeedUpRepair speedUp;
    public RepairItemStorage storage;
    public UITimedFill timedFill;

    public double costModifier = 0.75;

    System.DateTime repairTick;
    bool didInit = false;

    private System.DateTime startTime
    {
        get { return timedFill.startTime; }
        set { timedFill.startTime = value; }
    }
    /// <summary>
    /// Writes go to both the fill bar and the speed-up display, so both count down to the same end.
    /// </summary>
    private System.DateTime finalTime
    {
        get { return timedFill.finalTime; }
        set 
        {
            timedFill.finalTime = value;
            speedUp.displayTime.finalTime = value;
        }
    }

    protected override void OnItemChanged(ItemSlot slot)
    {
        base.OnItemChanged(slot);
        ProcessRepair();
    }
    /// <summary>
    /// Takes the first consumable whose name equals the item's name, so a later duplicate in the
    /// list is never reached.
    /// </summary>
    void CheckConsume()
    {
        InvGameItem item = observedItem;
        consume = null;
        if (item != null)
        {
            foreach (var cons in consumables)
            {
                if (item.name == cons.name)
                {
                    consume = cons;
                    break;
                }
            }
        }
    }
    public double ConsumptionTime { get { return RepairCost / speedUp.costPerMinute; } }
    /// <summary>
    /// Durability still to restore, capped by what the units on hand can give. With repair 2, 3
    /// items and damage 5 it is min(6, 5) = 5. It is zero when the repair item's stack is full.
    /// </summary>
    public int RepairCount
    {
        get
        {
            if (consume != null)
            {
                InvGameItem item = observedItem;
                if (item != null && item.count > 0 && repairItem != null && !repairItem.filledStack)
                {
                    
                    return Mathf.Min(item.count * consume.repair, repairItem.damage);
                }  
            }
            return 0;
        }
    }
    /// <summary>
    /// Minutes per tick. In the example, TickCount is ceil(5 / 2) = 3. With price 100, costModifier
    /// 0.75 and durability 50, RepairCost is 75 × 0.1 / 2 = 3.75. At costPerMinute 1.25 that gives
    /// a ConsumptionTime of 3 minutes, so one tick each minute.
    /// </summary>
    public double RepairRate { get { return ConsumptionTime / TickCount; } }
    /// <summary>
    /// Rounds up so that a partial tick counts as a whole unit: 3 minutes at 1 minute per tick
    /// gives 3.
    /// </summary>
    public int ConsumptionCount(double minutes)
    {
        return Mathf.CeilToInt((float)(minutes / RepairRate));
    }

    /// <summary>
    /// Uses float division before the ceiling, so a last partial unit still gets its own tick.
    /// </summary>
    int TickCount { get { return Mathf.CeilToInt((float)RepairCount / consume.repair); } }
    double RepairCost
    {
        get
        {
            if (consume != null && repairItem != null && observedItem != null)
            {
                return (repairItem.price * costModifier * ((double)RepairCount / repairItem.durability)) / consume.repair;
            }
            return 0;
        }
    }

    /// <summary>
    /// Uses up count units and restores consume.repair for each, but never more than the current
    /// damage. For example, Repair(3) with repair 2 and damage 5 takes 3 items and adds 5, not 6.
    /// </summary>
    public void Repair(int count)
    {
        int damage = repairItem.damage;
        if (damage > 0)
        {
            InvGameItem item = observedItem;
            if (item == null)
            {
                Debug.LogWarning("REPAIR: Attempted to repair using no item");
                return;
            }
            int amount = consume.repair * count;
            item.count -= count;
            if (damage >= amount)
            {
                Debug.Log("REPAIR: amount = " + amount);
                repairItem.count += amount;
            }
            else
            {
                Debug.Log("REPAIR: damage = " + damage);
                repairItem.count += damage;
            }
        }
        else Debug.LogWarning("REPAIR: Attempted to repair when item is not damaged");
    }
    /// <summary>
    /// ConsumptionCount(ConsumptionTime) works out to TickCount, so every remaining tick is applied
    /// at once. The timer then collapses to now and OnComplete stops the repair.
    /// </summary>
    public void RepairFull()
    {
        double minutes = ConsumptionTime;
        if (minutes > 0)
        {
            Repair(ConsumptionCount(minutes));
        }
        ResetTimer();
        OnComplete();
    }

    void ResetTimer()
    {
        startTime = System.DateTime.Now;
        repairTick = System.DateTime.Now;
        finalTime = System.DateTime.Now;
    }

    /// <summary>
    /// Runs the enable and disable steps back to back, so due ticks are applied and the times
    /// saved. The stored repair time is removed in between, and OnDisable posts it again if the
    /// repair is still running.
    /// </summary>
    public void CalculateDrop()
    {
        OnEnable();
        RemoveCraftTime();
        OnDisable();
    }
    /// <summary>
    /// Runs the same cycle without the removal, which refreshes the saved times and the
    /// notification.
    /// </summary>
    public void CalculateNotification()
    {
        OnEnable();
        OnDisable();
    }

    /// <summary>
    /// Shared by every slot: storage loads by it and notifications are keyed by it.
    /// </summary>
    public static Vector3i location;
    #region OnEnable & OnDisable
    static System.Action<Vector3i, Notify.DelayedMessage> AddLocation;
    static System.Action<Vector3i> RemoveLocation;
    static System.Action AddCraftTime;
    static System.Action RemoveCraftTime;
    void OnEnable()
    {
        didInit = false;
        // These statics point at the most recently enabled slot, so later calls act on that slot's
        // location. Set before loading, whose repairItem changes stop the repair through them.
        AddLocation = MasterDatabase.instance.AddAnvil;
        RemoveLocation = MasterDatabase.instance.RemoveAnvil;
        AddCraftTime = AddRepairTime;
        RemoveCraftTime = RemoveRepairTime;
        storage.LoadData(location);
        Notify.location = location;
        speedUp.OnPurchase += OnPurchase;
        timedFill.OnComplete += OnComplete;
        speedUp.Activate();

        repairItem = repairItemSlot.observedItem;
        startTime = storage.start;
        repairTick = storage.tick;

        CheckConsume();
        CalculateRepairTime();

        if (consume != null)
        {
            if (finalTime > System.DateTime.Now)
            {
                speedUp.enabled = true;
                timedFill.enabled = true;
                // Catches up the ticks that fell due while the slot was disabled, with one
                // Repair(1) for each elapsed RepairRate.
                while (repairTick < System.DateTime.Now)
                {
                    repairTick = repairTick.AddMinutes(RepairRate);
                    Repair(1);
                }
                // While the slot is open, the pending notification and saved time are withdrawn,
                // and OnDisable posts them again.
                RemoveCraftTime();
            }
            else RepairFull();
        }
        else StopRepair();
        // Only from here on does ProcessRepair react to item changes; calls made during loading
        // return at once.
        didInit = true;
    }

    void OnDisable()
    {
        speedUp.OnPurchase -= OnPurchase;
        timedFill.OnComplete -= OnComplete;
        speedUp.Deactivate();

        // Saved so that the next OnEnable can replay the ticks that elapsed in between.
        storage.start = startTime;
        storage.tick = repairTick;

        PostNotification();
    }
    #endregion

    /// <summary>
    /// Applies at most one due tick per frame, so a backlog is worked off over several frames.
    /// </summary>
    void Update()
    {
        if (consume != null && timedFill.enabled && repairTick < System.DateTime.Now)
        {
            repairTick =  repairTick.AddMinutes(RepairRate);
            Repair(1);
        }
    }

    void CalculateRepairTime()
    {
        Debug.Log("startTime = " + startTime.ToString());
        // The remaining ticks come one RepairRate apart from repairTick on, so the last one is
        // at repairTick + (TickCount - 1) * RepairRate.
        finalTime = ConsumptionTime > 0 ? repairTick.AddMinutes(ConsumptionTime - RepairRate) : startTime;
        Debug.Log("finalTime = " + finalTime.ToString());
    }

    void StopRepair()
    {
        speedUp.enabled = false;
        timedFill.enabled = false;
        StopNotification();
    }
    void StopNotification()
    {
        RemoveCraftTime();
        RemoveLocation(location);
    }

    //  START REPAIRING from being null or changing to different items
    public void ProcessRepair()
    {
        if (!didInit) return;
        // A change of consumable kind stops the timers, because the rate and the end time depend
        // on it.
        ConsumableItem oldConsume = consume;
        CheckConsume();
        if (consume != oldConsume)
        {
            StopRepair();
        }

        double minutes = ConsumptionTime;
        if (minutes > 0)
        {
            // Only a repair that is not already running gets a fresh start, with its first tick
            // one RepairRate from now. A running repair keeps its tick and only has its end time
            // recomputed.
            if (!speedUp.enabled)
            {
                speedUp.enabled = true;
                timedFill.enabled = true;
                startTime = System.DateTime.Now;
                repairTick = startTime.AddMinutes(RepairRate);
            }
            CalculateRepairTime();
            // Notifications stay withdrawn while the slot is active, and PostNotification restores
            // them on disable.
            StopNotification();
        }
        else StopRepair();
    }

    void PostNotification()
    {
        CalculateRepairTime();
        // Only a repair that finishes later gets a delayed message, registered under this
        // location. The latest end time over all anvils is then written to PlayerPrefs.
        if (finalTime > System.DateTime.Now)
        {
            Notify.DelayedMessage message = Notify.DelayedNotification(finalTime, "Finished repairing...\n" + repairItem.name + "\nLocation: " + Notify.location.ToString(), Color.green, 5);
            AddLocation(location, message);
            AddCraftTime();
        }
        else
        {
            RemoveLocation(location);
        }

    }

    /// <summary>
    /// Looks up each anvil message in Notify.message, whose keys are the scheduled times, and
    /// returns the latest one. Returns DateTime.MinValue when none is found.
    /// </summary>
    System.DateTime FindFinalTime(Dictionary<Vector3i, Notify.DelayedMessage>.ValueCollection messages)
    {
        System.DateTime finalTime = System.DateTime.MinValue;
        foreach (Notify.DelayedMessage msg in messages)
        {
            var index = Notify.message.IndexOfValue(msg);
            if (index >= 0 && index < Notify.message.Count)
            {
                KeyValuePair<System.DateTime, Notify.DelayedMessage> kvp = Notify.message.ElementAt(index);
                if (kvp.Key > finalTime)
                {
                    finalTime = kvp.Key;
                }
            }
        }
        return finalTime;
    }
    void AddRepairTime()
    {
        System.DateTime anvilFinal = FindFinalTime(MasterDatabase.anvilLocation.Values);
        Debug.Log("REPAIR: Notification; " + WorldManager.loadedWorldName + " Anvil; Final = " + anvilFinal.ToString());
        PlayerPrefs.SetString(WorldManager.loadedWorldName + "Anvil", anvilFinal.ToString());
    }
    /// <summary>
    /// Cancels this location's message and drops it from the anvil map. It then stores the latest
    /// remaining end time under the world's Anvil key, or deletes the key when no anvil is left.
    /// </summary>
    void RemoveRepairTime()
    {
        Notify.DelayedMessage message;
        if (MasterDatabase.anvilLocation.TryGetValue(location, out message))
        {
            Notify.RemoveDelayedNotification(message);
            MasterDatabase.anvilLocation.Remove(location);
        }
        if (MasterDatabase.anvilLocation.Count > 0)
        {
            System.DateTime anvilFinal = FindFinalTime(MasterDatabase.anvilLocation.Values);
            Debug.Log("REPAIR: Notification; " + WorldManager.loadedWorldName + " Anvil; Final = " + anvilFinal.ToString());
            PlayerPrefs.SetString(WorldManager.loadedWorldName + "Anvil", anvilFinal.ToString());
        }
        else
        {
            PlayerPrefs.DeleteKey(WorldManager.loadedWorldName + "Anvil");
        }
    }


    void OnComplete()
    {
        Debug.Log("REPAIR: Complete");
        // The fill completes at the last tick's time, so the ticks due by now are applied first.
        while (RepairCount > 0 && repairTick <= System.DateTime.Now)
        {
            repairTick = repairTick.AddMinutes(RepairRate);
            Repair(1);
        }
        // Runs even if some durability is still missing, so the timers end here and the
        // notifications are removed.
        StopRepair();
    }
    /// <summary>
    /// A bought speed-up finishes the whole remaining repair at once.
    /// </summary>
    void OnPurchase()
    {
        Debug.Log("REPAIR: Purchase");
        RepairFull();
    }
}
