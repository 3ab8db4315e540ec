using UnityEngine;

/// <summary>
/// The player's stats and unspent skill points; the stats panel shows the points.
/// </summary>
public class StatsCollector : MonoBehaviour
{
	public CharacterAttributeList attributes;
	public UILabel pointsLabel;

	// Kept in the character's prefs at once, so points won on a level-up are saved with the level.
	public int skillPoints
	{
		get { return CharPrefs.Current().GetInt("Skill Points", 0); }
		set { CharPrefs.Current().SetInt("Skill Points", value); }
	}

	public CharacterAttribute this[InvStat.Identifier id]
	{
		get { return attributes[id]; }
	}

	public void CollectStats()
	{
		if (pointsLabel != null)
			pointsLabel.text = skillPoints.ToString();
	}

	public void Save()
	{
		attributes.Save();
		CharPrefs.Current().Save();
	}
}
