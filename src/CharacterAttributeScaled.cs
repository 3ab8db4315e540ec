/*
 * Attribute whose current value is kept between zero and its maximum, with listeners told on each
 * write. Outside multiplayer mode, Load and Save store that value under "Current " plus the object
 * name, and also run the base class's own load or save.
 */
using Blocksters.Terrain.chunk;
using System;
using UnityEngine;

public class CharacterAttributeScaled : CharacterAttribute
{
	[SerializeField] protected float _value;
    public bool invincible;

    public event Action<float> OnValueChanged;

	public float value
	{
		get
		{
			return _value;
		}
		set
		{
			float delta = value - _value;
			_value = Mathf.Clamp (invincible ? maxValue : value, 0, maxValue);
            if (OnValueChanged != null)
                OnValueChanged(delta);
		}
	}
	
	public void Recover()
	{
		// Writes the field directly, so no OnValueChanged event fires.
		_value = _maxValue;
	}

	public override void Load()
	{
		if(TerrainLoader.Mode != WorldMode.multiplayer)
		{
			_value = CharPrefs.Current().GetFloat("Current " + name, _value);
			base.Load();
		}
	}

	public override void Save()
	{
		if(TerrainLoader.Mode != WorldMode.multiplayer)
		{
			CharPrefs.Current().SetFloat("Current " + name, _value);
			base.Save();
		}
	}
}
