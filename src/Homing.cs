/*
 * Drives a homing projectile. After InitSettings supplies a target and tuning, Update flies it
 * forward while turning it toward the target. Once flight stops (target gone, water, or the
 * KillTimed delay), it raises the FireballMotor's gravity so the projectile drops. Touching
 * ground, or entering a trigger on a tagged creature or player, starts Blow once. Blow may clear a
 * sphere of terrain blocks, then spawns the hit effect, applies falloff damage through Hit and
 * destroys the object five seconds later.
 */
using UnityEngine;
using System.Collections;

public class Homing:MonoBehaviour{
    public float explosionRadius=5.0f;
    public float explosionDamage=100.0f;
    public float speed=2f;
    public float rotationSpeed=2f;
    public Transform target;
    public GameObject hitEffect;
    public GameObject ball,trail;
    public float timeBeforeDestroy=10f;
    private FireballMotor motor;
    public bool destroyTerrain;
    private TerrainLoader terrain;
    private Blocksters.Terrain.chunk.IWorld world;
    private Transform tr;
    private bool exploded,touchedGround,stoppedFlying;
    private bool initialized;
    /// <summary>
    /// Caches the motor, transform and world, and starts the countdown that ends homing flight
    /// after timeBeforeDestroy seconds.
    /// </summary>
    public void Start(){
        motor=GetComponent<FireballMotor>();
        tr=gameObject.transform;
        terrain=MasterDatabase.instance.terrain;
        world=terrain.world;
        StartCoroutine(KillTimed());
    }

    /// <summary>
    /// The projectile does not move until this is called, because Update returns while initialized
    /// is false.
    /// </summary>
    public void InitSettings(Transform target,float speed,float rotationSpeed,float explosionRadius,float damage){
        this.speed=speed;
        this.target=target;
        this.rotationSpeed=rotationSpeed;
        this.explosionRadius=explosionRadius;
        this.explosionDamage=damage;
        initialized=true;
    }

    private void Update(){
        if(!initialized)return;
        if(!stoppedFlying&&target!=null){
            transform.Translate(Vector3.forward*Time.deltaTime*speed);
            Quaternion targetRotation=Quaternion.LookRotation(target.position-transform.position);
            // Each frame turns a fraction deltaTime*rotationSpeed of the way toward the target, so
            // a larger rotationSpeed gives a tighter curve.
            transform.rotation=Quaternion.Slerp(transform.rotation,targetRotation,Time.deltaTime*rotationSpeed);
        }else{
            // Runs every frame once flight has stopped, so the motor pulls the projectile down.
            motor.gravity=20;
            motor.waterGravity=20;
            if(trail!=null)Destroy(trail);
        }
        if(motor.grounded&&!touchedGround){
            // touchedGround limits this to the first grounded frame, and disabling the collider
            // stops further trigger hits.
            gameObject.GetComponent<BoxCollider>().enabled=false;
            if(!exploded)StartCoroutine(Blow());
            touchedGround=true;
        }else if(motor.inWater){
            stoppedFlying=true;
        }
        if(target==null)stoppedFlying=true;
    }

    private void OnTriggerEnter(Collider collision){
        GameObject go=collision.transform.gameObject;
        if(go.CompareTag("Enemy")||go.CompareTag("NPC")||go.CompareTag("Animal")||go.CompareTag("Pet")||go.CompareTag("Player")){
            if(!exploded)StartCoroutine(Blow());
        }
    }

    private IEnumerator Blow(){
        // Set first so that ground contact and triggers cannot start a second explosion.
        exploded=true;
        if(destroyTerrain){
            int x=Mathf.FloorToInt(tr.position.x);
            int y=Mathf.FloorToInt(tr.position.y);
            int z=Mathf.FloorToInt(tr.position.z);
            System.Collections.Generic.Dictionary<Blocksters.MathLib.Vector3i,Blocksters.Terrain.chunk.Block> delta=new System.Collections.Generic.Dictionary<Blocksters.MathLib.Vector3i,Blocksters.Terrain.chunk.Block>(new Blocksters.MathLib.Vector3iEqualityComparer());

            int radius=Mathf.FloorToInt(explosionRadius);
            // The +2 widens the sphere slightly. With explosionRadius 5, radius2 is 27, so offset
            // (5,1,0) at 26 is cleared but (5,1,1) at 27 is not.
            int radius2=radius*radius+2;
            for(int dx=-radius;dx<=radius;dx++){
                for(int dy=-radius;dy<=radius;dy++){
                    for(int dz=-radius;dz<=radius;dz++){
                        float sqrMag=new Vector3(dx,dy,dz).sqrMagnitude;
                        if(sqrMag<radius2)
                            delta.Add(new Blocksters.MathLib.Vector3i(dx+x,dy+y,dz+z),Helper.NoneBlock);
   
                    }
                }
            }
            // All cleared cells are handed to the world in one batch.
            world.Modify(delta);
        }
        
        Instantiate(hitEffect,tr.position,tr.rotation);
        if(!NGUITools.mute)gameObject.audio.Play();
        Hit();
        Destroy(ball);
        Destroy(trail);
        // The object and its audio source stay five seconds after the ball and trail are removed.
        yield return new WaitForSeconds(5);
        Destroy(gameObject);
    }

    private void Hit(){
        Vector3 explosionPos=transform.position;
        Collider[] colliders=Physics.OverlapSphere(explosionPos,explosionRadius);
        foreach(Collider hit in colliders){
            Vector3 closestPoint=hit.ClosestPointOnBounds(explosionPos);
            float distance=Vector3.Distance(closestPoint,explosionPos);
            // Damage falls off linearly from the centre. With radius 5 and damage 100, a nearest
            // bounds point 2 away gives 60, which is passed as -60.
            float hurtScale=1.0f-Mathf.Clamp01(distance/explosionRadius);
            hurtScale*=explosionDamage;
            Health health=hit.GetComponent<Health>();
            PlayerHealth player=hit.GetComponent<PlayerHealth>();
            if(health!=null){
                health.Attacked(-hurtScale,false,InvEffect.Identifier.DragonWrath);
            }
            if(player!=null){
                player.GetAttacked(-hurtScale,false);
            }
        }
    }

    private IEnumerator KillTimed(){
        yield return new WaitForSeconds(timeBeforeDestroy);
        // Ends homing, so Update switches to falling on the next frame.
        stoppedFlying=true;
    }
}
