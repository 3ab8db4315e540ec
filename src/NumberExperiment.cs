using System;
using UnityEngine;

// A/B test on one number (a price, a drop chance). Value keeps its inspector or set value unless
// the experiment service hands out another one for this variant.
public class NumberExperiment : MonoBehaviour
{
	[Serializable]
	public class ExperimentVariant
	{
		public string variantName;
	}

	public ExperimentVariant Variant = new ExperimentVariant();
	[SerializeField]
	private float value;

	public float Value
	{
		get { return value; }
		set { this.value = value; }
	}

	public void Activate()
	{
		// Until the service is up, the variant is applied when it reports ready.
		ABTestingManager.OnInit -= Apply;
		if (ABTestingManager.StatusDisabled)
			ABTestingManager.OnInit += Apply;
		else
			Apply();
	}

	public void Deactivate()
	{
		ABTestingManager.OnInit -= Apply;
	}

	private void Apply()
	{
		ABTestingManager.OnInit -= Apply;
		value = ABTestingManager.GetValue(Variant.variantName, value);
	}
}
