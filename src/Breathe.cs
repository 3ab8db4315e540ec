/*
 * Ties a breath attribute's regeneration to the block the character's head is in, and takes health
 * while breath is empty. Activate subscribes HeadEnterBlock to the navigator's block entry and
 * CheckBreath to the attribute's value changes. Each entered block is stored and then passed
 * through UpdateRate.
 */
using UnityEngine;

using Blocksters.Terrain.chunk;

public class Breathe : ModifyAttributeRegenBasis
{
    public float airBreathAdj = 3;
    public float liquidBreathAdj = -1;
    public float solidBreathAdj = -5;
    public float drownDamage = 30;
    public CharacterAttributeScaled health;

    public TerrainNavigator motor;
    Block lastEntered;
    float rate;

    public override void Activate()
    {
        motor.EnterBlock += HeadEnterBlock;
        (attribute as CharacterAttributeScaled).OnValueChanged += CheckBreath;

        base.Activate();
    }

    public void UpdateRate()
    {
        // The block's rate replaces the last one in basis.maxValue, so timed effects keep their
        // share; a negative rate drains breath while the head is in liquid.
        basis.maxValue -= rate;
        if (lastEntered.type == BlockTypes.Water ||
            lastEntered.type == BlockTypes.Lava ||
            lastEntered.type == BlockTypes.Swamp ||
            lastEntered.type == BlockTypes.Acid)
        {
            rate = liquidBreathAdj;
        }
        else if (lastEntered.IsSolid)
        {
            // Solid blocks are tested only after the four liquid types, and anything else counts
            // as air.
            rate = solidBreathAdj;
        }
        else
        {
            rate = airBreathAdj;
        }
        basis.maxValue += rate;
    }

    void HeadEnterBlock(Block block)
    {
        lastEntered = block;
        UpdateRate();
    }

    void CheckBreath(float adj)
    {
        if ((attribute as CharacterAttributeScaled).value <= 0)
        {
            // Damage lands on each value change while breath is at or below zero, so its pace
            // follows the attribute's updates.
            health.value -= drownDamage;
        }
    }
}
