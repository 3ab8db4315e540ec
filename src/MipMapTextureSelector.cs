/*
 * Builds a texture in which each mip level is filled with a flat grey that encodes that level's
 * index, and binds it as _MipMap on each listed material at start, so sampling it yields the mip
 * level that was used.
 */
using UnityEngine;

public class MipMapTextureSelector : MonoBehaviour
{
    public Material[] materials;
    public Texture2D sampleTexture;

    void fillArray(Color color, Color[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = color;
        }
    }

    /// <summary>
    /// Returns the floor of the base-2 logarithm by counting right shifts until nothing is left: 8
    /// shifts to 4, 2, 1 and 0, giving 3, and 5 gives 2.
    /// </summary>
    public static int log2(int x)
    {
        if (x <= 0)
        {
            throw new System.ArgumentException("" + x + " <= 0");
        }
        int log;
        int rest = x;
        for (log = -1; rest > 0; log++)
        {
            rest >>= 1;
        }
        return log;
    }
    
    Texture2D createTexture()
    {
        Texture2D texture2D = new Texture2D(sampleTexture.width, sampleTexture.height, TextureFormat.ARGB32, true);
        int w = sampleTexture.width;
        int h = sampleTexture.height;
        int mipMapLevel = 0;
        // Levels past maxMipIndex reuse its value: a 256-wide sample gives maxMipIndex 7, so the
        // 1x1 level 8 is also 7/32.
        int maxMipIndex = log2(w) - 1;
        while (w > 0 && h > 0)
        {
            Color[] pixels = new Color[w * h];
            float value = ((mipMapLevel > maxMipIndex) ? maxMipIndex : mipMapLevel) / 32.0f;
            fillArray(new Color(value, value, value, value), pixels);
            texture2D.SetPixels(pixels, mipMapLevel);
            w >>= 1;
            h >>= 1;
            mipMapLevel++;
        }        
        texture2D.wrapMode = TextureWrapMode.Repeat;
        // Mipmaps are not regenerated, which keeps the hand-filled levels, and the CPU copy is
        // released, so the pixels cannot be read back afterwards.
        texture2D.Apply(false, true);
        return texture2D;
    }
    
    void Start()
    {
        Texture2D texture2D = createTexture();
        foreach (Material material in materials)
        {
            material.SetTexture("_MipMap", texture2D);
        }
    }
}
