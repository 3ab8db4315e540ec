/*
 * Fills this object with one child per recipe and has its UITable lay them out. Unlocked recipes
 * come from template and are shown against the inventory; locked ones come from lockedTemplate.
 * LoadRecipes clears existing children, then starts a coroutine that builds the list after the end
 * of the frame. Disabling the object clears the list again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RecipeBook : MonoBehaviour
{
    public GameObject template;
    public GameObject lockedTemplate;
    public InventoryCollector inventory;

    public void ClearList()
    {
        Helper.DestroyChildren(this.gameObject);
    }

    void OnDisable()
    {
        ClearList();
    }

    public void LoadRecipes( List<Recipe> recipes )
    {
        ClearList();
        StartCoroutine( Load( recipes ) );
    }

    IEnumerator Load( List<Recipe> recipes )
    {
        yield return new WaitForEndOfFrame();

        GameObject go;
        foreach( Recipe recipe in recipes )
        {
            if( !recipe.locked )
            {
                //create a new object
                go = Instantiate( template ) as GameObject;
                // "a_recipe" sorts before "z_recipe" alphabetically, so unlocked entries come
                // before locked ones when the order follows child names.
                go.name = "a_recipe"; //used to sort the order
                go.GetComponent<DisplayRecipe>().ShowRecipe( recipe, inventory );
                DestroyImmediate( go.GetComponent<UIPanel>() );
            }
            else
            {
                //create a new object
                go = Instantiate( lockedTemplate ) as GameObject;
                go.name = "z_recipe";
                go.GetComponent<DisplayLockedRecipe>().ShowRecipe( recipe );
            }

            // Each entry starts at the local origin at 1.2 scale; the Reposition call after the
            // loop places the entries.
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3( 1.2f, 1.2f, 1.2f );
        }

        GetComponent<UITable>().Reposition();
    }
}
