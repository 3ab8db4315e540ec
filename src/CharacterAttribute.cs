using UnityEngine;

/// <summary>
/// A character stat with a permanent base maximum (raised by points, lowered on a level-down) and an
/// effective maximum that modifiers add to. The base is kept per character under the object's name.
/// </summary>
public class CharacterAttribute : MonoBehaviour
{
	[SerializeField] protected float _maxValue;
	[SerializeField] protected float _baseMaxValue;

	public float maxValue
	{
		get { return _maxValue; }
		set { _maxValue = value; }
	}

	public float baseMaxValue
	{
		get { return _baseMaxValue; }
		set
		{
			// The effective maximum moves with the base, so active modifiers keep their share.
			_maxValue += value - _baseMaxValue;
			_baseMaxValue = value;
		}
	}

	public virtual void Load()
	{
		baseMaxValue = CharPrefs.Current().GetFloat(name, _baseMaxValue);
	}

	public virtual void Save()
	{
		CharPrefs.Current().SetFloat(name, _baseMaxValue);
	}
}
