using UnityEngine;

// Marks a button that has news (a completed achievement); AchievementManager switches it through enabled.
public class Attention : MonoBehaviour
{
}
