/*
 * Models one item carried by a model piece; the owner is the nearest ModelPiece up the hierarchy.
 * CanBeUsedNow gates use by turn, the owner's state, the item type and class restrictions. UseItem
 * then applies the type's effect, plays feedback, removes single-use items and blocks input for a
 * second. Lasting effects are kept by cloning the item's own GameObject under the affected model
 * and adding the clone to that model's itemsInEffect list. Some types return from UseItem early
 * and skip the shared feedback and removal.
 */
using System;
using UnityEngine;

public class Item : MonoBehaviour
{
    public ItemType itemType;
    public ItemSubType itemSubType;
    public string itemName;
    public string description;
    public ItemRestriction itemRestriction;
    public Sprite sprite;
    public GameObject effectPrefab;
    public AudioClip audioUseItem;
    public SpellRange targetType;

    /// <summary>
    /// Looked up again in CanBeUsedNow and UseItem if Start has not set it yet.
    /// </summary>
    GameControl gc;

    public int goldCost;
    public int combatDice;

    // Start is called before the first frame update
    void Start()
    {
        gc = FindObjectOfType<GameControl>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public ModelPiece GetModel()
    {
        return GetComponentInParent<ModelPiece>();
    }

    /// <summary>
    /// Returns false during the overlord's turn, while the owner is losing its turn, and for
    /// NotUseable items. Some types then answer directly. HolyWater, heart pieces and Toolkit
    /// return true only when their own test passes; otherwise they fall through, like unlisted
    /// types, to the class restriction checks at the end.
    /// </summary>
    public bool CanBeUsedNow()
    {
        if ( !gc )
        {
            gc = FindObjectOfType<GameControl>();
        }
        if ( gc.gameState == GameState.OverlordTurn )
        {
            return false;
        }

        if (GetModel() && GetModel().IsAffectedByThingsThatTakeAwayATurn()) 
        {
            return false;
        }

        if ( itemRestriction == ItemRestriction.NotUseable )
        {
            return false;
        }

        if ( itemType == ItemType.Potion )
        {
            // A potion is usable only by a model with wounds.
            return GetModel().woundCounters > 0;
        }

        if ( itemType == ItemType.EnergyCrystalPower1 || itemType == ItemType.EnergyCrystalPower2 || itemType == ItemType.EnergyCrystalPower3 )
        {
            return (GetModel().spellList.Count > 0);
        }
        if ( itemType == ItemType.BattlePotion )
        {
            return true;
        }
        if (itemType == ItemType.HastePotion)
        {
            return true;
        }
        if (itemType == ItemType.Trap )
        {
            return true;
        }
        if ( itemType == ItemType.PotionOfResilience )
        {
            return true;
        }
        if ( itemType == ItemType.PotionOfStrength )
        {
            return true;
        }
        if ( itemType == ItemType.HeroicBrew )
        {
            return true;
        }
        if ( itemType == ItemType.HolyWater )
        {
            foreach (FloorTile f in GetModel().GetTilesAdjacentNormal())
            {
                foreach ( ModelPiece occupant in f.occupyingModelPieces )
                {
                    // HolyWater needs an adjacent SkeletonWarrior, Zombie or Mummy.
                    if ( occupant is SkeletonWarrior || occupant is Zombie || occupant is Mummy)
                    {
                        return true;
                    }
                }
            }
        }
        if (itemType == ItemType.PieceOfElsharasHeart)
        {
            // Counts heart pieces across all heroes; the total must be exactly 4.
            int pieces = 0;
            foreach (Hero h in gc.heroes)
            {
                pieces += h.GetItemCountOfType(ItemType.PieceOfElsharasHeart);
            }
            if (pieces == 4)
            {
                return true;
            }
        }
        if ( itemType == ItemType.Toolkit )
        {
            foreach (FloorTile f in GetModel().GetTilesAdjacentNormal())
            {
                Trap t = f.GetModelOfTypeOnThisTile(typeof(Trap)) as Trap;
                if ( t && !t.hidden)
                {
                    return true;
                }
            }
        }

        // A WizardOnly item is usable by a Wizard and a NotUsedByWizard item by any other model;
        // anything else returns false.
        if ( itemRestriction == ItemRestriction.WizardOnly && GetModel() is Wizard)
        {
            return true;
        }

        if (itemRestriction == ItemRestriction.NotUsedByWizard && !(GetModel() is Wizard))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies the same class rule as the end of CanBeUsedNow, without the turn and type checks.
    /// </summary>
    public bool CanBeUsedAsWeaponOrArmorByClassOfHero()
    {
        if (itemRestriction == ItemRestriction.WizardOnly && GetModel() is Wizard)
        {
            return true;
        }

        if (itemRestriction == ItemRestriction.NotUsedByWizard && !(GetModel() is Wizard))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clones this item's whole GameObject as a child of the model and adds the clone's Item to
    /// itemsInEffect. This is how lasting effects, such as the battle potion's extra fight dice,
    /// are recorded.
    /// </summary>
    void PutEffectOnModel( ModelPiece model )
    {
        GameObject effect = Instantiate(gameObject, model.transform);
        Item itemEffect = effect.GetComponent<Item>();
        model.itemsInEffect.Add(itemEffect);
    }

    /// <summary>
    /// Applies the item's effect by type. Energy crystals, a complete heart, the royal chest and
    /// traps return early. Every other type goes on to the shared effect prefab, sound, use
    /// animation, single-use removal and info refresh, then blocks input for 1 second before the
    /// stage becomes CombatOver.
    /// </summary>
    public void UseItem(ModelPiece targetModel = null)
    {
        if (!gc)
        {
            gc = FindObjectOfType<GameControl>();
        }
        if ( itemType == ItemType.Potion )
         { 
            // Heals up to 4 wounds without going below 0; for example, 3 wound counters become -1
            // and are clamped to 0.
            GetModel().woundCounters -= 4;
            if ( GetModel().woundCounters < 0 )
            {
                GetModel().woundCounters = 0;
            }
            gc.overlayMenu.DrawPrompt(GetModel().modelName + " used potion and healed up to 4 wounds. Tap to continue.");
        }

        if ( itemType == ItemType.EnergyCrystalPower1 )
        {
            // call UI for spell book with all spells to be shown and only option to can cast an additional spell
            gc.spellBookMenu.ShowMenu();
            return;
        }
        if (itemType == ItemType.EnergyCrystalPower2)
        {
            // call UI for spell book with all spells to be shown and only option to can cast an additional spell
            gc.spellBookMenu.ShowMenu();
            return;
        }
        if (itemType == ItemType.EnergyCrystalPower3)
        {
            // call UI for spell book with all spells to be shown and only option to can cast an additional spell
            gc.spellBookMenu.ShowMenu();
            return;
        }
        if ( itemType == ItemType.BattlePotion )
        {
            // give model an effect to hold it that it has +2 dice next fight
            PutEffectOnModel(GetModel());
            gc.overlayMenu.DrawPrompt(GetModel().modelName + " used potion and has +2 next Fight. Tap to continue.");
        }
        if ( itemType == ItemType.HastePotion )
        {
            // make another move
            PutEffectOnModel(GetModel());
            // Resetting moves taken to 0 gives the owner a fresh move.
            GetModel().movesTakenThisTurn = 0;
            gc.overlayMenu.DrawPrompt(GetModel().modelName + " used potion and can make another Move. Tap to continue.");
        }

        if (itemType == ItemType.PieceOfElsharasHeart )
        {
            int pieces = 0;
            foreach (Hero h in gc.heroes)
            {
                pieces += h.GetItemCountOfType(ItemType.PieceOfElsharasHeart);
            }
            if (pieces == 4)
            {
                // With all 4 pieces the camera focuses on Elshara and she is removed. With fewer
                // pieces, nothing type-specific happens and the shared steps below still run.
                gc.cameraFocus = FindObjectOfType<Elshara>().transform.position;
                FindObjectOfType<Elshara>().RemovePiece(2.0f);
                return;
            }
        }

        if (itemType == ItemType.RoyalTreasureChest )
        {
            int chests = 0;
            foreach (Hero h in gc.heroes)
            {
                chests += h.GetItemCountOfType(ItemType.RoyalTreasureChest);
            }
            // Three chests across all heroes win the game. This branch always returns, so a chest
            // is never consumed or animated here.
            if (chests == 3)
            {
                gc.PlayerWinsGame();
                return;
            }
            return;
        }

        if ( itemType == ItemType.Trap )
        {
            // A trap puts its effect on the given target, not on the owner.
            PutEffectOnModel(targetModel);
            return;
        }

        if ( itemType == ItemType.PotionOfResilience )
        {
            PutEffectOnModel(GetModel());
            gc.overlayMenu.DrawPrompt(GetModel().modelName + " used potion and has +2 next Defence. Tap to continue.");
        }

        if (itemType == ItemType.HeroicBrew)
        {
            PutEffectOnModel(GetModel());
            gc.overlayMenu.DrawPrompt(GetModel().modelName + " used potion and can make two attacks instead of one this turn. Tap to continue.");
        }

        if (itemType == ItemType.HolyWater)
        {
            // With no target given, the target is the adjacent undead that CanBeUsedNow found.
            foreach (FloorTile f in GetModel().GetTilesAdjacentNormal())
            {
                foreach ( ModelPiece occupant in f.occupyingModelPieces )
                {
                    // The !targetModel test keeps the first undead found and leaves a given target
                    // unchanged.
                    if ( !targetModel && (occupant is SkeletonWarrior || occupant is Zombie || occupant is Mummy))
                    {
                        targetModel = occupant;
                    }
                }
            }
            PutEffectOnModel(targetModel);
            gc.overlayMenu.DrawPrompt(GetModel().modelName + " used potion to destroy " + targetModel.modelName + ". Tap to continue.");
            targetModel.AnimateDeath();
            targetModel.RemovePiece(2);
        }

        if (itemType == ItemType.PotionOfStrength)
        {
            PutEffectOnModel(GetModel());
            gc.overlayMenu.DrawPrompt(GetModel().modelName + " used potion and next attack will have two extra combat dice. Tap to continue.");
        }

        if ( itemType == ItemType.Toolkit )
        {
            foreach (FloorTile f in GetModel().GetTilesAdjacentNormal())
            {
                Trap t = f.GetModelOfTypeOnThisTile(typeof(Trap)) as Trap;
                if (t && !t.hidden)
                {
                    // Random.Range with ints excludes 7, giving a roll of 1 to 6. Only a 1 springs
                    // the trap, and the trap is removed either way. Each visible adjacent trap
                    // gets its own roll.
                    int roll = UnityEngine.Random.Range(1, 7);
                    if (roll == 1)
                    {
                        gc.overlayMenu.AddGameLogText(GetModel().modelName + " rolls a " + roll + " and springs the trap! Take 1 wound.");
                        gc.ProcessCombatEffect(GetModel().AddWounds(1), GetModel());
                        gc.overlayMenu.DrawPrompt(GetModel().modelName + " springs the trap! Tap to continue.");
                    }
                    else
                    {
                        gc.overlayMenu.AddGameLogText(GetModel().modelName + " rolls a " + roll + " and successfully removes the traps.");
                        gc.overlayMenu.DrawPrompt(GetModel().modelName + " successfully removes the traps. Tap to continue.");
                    }
                    t.RemovePiece();
                }
            }
        }

        if ( effectPrefab )
        {
            GameObject effect = Instantiate(effectPrefab, GetModel().transform);
            Destroy(effect, 5.0f);
        }

        gc.PlayClip(audioUseItem);
        GetModel().AnimateUseItem();

        // destroy if it is a single use 
        if ( itemRestriction == ItemRestriction.Single )
        {
            GetModel().RemoveItem(this);
        }

        // The info panel is redrawn to show the owner's changed state.
        gc.infoPanel.defendingModelInfo.DrawModelInfo(GetModel());

        // Input stays disabled for 1 second, after which the stage is set to CombatOver.
        gc.disableInteractions = true;
        LeanTween.delayedCall(1f, () =>
        {
            gc.disableInteractions = false;
            gc.gameStage = GameStage.CombatOver;
        });
    }

}
