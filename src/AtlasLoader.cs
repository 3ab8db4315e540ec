/*
 * On start, sends the padded size of one atlas cell to the material, gives the mesh builder a
 * table of atlas cells indexed by id, and logs the RYB encoding table packed into integers.
 */
using UnityEngine;
using Blocksters.Terrain.renderer;
using Blocksters.Terrain;
using Blocksters.Terrain.chunk;

public class AtlasLoader : MonoBehaviour
{
    public int HorizontalTextures;
    public int VerticalTextures;
    public Material material;
    public float Padding;

    void Start()
    {
        // With 16 textures across and Padding 0.1, one cell is 1/16 * 0.9 = 0.05625 of the atlas
        // width.
        float textureWidth = 1f / HorizontalTextures * (1f - Padding);
        float textureHeight = 1f / VerticalTextures * (1f - Padding);
        Vector4 textureSize = new Vector4(textureWidth, textureHeight, 0, 0);
        material.SetVector("_TextureSize", textureSize);

        Rect[] textureUv = new Rect[HorizontalTextures * VerticalTextures];
        for (int row = 0; row < VerticalTextures; row++)
        {
            for (int column = 0; column < HorizontalTextures; column++)
            {
                // Ids run row by row, so row 2, column 3 of a 16-wide atlas is id 35.
                int id = row * HorizontalTextures + column;
                textureUv[id] = new Rect(column, row, 1, 1);
            }
        }
        MeshBuilder.textureUv = textureUv;
        
        string rybEncArray = string.Empty;
        foreach (Vector2 rybEnc in RYBUtil.RYBEnc)
        {
            int r = Mathf.RoundToInt(rybEnc.x);
            int y = Mathf.RoundToInt(rybEnc.y);
            // Rounded r goes in the high four bits and y in the low four: r = 3, y = 5 gives 53.
            int encoded = r << 4 | y;
            rybEncArray += encoded + ", ";
        }
        Debug.Log(rybEncArray);
    }
}
