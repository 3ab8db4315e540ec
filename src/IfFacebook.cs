/*
 * Its Awake and OnEnable hooks are both empty, so it does nothing.
 */
using UnityEngine;

public class IfFacebook : MonoBehaviour {

    void Awake()
    {
    }
    
    void OnEnable()
    {
    }
}
