using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetExperience : MonoBehaviour {

	public int curLvl;
	public int curExp;
	float localSize;
	float realSize;

	public GameObject expBar;
	public UILabel label;
	public GameObject levelUpEffect;
	public float minLvlSpeed = 1;
	public float maxLvlSpeed = 2;
	public float minLvlAttackRange = 5;
	public float maxLvlAttackRange = 8;
	public float attackEachLvl = 5;
	public float hpEachLvl = 20;
	public float barLength = 400f;
    int maxLvl = 49;

	Health health;
	BehaviourController controller;
	AICharacterMotor motor;
	SpeakBubbleControl speakControl;

	public int maxExp { get; protected set; }
    private static int BASE_MAX_EXP = 100;

	public event System.Action OnLevelUp;
	public static event System.Action<string, int> OnLevelUpCheck;

	void Start() {
		curLvl = CharPrefs.Current().GetInt(name+" Current Level", 0);
		localSize = transform.localScale.x;

		speakControl = gameObject.GetComponent<SpeakBubbleControl>();
		health = gameObject.GetComponent<Health>();
		controller = gameObject.GetComponent<BehaviourController>();
		motor = gameObject.GetComponent<AICharacterMotor>();

		curExp = CharPrefs.Current().GetInt(name+" Current Experience", 0);
		controller.attackDamage = CharPrefs.Current().GetFloat(name+" Attack", controller.attackDamage);

		float maxHealth = CharPrefs.Current().GetFloat(name+" MaxHealth", health.maxHealth);
		float curHealth = CharPrefs.Current().GetFloat(name+" CurHealth", health.maxHealth);

		var levelHealth = (int)((maxHealth - health.maxHealth) / hpEachLvl);
		if ( curLvl != levelHealth ) {
			Debug.LogWarning("PET EXP: Current level does not match calculated level", gameObject);
			curLvl = levelHealth;
		}
		maxExp = CalculateMaxExp(curLvl);

		health.maxHealth = maxHealth;
		if (curHealth > 1) {
			health.curHealth = curHealth;
		} else {
			health.curHealth = health.maxHealth;
		}

		SendMessage("UpdateBars", SendMessageOptions.DontRequireReceiver);
		AddjustCurrentExperience( 0 );
		AdjustSize();
	}

	void OnDisable() {
		SaveStats();
	}

	int CalculateMaxExp( int lvl ) {
		float r = BASE_MAX_EXP;
		r *= Mathf.Pow (1.05f, lvl >= 10 ? 10 : lvl );
		r *= Mathf.Pow (1.1f, lvl >= 29 ? 19 : Mathf.Max(0, lvl-10) );
		r *= Mathf.Pow (1.15f, Mathf.Max(0, lvl-29f) );
		return Mathf.RoundToInt(r);
	}

	void AdjustSize() {
		realSize = Mathf.Pow(1.0472f, curLvl)*localSize;
		transform.localScale = new Vector3( realSize, realSize,  realSize);
		motor.movement.maxForwardSpeed = Mathf.Lerp( minLvlSpeed, maxLvlSpeed, (float)curLvl/maxLvl);
		controller.attackRange = Mathf.Lerp( minLvlAttackRange, maxLvlAttackRange, (float)curLvl/maxLvl);
	}

	public void AddjustCurrentExperience( int adj ) {
#if UNITY_WP8 || UNITY_ANDROID
		if ( TerrainLoader.Mode==Blocksters.Terrain.chunk.WorldMode.ClientServer ) {
			expBar.SetActiveRecursively(false);
			label.gameObject.SetActiveRecursively(false);
			return;
		}
#endif
		curExp += adj;
		if (curExp<0) curExp = 0;

		int oldLvl = curLvl;
		while (curExp>maxExp && curLvl<maxLvl) {
			curExp = curExp-maxExp;
			curLvl++;
			maxExp = CalculateMaxExp(curLvl);
		}

		if (curLvl>oldLvl) {
			float levels = curLvl-oldLvl;
			var o = Instantiate( levelUpEffect, transform.position, transform.rotation ) as GameObject;
			o.transform.parent = transform;
			controller.attackDamage += attackEachLvl * levels;
			health.maxHealth += hpEachLvl * levels;
			StartCoroutine(Talk());
			AdjustSize();
			if (OnLevelUp!=null) OnLevelUp();
			if (OnLevelUpCheck!=null) OnLevelUpCheck(gameObject.name, curLvl);
			Analytics.LogEvent("PetLvlUp",
				"pet:"+gameObject.name,
				"level:"+curLvl
			);
		}

		if (curLvl>maxLvl) curLvl = maxLvl;
		if (curLvl==maxLvl) curExp = maxExp;

		label.text = "Lvl "+(curLvl+1).ToString();
		Vector3 size = expBar.transform.localScale;
		size.x = barLength*curExp/maxExp;
		expBar.transform.localScale = size;

		SaveStats();
	}

	public void LostExp() {
		var result = (int) (curExp*0.1f);
		AddjustCurrentExperience( -result );
		SaveStats();
	}

	public void SaveStats() {
		CharPrefs.Current().SetInt(name+" Current Level", curLvl);
		CharPrefs.Current().SetInt(name+" Current Experience", curExp);
		if (controller!=null) CharPrefs.Current().SetFloat(name+" Attack", controller.attackDamage);
		if (health!=null) {
			CharPrefs.Current().SetFloat(name+" MaxHealth", health.maxHealth);
			CharPrefs.Current().SetFloat(name+" CurHealth", health.curHealth);
		}
		CharPrefs.Current().Save();
	}

	IEnumerator Talk() {
		yield return new WaitForSeconds(2f);
		if (speakControl!=null) speakControl.LvlUpSpeak();
	}

}
