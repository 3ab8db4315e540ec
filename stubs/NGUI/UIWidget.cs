// Stand-in for NGUI's UIWidget (UI kit, not rebuilt): the base of drawn UI elements; keeps its colour and pivot, draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		Center,
		Bottom
	}

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
}
