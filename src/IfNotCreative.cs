/*
 * Destroys its GameObject in creative mode on Awake and on every enable. Kill does the same for
 * any object and reports whether it destroyed it.
 */
using UnityEngine;

public class IfNotCreative : MonoBehaviour {
    void Awake()
    {
        Kill(gameObject);
    }
    void OnEnable()
    {
        Kill(gameObject);
    }

    /// <summary>
    /// Returns true only when the mode is creative and the object was passed to Destroy.
    /// </summary>
    public static bool Kill(Object obj)
    {
        if (TerrainLoader.Mode == Blocksters.Terrain.chunk.WorldMode.creative)
        {
            Destroy(obj);
            return true;
        }
        return false;
    }
}
