/*
 * Builds the category tabs of the achievement panel and switches the category shown. Awake makes
 * one radio row per category except Hide, and each row calls OnRadio by name with the category's
 * enum name as its value. OnRadio loads that category through the manager and resets the scroll
 * view a frame later. OnEnable puts the cursor back on the last selection and reloads the last
 * category.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class AchievementCategories : MonoBehaviour {
	public AchievementManager manager;
	public UIDraggablePanel dragPanel;

	private GameObject first;
	private string lastRadio;

	public int padding = 30;

	private void Awake()
	{
		// Categories reads AchievementManager's static dictionary, so that dictionary must already
		// be filled when this runs.
		Helper.DestroyChildren(gameObject);
		int y = 0;

		var categories = manager.Categories();
		foreach (var category in categories)
		{
			if (category == Achievement.Category.Hide)
				continue;

			GameObject obj = (GameObject) Instantiate(manager.categoryPrefab);
			obj.transform.parent = transform;
			// Rows stack downward by padding: with 30, the first three sit at y 0, -30 and -60.
			obj.transform.localPosition = new Vector3(0, -y, 0);
			obj.transform.localScale = Vector3.one;
			obj.transform.localRotation = Quaternion.identity;
			y += padding;

			UILabel text = obj.GetComponentInChildren<UILabel>();
			text.text = category.ToString();

			UIRadioEvent radio = obj.GetComponentInChildren<UIRadioEvent>();
			radio.eventReceiver = gameObject;
			radio.functionName = "OnRadio";
			radio.value = category.ToString();

			UICheckbox check = obj.GetComponentInChildren<UICheckbox>();
			check.radioButtonRoot = transform;
		}

		// The first child becomes both the checked radio and the default button.
		first = transform.GetChild(0).gameObject;
		first.GetComponentInChildren<UICheckbox>().startsChecked = true;
		first.GetComponent<UIAutoButtonKey>().defaultSelected = true;
		// Gives OnEnable a category to load before any radio has fired.
		lastRadio = categories.First().ToString();
	}

	private void OnEnable()
	{
		if (first != null)
		{
			UIAutoButtonKey.currentDefault = first.GetComponent<UIAutoButtonKey>();
			UICustomCursor.SetPosition(first);
		}
		OnRadio(lastRadio);
	}

	private void OnRadio(string value)
	{
		first = UICustomCursor.selection;
		lastRadio = value;
		// The value is the enum name set in Awake, so it parses back to the same category.
		Achievement.Category category = Helper.ParseEnum<Achievement.Category>(lastRadio);
		manager.LoadCategory(category);
		// The contents stay hidden until the coroutine's end-of-frame step shows them again, lays
		// them out and scrolls to the top.
		manager.contents.gameObject.SetActive(false);
		StartCoroutine(_ResetScrollbar());
	}

	private IEnumerator _ResetScrollbar()
	{
		yield return new WaitForEndOfFrame();
		manager.contents.gameObject.SetActive(true);
		manager.contents.Reposition();
		dragPanel.verticalScrollBar.scrollValue = 0;
		dragPanel.verticalScrollBar.ForceUpdate();
		dragPanel.UpdateScrollbars(true);
	}
}
