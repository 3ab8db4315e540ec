/*
 * Keeps a skill level in CharPrefs under the object's name and derives Value as BaseValue *
 * ExpGrowth^level + LinearGrowth * level. Start loads the level, converts an older float-valued
 * key if one is present, and then notifies listeners. Any level change saves at once and fires
 * OnLevelChange.
 */
using UnityEngine;

public class Skill : MonoBehaviour
{
	private int _level;
	public int MaxLevel = 10;
	public float BaseValue = 1;
	public float ExpGrowth = 1;
	public float LinearGrowth = 0;
    public string Legacy1Name;
    public float Legacy1BaseValue = 1;
    public float Legacy1Increment = 0.1f;
    public string Legacy2Name;
    public float Legacy2BaseValue = 1;
    public float Legacy2Increment = 0.1f;

	public event LevelChangeDelegate OnLevelChange;

	public int Level
	{
		get
		{
			return _level;
		}
		set
		{
			// Writing the same level again skips both the save and the event.
			if (_level != value)
			{
				_level = value;
				CharPrefs.Current().SetInt(gameObject.name, _level);
				if (OnLevelChange != null)
					OnLevelChange(_level);
			}
		}
	}
	
	public float MaxValue
	{
		get
		{
			// Same formula at MaxLevel: base 1, growth 1.1, linear 0 and a max of 10 give about
			// 2.59.
			return BaseValue * Mathf.Pow(ExpGrowth, MaxLevel) + LinearGrowth * MaxLevel;
		}
	}

	public float Value
	{
		get
		{
			return BaseValue * Mathf.Pow(ExpGrowth, _level) + LinearGrowth * _level;
		}
	}

	public void LevelUp ()
	{
		if (_level < MaxLevel)
			Level = Level + 1;
	}
	
	private void Start ()
	{
		_level = CharPrefs.Current().GetInt(gameObject.name, 0);
		if (LoadLegacy())
			Save();
		if (OnLevelChange != null)
			OnLevelChange(_level);
	}

	public void Save ()
	{
		CharPrefs.Current().SetInt(gameObject.name, _level);
	}

    private bool LoadLegacy()
    {
        if (Legacy1Name != null && CharPrefs.Current().HasKey(Legacy1Name))
        {
            // Old stored value minus the base, divided by the increment: 1.5 with base 1 and step
            // 0.1 rounds to level 5.
            float legacyLevel = CharPrefs.Current().GetFloat(Legacy1Name) - Legacy1BaseValue;
            CharPrefs.Current().DeleteKey(Legacy1Name);
            _level = Mathf.RoundToInt(legacyLevel / Legacy1Increment);
            return true;
        }
        else if (Legacy2Name != null && CharPrefs.Current().HasKey(Legacy2Name))
        {
            // Reached only when the first legacy key is absent, so a present first key leaves this
            // one stored.
            float legacyLevel = CharPrefs.Current().GetFloat(Legacy2Name) - Legacy2BaseValue;
            CharPrefs.Current().DeleteKey(Legacy2Name);
            _level = Mathf.RoundToInt(legacyLevel / Legacy2Increment);
            return true;
        }
        return false;
    }

	public delegate void LevelChangeDelegate(int Level);
}
