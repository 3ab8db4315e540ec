/*
 * Lets an equipped shield absorb hits. While enabled it registers as equippedShield on the
 * player's health. Protect either blocks a hit, with animation, sound and use of the left-hand
 * item, or passes the damage on.
 */
using UnityEngine;

public class Shield:MonoBehaviour{
	public InventoryCollector inventoryCollector;
	public float random;//percent of item being selected
	public GameObject shieldTool;
	public PlayerHealth health;

	private float percent;
	private Animation animationObj;//animation
	public string[] attackedAnimationName;
	public AudioClip[] protectSounds;//sound that plays each time
	public GameObject soundSource;//sound source attached

	public void Protect(float adj){
		// Float roll. A roll of 2 or less blocks, so random 10 blocks about one hit in five, and
		// random 2 or below always blocks.
		percent=Random.Range(0,random);
		if(percent<=2){
			UseShield();
		}else{
			health.GetAttacked(adj,false);
		}
	}

	private void UseShield(){
		if(animationObj!=null){
			animationObj.CrossFade(attackedAnimationName[Random.Range(0,attackedAnimationName.Length)],0.1f);
		}
		if(!NGUITools.mute && soundSource!=null){
			soundSource.audio.clip=protectSounds[Random.Range(0,protectSounds.Length)];
			soundSource.audio.Play();
		}
		inventoryCollector.ConsumeLeftHand();
	}

	private void OnEnable(){
		if(shieldTool!=null){
			shieldTool.SetActiveRecursively(true);
			shieldTool.SendMessage("Enable",SendMessageOptions.DontRequireReceiver);
			animationObj=shieldTool.GetComponentInChildren<Animation>();
		}
		health.equippedShield=this;
	}

	private void OnDisable(){
		if(shieldTool!=null){
			shieldTool.BroadcastMessage("Disable",SendMessageOptions.DontRequireReceiver);
		}
		// Clears the registration only if it still points to this shield.
		if(health.equippedShield==this){
			health.equippedShield=null;
		}
	}
}
