using UnityEngine;

// A/B test of the offers that unlock a storage's rows, one variant per row.
public class ABTestingStorageExperiment : MonoBehaviour
{
	public NumberExperiment.ExperimentVariant[] variant = new NumberExperiment.ExperimentVariant[0];
}
