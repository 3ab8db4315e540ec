using UnityEngine;

// Lightning of the weather; GameSettings only holds it. The flash itself is rendering, not rebuilt.
public class Thunder : MonoBehaviour
{
}
