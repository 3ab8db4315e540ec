/*
 * Draws full-screen GUITexture overlays. DoTextureFade grabs the rendered screen, shows it for a
 * while, then fades it out. DoFade fades a solid colour in, optionally spawns a prefab, holds,
 * then fades out. Each static entry point builds a new "Fade" GameObject with this component and a
 * GUITexture, then starts the matching coroutine on it. Both paths end in DoFadeBack, which
 * destroys the spawned prefab, the overlay object and its texture.
 */
using UnityEngine;
using System.Collections;

public class Fade : MonoBehaviour {

    /// <summary>
    /// Refers only to the most recently created overlay; a new call replaces it without stopping
    /// the earlier one.
    /// </summary>
    private static GameObject fade;
    private GameObject pref;

    public static void DoTextureFade(float wait, float backLenght){

        fade = new GameObject("Fade");
        
        fade.AddComponent<Fade>();
        
        fade.AddComponent<GUITexture>();
        
        Fade script = fade.GetComponent<Fade>();
        
        script.StartCoroutine(script.TakeScreen(wait, backLenght));

        fade.tag = "FadeTexture";
        fade.layer = 24;
        // GUITexture positions are viewport-relative, so 0.5, 0.5 centres the overlay. Its z sets
        // draw order among GUITextures: 0 here, against 1000 for the colour fade.
        fade.transform.position = new Vector3(0.5f,0.5f,0);

    }

    private IEnumerator TakeScreen(float wait, float backLenght){

        // ReadPixels has to wait until rendering has finished, so the screen is copied at the end
        // of the frame.
        yield return new WaitForEndOfFrame();
        
        Texture2D tex = new Texture2D(Screen.width, Screen.height);

        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        
        tex.Apply();

        guiTexture.texture = tex;

        yield return new WaitForSeconds(wait);

        // Passing true frees the captured screen texture once the fade-out ends.
        StartCoroutine(DoFadeBack(backLenght, true));

    }

    public static void DoFade(Color color, float fadeLength, float fadeBackLenght, float backFadeStart, GameObject prefab){
        
        Debug.Log("Starting fade");
        
        Texture2D texture = new Texture2D(1,1);
        texture.SetPixel(0, 0, color);
        texture.Apply();
                
        fade = new GameObject("Fade");
        
        fade.tag = "Fade";
        fade.layer = 24;

        fade.AddComponent<Fade>();
        
        fade.AddComponent<GUITexture>();

        fade.transform.position = new Vector3(0.5f,0.5f,1000);

        fade.guiTexture.texture = texture;
        
        Fade script = fade.GetComponent<Fade>();

        script.StartCoroutine(script.DoFade(fadeLength, fadeBackLenght, backFadeStart, prefab));

    }

    private IEnumerator DoFade(float fadeLength, float fadeBackLenght, float backFadeStart, GameObject prefab){

        Color col = guiTexture.color;
        
        col.a = 0;
        
        guiTexture.color = col;
        
        if(prefab != null)
        pref = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
        
        float time = 0.0f;
        
        while (time < (fadeLength)){
            
            time = time + Time.deltaTime;
            
            // Alpha rises linearly: fadeLength 2 at time 0.5 gives 0.25. With fadeLength 0 the
            // loop never runs and alpha jumps straight to 1.
            col.a = Mathf.InverseLerp(0, fadeLength, time);
            
            guiTexture.color = col;
            
            yield return 0;
            
        }
        
        col.a = 1;
        
        guiTexture.color = col;
        
        yield return new WaitForSeconds(backFadeStart);
        
        StartCoroutine(DoFadeBack(fadeBackLenght, true, pref));
    }

    private IEnumerator DoFadeBack(float fadeLength, bool destroyTexture, GameObject pref = null){

        Color col = guiTexture.color;
        
        float time = 0.0f;
        
        while (time < (fadeLength)){
            
            time = time + Time.deltaTime;
            
            // The reversed bounds make alpha fall: fadeLength 2 at time 0.5 gives 0.75.
            col.a = Mathf.InverseLerp(fadeLength, 0, time);
            guiTexture.color = col;
            
            yield return 0;
            
        }
        
        col.a = 0;
        
        guiTexture.color = col;
        
        yield return 0;

        if (pref != null)
        {
            GameObject.Destroy(pref);
        }
        
        GameObject.Destroy(this.gameObject);
        
        // Destroy takes effect at the end of the frame, so guiTexture can still be read here after
        // the object was queued for destruction.
        if(destroyTexture)
            GameObject.Destroy(guiTexture.texture);
    }

}
