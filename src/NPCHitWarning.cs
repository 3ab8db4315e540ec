/*
 * Warns once per character before the first attack on an NPC. WarnPlayer returns false only for
 * that first NPC hit, and the flag is kept in CharPrefs.
 */
using UnityEngine;

public class NPCHitWarning:MonoBehaviour{
    private static bool playerWarned=false;
    public static bool WarnPlayer(GameObject go){
        playerWarned=CharPrefs.Current().GetInt("NPCAttacked",0)!=0;
        if(!playerWarned)
            if(go.CompareTag("NPC")){
                playerWarned=true;
                Notify.Notification(T.UI("You are trying to attack an NPC!!!",new object[]{}),new Color(1f,0f,0f),2.0f);
                CharPrefs.Current().SetInt("NPCAttacked",playerWarned?1:0);
                return false;
            }
        return true;
    }
}
