using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece the player commands. It keeps the treasure and gold found this adventure, and is crippled
/// rather than removed when its wounds reach its hit points.
/// </summary>
public class Hero : ModelPiece
{
    public List<Treasure> treasureFound = new List<Treasure>();
    private int goldCount;

    public int GetGoldCount()
    {
        return goldCount;
    }

    public void ChangeGoldCount(int amount)
    {
        goldCount += amount;
    }

    /// <summary>
    /// Whether this hero matches one threat type of a villain command card.
    /// </summary>
    public bool IsThreatType(ThreatType threatType, List<Hero> allHeroes)
    {
        if (threatType == ThreatType.Wounded)
        {
            return woundCounters > 0;
        }
        if (threatType == ThreatType.Caster)
        {
            return spellList.Count > 0;
        }
        if (threatType == ThreatType.Shooter)
        {
            return shootingRange != ShootingRange.None;
        }
        if (threatType == ThreatType.Isolated)
        {
            // Isolated when no other hero stands on a tile next to or diagonal to this one.
            List<FloorTile> tilesSurrounding = GetTilesSurrounding();
            foreach (Hero h in allHeroes)
            {
                if (h != this && h.StandingOnListOfTiles(tilesSurrounding))
                {
                    return false;
                }
            }
            return true;
        }
        if (threatType == ThreatType.Richest)
        {
            // Heroes with equal gold are all the richest.
            foreach (Hero h in allHeroes)
            {
                if (h.GetGoldCount() > goldCount)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Camouflage keeps off every wound this turn. A wound ends Rock Skin. Wounds reaching hit points
    /// cripple the hero, who stays on the board.
    /// </summary>
    public override WoundEffects AddWounds(int hits)
    {
        if (IsAffectedByFeat(FeatType.Camouflage))
        {
            return WoundEffects.Nothing;
        }

        if (hits <= 0)
        {
            return WoundEffects.Nothing;
        }

        woundCounters += hits;

        Spell rockSkin = GetSpellEffect(SpellType.RockSkin);
        if (rockSkin)
        {
            RemoveSpellEffect(rockSkin);
        }

        if (woundCounters >= hitPoints)
        {
            return WoundEffects.Crippled;
        }
        return WoundEffects.Wounded;
    }
}
