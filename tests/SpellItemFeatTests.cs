/*
 * Plays spells, items, feats and the quick slot bar on a started level, then checks the game
 * stage, the overlay prompt, the game log and the state of the pieces. Level starts a chosen map
 * with seed 1 and level 1 unlocked. Confirm and EndTurns click the single confirm button that ends
 * a fight, a use, a cast or a hero's turn. Cast and Use call GameControl's CastSpell and UseItem
 * directly, then tap a target or the prompt as the stage requires. Prefab finds item prefabs so
 * that items can be handed to heroes. Many checks rest on the fixed seed, on Random.InitState, and
 * on waits long enough for combat and the villain's turn to finish.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 8 to 11: spells, items, feats and the quick slot bar, played through the host's scene.
/// </summary>
public class SpellItemFeatTests
{
    // job 8: spells

    [Fact]
    public void TheSpellBookCastsOnATappedTargetInSight()
    {
        GameControl gc = Level(1);
        // Three turn ends pass the first three heroes and bring the Wizard's turn. The tap on (3,
        // 0) opens his buttons.
        EndTurns(3);
        Hero wizard = H("Wizard");
        Commands.Tap(3, 0);
        Commands.Click("SpellBookMenu.ShowMenu");

        // nine spells of three schools; only the minor ones can be cast on the first turn
        SpellPanel[] panels = gc.spellBookMenu.GetComponentsInChildren<SpellPanel>();
        Assert.Equal(9, panels.Length);
        // A cast button is shown exactly when the spell is not a major spell.
        Assert.All(panels, p => Assert.Equal(!p.spell.majorSpell, p.castSpellButton.activeSelf));
        // FindIndex counts from 0 but the panel names count from 1, hence the + 1.
        int courage = System.Array.FindIndex(panels, p => p.spell.spellType == SpellType.Courage) + 1;
        Commands.Click("SpellPanel#" + courage + ".CastSpell");
        Assert.Equal(GameStage.Casting, gc.gameStage);
        // Only tiles in sight get a casting highlight: the Elf's (2, 0) has one and the Knight's
        // (0, 0) does not.
        Assert.NotNull(Play.Tile(2, 0).castingHighlight);
        Assert.Null(Play.Tile(0, 0).castingHighlight);

        // the Knight is out of sight behind the Elf and the Dwarf: the tap is refused
        Commands.Tap(0, 0);
        Assert.Equal(GameStage.Casting, gc.gameStage);
        Commands.Tap(2, 0);
        Commands.Wait(1);
        // Courage lands on the Elf and moves the stage to CombatOver. The spell then leaves the
        // Wizard's list, so each spell is cast once.
        Assert.True(H("Elf").IsAffectedBySpell(SpellType.Courage));
        Assert.Equal(GameStage.CombatOver, gc.gameStage);
        Assert.StartsWith("Wizard casts Courage. Elf has +2 next attack.", gc.overlayMenu.promptText.text);
        Assert.DoesNotContain(wizard.spellList, s => s.spellType == SpellType.Courage);

        Confirm();
        // Confirming the cast returns the Wizard to WaitingOrder in the same turn.
        Assert.Equal(GameStage.WaitingOrder, gc.gameStage);
    }

    [Fact]
    public void FocusLetsTheWizardCastThreeMajorSpellsInOneTurn()
    {
        GameControl gc = Level(1);
        EndTurns(3);
        Hero wizard = H("Wizard");
        ModelPiece archer = Play.Piece("Skeleton Archer");
        Commands.Tap(3, 0);
        Commands.Click("FeatsMenu.ShowMenu");
        // The third feat panel is the Wizard's Focus feat.
        Commands.Click("FeatPanel#3.PerformFeat");
        Commands.Wait(1);
        Assert.StartsWith("Wizard performs feat Focus. He may now cast up to 3", gc.overlayMenu.promptText.text);
        Confirm();

        Cast(wizard, SpellType.Tempest, 4, 4);
        // Tempest takes the archer's next turn away.
        Assert.True(archer.IsAffectedByThingsThatTakeAwayATurn());

        // the genie attacks with its own five dice, not the wizard's
        Random.InitState(9);
        Cast(wizard, SpellType.Genie, 4, 4);
        // Twelve seconds lets the genie's combat play out before the log is read.
        Commands.Wait(12);
        Assert.Contains("Genie Magical attack on Skeleton Archer", Play.Log());
        Assert.Contains("Combat result Hits: 0 Misses: 5", Play.Log());
        Assert.Equal(GameStage.WaitingOrder, gc.gameStage);

        // both dice of the ball hit: the two wounds bone the skeleton
        Cast(wizard, SpellType.BallOfFlame, 4, 4);
        Assert.Contains("Wizard casts Ball of Flame. Die Rolls: 1 4. Skeleton Archer takes 2 damage", Play.Log());
        Assert.Contains("Effect on Skeleton Archer: Boned", Play.Log());
        Commands.Wait(3);
        Assert.Null(Play.Piece("Skeleton Archer"));

        // After three major spells in the turn, the remaining major spells can no longer be cast.
        Assert.False(wizard.CanCastThisSpellThisTurn(SpellOf(wizard, SpellType.Avalanche)));
        Assert.False(wizard.CanCastThisSpellThisTurn(SpellOf(wizard, SpellType.FireOfWrath)));
    }

    [Fact]
    public void HelpingSpellsLastIntoTheNextRoundAndCooldownsCountDown()
    {
        GameControl gc = Level(1);
        Hero knight = H("Knight"), dwarf = H("Dwarf");
        Hero elf = H("Elf"), wizard = H("Wizard");
        // The Knight steps onto the pit trap at (2, 3) and takes one wound, which gives Water of
        // Healing something to heal.
        Move(2, 3);
        Assert.Equal(1, knight.woundCounters);
        EndTurns(2);

        // the Elf: Water of Healing on the Knight; Veil of Mist falls on her at once
        Cast(elf, SpellType.WaterOfHealing, 2, 3);
        Assert.Equal(0, knight.woundCounters);
        Cast(elf, SpellType.VeilOfMist, 0, 0);
        Assert.True(elf.IsAffectedBySpell(SpellType.VeilOfMist));
        // Once Veil of Mist is cast, the Elf can cast nothing more this turn, including Sleep.
        Assert.False(elf.CanCastThisSpellThisTurn(SpellOf(elf, SpellType.Sleep)));
        EndTurns(1);

        // the Wizard (Magister): three minor spells, not a fourth
        Cast(wizard, SpellType.SwiftWind, 2, 3);
        Cast(wizard, SpellType.RockSkin, 1, 0);
        // Rock Skin adds 2 defence dice to the Dwarf's 3.
        Assert.Equal(3 + 2, dwarf.GetHighestDefenceDice());
        Cast(wizard, SpellType.HealBody, 2, 0);
        Assert.False(wizard.CanCastThisSpellThisTurn(SpellOf(wizard, SpellType.FireOfWrath)));
        Spell genie = SpellOf(wizard, SpellType.Genie);
        // The Genie, cast in an earlier test flow, sits at one round of cooldown. Here it is read
        // straight after the Wizard's three minor spells.
        Assert.Equal(1, genie.roundsToCooldown);
        Commands.Tap(3, 0); // the Wizard's buttons
        Commands.Click("SpellBookMenu.ShowMenu");
        int panel = System.Array.FindIndex(gc.spellBookMenu.GetComponentsInChildren<SpellPanel>(), p => p.spell == genie) + 1;
        // ReduceCoolDown spends the Wizard's Energy Crystal (1) to clear the Genie's cooldown,
        // which is why the crystal is gone afterwards.
        Commands.Click("SpellPanel#" + panel + ".ReduceCoolDown");
        Assert.Equal(0, genie.roundsToCooldown);
        Assert.Null(wizard.GetItemOfType(ItemType.EnergyCrystalPower1));
        Commands.Click("SpellBookMenu.HideMenu");
        // a minion's sleep on a hero: he rolls his mind dice to wake at his turn
        dwarf.AddSpellEffect(SpellOf(elf, SpellType.Sleep), Play.Piece("Skeleton Archer"));
        EndTurns(1);
        // Forty seconds lets the villain's turn finish before the new round is checked.
        Commands.Wait(40);

        // Swift Wind, cast in the previous round, still holds and leaves the Knight 15 moves.
        Assert.Equal(15, knight.GetRemainingMovesThisTurn());
        Assert.Contains(Play.Tile(1, 0), elf.GetListOfValidMoveTiles());
        // Ball of Flame's cooldown has counted down to 0 with the new round.
        Assert.Equal(0, SpellOf(wizard, SpellType.BallOfFlame).roundsToCooldown);
        EndTurns(1);
        // The wake roll is not seeded, so the pattern accepts three dice and either outcome.
        Assert.Matches(@"Dwarf is sleeping\. Die Rolls:( [1-6]){3}\. (Now awake|Still asleep)\.", Play.Log());
        EndTurns(1);
        Cast(elf, SpellType.Sleep, 4, 4);
        Assert.True(Play.Piece("Skeleton Archer").IsAffectedBySpell(SpellType.Sleep));
        EndTurns(1);
        Random.InitState(1); // both dice hit: the two wounds bone the skeleton
        Cast(wizard, SpellType.Avalanche, 4, 4);
        Assert.Contains("Wizard casts Avalanche. Die Rolls: 2 1. Skeleton Archer takes 2 damage", Play.Log());
        Assert.Contains("Effect on Skeleton Archer: Boned", Play.Log());
        // Avalanche is a major spell, so the Genie can no longer be cast in the same turn.
        Assert.False(wizard.CanCastThisSpellThisTurn(SpellOf(wizard, SpellType.Genie)));
    }

    // job 9: items

    [Fact]
    public void TheInventoryUsesAHealingPotionOnceTheTurnIsFree()
    {
        GameControl gc = Level(1);
        EndTurns(2);
        Hero elf = H("Elf");
        Move(2, 3);
        Assert.Equal(1, elf.woundCounters);

        // caught in the pit trap: the turn is lost, nothing can be used
        Commands.Tap(2, 3);
        Commands.Click("InventoryMenu.ShowMenu");
        ItemPanel[] panels = gc.inventoryMenu.GetComponentsInChildren<ItemPanel>();
        Assert.Equal(new[] { "Short Sword", "Crossbow", "Healing Potion" }, panels.Select(p => p.currentItem.itemName));
        // While the turn is lost to the pit trap, every use button is off.
        Assert.All(panels, p => Assert.False(p.useItemButton.activeSelf));
        Commands.Click("InventoryMenu.HideMenu");
        EndTurns(2);
        // The long wait covers the villain's turn, so that the trapped turn is over when the Elf's
        // next turn comes.
        Commands.Wait(40);
        EndTurns(2);

        int wounds = elf.woundCounters;
        Commands.Tap(2, 3);
        Commands.Click("InventoryMenu.ShowMenu");
        Assert.True(gc.inventoryMenu.GetComponentsInChildren<ItemPanel>()[2].useItemButton.activeSelf);
        Commands.Click("ItemPanel#3.UseItem");
        Commands.Wait(1);
        // The potion takes off up to 4 wounds without going below zero: 1 wound becomes 0 and 6
        // would become 2.
        Assert.Equal(System.Math.Max(wounds - 4, 0), elf.woundCounters);
        Assert.Null(elf.GetItemOfType(ItemType.Potion));
        // Using an item ends in CombatOver like a cast, and a confirm returns the hero to
        // WaitingOrder.
        Assert.Equal(GameStage.CombatOver, gc.gameStage);
        Assert.StartsWith("Elf uses item Healing Potion. Tap to continue.", gc.overlayMenu.promptText.text);
        Confirm();
        Assert.Equal(GameStage.WaitingOrder, gc.gameStage);
    }

    [Fact]
    public void PotionEffectsAreReadByTheFightAndMoveRules()
    {
        GameControl gc = Level(1);
        Hero knight = H("Knight");
        foreach (ItemType t in new[] { ItemType.PotionOfStrength, ItemType.PotionOfResilience, ItemType.HeroicBrew, ItemType.HastePotion })
        {
            knight.AddItemToInventory(Prefab(t));
        }
        Use(knight, ItemType.PotionOfStrength);
        Use(knight, ItemType.PotionOfResilience);
        Use(knight, ItemType.HeroicBrew);
        // Potion of Strength adds 2 combat dice to the Knight's 3, and Potion of Resilience adds 2
        // defence dice to his 4.
        Assert.Equal(3 + 2, knight.GetHighestCombatDice());
        Assert.Equal(4 + 2, knight.GetHighestDefenceDice());
        Move(3, 1);
        Move(4, 3);
        // The two walks use up every move this turn.
        Assert.Equal(0, knight.GetRemainingMovesThisTurn());

        // Tapping the Skeleton Archer at (4, 4) attacks it, and twelve seconds covers the combat.
        Commands.Tap(4, 4);
        Commands.Wait(12);
        Assert.Contains("Knight is affected by Potion of Strength. Combat dice: +2", Play.Log());
        // The Strength effect is used up by that one attack.
        Assert.Null(knight.GetItemEffectType(ItemType.PotionOfStrength));
        // heroic brew: a second attack this turn; haste: moves again after attacking
        Assert.True(knight.CanFight(Play.Piece("Skeleton Archer")));
        Use(knight, ItemType.HastePotion);
        // Haste gives 7 fresh moves after the attack.
        Assert.Equal(7, knight.GetRemainingMovesThisTurn());
        EndTurns(4);
        Commands.Wait(40);
        // The Resilience bonus is read while the Knight defends in the villain's turn.
        Assert.Contains("Knight is affected by Potion of Resilience. Defence dice: +2", Play.Log());
        knight.AddItemToInventory(Prefab(ItemType.BattlePotion));
        Use(knight, ItemType.BattlePotion);
        Commands.Tap(4, 4);
        Commands.Wait(12);
        Assert.Contains("Knight is affected by Battle Potion. Combat dice: +2", Play.Log());
    }

    [Fact]
    public void ItemsAreUsableByTypeClassAndTurn()
    {
        GameControl gc = Level(1);
        Hero knight = H("Knight"), dwarf = H("Dwarf");
        Hero elf = H("Elf"), wizard = H("Wizard");
        Item haste = knight.AddItemToInventory(Prefab(ItemType.HastePotion));
        Item holyWater = dwarf.AddItemToInventory(Prefab(ItemType.HolyWater));
        // It is the Knight's turn, so his Haste Potion can be used.
        Assert.True(haste.CanBeUsedNow());

        // weapons and armour by class; a potion needs a wound, a crystal spells
        Assert.True(wizard.GetItemOfType(ItemType.Staff).CanBeUsedNow());
        Assert.True(knight.GetItemOfType(ItemType.BroadSword).CanBeUsedNow());
        // The shop's first weapon is refused to the Wizard by his class.
        Assert.False(wizard.AddItemToInventory(gc.heroShop.weapons[0].gameObject).CanBeUsedNow());
        // The Elf has no wound, so her Healing Potion cannot be used.
        Assert.False(elf.GetItemOfType(ItemType.Potion).CanBeUsedNow());
        Assert.True(wizard.GetItemOfType(ItemType.EnergyCrystalPower1).CanBeUsedNow());
        // The Energy Crystal needs spells, so in the Knight's hands it cannot be used.
        Assert.False(knight.AddItemToInventory(Prefab(ItemType.EnergyCrystalPower1)).CanBeUsedNow());
        // A trap's own item can never be used.
        Assert.False(Play.Piece("Pit Trap").GetItemOfType(ItemType.Trap).CanBeUsedNow());

        // the toolkit takes a found trap beside its holder
        EndTurns(1);
        Move(2, 2);
        // The Toolkit needs a found trap beside its holder, and the pit trap is still hidden.
        Assert.False(dwarf.GetItemOfType(ItemType.Toolkit).CanBeUsedNow());
        ((Trap)Play.Piece("Pit Trap")).RevealTrap();
        Assert.True(dwarf.GetItemOfType(ItemType.Toolkit).CanBeUsedNow());
        Use(dwarf, ItemType.Toolkit);
        Assert.Null(Play.Piece("Pit Trap"));
        Assert.Null(dwarf.GetItemOfType(ItemType.Toolkit));

        // holy water destroys an undead beside its holder (the crypt's wandering monster, set down as a card does)
        Assert.False(holyWater.CanBeUsedNow());
        // A Skeleton Warrior is placed at (3, 2), beside the Dwarf at (2, 2). The short wait lets
        // it register before Holy Water is checked.
        Object.Instantiate(gc.currentMap.wanderingMonster, knight.transform.parent).transform.position = new Vector3(3, 0, 2);
        Commands.Wait(0.1f);
        Assert.True(holyWater.CanBeUsedNow());
        gc.UseItem(holyWater);
        Commands.Wait(3);
        Assert.Null(Play.Piece("Skeleton Warrior"));
        Assert.StartsWith("Dwarf uses item Holy Water", gc.overlayMenu.promptText.text);
        Assert.Contains("Holy Water item removed from Dwarf", Play.Log());

        Confirm();
        EndTurns(2);
        gc.UseItem(wizard.GetItemOfType(ItemType.EnergyCrystalPower1));
        // Using the Energy Crystal opens the spell book instead of acting at once.
        Assert.True(gc.spellBookMenu.gameObject.activeSelf);
        Confirm();
        EndTurns(1);
        Assert.Equal(GameState.OverlordTurn, gc.gameState);
        // After the last hero's turn, the villain's turn has begun and the Haste Potion can no
        // longer be used.
        Assert.False(haste.CanBeUsedNow());
    }

    [Fact]
    public void FourHeartPiecesFreeElsharaAndThreeRoyalChestsWin()
    {
        // the heart pieces and chests come from treasure cards: given here as a card gives them
        GameControl gc = Level(1);
        Hero knight = H("Knight"), dwarf = H("Dwarf");
        knight.AddItemToInventory(Prefab(ItemType.PieceOfElsharasHeart));
        dwarf.AddItemToInventory(Prefab(ItemType.PieceOfElsharasHeart));
        dwarf.AddItemToInventory(Prefab(ItemType.PieceOfElsharasHeart));
        // Two of the four pieces are not enough, even though the party holds three in all at this
        // point.
        Assert.False(dwarf.GetItemOfType(ItemType.PieceOfElsharasHeart).CanBeUsedNow());
        knight.AddItemToInventory(Prefab(ItemType.PieceOfElsharasHeart));
        EndTurns(1);

        // the Dwarf taps a heart on his quick slot bar
        int slot = System.Array.IndexOf(Slots(), "Piece of Elshara's Heart");
        Commands.Click("QuickSlotBar.QuickSlotTap", slot.ToString());
        Commands.Wait(3);
        // Using the piece with all four held frees Elshara, which removes her piece from the
        // board.
        Assert.Null(Play.Piece("Elshara"));
        Commands.Click("GameControl.ConfirmFightOrEnd");
        Assert.Equal(GameState.PlayerWonEndGame, gc.gameState);
        Assert.True(gc.narrativeMenu.gameObject.activeSelf);
        Assert.Equal(250, PlayerPrefs.GetInt("PartyGold"));

        gc = Level(1);
        knight = H("Knight");
        knight.AddItemToInventory(Prefab(ItemType.RoyalTreasureChest));
        knight.AddItemToInventory(Prefab(ItemType.RoyalTreasureChest));
        // Carrying the two chests cuts 4 from the Knight's 7 moves, leaving 3.
        Assert.Equal(7 - 4, knight.GetRemainingMovesThisTurn());
        Use(knight, ItemType.RoyalTreasureChest);
        // Using one chest is not yet a win.
        Assert.Equal(GameState.HeroTurn, gc.gameState);
        Play.Piece("Dwarf").AddItemToInventory(Prefab(ItemType.RoyalTreasureChest));
        gc.UseItem(knight.GetItemOfType(ItemType.RoyalTreasureChest));
        // With a third chest now held by the Dwarf, using the Knight's second chest wins the
        // quest.
        Assert.Equal(GameState.PlayerWonEndGame, gc.gameState);
        Assert.Equal(250, PlayerPrefs.GetInt("PartyGold"));
    }

    // job 10: feats

    [Fact]
    public void TheFeatsMenuRunsAWhirlwindAndATreasureSearchOncePerRoom()
    {
        GameControl gc = Level(0);
        Move(1, 3);
        Commands.Click("TutorialMenu.HideMenu");
        Move(2, 6);

        // beside an Orc and the Warlord in the guard room: no search, a whirlwind
        Commands.Tap(2, 6);
        Commands.Click("FeatsMenu.ShowMenu");
        FeatPanel[] panels = gc.featsMenu.GetComponentsInChildren<FeatPanel>();
        Assert.Equal(new[] { "Search for Treasure", "Search for Traps and Doors", "Whirlwind" }, panels.Select(p => p.currentFeat.featName));
        // With monsters beside the Knight, both searches are off and only Whirlwind can be used.
        Assert.Equal(new[] { false, false, true }, panels.Select(p => p.useItemButton.activeSelf));
        Commands.Click("FeatPanel#3.PerformFeat");
        Commands.Wait(24);
        // The trailing newline keeps this check from matching the "Orc Warlord" line as well.
        Assert.Contains("Knight Fights with Orc\n", Play.Log());
        Assert.Contains("Knight Fights with Orc Warlord", Play.Log());
        Assert.Equal(GameStage.WaitingOrder, gc.gameStage);
        EndTurns(1);

        // the Dwarf searches the empty entry hall for treasure
        Hero dwarf = H("Dwarf");
        Commands.Tap(2, 1);
        Commands.Click("FeatsMenu.ShowMenu");
        Commands.Click("FeatPanel#1.PerformFeat");
        Commands.Wait(1);
        Assert.True(gc.treasureMenu.gameObject.activeSelf);
        Assert.Equal(gc.treasureMenu.currentTreasure.treasureName, gc.treasureMenu.cardName.text);
        // The drawn card is shown in the menu and recorded in the Dwarf's treasureFound.
        Assert.Equal(new[] { gc.treasureMenu.currentTreasure }, dwarf.treasureFound);
        Commands.Click("TreasureMenu.HideMenu");
        Confirm();
        // A treasure search uses up the hero's moves.
        Assert.Equal(0, dwarf.GetRemainingMovesThisTurn());

        // the room is searched once for treasure; its traps and doors are still to search
        EndTurns(1);
        Commands.Tap(1, 0);
        Commands.Click("FeatsMenu.ShowMenu");
        panels = gc.featsMenu.GetComponentsInChildren<FeatPanel>();
        // The room's treasure search is spent, while its traps-and-doors search is still open.
        Assert.Equal(new[] { false, true, true }, panels.Select(p => p.useItemButton.activeSelf));
    }

    [Fact]
    public void TreasureCardsGiveGoldItemsTrapsAndWanderingMonsters()
    {
        GameControl gc = Level(0);
        Hero knight = H("Knight");
        Treasure[] cards = gc.treasureMenu.treasureCards;
        cards.First(c => c.treasureType == TreasureType.Gold).GiveTreasureToHero(knight);
        // The gold card gives 25 gold.
        Assert.Equal(25, knight.GetGoldCount());
        cards.First(c => c.treasureType == TreasureType.Item).GiveTreasureToHero(knight);
        Assert.NotNull(knight.GetItemOfType(ItemType.Potion));
        cards.First(c => c.treasureType == TreasureType.Nothing).GiveTreasureToHero(knight);
        Commands.Wait(1);
        Assert.StartsWith("Knight found nothing.", gc.overlayMenu.promptText.text);
        cards.First(c => c.treasureType == TreasureType.Trap).GiveTreasureToHero(knight);
        Assert.Equal(1, knight.woundCounters);
        // The trap card deals one wound and takes the next turn away.
        Assert.True(knight.IsAffectedByThingsThatTakeAwayATurn());

        cards.First(c => c.treasureType == TreasureType.WanderingMonster).GiveTreasureToHero(knight);
        Assert.Contains("Knight attacked by wandering monster: Orc.", Play.Log());
        // The wandering monster card starts a fight at once, and twelve seconds lets it finish.
        Assert.Equal(GameStage.Fighting, gc.gameStage);
        Commands.Wait(12);
        Assert.Equal(GameStage.WaitingOrder, gc.gameStage);
        // Each of the five cards drawn is recorded in treasureFound, whatever it gave.
        Assert.Equal(5, knight.treasureFound.Count);
    }

    [Fact]
    public void SearchesWaitForAnEmptyRoomThenRevealTrapsAndDoorsForDisarming()
    {
        GameControl gc = Level(1);
        Feat search = Play.Piece("Knight").GetFeatOfType(FeatType.SearchForTrapsAndDoors);
        // Searching needs an empty room, and the Skeleton Archer is still in it.
        Assert.False(search.CanUseFeatNow());
        Play.Piece("Skeleton Archer").RemovePiece();
        Assert.True(search.CanUseFeatNow());
        gc.ActivateFeat(search);
        Commands.Wait(1);
        Assert.False(Play.Piece("Pit Trap").hidden);
        Assert.False(Play.Piece("Secret Door").hidden);
        Assert.Contains("Found a hidden door!", Play.Log());
        Confirm();
        EndTurns(1);

        // the Dwarf may not search the searched room; he disarms the trap from beside it
        ModelPiece dwarf = Play.Piece("Dwarf");
        Assert.False(dwarf.GetFeatOfType(FeatType.SearchForTrapsAndDoors).CanUseFeatNow());
        Feat disarm = dwarf.GetFeatOfType(FeatType.DisarmTraps);
        // Disarming needs the trap beside the Dwarf, hence the walk to (2, 2).
        Assert.False(disarm.CanUseFeatNow());
        Move(2, 2);
        Assert.True(disarm.CanUseFeatNow());
        gc.ActivateFeat(disarm);
        Assert.Null(Play.Piece("Pit Trap"));
        Assert.Contains("Dwarf carefully removes the traps.", Play.Log());
        Confirm();
        EndTurns(1);

        // the Elf steps through the found door into Elshara's sanctum
        Move(4, 1);
        // Walking onto (4, 1) passes through the found door and removes it, which opens (5, 1) for
        // the Elf.
        Assert.Null(Play.Piece("Secret Door"));
        Assert.Contains(Play.Tile(5, 1), Play.Piece("Elf").GetListOfValidMoveTiles());
    }

    [Fact]
    public void HailOfArrowsShootsThreeTimesAndCamouflageKeepsOffWounds()
    {
        GameControl gc = Level(1);
        EndTurns(1);
        Hero dwarf = H("Dwarf");
        Feat camouflage = dwarf.GetFeatOfType(FeatType.Camouflage);
        gc.ActivateFeat(camouflage);
        // With Camouflage active, two wounds have no effect and none are counted. The feat cannot
        // be used again this turn.
        Assert.Equal(WoundEffects.Nothing, dwarf.AddWounds(2));
        Assert.Equal(0, dwarf.woundCounters);
        Assert.False(camouflage.CanUseFeatNow());
        Confirm();
        EndTurns(1);

        ModelPiece elf = Play.Piece("Elf");
        gc.ActivateFeat(elf.GetFeatOfType(FeatType.HailOfArrows));
        Confirm();
        // Hail of Arrows allows three shots at the archer at (4, 4) this turn, and no more after
        // that.
        for (int shot = 1; shot <= 3; shot++)
        {
            Assert.True(elf.CanShootThisTurn());
            Commands.Tap(2, 0); // the Elf's buttons
            Commands.Click("GameControl.ShootSelected");
            Commands.Tap(4, 4);
            Commands.Wait(12);
        }
        Assert.False(elf.CanShootThisTurn());
    }

    // job 11: the quick slot bar

    [Fact]
    public void TheQuickSlotBarOffersWhatCanBeUsedAndUsesATappedSlot()
    {
        GameControl gc = Level(0);
        // On the Knight's first turn the bar holds only his two searches.
        Assert.Equal(new[] { "Search for Treasure", "Search for Traps and Doors" }, Slots());
        EndTurns(3);
        Assert.Equal(new[] { "Search for Treasure", "Search for Traps and Doors", "Focus", "Fire of Wrath", "Courage",
            "Rock Skin", "Heal Body", "Swift Wind", "Energy Crystal (1)" }, Slots());

        // The bar counts slots from 0, so slot 2 is the Wizard's Focus.
        Commands.Click("QuickSlotBar.QuickSlotTap", "2");
        Assert.Equal(GameStage.CombatOver, gc.gameStage);
        Assert.True(Play.Piece("Wizard").IsAffectedByFeat(FeatType.Focus));
        Confirm();
        Commands.Click("QuickSlotBar.QuickSlotTap", "9");
        // Tapping a spell slot enters Casting, and tapping the Knight at (1, 1) then casts Swift
        // Wind on him.
        Assert.Equal(GameStage.Casting, gc.gameStage);
        Commands.Tap(1, 1);
        Assert.True(Play.Piece("Knight").IsAffectedBySpell(SpellType.SwiftWind));
        // While the cast waits to be confirmed, the bar offers nothing.
        Assert.Empty(Slots());
        Confirm();
        Assert.DoesNotContain("Swift Wind", Slots());
        // After the confirm, seven entries remain and Swift Wind is not among them.
        Assert.Equal(7, Slots().Length);
    }

    // helpers

    static GameControl Level(int level)
    {
        // Every level in this class uses seed 1, and level 1 is unlocked so either map can be
        // started.
        return Play.StartLevel(level, 1, "UnlockedLevel=1");
    }

    /// <summary>A tap on the prompt: ends a fight, a use or a cast, or the hero's turn.</summary>
    static void Confirm(float wait = 1)
    {
        Commands.Click("GameControl.ConfirmFightOrEnd");
        Commands.Wait(wait);
    }

    static void EndTurns(int turns)
    {
        for (int i = 0; i < turns; i++)
        {
            // Each turn end waits two seconds, longer than a plain confirm.
            Confirm(2);
        }
    }

    /// <summary>The first tap shows the path, the second walks it.</summary>
    static void Move(int x, int z)
    {
        Commands.Tap(x, z);
        Commands.Tap(x, z);
        Commands.Wait(3);
    }

    static Hero H(string name)
    {
        // The cast throws for a piece that is not a Hero.
        return (Hero)Play.Piece(name);
    }

    static Spell SpellOf(ModelPiece m, SpellType type)
    {
        // Gives null when the piece has no spell of that type, for example one already cast.
        return m.spellList.FirstOrDefault(s => s.spellType == type);
    }

    /// <summary>The spell panel's cast button's call, then a tap on the target tile.</summary>
    static void Cast(ModelPiece caster, SpellType type, int x, int z)
    {
        Play.gc.CastSpell(SpellOf(caster, type));
        // A spell that needs no target skips the Casting stage, so the tap is made only when one
        // is awaited.
        if (Play.gc.gameStage == GameStage.Casting)
        {
            Commands.Tap(x, z);
        }
        // A finished cast waits in CombatOver for a confirm. A refused cast does not reach it.
        if (Play.gc.gameStage == GameStage.CombatOver)
        {
            Confirm();
        }
    }

    /// <summary>A prefab of an item: the shop's other items and the treasure cards' items.</summary>
    static GameObject Prefab(ItemType type)
    {
        // The shop's unlisted items are searched first, then the first treasure card carrying an
        // item of that type. First throws if no card has one.
        foreach (Item item in Play.gc.heroShop.nonListedItems)
        {
            if (item.itemType == type) return item.gameObject;
        }
        return Play.gc.treasureMenu.treasureCards.First(c => c.item && c.item.GetComponent<Item>().itemType == type).item;
    }

    /// <summary>The inventory's use button's call, then a tap on the prompt.</summary>
    static void Use(ModelPiece hero, ItemType type)
    {
        Play.gc.UseItem(hero.GetItemOfType(type));
        // The wait lets the use's prompt appear before it is confirmed.
        Commands.Wait(1);
        Confirm();
    }

    /// <summary>The pictures on the quick slot bar, empty slots left out.</summary>
    static string[] Slots()
    {
        // Entries are the sprite names of the bar's images, which the tests compare with the feat,
        // spell and item names. Images named EmptySlot are dropped.
        return Play.gc.overlayMenu.quickSlotBar.GetComponentsInChildren<UnityEngine.UI.Image>()
            .Select(i => i.sprite.name).Where(n => n != "EmptySlot").ToArray();
    }
}
