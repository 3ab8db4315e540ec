/*
 * Two seconds after start, replaces the pixels of the given texture with a theme image named
 * filename, if such a file exists. The Themes/Current folder under the persistent data path is
 * checked first, then, on Android only, a fixed folder on the SD card. With neither file present,
 * the texture is left unchanged.
 */
using System.Collections;
using UnityEngine;

public class ThemeManager : MonoBehaviour
{
    public Texture2D texture;
    public string filename = "textures.png";

    public void Start()
    {
        StartCoroutine(ChangeTexture());
    }
    
    IEnumerator ChangeTexture()
    {
        yield return new WaitForSeconds(2);
        string fullpath = System.IO.Path.Combine(Application.persistentDataPath + "/Themes/Current", filename);
        string androidPath = System.IO.Path.Combine("/sdcard/BlockStory/Themes/Current", filename);
        if (System.IO.File.Exists(fullpath))
        {
            Debug.Log("Loading file " + fullpath + " for texture " + texture.name);
            WWW loader = new WWW("file://" + fullpath);
            yield return loader;
            // Loads into the existing texture object, so every material already using it shows the
            // new image.
            loader.LoadImageIntoTexture(texture);
        }
        else if (Application.platform == RuntimePlatform.Android && System.IO.File.Exists(androidPath))
        {
            Debug.Log("Loading file " + androidPath + " for texture " + texture.name);
            WWW loader = new WWW("file://" + androidPath);
            yield return loader;
            loader.LoadImageIntoTexture(texture);
        }
    }
}
