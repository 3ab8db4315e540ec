/*
 * Fills one recipe panel from a Recipe: the price and buy button, the result icon, the title and
 * the stack count, then a grid of ingredient slots with counts and shortfall markers. ShowRecipe
 * first tallies how much of each distinct ingredient the inventory holds. It then walks the grid
 * and takes each slot's need off that tally, so a marker lights once the running total drops below
 * zero. Slot widgets sit in parallel arrays indexed by row * columns + column, which must hold at
 * least rows * columns entries; the indicator array may be empty. PurchaseResult uses the recipe
 * and price left by the last ShowRecipe call.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class DisplayRecipe : MonoBehaviour {

    public UISprite resultIcon;
    public UISprite[] craftTableIcons;
    public UILabel[] craftTableCounts;
    public UISprite[] craftTableIndicator;
    public UILabel resultCount;
    public UILabel titleLabel;
    public Recipe recipe;
    public int rows;
    public int columns;
    
    public RecipeItemClick[] buttons;
    public RecipeItemClick output;
    
    public NumberExperiment number;
    public UILabel price;
    public GameObject buy;
    
    /// <summary>
    /// An Energy slot shows ceil(recipe.minutes / coalEnergy) coal, so 40 minutes gives ceil(2.22)
    /// = 3.
    /// </summary>
    private float coalEnergy = 18; // How long 1 item of coal will last;
    /// <summary>
    /// Captured on the first call only, so later calls append the recipe name to the original
    /// prefix instead of stacking names.
    /// </summary>
    private string baseVariantName;

    public void ShowRecipe(Recipe recipe, InventoryCollector inventory)
    {
        this.recipe = recipe;

        if (string.IsNullOrEmpty(recipe.name))
        {
            Debug.LogWarning("DISPLAY RECIPE: Invalid recipe name", gameObject);
        }
        
        //Activate price numbers
        if (number != null && price != null)
        {
            
            // The display's own variant name stays the prefix of each recipe shown.
            if (baseVariantName == null)
                baseVariantName = number.Variant.variantName;
            number.Variant.variantName = baseVariantName + recipe.name;
            
            //Set price
            number.Value = (int)((float)(recipe.result.baseItem.price * recipe.result.count) / recipe.result.baseItem.durability);
            
            // The value just set is the result price times the result count divided by durability,
            // truncated: price 10, count 4, durability 3 gives 40 / 3 = 13.
            number.Activate();
            
            // A zero or negative price hides the buy button and clears the price label.
            if(number.Value > 0) {
                price.text = ((int)number.Value).ToString();
                buy.SetActive(true);
            } else {
                price.text = string.Empty;
                //Deactivate buy button
                buy.SetActive(false);
            }
        }
        
        if (resultIcon != null) {
            resultIcon.atlas = recipe.result.baseItem.iconAtlas;
            resultIcon.spriteName = recipe.result.baseItem.iconName;
            // RYB items take their tint from the result's data value; all other results are drawn
            // white.
            resultIcon.color = recipe.result.baseItem.isRYB 
                ? Blocksters.Terrain.renderer.RYBUtil.ToColor(recipe.result.data) 
                : Color.white;
        }

        if (titleLabel != null) {
            string title = T.ItemNames(recipe.name);
            Vector2 size = titleLabel.font.CalculatePrintedSize(title, true, UIFont.SymbolStyle.Colored);

            titleLabel.text = title;
            // The printed width is scaled by the label's x scale and capped by the current
            // lineWidth. Because the smaller value is stored back, the width can only stay the
            // same or shrink over successive calls.
            titleLabel.lineWidth = Mathf.Min(
                Mathf.CeilToInt(size.x * titleLabel.transform.localScale.x), 
                titleLabel.lineWidth
            );
        }

        if (resultCount != null) {
            int count = recipe.result.stackCount;
            // A stack of one or fewer shows an empty label.
            resultCount.text = count > 1 ? count.ToString() : string.Empty;
        }

        // The tally stays null without an inventory, and then no shortfall markers are shown.
        Dictionary<string, int> invCount = null;
        if (inventory != null) {
            invCount = new Dictionary<string, int>();

            for (int i = 0; i < rows; i++) {
                for (int j = 0; j < columns; j++) {
                    // The grid can be larger than the recipe's ingredient array, so cells outside
                    // it are skipped.
                    if (i >= recipe.ingredients.GetLength(0)) {
                        continue;
                    }
                    if (j >= recipe.ingredients.GetLength(1)) {
                        continue;
                    }
                    InvGameItem nextItem = recipe.ingredients[i, j];
                    if (nextItem == null) {
                        continue;
                    }
                    int existing;
                    // Each name is counted only once, using the data value of the first slot found
                    // with that name.
                    if (invCount.TryGetValue(nextItem.name, out existing)) {
                        continue;
                    }
                    invCount[nextItem.name] = inventory.Count(nextItem.name, nextItem.data);
                }
            }
        }

        for (int i = 0; i < rows; i++) {
            for (int j = 0; j < columns; j++) {
                // Row-major index: with 3 columns, row 1 column 2 gives 1 * 3 + 2 = 5.
                int pos = i * this.columns + j;
                RecipeItemClick button = buttons[pos];
                UISprite icon = craftTableIcons[pos];
                UISprite ind = null;
                // Indicators are optional. When present, each one is switched off before the slot
                // decides whether to light it.
                if (craftTableIndicator.Length > 0) {
                    ind = craftTableIndicator[pos];
                    ind.enabled = false;
                }
                int count = 0;
                InvGameItem item = null;
                if (i < recipe.ingredients.GetLength(0) && j < recipe.ingredients.GetLength(1)) {
                    item = recipe.ingredients[i, j];
                }
                if (item == null) {
                    icon.enabled = false;
                    if (ind != null) {
                        ind.enabled = false;
                    }
                    craftTableCounts[pos].text = string.Empty;
                    continue;
                }
                icon.enabled = true;
                icon.atlas = item.baseItem.iconAtlas;
                icon.spriteName = item.baseItem.iconName;
                count = item.count;
                if (invCount != null) {
                    // The subtraction adds up across slots of the same name. If 5 are held and two
                    // slots need 3 each, the first slot leaves 2 and the second leaves -1, so only
                    // the second lights.
                    invCount[item.name] -= count;
                    // The indicator marks an ingredient held short of the count needed.
                    if (ind != null && invCount[item.name] < 0) {
                        ind.enabled = true;
                    }
                }

                if (item.baseItem.isRYB) {
                    icon.color = Blocksters.Terrain.renderer.RYBUtil.ToColor(item.data);
                } else {
                    icon.color = item.color;
                }

                // An Energy ingredient is shown and passed on as one Coal Ore, and its label shows
                // the coal needed for recipe.minutes. The shortfall check above still used the
                // ingredient's own count.
                if (item.name == "Energy") {
                    InvGameItem energyItem = InvDatabase.CreateItem("Coal Ore", 0, 1);
                    button.PassItem(energyItem, icon.color, null);
                    count = Mathf.CeilToInt(recipe.minutes / coalEnergy);
                } else {
                    button.PassItem(item, icon.color, null);
                }

                // Counts of one or fewer leave the slot label blank.
                craftTableCounts[pos].text = count > 1 ? count.ToString() : string.Empty;
            }
        }
        
        // The output slot also receives the price number, unlike ingredient slots, which get null.
        if (output != null)
            output.PassItem(recipe.result, resultIcon != null ? resultIcon.color : Color.white, number);
    }
    
    private void PurchaseResult() {
        // Looks up the Inventory-tagged object at call time and pays the truncated price from the
        // last ShowRecipe.
        RecipeItemDescription.Purchase(recipe.result, GameObject.FindWithTag("Inventory").GetComponent<InventoryCollector>(), (int)number.Value, number);
    }
}
