using UnityEngine;
using UnityEngine.AnimBehaviours;

/// <summary>
/// Spell that turns a creature into a spawner item; cast time and mana cost grow with the
/// creature's current health.
/// </summary>
public class SoulCatcher:MonoBehaviour{
    private Transform target;
    public InventoryCollector collector;
    public CharacterAttributeScaled mana;
    public Transform player;
    public GameObject staffObj;//ref to game object with animation
    public float needMana=0f;//amount of mana needed to cast
    
    //the distance of the player and the enemy monster
    public int attackDistance;
    //this is just a timer
    private float attackTimer=0f;
    //the cooldown time
    public float coolDown=0f;
    public LayerMask attackLayerMask=~((LayerMask)(1<<20|1<<26));

    public float castTimeRatio=0.01f;
    public float manaCostRatio=0.1f;
    private float spellCastTime=0f;//The time it takes to cast the spell (depends on health)
    private float spellCastTimeNow=0.0f;//keeps track of how long we have cast the spell for
    
    public GameObject magicEffect;

    public GameObject spellEffect;
    private GameObject spellEffectTemp;
    public GameObject lineEffect;
    private GameObject lineEffectTemp;
    public AudioClip doMagicSound;//sound that plays once when attacking
    public GameObject soundSource;
    public GameObject castSoundSource;//sound source with loop sound attached
    private RaycastHit hit;
    public MouseLook mouse;
    public Cooldown indicator;//displays cooldown
    public string iconName;
    
    private bool startedSpell=false;
    private Health mobHealth;
    private Vector3 center;
    private LineWave wave;
    private bool didAttempt;

    /// <summary>
    /// A low-mana warning shows at most once in this many seconds.
    /// </summary>
    private static float attemptDuration=5f;
    private float attemptTimer;

    private void Start(){
        spellCastTimeNow=0f;//set our spellcast to 0
    }

    private void Update(){
        if(didAttempt){
            attemptTimer+=Time.deltaTime;
        }
        if(attemptTimer>attemptDuration){
            attemptTimer=0f;
            didAttempt=false;
        }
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
        if(attackTimer>0){
            return;
        }

        // Keeps the beam stretched between player and target each frame while a cast is running.
        if(lineEffectTemp!=null && target!=null && player!=null && wave!=null){
            center=Vector3.Lerp(target.transform.position,player.transform.position,0.5f);
            lineEffectTemp.transform.position=center;
            lineEffectTemp.transform.rotation=Quaternion.LookRotation(target.transform.position-player.transform.position,Vector3.right);
            wave.lengh=Vector3.Distance(target.transform.position,player.transform.position);
        }

        if(Physics.Raycast(ray,out hit,attackDistance,attackLayerMask)){//if ray hits enemy...
            // Target, cost and effects are fixed when the cast starts; later hits only add cast
            // time.
            if(!startedSpell){
                target=hit.collider.transform;
                if(target!=null){
                    mobHealth=target.GetComponent<Health>();
                }
                if(mobHealth!=null){
                    // Example: 200 health with ratios 0.01 and 0.1 gives 2 seconds of casting and
                    // 20 mana.
                    spellCastTime=mobHealth.curHealth*castTimeRatio;
                    needMana=mobHealth.curHealth*manaCostRatio;
                }
                // Damaging the creature lowers its health and so lowers the mana cost.
                if(mana.value<needMana){
                    if(!didAttempt){
                        didAttempt=true;
                        Notify.Notification(T.UI("Not enough mana!  Try attacking the creature first!",new object[]{}),Color.red,2f);
                    }
                    DiscardSpell();
                    return;
                }
                
                spellEffectTemp=(GameObject)Instantiate(spellEffect,target.position,target.rotation);
                spellEffectTemp.transform.parent=target.transform;

                center=Vector3.Lerp(target.transform.position,player.transform.position,0.5f);
                lineEffectTemp=(GameObject)Instantiate(lineEffect,center,Quaternion.LookRotation(target.transform.position-player.transform.position,Vector3.right));
                wave=lineEffectTemp.GetComponentInChildren<LineWave>();
                wave.lengh=Vector3.Distance(target.transform.position,player.transform.position);
                // Picks at random between a spiral and a plain beam.
                wave.spiral=Random.Range(0,2)==0;
                startedSpell=true;
            }

            GameObject enemy=hit.collider.gameObject;

            //cast ray to check for terrain also to see if anythings inbetween the player and enemy
            bool hitBlock=MasterDatabase.instance.terrain.RayCastForSolid(ray.origin,hit.point);

            // Pets are not included here, unlike the staff attack.
            if(!hitBlock&&(enemy.CompareTag("Enemy")||enemy.CompareTag("NPC")||enemy.CompareTag("Animal"))){
                if(!NGUITools.mute&&!castSoundSource.audio.isPlaying){
                    castSoundSource.audio.Play();
                }
                spellCastTimeNow+=Time.deltaTime;//we increase the amount of time the spell has been cast for
                
                if(spellCastTimeNow>=spellCastTime){//cast the spell when spell cast time reaches the spell cast time
                    DoMagic();
                }
            }else{
                DiscardSpell();
            }
        }
        // Runs even when the ray misses, so the bar keeps its last progress.
        float percent=Mathf.Clamp01(spellCastTimeNow/spellCastTime);
        if(indicator!=null){//update our cooldown bar
            indicator.UpdateIndicator(percent,iconName);
        }
    }

    private void Releasing(){//when the button lets go
        DiscardSpell();
        if(indicator!=null){//update our cooldown bar
            indicator.UpdateIndicator(0,iconName);
        }
    }

    private void DoMagic(){
        collector.Consume();
        spellCastTimeNow=0f;//set the spell cast time back to 0
       
        Destroy(spellEffectTemp);
        Destroy(lineEffectTemp);

        // Offset by half a block so the loot and effect sit at the block corner.
        Vector3 position=new Vector3(target.position.x-0.5f,target.position.y,target.position.z-0.5f);
        Instantiate(magicEffect,position,target.rotation);
        // The spawner drop carries the creature's mob ID.
        collector.DropLoot(position,"Antique Spawner",mobHealth.mobID,1,true);

        mana.value-=needMana;
        attackTimer=coolDown;//reset our attack cooldown
        if(!NGUITools.mute){
            soundSource.audio.clip=doMagicSound;
            castSoundSource.audio.Stop();
            soundSource.audio.Play();
        }
        staffObj.SendMessage("AddSpellForce",SendMessageOptions.DontRequireReceiver);
        // The captured creature is removed from the world.
        Destroy(target.gameObject);
        startedSpell=false;
    }

    private void DiscardSpell(){//reset our timers when the player lets go of the mouse button
        spellCastTimeNow=0f;
        if(!NGUITools.mute){
            castSoundSource.audio.Stop();
        }
        Destroy(spellEffectTemp);
        Destroy(lineEffectTemp);
        // Cleared so the next press picks a new target and recomputes its cost.
        startedSpell=false;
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
