using UnityEngine;

// Lightning of the weather; GameSettings only holds it.
public class Thunder : MonoBehaviour
{
}
