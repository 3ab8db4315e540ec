/*
 * Fades a full-screen solid-colour GUITexture overlay in and leaves it opaque until FadeBack is
 * called on the component. DoFade builds a new "Fade" GameObject with this component and a
 * GUITexture, then runs the fade-in coroutine on it. FadeBack fades the overlay out, then destroys
 * the object and its one-pixel texture. Nothing else is spawned, and the overlay is not removed
 * until FadeBack is called.
 */
using UnityEngine;
using System.Collections;

public class FadeDie : MonoBehaviour {

    /// <summary>
    /// Only assigned here; each call points it at the newest overlay.
    /// </summary>
    private static GameObject fade;
    
    public static void DoFade(Color color, float fadeLength){
        
        Texture2D texture = new Texture2D(1,1);
        texture.SetPixel(0, 0, color);
        texture.Apply();
        
        fade = new GameObject("Fade");
        
        fade.tag = "Fade";
        fade.layer = 24;

        fade.AddComponent<FadeDie>();
        
        fade.AddComponent<GUITexture>();

        fade.transform.position = new Vector3(0.5f,0.5f,1000);
        
        fade.guiTexture.texture = texture;

        FadeDie script = fade.GetComponent<FadeDie>();

        script.StartCoroutine(script.DoFade(fadeLength));
        
    }

    /// <summary>
    /// Can be called while the fade-in is still running; both coroutines then write alpha on
    /// alternate updates.
    /// </summary>
    public void FadeBack(float fadeLength){
        StartCoroutine(DoFadeBack(fadeLength, true));
    }

    private IEnumerator DoFade(float fadeLength){

        Color col = guiTexture.color;
        
        col.a = 0;
        
        guiTexture.color = col;
                
        float time = 0.0f;
        
        while (time < (fadeLength)){
            
            time = time + Time.deltaTime;
            
            col.a = Mathf.InverseLerp(0, fadeLength, time);
            
            guiTexture.color = col;
            
            yield return 0;
            
        }
        
        col.a = 1;
        
        guiTexture.color = col;
        
        // After fading in, the overlay stays fully opaque with no timer.
        yield return 0;
        
    }

    private IEnumerator DoFadeBack(float fadeLength, bool destroyTexture){
        
        Color col = guiTexture.color;
        
        float time = 0.0f;
        
        while (time < (fadeLength)){
            
            time = time + Time.deltaTime;
            
            col.a = Mathf.InverseLerp(fadeLength, 0, time);
            guiTexture.color = col;
            
            yield return 0;
            
        }
        
        col.a = 0;
        
        guiTexture.color = col;
        
        yield return 0;

        GameObject.Destroy(this.gameObject);
        
        if(destroyTexture)
        GameObject.Destroy(guiTexture.texture);
    }
    
}
