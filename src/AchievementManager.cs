/*
 * Acts as the hub of the achievement system, reached through the static instance. It builds the
 * recipe and achievement lookups from inspector lists, starts every achievement, and exposes the
 * player's experience, equipment and collector to the condition and reward classes. Start returns
 * before setting instance when IfNotCreative.Kill returns true. Achievements come from one XML
 * text asset per category, deserialized as AchieveXml. LoadCategory fills the UI table with one
 * AchievementDisplay per achievement in a category, and OnDestroy calls OnDestroy on every
 * achievement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
	[Serializable()]
	public class AchieveData
	{
		public Achievement.Category category;
		public TextAsset achievements;
	}

	[Serializable()]
	public class RecipeData
	{
		public RecipeManager.Category category;
		public RecipeManager manager;
	}

	public static AchievementManager instance;

	public Inventory settings;
	public Attention attention;
	[SerializeField] private UILabel countLabel;
	[System.NonSerialized]
	public int complete;

	public List<AchieveData> achievementsList;
	/// <summary>
	/// Static, so the lookup outlives this component; its keys are the inspector entries that have
	/// a text asset.
	/// </summary>
	private static Dictionary<Achievement.Category, List<Achievement>> achievements;
	public List<RecipeData> recipesList;
	private static Dictionary<RecipeManager.Category, RecipeManager> recipes;

	public Experience playerExp;
	public InvEquipment equipment;
	public InventoryCollector collector;

	public GameObject categoryPrefab;
	public GameObject achievePrefab;
	public GameObject rewardExpPrefab;
	public GameObject rewardItemPrefab;
	public GameObject rewardRecipePrefab;

	public UITable contents;
	public RecipeItemDescription itemDesc;

	public ICollection<Achievement.Category> Categories()
	{
		return achievements.Keys;
	}

	public static RecipeManager FindRecipeManager(RecipeManager.Category category)
	{
		// The dictionary indexer throws KeyNotFoundException for a category that was never
		// registered.
		return recipes[category];
	}

	public void AddBuiltinAchievements(XmlSerializer serial)
	{
		if (achievementsList.Count <= 0)
		{
			return;
		}
		
		achievements = new Dictionary<Achievement.Category, List<Achievement>>();
		foreach (var data in achievementsList)
		{
			if (data.achievements == null)
				continue;
			var list = new List<Achievement>();
			var xml = (AchieveXml) serial.Deserialize(new StringReader(data.achievements.text));
			foreach (var achieveXml in xml.achievements)
				list.Add(new Achievement(achieveXml));
			// A category listed twice keeps only the later list, because the indexer overwrites.
			achievements[data.category] = list;
		}
		achievementsList = null;
	}

	private void Start()
	{
		if (IfNotCreative.Kill(gameObject))
			return;
		instance = this;

		// Recipe managers are registered before AddBuiltinAchievements, so FindRecipeManager
		// already works while achievements are deserialized and built.
		if (recipesList.Count > 0)
		{
			recipes = new Dictionary<RecipeManager.Category, RecipeManager>();
			foreach (var data in recipesList)
				recipes[data.category] = data.manager;
			recipesList = null;
		}

		var serial = new XmlSerializer(typeof(AchieveXml));
		AddBuiltinAchievements(serial);

		var categories = Categories();
		foreach (var cat in categories)
		{
			foreach (var achieve in achievements[cat])
				achieve.Start();
		}
	}

	private void OnDestroy()
	{
		// Returns when the static lookup was never built.
		if (achievements == null) return;

		var categories = Categories();
		foreach (var cat in categories)
			foreach (var achieve in achievements[cat])
				achieve.OnDestroy();
	}

	public void LoadCategory(Achievement.Category category)
	{
		// Old rows are destroyed before the chosen category's rows are added.
		Helper.DestroyChildren(contents.gameObject);

		foreach (var achieve in achievements[category])
		{
			GameObject obj = Instantiate(achievePrefab) as GameObject;
			obj.transform.parent = contents.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.transform.localRotation = Quaternion.identity;

			AchievementDisplay display = obj.GetComponent<AchievementDisplay>();
			display.achieve = achieve;
		}
	}

	public void SetCount()
	{
		// A count of zero shows an empty label rather than "0".
		countLabel.text = complete > 0 ? complete.ToString() : string.Empty;
	}

	public void ShowPanel()
	{
		attention.enabled = false;
		settings.ShowAchievePanel();
	}
}
