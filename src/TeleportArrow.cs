/*
 * An arrow that teleports. Hitting an enemy moves the enemy two units in front of the player.
 * Hitting the ground moves the player there, raised 0.5, and leaves a hit effect parented to the
 * player.
 */
using UnityEngine;

public class TeleportArrow:Arrow{
    protected override void StartHitEnemy(GameObject target,Transform location){
        base.StartHitEnemy(target,location);
        target.transform.position=player.position+player.forward*2f;
        Destroy(gameObject);
    }

    protected override void StartHitGround(GameObject target,Transform location){
        AudioSource.PlayClipAtPoint(audio.clip,location.position);
        GameObject go=Instantiate(hitEffect,new Vector3(player.position.x,player.position.y-0.5f,player.position.z),Quaternion.identity) as GameObject;
        go.transform.parent=player.transform;
        player.transform.position=new Vector3(location.position.x,location.position.y+0.5f,location.position.z);
        Destroy(gameObject);
    }
}
