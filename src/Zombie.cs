/*
 * Models a zombie enemy that ignores one or two hits per attack and is destroyed by three or more.
 * MobRuleAttackerExtraDice gives one extra attack die for each other Zombie next to the defending
 * piece. Subclasses such as ZombieTroll are included, because the search is by type.
 */
using System.Collections.Generic;
using UnityEngine;

public class Zombie : EnemyMinion
{

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }

    public override WoundEffects AddWounds(int hits)
    {
        Debug.Log("Zombie taken a hit");
        // Each attack is judged alone and no wound counter is kept, so repeated one-hit attacks
        // never destroy a Zombie.
        if (hits == 1) { Debug.Log("No Effect"); }
        else if (hits == 2) { Debug.Log("No Effect"); }
        else if (hits >= 3)
        {
            Debug.Log("Destroyed");
            // Takes the zombie off each tile it occupies before the death animation and removal.
            foreach (FloorTile tile in currentTiles)
            {
                tile.occupyingModelPieces.Remove(this);
            }
            AnimateDeath();
            RemovePiece(2);
            return WoundEffects.Destroyed;
        }

        return WoundEffects.Nothing;
    }

    public int MobRuleAttackerExtraDice()
    {
        int extraDice = 0;
        foreach (Zombie mob in FindObjectsOfType<Zombie>())
        {
            // Skips itself. With three Zombies, two of them next to the defender, the attacking
            // Zombie gets 2 extra dice.
            if (mob != this && gc.defendingModelPiece.StandingOnListOfTiles(mob.GetTilesSurrounding()))
            {
                extraDice++;
            }
        }
        return extraDice;
    }
}
