using UnityEngine;

/// <summary>
/// A villain's piece that the invisible overlord commands. Minions without a rule of their own keep
/// their wounds and are destroyed when the wounds reach their hit points.
/// </summary>
public class EnemyMinion : ModelPiece
{
    public override WoundEffects AddWounds(int hits)
    {
        Debug.Log(modelName + " taken hits: " + hits);
        woundCounters += hits;
        if (woundCounters >= hitPoints)
        {
            Debug.Log("Destroyed");
            foreach (FloorTile tile in currentTiles)
            {
                tile.occupyingModelPieces.Remove(this);
            }
            AnimateDeath();
            RemovePiece(2);
            return WoundEffects.Destroyed;
        }
        else if (hits > 0)
        {
            return WoundEffects.Wounded;
        }
        return WoundEffects.Nothing;
    }
}
