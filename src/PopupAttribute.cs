using UnityEngine;

// Shows a field in the inspector as a choice among these values.
public class PopupAttribute : PropertyAttribute
{
	public readonly int[] values;

	public PopupAttribute(params int[] values)
	{
		this.values = values;
	}
}
