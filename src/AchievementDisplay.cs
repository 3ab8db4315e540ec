/*
 * Shows one row of the achievement list. Assigning achieve fills the title and description at
 * once. Start runs after LoadCategory has assigned it, and either lists the rewards still to claim
 * or shows the completed state, then fills the progress bar.
 */
using UnityEngine;

public class AchievementDisplay : MonoBehaviour {
	public UILabel title;
	public UILabel desc;
	public UILabel rewardLabel;
	public UITable rewardTable;
	public UIFilledSprite bar;
	public UILabel count;

	private Achievement _achieve;

	public Achievement achieve
	{
		get
		{
			return _achieve;
		}
		set
		{
			_achieve = value;
			title.text = _achieve.GetTitle();
			desc.text = _achieve.GetDesc();
		}
	}

	private void Start()
	{
		if (!_achieve.rewardClaimed)
		{
			rewardLabel.text = T.UI("You will receive:");
			_achieve.CreateRewards(rewardTable.transform);
			rewardTable.Reposition();
		}
		else Complete();
		_achieve.SetBar(bar, count);
		Destroy(GetComponent<UIPanel>());
	}

	private void ClaimReward()
	{
		// The completed state appears only when ActivateRewards reports success; otherwise the
		// reward list stays.
		if (_achieve.ActivateRewards())
			Complete();
	}

	private void Complete()
	{
		rewardTable.gameObject.SetActive(false);
		rewardLabel.text = T.UI("Complete");
	}
}
