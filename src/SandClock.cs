/*
 * Uses a Sand Clock on the player from a button. UseClock applies the item's effects, keeps the
 * resulting slow-time effect and consumes one clock from the left hand. OnEnable and OnDisable
 * show and hide the hand tool and the time button.
 */
using UnityEngine;

public class SandClock:MonoBehaviour{
    public GameObject handToolObj;
    
    public GameObject timeButton;
    public InventoryCollector collector;

    private HealthBase health;
    private InvBaseItem item;
    private InvEffectSlowTime effect;

    private void Awake(){
        item=InvDatabase.FindByName("Sand Clock");
        health=GameObject.FindWithTag("Player").GetComponent<HealthBase>();
    }

    private int count{
        get{return collector.Count("Sand Clock",0);}
    }

    public void UseClock(){
        // A clock cannot be used again while its effect runs, because OnComplete only clears
        // effect when that effect ends.
        if(effect==null){
            Debug.Log("Used sand clock");
            handToolObj.BroadcastMessage("OnClick",SendMessageOptions.DontRequireReceiver);
            item.ApplyEffects(health.gameObject,health.gameObject);
            // The effect is looked up on the player after ApplyEffects adds it, so the completion
            // handler can be attached.
            effect=health.FindTimedEffect(InvEffect.Identifier.SlowTime,InvEffect.Modifier.Value) as InvEffectSlowTime;
            effect.OnComplete+=OnComplete;
            collector.ConsumeLeftHand();
        }
    }

    private void OnComplete(InvEffectTimed timed){
        effect=null;
    }

    public void OnEnable(){
        if(handToolObj!=null){
            handToolObj.SetActiveRecursively(true);
            handToolObj.SendMessage("Enable",SendMessageOptions.DontRequireReceiver);
        }

        if(timeButton!=null){
            timeButton.SetActive(true);
        }
    }

    public void OnDisable(){
        if(handToolObj!=null){
            handToolObj.SendMessage("Disable",SendMessageOptions.DontRequireReceiver);
        }

        if(timeButton!=null){
            timeButton.SetActive(false);
        }
    }
}
