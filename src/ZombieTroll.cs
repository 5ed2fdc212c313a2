/*
 * Models a tougher zombie whose wounds add up across attacks and who is destroyed at four. If it
 * has a Regenerate ability, a die roll can cancel one hit of each attack before the wounds are
 * added. It keeps the Zombie mob-rule dice count through a hiding method.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieTroll : Zombie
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
        // Regeneration applies only when the ability is present and at least one hit landed.
        Ability ability = GetAbilityOfType(AbilityType.Regenerate);
        if (hits > 0 && ability)
        {
            // Gives an integer from 1 to 6, because the upper bound is exclusive. A 5 or 6 cancels
            // one hit: 2 hits with a roll of 6 become 1.
            int roll = Random.Range(1, 7);
            if (roll < 5) { gc.overlayMenu.AddGameLogText(modelName + " has ability " + ability.abilityName + ": Roll " + roll + " no effect."); }
            else
            {
                gc.overlayMenu.AddGameLogText(modelName + " has ability " + ability.abilityName + ": Roll " + roll + " reduce one wound.");
                hits += -1;
            }
        }

        Debug.Log("Zombie Troll taken hits: " + hits);
        // Wounds carry over between calls. For example, 3 wounds from earlier plus 1 new hit reach
        // the threshold of 4.
        woundCounters += hits;
        if (woundCounters >= 4)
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
        else if (woundCounters > 0)
        {
            return WoundEffects.Wounded;
        }
        return WoundEffects.Nothing;
    }

    /// <summary>
    /// Marked new, so it hides Zombie's method instead of overriding it. A call through a
    /// Zombie-typed reference runs the Zombie version, but the logic is the same.
    /// </summary>
    public new int MobRuleAttackerExtraDice()
    {
        int extraDice = 0;
        foreach (Zombie mob in FindObjectsOfType<Zombie>())
        {
            if (mob != this && gc.defendingModelPiece.StandingOnListOfTiles(mob.GetTilesSurrounding()))
            {
                extraDice++;
            }
        }
        return extraDice;
    }
}
