/*
 * Each enable plays the attached audio unless NGUI sound is muted, and deactivates the object one
 * second later.
 */
using UnityEngine;
using System.Collections;

public class DragonBreath : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(Fire());
    }
    IEnumerator Fire()
    {
        if(!NGUITools.mute)
            audio.Play();
        yield return new WaitForSeconds(1);
        gameObject.SetActive(false);
    }
}
