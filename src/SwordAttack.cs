using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AnimBehaviours;
using System.Linq;
using Blocksters.Terrain.chunk;

/// <summary>
/// Melee weapon; damage is applied when the animation reports a hit, not when the button is
/// pressed.
/// </summary>
public class SwordAttack:Use {
    public InventoryCollector collector;
    public GameObject user;//the root player...set it as the player
    public GameObject handTool;//this is to make the tool appear when the right mouse button is clicked
    public GameObject attackEffect;//the slash effect
    public AudioClip[] attackSounds;//sword slash
    public GameObject soundSource;//the source to attach the sound to
    protected InvBaseItem item;//the item database with the item's attributes
    protected AutoLoadResource resource;
    protected WeaponAnimation weapon;
    public LayerMask attackLayerMask=~((LayerMask)(1<<20|1<<26));//the layermask of the enemy. attack targets.
    private bool isUsingButton;
    private bool isUsing;//the tool is in use

    /// <summary>
    /// Static, so all swords share one set of targets already hit in the current swing.
    /// </summary>
    protected static HashSet<GameObject> targets=new HashSet<GameObject>();

    protected virtual void OnEnable(){
        ToggleSwordButton(GameSettings.enableSwordHitButton);
        resource=handTool.GetComponent<AutoLoadResource>();
        if(resource!=null){
            // The weapon model loads later; Setup hooks the hit event once it is ready.
            resource.OnResourceLoaded+=Setup;
        }
        handTool.SetActive(true);
        handTool.SendMessage("Enable",SendMessageOptions.DontRequireReceiver);
    }

    protected virtual void OnDisable(){
        if(handTool!=null){
            handTool.SendMessage("Disable",SendMessageOptions.DontRequireReceiver);
        }
        ToggleSwordButton(false);
    }

    protected virtual void OnDestroy(){
        if(weapon!=null){
            weapon.OnHit-=ActivateAttack;
        }
        if(resource!=null){
            resource.OnResourceLoaded-=Setup;
        }
    }
    
    public void ToggleSwordButton(bool isActive){
        transform.parent.GetComponent<ButtonEnabler>().Activate(isActive);
    }

    public void UseSwordButton(){
        if(!isUsingButton){
            isUsingButton=true;
            StartCoroutine(_UseSwordButton());
        }
    }

    private IEnumerator _UseSwordButton(){
        while(isUsingButton){
            Pressed(Helper.GetCameraRay());
            // Repeats the attack each frame while the on-screen button is held.
            yield return new WaitForEndOfFrame();
        }
    }

    public void StopSwordButton(){
        isUsingButton=false;
    }

    protected void Setup(){
        weapon=resource.child.GetComponent<WeaponAnimation>();
        weapon.OnHit+=ActivateAttack;
        // Unsubscribes after the first load so the hit handler is only attached once.
        resource.OnResourceLoaded-=Setup;
    }

    private void Start(){
        item=InvDatabase.FindByName(gameObject.name);
    }

    protected override void Pressed(Ray ray){//when the mouse button is held down we want to call Firing
        base.Pressed(ray);
        Firing(ray);
    }

    protected virtual bool CanAttack(){
        // A new swing cannot start while the current animation runs.
        return weapon!=null && !weapon.isAttacking;
    }
    
    private void Firing(Ray ray){
        if(CanAttack()){
            isUsing=false;
            RaycastHit hit;
            if(Physics.Raycast(pressRay,out hit,reach,hitLayers)){//if ray hits enemy...
                //cast ray to check for terrain also to see if anythings inbetween the player and enemy
                if(terrain.RayCastForSolid(pressRay.origin,hit.point)){
                    // When a block lies in front of the creature, using the block wins over
                    // attacking.
                    isUsing=UseBlock.instance.VerifyUsable(HitBlocks(pressRay.origin,pressRay.direction));
                }else{
                    isUsing=true;
                }
            }else{
                isUsing=UseBlock.instance.VerifyUsable(HitBlocks(pressRay.origin,pressRay.direction));
            }
            if(!isUsing){
                // On touch screens a swing only starts on a tagged creature; with a mouse any
                // press swings.
                if(Input.touchCount>0){
                    if(Physics.Raycast(ray,out hit,reach,attackLayerMask)){//if ray hits enemy...
                        GameObject enemy=hit.collider.gameObject;
                        if(enemy.CompareTag("Enemy")||enemy.CompareTag("Animal")||enemy.CompareTag("NPC")){
                            StartAttack();
                        }
                    }
                }else{
                    StartAttack();
                }
            }
        }
    }

    protected override void Releasing(){//when the button lets go
        if(isUsing){
            base.Releasing();
        }
    }

    protected virtual void StartAttack(){
        AttackAction(weapon,targets);
    }

    protected void AttackAction(WeaponAnimation anim,HashSet<GameObject> affected,int attackID=-1){
        // Cleared at the start of each swing so every target can be hit once per swing.
        affected.Clear();
        anim.AttackAnim(attackID);
        if(!NGUITools.mute){
            soundSource.audio.clip=attackSounds[Random.Range(0,attackSounds.Length)];
            soundSource.audio.Play();
        }
    }

    protected void ActivateAttack(GameObject target){
        AttackTarget(target,targets);
    }

    protected void AttackTarget(GameObject target,HashSet<GameObject> affected){
        HealthBase health=target.GetComponent<HealthBase>();
        // Skips dead targets and ones already hit this swing, so one swing damages each target
        // only once; the first hit on an NPC is only a warning.
        if(health!=null && !health.IsDead() && !affected.Contains(target) && NPCHitWarning.WarnPlayer(target)){
            affected.Add(target);
            Transform targetTransform=target.transform;
            Instantiate(attackEffect,targetTransform.position,targetTransform.rotation);
            item.ApplyEffects(user,target);
            // Wear is consumed per target hit, not per swing.
            collector.Consume();
        }
    }
}
