/*
 * A spell is a component placed under the model piece that owns it, and it always resolves that
 * caster through the hierarchy. CanCastOnTile tests a target tile for line of sight and range.
 * CastOnTile then routes by spellType to one effect method. Each effect method scans the tile's
 * occupants and acts on the first piece that is not a token or furniture, matching the caster's
 * piece type for helpful spells or differing from it for harmful ones. A successful cast consumes
 * the spell, plays its sound, spawns its visual effect and animates the caster. All output goes
 * through the GameControl instance found in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class Spell : MonoBehaviour
{
    public string spellName;
    public SpellType spellType;
    public SpellRange spellRange;
    public MagicSchool magicSchool;
    public bool majorSpell;
    public string spellDescription;
    public bool lineOfSightRequired;
    public bool canBeUsedInFrontArcOfEnemy;
    public int roundsToCooldown;
    public int roundsInEffect;
    public int magicalAttackDice;
    public bool requiresTarget;
    public TargetType targetType;

    /// <summary>
    /// Set in Start, and the cast paths use it without a null check, so they rely on Start having
    /// run first.
    /// </summary>
    public GameControl gc;
    public GameObject[] itemPrefabs;
    public AudioClip audioCastSpell;
    public ModelPiece spellEffectOwnerModel;
    public Sprite sprite;
    /// <summary>
    /// This visual effect is optional. When set, a successful cast spawns it on the target tile for
    /// 5 seconds.
    /// </summary>
    public GameObject effectPrefab;

    private List<Spell> skipCastEffectRemovalList = new List<Spell>();

    // Use this for initialization
    void Start ()
    {
        gc = FindObjectOfType<GameControl>();
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// The line of sight gate applies first to every range type. Adjacent accepts only tiles in the
    /// caster's adjacent list, and Caster accepts only tiles the caster stands on. Short and Long
    /// compare distance. Any other range returns false.
    /// </summary>
    public bool CanCastOnTile (FloorTile tile)
    {
        if (lineOfSightRequired == true)
        {
            if (GetModel().GetLineOfSightToTile(tile) == ShootingLOSType.Blocked)
            {
                return false;
            }
        }

        // An adjacent-range tile missing from the list falls through to the final false instead of
        // returning early.
        if (spellRange == SpellRange.Adjacent)
        {
            if (GetModel().GetTilesAdjacentNormal(false).Contains(tile))
            {
                return true;
            }
        }
        else if (spellRange == SpellRange.Caster)
        {
            return GetModel().currentTiles.Contains(tile);
        }
        else if (spellRange == SpellRange.Long || spellRange == SpellRange.Short)
        {
            float checkRange = 0;
            if (spellRange == SpellRange.Long)
            {
                checkRange = gc.longRange;
            }

            if (spellRange == SpellRange.Short)
            {
                checkRange = gc.shortRange;
            }

            // Distance is centre to centre in world units, so the board range is scaled by
            // worldScale and the limit is inclusive. For example, a shortRange of 3 with
            // worldScale 2 accepts tiles up to 6 units away.
            if (Vector3.Distance(GetModel().transform.position, tile.transform.position) <= checkRange * gc.worldScale)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// spellType holds one value, so at most one of these independent checks runs. A type with no
    /// branch leaves the result false, and nothing happens. Each effect method returns true only
    /// when it found a target on the tile and applied itself.
    /// </summary>
    public bool CastOnTile(FloorTile tile)
    {
        bool isSpellSuccessfullyCast = false;

        if (spellType == SpellType.FireOfWrath)
        {
            isSpellSuccessfullyCast = FireOfWrath(tile);
        }

        if (spellType == SpellType.BallOfFlame)
        {
            isSpellSuccessfullyCast = BallOfFlame(tile);
        }

        if (spellType == SpellType.Courage)
        {
            isSpellSuccessfullyCast = Courage(tile);
        }

        if (spellType == SpellType.WaterOfHealing)
        {
            isSpellSuccessfullyCast = WaterOfHealing(tile);
        }

        if (spellType == SpellType.VeilOfMist)
        {
            isSpellSuccessfullyCast = VeilOfMist(tile);
        }

        if (spellType == SpellType.Sleep)
        {
            isSpellSuccessfullyCast = Sleep(tile);
        }
        if (spellType == SpellType.RockSkin)
        {
            isSpellSuccessfullyCast = RockSkin(tile);
        }

        if (spellType == SpellType.Avalanche)
        {
            isSpellSuccessfullyCast = Avalanche(tile);
        }

        if (spellType == SpellType.HealBody)
        {
            isSpellSuccessfullyCast = HealBody(tile);
        }

        if (spellType == SpellType.Genie)
        {
            isSpellSuccessfullyCast = Genie(tile);
        }
        if (spellType == SpellType.SwiftWind)
        {
            isSpellSuccessfullyCast = SwiftWind(tile);
        }

        if (spellType == SpellType.Tempest)
        {
            isSpellSuccessfullyCast = Tempest(tile);
        }

        if (isSpellSuccessfullyCast)
        {
            // Removing the spell from the caster's list stops it being offered again. GetModel
            // still works below because the object stays parented under the caster until the
            // destroy queued for 5 seconds later runs.
            GetModel().spellList.Remove(this);
            Destroy(gameObject, 5f);
            gc.PlayClip(audioCastSpell);

            if (effectPrefab)
            {
                // The effect is parented to the target tile and removed after the same 5-second
                // delay as the spell itself.
                GameObject magicGO = Instantiate(effectPrefab, tile.transform);
                Destroy(magicGO, 5f);
            }

			GetModel().AnimateCastSpell();
        }

        return isSpellSuccessfullyCast;
    }

    /// <summary>
    /// This walks up the hierarchy on every call, so a spell not placed under a ModelPiece gets
    /// null here, and every cast path would then fail.
    /// </summary>
    public ModelPiece GetModel()
    {
        return GetComponentInParent<ModelPiece>();
    }

    /// <summary>
    /// Unlike the other effects, this one shows no prompt or log text itself. It hands the first
    /// opposing piece straight to GameControl's magical attack and reports success.
    /// </summary>
    bool Genie(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token && 
                model.modelPieceType != ModelPieceType.furniture && 
                GetModel().modelPieceType != model.modelPieceType)
            {
                gc.InitiateMagicalAttack(model);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This helps the first piece on the tile with the caster's piece type, and the caster can be
    /// that piece. The method only records the effect through AddSpellEffect with the caster as
    /// owner and refreshes the info panel. The extra movement in the text is not applied here.
    /// </summary>
    bool SwiftWind(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token &&
                model.modelPieceType != ModelPieceType.furniture &&
                GetModel().modelPieceType == model.modelPieceType)
            {
                // The prompt and the game log carry the same sentence, and the prompt adds the tap
                // cue.
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " moves an additional 8 squares next turn. Tap here to continue.");
                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " moves an additional 8 squares next turn.");
                model.AddSpellEffect(this, GetModel());
                gc.infoPanel.defendingModelInfo.DrawModelInfo(model);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This targets the first piece whose type differs from the caster's. Like the buffs, it only
    /// records the effect and shows text.
    /// </summary>
    bool Tempest(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token &&
                model.modelPieceType != ModelPieceType.furniture &&
                GetModel().modelPieceType != model.modelPieceType)
            {
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " is blown over missing their next turn. Tap here to continue.");
                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " is blown over missing their next turn.");
                model.AddSpellEffect(this, GetModel());
                gc.infoPanel.defendingModelInfo.DrawModelInfo(model);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// woundCounters counts wounds taken, so subtracting heals. The result is clamped at zero, and
    /// the cast succeeds even when the target had no wounds.
    /// </summary>
    bool HealBody(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token &&
                model.modelPieceType != ModelPieceType.furniture &&
                GetModel().modelPieceType == model.modelPieceType)
            {
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " restores up to 4 wounds. Tap here to continue.");
                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " restores up to 4 wounds.");
                // For example, 3 wounds minus 4 gives -1, which the check below raises to 0. With
                // 6 wounds the target keeps 2.
                model.woundCounters = model.woundCounters - 4;
                if (model.woundCounters < 0)
                {
                    model.woundCounters = 0;
                }
                gc.infoPanel.defendingModelInfo.DrawModelInfo(model);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This rolls two dice against the first opposing piece on the tile, and each die wounds on 1
    /// to 4. For example, rolls of 2 and 6 deal 1 wound. Zero, one or two wounds are possible.
    /// </summary>
    bool Avalanche(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token &&
                model.modelPieceType != ModelPieceType.furniture &&
                GetModel().modelPieceType != model.modelPieceType)
            {
                // The integer overload excludes its upper bound, so each roll is 1 to 6.
                int dieRoll1 = UnityEngine.Random.Range(1, 7);
                int dieRoll2 = UnityEngine.Random.Range(1, 7);

                int wounds = 0;

                if (dieRoll1 < 5)
                {
                    wounds++;
                }

                if (dieRoll2 < 5)
                {
                    wounds++;
                }
                
                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + "Die Rolls: " + dieRoll1 + " " + dieRoll2 + ". " + model.modelName + " takes " + wounds + " damage");
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " takes " + wounds + " damage. Tap to continue.");

                // With zero wounds AddWounds is skipped, but the method still returns true, so the
                // spell is consumed.
                if (wounds > 0)
                {
                    gc.ProcessCombatEffect(model.AddWounds(wounds), model);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This targets the first piece of the caster's own type. It only records the effect with the
    /// caster as owner; the defence bonus in the text is not computed here.
    /// </summary>
    bool RockSkin(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token && model.modelPieceType != ModelPieceType.furniture && GetModel().modelPieceType == model.modelPieceType)
            {
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " has +2 in defence till wounded. Tap here to continue.");
                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " has +2 in defence till wounded.");
                model.AddSpellEffect(this, GetModel());
                gc.infoPanel.defendingModelInfo.DrawModelInfo(model);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This targets the first piece whose type differs from the caster's, then records the effect
    /// and refreshes the info panel.
    /// </summary>
    bool Sleep(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token && model.modelPieceType != ModelPieceType.furniture && GetModel().modelPieceType != model.modelPieceType)
            {
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " is sleeping. Tap here to continue.");
                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " is sleeping.");
                model.AddSpellEffect(this, GetModel());
                gc.infoPanel.defendingModelInfo.DrawModelInfo(model);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This targets the first piece of the caster's own type. Only the effect record is made here,
    /// so the pass-through in the text is not applied by this method.
    /// </summary>
    bool VeilOfMist(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token && model.modelPieceType != ModelPieceType.furniture && GetModel().modelPieceType == model.modelPieceType)
            {
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " can pass through monsters next Move. Tap here to continue.");
                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " can pass through monsters next Move.");
                model.AddSpellEffect(this, GetModel());
                gc.infoPanel.defendingModelInfo.DrawModelInfo(model);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The heal works the same way as HealBody: it takes 4 off the wound count of the first
    /// friendly piece and stops at zero.
    /// </summary>
    bool WaterOfHealing(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token && model.modelPieceType != ModelPieceType.furniture && GetModel().modelPieceType == model.modelPieceType)
            {
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " restores up to 4 wounds. Tap here to continue.");
                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " restores up to 4 wounds.");
                model.woundCounters = model.woundCounters - 4;
                if (model.woundCounters < 0)
                {
                    model.woundCounters = 0;
                }
                gc.infoPanel.defendingModelInfo.DrawModelInfo(model);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This targets the first piece of the caster's own type and records the effect with the caster
    /// as owner.
    /// </summary>
    bool Courage(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token && model.modelPieceType != ModelPieceType.furniture && GetModel().modelPieceType == model.modelPieceType)
            {
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " has +2 next attack. Tap here to continue.");
                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " has +2 next attack.");
                model.AddSpellEffect(this, GetModel());
                gc.infoPanel.defendingModelInfo.DrawModelInfo(model);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This rolls one die against the first opposing piece: 1 to 4 deals a single wound, and 5 or 6
    /// does nothing. Either result counts as a successful cast.
    /// </summary>
    bool FireOfWrath(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token && model.modelPieceType != ModelPieceType.furniture && GetModel().modelPieceType != model.modelPieceType)
            {
                int dieRoll = UnityEngine.Random.Range(1, 7);

                if (dieRoll < 5)
                {
                    gc.overlayMenu.AddGameLogText(model.modelName + " affected by " + spellName + ". Die Roll: " + dieRoll + ". Suffer 1 Wound.");
                    // The log entry is written before the wound resolves, and the prompt is drawn
                    // after ProcessCombatEffect.
                    gc.ProcessCombatEffect(model.AddWounds(1), model);

                    gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " suffers 1 wound. Tap here to continue.");
                }
                else
                {
                    gc.overlayMenu.AddGameLogText(model.modelName + " affected by " + spellName + ". Die Roll: " + dieRoll + ". No damage.");
                    gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " is not affected. Tap here to continue.");
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Damage is rolled exactly as in Avalanche, with two dice that each wound on 1 to 4. A zero
    /// result still consumes the spell.
    /// </summary>
    bool BallOfFlame(FloorTile tile)
    {
        foreach (ModelPiece model in tile.occupyingModelPieces)
        {
            if (model.modelPieceType != ModelPieceType.token && model.modelPieceType != ModelPieceType.furniture && GetModel().modelPieceType != model.modelPieceType)
            {
                int dieRoll1 = UnityEngine.Random.Range(1, 7);
                int dieRoll2 = UnityEngine.Random.Range(1, 7);

                int wounds = 0;

                if (dieRoll1 < 5)
                {
                    wounds++;
                }

                if (dieRoll2 < 5)
                {
                    wounds++;
                }

                gc.overlayMenu.AddGameLogText(GetModel().modelName + " casts " + spellName + ". " + "Die Rolls: " + dieRoll1 + " " + dieRoll2 + ". " + model.modelName + " takes " + wounds + " damage");
                gc.overlayMenu.DrawPrompt(GetModel().modelName + " casts " + spellName + ". " + model.modelName + " takes " + wounds + " damage. Tap to continue.");

                if (wounds > 0)
                {
                    gc.ProcessCombatEffect(model.AddWounds(wounds), model);
                }

                return true;
            }
        }

        return false;
    }
}
