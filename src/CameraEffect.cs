using UnityEngine;

// Camera bob while walking; GameSettings.EnableBob switches it through enabled. The effect itself is rendering, not rebuilt.
public class CameraEffect : MonoBehaviour
{
}
