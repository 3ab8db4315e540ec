/*
 * Places the block as BlockPlacer does, then registers a bed named "Bed" at that cell with the
 * world and shows its name through bedLocator.
 */
using Blocksters.MathLib;
using Blocksters.Terrain.chunk;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class BedPlacer : BlockPlacer
{
    public BedLocator bedLocator;

    protected override void PlaceBlock(IWorld world, Vector3i placePos, GameObject player)
    {
        base.PlaceBlock(world, placePos, player);

        var bed = new Blocksters.Terrain.Bed(placePos, "Bed");
        world.AddBed(bed);
        bedLocator.ShowBedName(bed);
    }

}
