using UnityEngine;

/// <summary>
/// Staff spell: holding the button on a creature in clear line of sight builds cast time, then
/// spends mana and applies the item's effects.
/// </summary>
public class MagicAttack:MonoBehaviour{
    public InventoryCollector collector;
    public GameObject user;//parent game object
    public CharacterAttributeScaled mana;
    public GameObject staffObj;//ref to game object with animation
    public float needMana;//amount of mana needed to cast
    //the distance of the player and the enemy monster
    public int attackDistance;
    //this is just a timer
    private float attackTimer;
    //the cooldown time
    public float coolDown=0f;
    /// <summary>
    /// Default mask hits every layer except 20 and 26.
    /// </summary>
    public LayerMask attackLayerMask=~((LayerMask)(1<<20|1<<26));
    public float spellCastTime;//The time it takes to cast the spell
    private float spellCastTimeNow=0.0f;//keeps track of how long we have cast the spell for
    public GameObject magicEffect;
    public float effectOffset=0f;
    public AudioClip doMagicSound;//sound that plays once when attacking
    public GameObject soundSource;
    public GameObject castSoundSource;//sound source with loop sound attached
    private GameObject barObject=null;//the cooldown
    public MouseLook mouse;
    public Cooldown indicator;//displays cooldown
    private InvBaseItem item;
    private RaycastHit hit;
    private static Notify.TimedMessage manaWarning;

    private void Start(){
        spellCastTimeNow=0f;//set our spellcast to 0
        item=InvDatabase.FindByName(gameObject.name);
        // Shared across instances so repeated low-mana frames reuse one timed message.
        if(manaWarning==null)manaWarning=new Notify.TimedMessage(T.UI("Not enough Mana...",new object[]{}),Color.red,2f);
    }

    private void Pressed(Ray ray){//when the mouse button is held down we want to call Firing
        Firing(ray);
    }

    private void Firing(Ray ray){
        if(attackTimer>0){//decrease our timer by real time 
            attackTimer-=Time.deltaTime;
        }
        if(attackTimer<0){//set our timer to 0 if it was at negative
            attackTimer=0;
        }

        // Hits are first taken from physics, then checked against terrain blocks, which need a
        // separate ray.
        if(Physics.Raycast(ray,out hit,attackDistance,attackLayerMask)){//if ray hits enemy...
            GameObject enemy=hit.collider.gameObject;

            //cast ray to check for terrain also to see if anythings inbetween the player and enemy
            bool hitBlock=MasterDatabase.instance.terrain.RayCastForSolid(ray.origin,hit.point);

            if(!hitBlock&&(enemy.CompareTag("Enemy")||enemy.CompareTag("NPC")||enemy.CompareTag("Animal")||enemy.CompareTag("Pet"))){
                // Mana is only checked here and spent after the full cast time has run.
                if(mana.value>=needMana){
                    if(!NGUITools.mute&&!castSoundSource.audio.isPlaying){
                        castSoundSource.audio.Play();
                    }
                    spellCastTimeNow+=Time.deltaTime;//we increase the amount of time the spell has been cast for
                    if(spellCastTimeNow>=spellCastTime&&attackTimer==0){//cast the spell when spell cast time reaches the spell cast time and the cooldown is over
                        // The first hit on an NPC is only a warning: the cast is dropped instead.
                        if(!NPCHitWarning.WarnPlayer(enemy)){
                            Releasing();
                            return;
                        }
                        // An item is consumed each time the spell goes off.
                        collector.Consume();
                        Attack(staffObj,enemy);
                    }
                }else{
                    manaWarning.Send();
                }
            }else{
                // Losing sight of the creature or pointing at something else resets cast progress.
                Releasing();
            }
        }else{//if we miss our target
            Releasing();
        }

        if(indicator!=null){//update our cooldown bar
            // With spellCastTime at 0 the spell goes off at once, so the bar stays empty.
            indicator.UpdateIndicator(spellCastTime>0?Mathf.Clamp01(spellCastTimeNow/spellCastTime):0,item.iconName);
        }
    }

    private void Releasing(){//when the button lets go
        DiscardSpell();
        if(indicator!=null){//update our cooldown bar
            indicator.UpdateIndicator(0,item.iconName);
        }
    }

    private void Attack(GameObject tool,GameObject target){
        Transform targetTransform=target.transform;
        Instantiate(magicEffect,new Vector3(targetTransform.position.x,targetTransform.position.y+effectOffset,targetTransform.position.z),targetTransform.rotation);
        item.ApplyEffects(user,target);
        spellCastTimeNow=0f;//set the spell cast time back to 0
        mana.value-=needMana;
        attackTimer=coolDown;//reset our attack cooldown
        if(!NGUITools.mute){
            soundSource.audio.clip=doMagicSound;
            castSoundSource.audio.Stop();
            soundSource.audio.Play();
        }
        tool.SendMessage("AddSpellForce",SendMessageOptions.DontRequireReceiver);
    }

    private void DiscardSpell(){//reset our timers when the player lets go of the mouse button
        spellCastTimeNow=0f;
        if(!NGUITools.mute){
            castSoundSource.audio.Stop();
        }
    }
    
    public void OnEnable(){
        if(staffObj!=null){
            staffObj.SetActiveRecursively(true);
            staffObj.SendMessage("Enable",SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnDisable(){
        if(staffObj!=null){
            staffObj.SendMessage("Disable",SendMessageOptions.DontRequireReceiver);
        }
    }
}
