/*
 * Pours like BucketPlacer and also attaches an Acid component at the poured cell, passing on
 * acidSpeed as the number of seconds between descent steps.
 */
using Vector3 = UnityEngine.Vector3;

using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

using UnityEngine;

public class AcidPlacer : BucketPlacer
{

    public float acidSpeed = 2f;

    protected override void PlaceBlock(IWorld world, Vector3i placePos, GameObject player)
    {

        collector.Consume();

        var block = new Block(BlockTypes.GetByName(blocktype));

        world[placePos.X, placePos.Y, placePos.Z] = block;

        var acidObject = new GameObject("Acid");
        // Placed at the cell's corner, so Acid's floored position gives back this same cell.
        acidObject.transform.position = new Vector3(placePos.X, placePos.Y, placePos.Z);
        var acid = acidObject.AddComponent<Acid>();
        acid.acidSpeed = acidSpeed;


        CollectBucket(placePos);
    }
}
