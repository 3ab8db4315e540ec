/*
 * Tracks a pet's hunger and which items it can eat. When hungerPerSec is positive, Start scales
 * maxHunger by 5% per saved level, restores the saved hunger capped at that max, and starts a
 * coroutine that drains hunger once a second. Each change is saved to CharPrefs under the object's
 * name and redraws the bar. Start also turns the foodDesired names into Consumable records, which
 * CanConsume searches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hunger : MonoBehaviour {

	public float curHunger;
	public float maxHunger;
	public float hungerPerSec;
	public GameObject hungerBarObject;
	public GameObject hungerBarIcon;
	float hungerBarLength;
	public float barObjectSize = 400f;
	public PetNames.Type type;
	public GameObject hitLable;

	PetExperience exp;
	float baseMaxHunger;
	public float hungerDamage;
	SpeakBubbleControl speakControl;
	public InventoryCollector collector;
	public List<string> foodDesired;
	Health _health;
	public Health health { get { return _health; } }

	/// <summary>
	/// Shared by all instances and looked up once, from the object tagged EatSounds.
	/// </summary>
	static AudioSource eatSound;
	List<Consumable> foodItems = new List<Consumable>();

	class Consumable {
		public InvBaseItem item;
		public InvEffect hunger;
		public InvEffect health;
	}

	void Start() {
		if (eatSound==null) {
			eatSound = GameObject.FindWithTag("EatSounds").audio;
		}
		_health = GetComponent<Health>();

		if ( hungerPerSec>0 ) {
			speakControl = GetComponent<SpeakBubbleControl>();
			exp = GetComponent<PetExperience>();
			int lvl = CharPrefs.Current().GetInt(gameObject.name+" Current Level", 0);
        	baseMaxHunger = maxHunger;
        	// Example: with saved level 2 and maxHunger 100, the max becomes 100*1.05^2 = 110.25.
        	maxHunger *= Mathf.Pow(1.05f, lvl);

			curHunger = Mathf.Min(CharPrefs.Current().GetFloat(gameObject.name+" Hunger", maxHunger), maxHunger);
			UpdateBars();
			// Requires a PetExperience on this object whenever hunger drains.
			exp.OnLevelUp+=UpdateMaxHunger;

			StartCoroutine(PetHunger());
		}

		if (foodDesired.Count>0) {
			foodItems = new List<Consumable>();

			Consumable c;
			foreach( string k in foodDesired ) {
				c = new Consumable();
				c.item = InvDatabase.FindByName(k);
				// The hunger and health effects are cached for each food, but CanConsume compares
				// only the item.
				c.hunger = c.item.FindEffect(InvEffect.GetKey(InvEffect.Identifier.HungerMagic, InvEffect.Modifier.Added));
				c.health = c.item.FindEffect(InvEffect.GetKey(InvEffect.Identifier.HealthMagic, InvEffect.Modifier.Added));
				foodItems.Add( c );
			}
		} else {
			Debug.LogWarning("HUNGER: "+name+" cannot satisfy hunger");
		}

		// Cleared after conversion; CanConsume relies on foodItems, which stays empty if the list
		// was empty.
		foodDesired = null;
	}

	public IEnumerator PetHunger() {
		while (true) {
			yield return new WaitForSeconds(1f);
			// Drains only while hunger is above zero, and the adjustment clamps the result at
			// zero.
			if (curHunger>0) AddjustCurrentHunger( -hungerPerSec );
		}
    }

    public bool CanConsume( InvBaseItem item ) {
    	foreach( Consumable c in foodItems ) {
    		if (c.item==item) return true;
    	}
    	return false;
    }

	public void AddjustCurrentHunger( float adj ) {
		curHunger += adj;
		if (curHunger>=maxHunger) curHunger=maxHunger;
        if (curHunger<0) curHunger=0;

		// A label appears only for gains, offset randomly by up to half a unit on x and z and
		// shrunk to 70%.
		if (hitLable!=null && adj>0) {
			GameObject label = Instantiate(hitLable, new Vector3( transform.position.x + Random.Range(-0.5f, 0.5f), transform.position.y, transform.position.z + Random.Range(-0.5f, 0.5f) ), transform.rotation) as GameObject;
			label.SendMessage("SetLable", "+"+adj.ToString("F1"), SendMessageOptions.DontRequireReceiver);
			label.SendMessage("SetColor", Color.blue, SendMessageOptions.DontRequireReceiver);
        	label.transform.parent = transform;
        	label.transform.localScale *= 0.7f;
		}

		CharPrefs.Current().SetFloat( gameObject.name+" Hunger", curHunger );
    	UpdateBars();
	}

	public void UpdateBars() {
		if ( hungerBarObject!=null && hungerBarIcon!=null ) {
	        // hungerDamage holds the fill fraction: 45 of 100 gives 0.45, which makes a bar 180
	        // wide at the default size of 400.
	        hungerDamage = curHunger/maxHunger;
	        hungerBarLength = barObjectSize*hungerDamage;
	        if (hungerBarLength>0) {
	            hungerBarObject.SetActiveRecursively( true );
	            var size = hungerBarObject.transform.localScale;
	            size.x = hungerBarLength;
	            hungerBarObject.transform.localScale = size;
	        } else {
	            hungerBarObject.SetActiveRecursively( false );
	        }

	        // Below 90% full, the hungry icon shows and a speech line may be attempted on each
	        // redraw.
	        if ( curHunger < maxHunger*0.9f ) {
	        	hungerBarIcon.SetActive(true);
	        	Talk();
	        } else {
	        	hungerBarIcon.SetActive(false);
	        }
    	}
	}

	public void UpdateMaxHunger() {
        // Runs on level-up: recomputes the max from the unscaled base and refills hunger to full.
        maxHunger = baseMaxHunger*Mathf.Pow(1.05f, exp.curLvl);
        curHunger = maxHunger;

    	UpdateBars();
	}

	void Talk() {
		// Speaks with a 1 in 30 chance per call; the message index rises from 0 to 2 as hunger
		// drops past 60% and 30% of max.
		int r = Random.Range(0, 30);
		if ( speakControl!=null && r==0 ) {
			if ( curHunger > maxHunger*0.6f ) {
				speakControl.HungerSpeak(0);
			} else if ( curHunger > maxHunger*0.3f ) {
				speakControl.HungerSpeak(1);
			} else {
				speakControl.HungerSpeak(2);
			}
		}
	}
}
