using UnityEngine;

// Camera bob while walking; GameSettings.EnableBob switches it through enabled.
public class CameraEffect : MonoBehaviour
{
}
