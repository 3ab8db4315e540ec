using UnityEngine;

// Shakes this object (the GUI camera) around its resting place while shake is set.
public class GUIShaking : MonoBehaviour
{
	public float amount = 0.05f;
	public bool shake;

	private Vector3 origin;

	private void OnEnable()
	{
		origin = transform.localPosition;
	}

	private void Update()
	{
		transform.localPosition = shake ? origin + Random.insideUnitSphere * amount : origin;
	}

	private void OnDisable()
	{
		transform.localPosition = origin;
	}
}
