using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

/// <summary>
/// Inventory system is based off of item templates (Define Item Once script) created as prefabs (or in the case of
/// cubes, asset files).  This allows for a single item to show up multiple times in a player's inventory but allow
/// for them to be tracked individually.
/// </summary>
[System.Serializable]
public class InvBaseItem
{
	public enum Slot
	{
		None,
		Weapon,
		LeftHand,
		Hat,
		Shirt,
		Pants,
		Neck,
		Ring,
		Vehicles,
		Item,
		Boots,

		_LastDoNotUse
	}
	
	/// <summary>
	/// The base type is byte and all eight bits are in use, so a ninth flag needs a wider type.
	/// </summary>
	[System.Flags]
	public enum Option : byte
	{
		Collectable = 1 << 0, // Collectable items cannot be taken out of containers
		Consumable = 1 << 1, // Consumable items can only be taken from containers
		TwoHanded = 1 << 2, // Items in the left hand cannot be accepted by the left hand slot
		NotCreative = 1 << 3, // Don't show this item in creative mode
		Spawner = 1 << 4, // Item is a spawner and cannot be placed in containers
		RYB = 1 << 5, // It is a RYB item
		RYBLight = 1 << 6, // Is a fullbright RYB block
		AlwaysCombine = 1 << 7, // True if identical items are allowed to overstack.
	};
	
	public enum CreativeCategory
	{
		Blocks,
		Items,
		Weapons,
		Tools,
		Armor,
		Animals,
		Plants,
		Vehicles,
		Hide
	}
	
	public int 					id16; // Item ID, preferably 16 bit
	public string 				name; // Item name
	public Slot 				slot; // Which slot it's used in
	/// <summary>
	/// New templates start as collectable only.
	/// </summary>
	public Option 				options = Option.Collectable;
	public Color 				color = Color.white; // Item color
    public List<InvStat> stats; // Stats such as armor, damage, etc
    public List<InvEffect> effects; // What this item can do
    public GameObject 			attachment; // 3D model of the item when attached to the paper doll
	public GameObject			loot; // 3D model of the item when laying around in the game world
    public UIAtlas 				iconAtlas; // Atlas that contains the icon
	public string 				iconName = string.Empty; // Name of the icon within the atlas
	public CreativeCategory		category; // Category it's found within the creative menu
	public int					price = 0; // Integer representing the total price of the item (currently cash amounts)
	
	public int durability = 1; // Durability amount

	private static bool HasOption(InvBaseItem.Option param,InvBaseItem.Option flag)
	{
		// True only when every bit of flag is set, so a combined flag needs all its bits.
		return (param & flag) == flag; 
	}

	public bool collectable { get { return (HasOption(this.options, InvBaseItem.Option.Collectable)); } } // Item can be picked up and placed into player's inventory
	public bool consumable  { get { return (HasOption(this.options, InvBaseItem.Option.Consumable)); } } // Item can be eaten
	public bool twoHanded   { get { return (HasOption(this.options, InvBaseItem.Option.TwoHanded)); } } // Item takes two hands to hold
	public bool spawner		{ get { return (HasOption(this.options, InvBaseItem.Option.Spawner))	 ; }  } // Item is a mob spawner (cannot be used in containers)

	public bool isRYB { get {return HasOption(options, Option.RYB); } }
	public bool isRYBLight { get {return HasOption(options, Option.RYBLight); } }

	public bool hideFromCreative { get { return (HasOption (options, InvBaseItem.Option.NotCreative)); } } // Is this item visible in the creative menu?
	
	public bool alwaysCombine { get {return (HasOption(this.options, InvBaseItem.Option.AlwaysCombine));} } // Should identical items always stack?

	public int energy { get {
			// Returns the first Energy effect's amount, truncated toward zero (2.9 gives 2, -1.5
			// gives -1), or 0 when there is none.
			if (this.effects == null || this.effects.Count == 0) { return 0; }

			foreach (InvEffect e in effects)
			{
				if (e.id == InvEffect.Identifier.Energy)
				{
					return (int)e.amount;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Keys come from InvEffect.GetKey, so the same id with Added and with Percent are different
	/// keys. The first match wins.
	/// </summary>
	public InvEffect FindEffect(byte key)
	{
		if (this.effects != null)
            foreach (InvEffect effect in effects)
				if (InvEffect.GetKey(effect.id, effect.modifier) == key)
					return effect;
		return null;
	}

    /// <summary>
    /// Effects run in list order. A null list does nothing.
    /// </summary>
    public void ApplyEffects(GameObject user, GameObject target)
    {
        if (this.effects != null)
			foreach (InvEffect effect in effects)
				effect.Apply(user, target);
    }

    /// <summary>
    /// This form passes a location, which radial damage and explosions need. Every other effect
    /// falls back to the two-argument form.
    /// </summary>
    public void ApplyEffects(GameObject user, GameObject target, Vector3 location)
    {
        if (this.effects != null)
			foreach (InvEffect effect in effects)
				effect.Apply(user, target, location);
    }
}
