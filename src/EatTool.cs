/*
 * UseButton takes the item in the equipped weapon slot and acts only if it is consumable. It
 * applies the item's effects with the player as both source and target, raises OnConsume naming
 * "Player", then has the inventory collector consume it. Enabling and disabling this component
 * show and hide the use button.
 */
using UnityEngine;

using Helper = Blocksters.MathLib.Helper;
using Blocksters.MathLib;

public class EatTool : MonoBehaviour
{
    public InventoryCollector inventoryCollector;
    public InvEquipment equipment;
    public GameObject useButton;
    public GameObject player;

    public static event System.Action<string, InvBaseItem> OnConsume;

    void UseButton()
    {
        InvBaseItem item = equipment.GetItem(InvBaseItem.Slot.Weapon).baseItem;
        if (item.consumable)
        {
            item.ApplyEffects(player, player);
            if (OnConsume != null) OnConsume("Player", item);
            inventoryCollector.Consume();
        }
    }

    void OnEnable()
    {
        useButton.SetActiveRecursively(true);
    }

    void OnDisable()
    {
        if (useButton != null) useButton.SetActiveRecursively(false);
    }
}
