/*
 * Exercises the round cycle: heroes ending turns in order, timed effects ageing at a new round,
 * the villain's card-driven turn, threat ranking, minion attack and support orders, and
 * end-of-round healing and cave-ins. The tests drive the game with Commands clicks, taps and
 * waits. They read its output with Commands.TakeOutput, which Seen splits into lines and Logs
 * filters to the "log: " entries. Deck and Card swap the villain's deck for hand-built cards, so
 * the orders it gives are known in advance, and Put and OpenRoom set pieces on tiles directly.
 * Because Seen returns everything since the previous take, a test drains the output before the
 * step whose lines it checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Jobs 12 and 13: the heroes' turns, the villain's turn and the end of the round.</summary>
public class TurnTests
{
    [Fact]
    public void EndingTurnsGoesThroughTheLivingHeroesThenTheVillainThenANewRound()
    {
        GameControl gc = Play.StartLevel(0);
        ModelPiece knight = Play.Piece("Knight"), elf = Play.Piece("Elf");
        // Wounds equal to hit points take the Elf out, so the expected order below skips it:
        // Knight, Dwarf, Wizard.
        elf.woundCounters = elf.hitPoints;
        // Two taps on tile 0,1 move the Knight one square, which the next assertion confirms as
        // movement - 1 moves left.
        Commands.Tap(0, 1);
        Commands.Tap(0, 1);
        Commands.Wait(2);
        Assert.Equal(knight.movement - 1, knight.GetRemainingMovesThisTurn());
        // Discards the output so far, so Seen below holds only the turn changes.
        Commands.TakeOutput();

        Commands.Click("GameControl.ConfirmFightOrEnd");
        Commands.Click("GameControl.ConfirmFightOrEnd"); // too soon: the Dwarf's turn goes on
        Assert.Equal("Dwarf", gc.selectedModelPiece.modelName);
        EndHeroTurns(gc);
        Assert.Equal(GameState.OverlordTurn, gc.gameState);
        WaitFor(() => gc.gameState == GameState.RoundOver, 2);
        Commands.Click("GameControl.ConfirmFightOrEnd"); // ignored while the round ends
        WaitFor(() => gc.gameState == GameState.HeroTurn, 2);
        Commands.Wait(0.7f);

        List<string> seen = Seen();
        Assert.Equal(new[] { "Dwarf's Turn", "Wizard's Turn", "All Heroes Have Taken Their Turn",
            "Dungeon Master's Turn", "Round Over", "Knight's Turn" }, Logs(seen));
        // Replacing " a square to Move" with '|' and keeping the part before it shortens "Dwarf's
        // Turn - Tap a square to Move..." to "Dwarf's Turn - Tap". Prompts without that phrase
        // stay whole.
        Assert.Equal(new[] { "Dwarf's Turn - Tap", "Wizard's Turn - Tap", "Dungeon Master's Turn",
            "Round Over - Your next Turn begins!", "Knight's Turn - Tap" },
            seen.Where(l => l.StartsWith("prompt: ")).Select(l => l.Substring(8).Replace(" a square to Move", "|").Split('|')[0]));
        // The new round gives the Knight his full movement back.
        Assert.Equal(knight.movement, knight.GetRemainingMovesThisTurn());
    }

    [Fact]
    public void ANewRoundAgesTimedEffectsAndASleepingHeroRollsToWake()
    {
        GameControl gc = Play.StartLevel(0);
        ModelPiece dwarf = Play.Piece("Dwarf"), wizard = Play.Piece("Wizard");
        dwarf.AddSpellEffect(SpellOf(gc, SpellType.Sleep), wizard);      // 3 rounds
        wizard.AddSpellEffect(SpellOf(gc, SpellType.Courage), wizard);   // 2 rounds
        dwarf.AddFeatEffect(dwarf.GetFeatOfType(FeatType.Camouflage));  // 1 round
        dwarf.AddSpellEffect(SpellOf(gc, SpellType.RockSkin), wizard).roundsInEffect = 0; // permanent
        wizard.AddFeatEffect(wizard.GetFeatOfType(FeatType.Focus));
        wizard.featsInEffect.Last().turnsInEffect = 0;                  // permanent
        Spell flame = wizard.spellList.Find(s => s.spellType == SpellType.BallOfFlame);
        int cooldown = flame.roundsToCooldown;

        // Ending the Knight's turn starts the sleeping Dwarf's turn, which logs a line such as
        // "Dwarf is sleeping. Die Rolls: 3 5 1. Still asleep.". Group 1 captures the rolls and
        // group 2 the outcome.
        Commands.Click("GameControl.ConfirmFightOrEnd");
        Match m = Regex.Match(Commands.TakeOutput(), @"Dwarf is sleeping\. Die Rolls:((?: \d)+)\. (Now awake|Still asleep)\.");
        Assert.True(m.Success);
        string[] rolls = m.Groups[1].Value.Trim().Split(' ');
        // One die is rolled per mind point.
        Assert.Equal(dwarf.mindPoints, rolls.Length);
        // The Dwarf wakes exactly when a 6 is among the rolls, and only then is Sleep gone from
        // him.
        Assert.Equal(rolls.Contains("6"), m.Groups[2].Value == "Now awake");
        Assert.Equal(rolls.Contains("6"), !dwarf.IsAffectedBySpell(SpellType.Sleep));

        // After one round, two-round Courage remains, one-round Camouflage is gone and the spell
        // cooldown has dropped by one. After a second round Courage ends with a log line, while
        // the permanent RockSkin and Focus stay.
        NextRound(gc);
        Assert.True(wizard.IsAffectedBySpell(SpellType.Courage));
        Assert.False(dwarf.IsAffectedByFeat(FeatType.Camouflage));
        Assert.Equal(cooldown - 1, flame.roundsToCooldown);
        NextRound(gc);
        Assert.False(wizard.IsAffectedBySpell(SpellType.Courage));
        Assert.Contains("Courage effect removed from Wizard", Logs(Seen()));
        Assert.True(dwarf.IsAffectedBySpell(SpellType.RockSkin));
        Assert.True(wizard.IsAffectedByFeat(FeatType.Focus));
    }

    [Fact]
    public void TheVillainDrawsACardCommandsAMinionAndTheNextRoundBegins()
    {
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        InvisibleOverlord io = gc.invisibleOverlord;
        EndHeroTurns(gc);
        // Allows up to 60 s for the whole villain turn and the end of the round.
        WaitFor(() => gc.gameState == GameState.HeroTurn, 60);

        // the empty deck was shuffled from every card, and the turn's two cards drawn from it
        List<UnityEngine.Object> drawn = io.iOCards.Where(c => !io.overlordCommandDeck.Contains(c)).ToList<UnityEngine.Object>();
        // Distinct keeps a card shuffled in twice from passing the count.
        Assert.Equal(io.iOCards.Length - 2, io.overlordCommandDeck.Distinct().Count());
        Assert.Contains(io.currentCard, drawn);
        List<string> logs = Logs(Seen());
        // Both lines must be in the log, or to - from is not a valid count and GetRange throws.
        // The range runs from the villain's turn up to, but not including, "Round Over".
        int from = logs.IndexOf("Dungeon Master's Turn"), to = logs.IndexOf("Round Over");
        Assert.Contains(logs.GetRange(from, to - from), l => l.StartsWith("Skeleton Archer "));
        // The last log line is the first turn of the next round.
        Assert.Equal("Knight's Turn", logs.Last());
    }

    [Fact]
    public void HeroesAreRankedAsThreatsByTheCardsThreatTypesAndTheirLevel()
    {
        GameControl gc = Play.StartLevel(0);
        Hero knight = (Hero)Play.Piece("Knight"), elf = (Hero)Play.Piece("Elf");
        // the Dwarf walks off alone, the Wizard is wounded, the Elf holds gold
        Commands.Click("GameControl.ConfirmFightOrEnd");
        WaitFor(() => !gc.disableInteractions, 2);
        Commands.Tap(2, 3);
        Commands.Tap(2, 3);
        Commands.Wait(2);
        Assert.Equal(new Vector3(2, 0, 3), Play.Piece("Dwarf").transform.position);
        Play.Piece("Wizard").AddWounds(1);
        elf.ChangeGoldCount(50);

        // Each Ranks call plays one villain turn with these threat types and compares the
        // villain's threat list against the expected order.
        Ranks(gc, "Wizard Knight Dwarf Elf", ThreatType.Wounded);
        Ranks(gc, "Elf Wizard Knight Dwarf", ThreatType.Caster);
        Ranks(gc, "Knight Dwarf Elf Wizard", ThreatType.Shooter);
        Ranks(gc, "Dwarf Knight Elf Wizard", ThreatType.Isolated);
        Ranks(gc, "Elf Knight Dwarf Wizard", ThreatType.Richest);
        knight.level = 5;
        // With two threat types and the Knight at level 5, the expected order matches none of the
        // single-threat orders above.
        Ranks(gc, "Wizard Knight Elf Dwarf", ThreatType.Wounded, ThreatType.Caster);
    }

    [Fact]
    public void MinionsFightTheHeroInFrontTurnToOneBesideAndChargeTurningUntilTheyFaceHim()
    {
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        Hero knight = (Hero)Play.Piece("Knight");
        OpenRoom("Hall Door");
        ModelPiece zombie = Play.Piece("Zombie"), warrior = Play.Piece("Skeleton Warrior"), archer = Play.Piece("Skeleton Archer");
        Put(knight, 1, 6);                // in front of the Zombie, which faces south from 1,7
        Put(warrior, 2, 6);               // beside the Knight, facing south
        knight.ChangeGoldCount(50);
        // The 50 gold makes the Knight the richest hero, so both Attack cards aim at him.
        Deck(gc, Card(OrderType.Attack, ThreatType.Richest), Card(OrderType.Attack, ThreatType.Richest));
        gc.PlayerEndTurn();
        WaitFor(() => gc.gameState == GameState.RoundOver, 60);

        List<string> logs = Logs(Seen());
        // The filter keeps only fight, facing and move lines, in order. The Zombie already faces
        // the Knight, the Warrior turns west to him and fights, and the Archer moves 6 squares,
        // then turns east and fights.
        Assert.Equal(new[] { "Zombie Fights with Knight", "Skeleton Warrior changed facing to West",
            "Skeleton Warrior Fights with Knight", "Skeleton Archer moves 6 squares.", "Skeleton Archer changed facing to East",
            "Skeleton Archer Fights with Knight" },
            logs.Where(l => l.Contains(" Fights with ") || l.Contains("changed facing to ") || l.Contains(" moves ")));
        // 180 is south, so the Zombie never turned.
        Assert.Equal(180, zombie.facingDirection);
        foreach (ModelPiece m in new[] { zombie, warrior, archer })
        {
            // After its orders each minion's front tile is the Knight's tile.
            Assert.Same(knight.currentTiles[0], m.GetTileInFront());
        }
    }

    [Fact]
    public void AMinionTurningToAHeroAcrossAnOpenedDoorKeepsItsFacingUnder360()
    {
        GameControl gc = Play.StartLevel(0);
        OpenRoom("Guard Room Door");
        ModelPiece knight = Play.Piece("Knight"), orc = Play.Piece("Orc");
        Play.Piece("Orc Warlord").spellList.Clear(); // his spell's prompt would wait for a tap
        Put(orc, 1, 4);                   // facing south, inside the door
        Put(knight, 0, 4);                // beside it: it turns west to him
        Deck(gc, Card(OrderType.Attack, ThreatType.Wounded), Card(OrderType.Attack, ThreatType.Wounded));
        gc.PlayerEndTurn();
        WaitFor(() => gc.gameState == GameState.RoundOver, 60);
        // 270 is the facing after turning west to the Knight.
        Assert.Equal(270, orc.facingDirection);
        WaitFor(() => gc.gameState == GameState.HeroTurn, 3);

        Put(knight, 1, 3);                // across the door: it turns on, past north, to the south
        Deck(gc, Card(OrderType.Attack, ThreatType.Wounded), Card(OrderType.Attack, ThreatType.Wounded));
        gc.PlayerEndTurn();
        WaitFor(() => gc.gameState == GameState.RoundOver, 60);
        // The facing must be exactly 180, so turning on past north wraps back under 360 rather
        // than counting up.
        Assert.Equal(180, orc.facingDirection);
        Assert.Contains("Orc changed facing to South", Logs(Seen()));
    }

    [Fact]
    public void SupportRaisesTheDeadFromAPileAwayFromTheHeroesAsTheMapsLimitsAllow()
    {
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        OpenRoom("Hall Door");
        Play.Piece("Skeleton Warrior").AddWounds(2); // leaves a second pile at 3,8
        Commands.Wait(0.1f);
        Put(Play.Piece("Knight"), 3, 5);             // next to the pile at 3,6
        // one Zombie and the Skeleton Archer are on the board: only the second Zombie is left
        List<UnityEngine.Object> limits = gc.currentMap.raiseDeadLimits;
        // The Mummy entry is kept aside so it can be added back for the second villain turn.
        UnityEngine.Object mummy = limits.Find(o => o.name == "Mummy");
        limits.RemoveAll(o => o.name != "Zombie" && o.name != "SkeletonArcher");
        Deck(gc, Card(OrderType.Support, ThreatType.Wounded), Card(OrderType.Support, ThreatType.Wounded));
        gc.PlayerEndTurn();
        WaitFor(() => gc.gameState == GameState.HeroTurn, 60);
        // The Zombie rises on the pile at 3,8, away from the Knight, not on the pile at 3,6 beside
        // him.
        Assert.Equal(new[] { "Raised a Zombie at 3,8" }, Logs(Seen()).Where(l => l.StartsWith("Raised")));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Zombie>().Length);

        // with a Mummy allowed, the pile next to the Knight is the only one left
        limits.Add(mummy);
        Deck(gc, Card(OrderType.Support, ThreatType.Wounded), Card(OrderType.Support, ThreatType.Wounded));
        gc.PlayerEndTurn();
        WaitFor(() => gc.gameState == GameState.HeroTurn, 60);
        // After the second turn the Mummy has used the last pile, so no bones tokens remain.
        Assert.Equal(new[] { "Raised a Mummy at 3,6" }, Logs(Seen()).Where(l => l.StartsWith("Raised")));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PileOfBonesToken>());
    }

    [Fact]
    public void SupportMovesTheMinionClosestToTheThreatFirst()
    {
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        OpenRoom("Hall Door");
        // With no raise limits, the order is checked from move lines alone.
        gc.currentMap.raiseDeadLimits.Clear();
        Put(Play.Piece("Knight"), 1, 5);
        Deck(gc, Card(OrderType.Support, ThreatType.Wounded), Card(OrderType.Support, ThreatType.Wounded));
        gc.PlayerEndTurn();
        WaitFor(() => gc.gameState == GameState.HeroTurn, 60);
        // the Zombie 2 squares away, the Skeleton Archer about 3.2, the Skeleton Warrior about 3.6
        Assert.Equal(new[] { "Zombie", "Skeleton Archer", "Skeleton Warrior" },
            Logs(Seen()).Where(l => l.Contains(" moves ")).Select(l => l.Substring(0, l.IndexOf(" moves "))));
    }

    [Fact]
    public void AtTheRoundsEndToughAndRegeneratingMonstersMayHealAndACaveInBuriesItsArea()
    {
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        OpenRoom("Hall Door");
        ((AutoOpeningDoor)Play.Piece("Shrine Door")).OpenAndRevealRoom();
        Commands.Wait(0.1f);
        ModelPiece ogre = Play.Piece("Ogre"), troll = Play.Piece("Zombie Troll");
        // One wound each means a successful heal brings the counter to 0.
        ogre.woundCounters = 1;
        troll.woundCounters = 1;
        Commands.TakeOutput();
        // Calls the villain's turn end directly, then waits one frame before reading the healing
        // rolls.
        gc.EndOverlordTurn();
        Commands.Wait(Frames.FrameTime);
        string seen = Commands.TakeOutput();
        // The Ogre heals on a 6 and the Zombie Troll on 5 or more, so "Roll 5 heal one wound"
        // passes for the Troll but would fail for the Ogre.
        foreach ((ModelPiece m, string ability, int least) in new[] { (ogre, "Tough", 6), (troll, "Regenerate", 5) })
        {
            Match roll = Regex.Match(seen, m.modelName + " has ability " + ability + @": Roll (\d) (heal one wound|no effect)\.");
            Assert.True(roll.Success, m.modelName);
            bool heals = int.Parse(roll.Groups[1].Value) >= least;
            Assert.Equal(heals, roll.Groups[2].Value == "heal one wound");
            Assert.Equal(heals ? 0 : 1, m.woundCounters);
        }
        // Exactly two ability lines means no other monster rolled.
        Assert.Equal(2, Regex.Matches(seen, "has ability").Count);
        WaitFor(() => gc.gameState == GameState.HeroTurn, 2);

        // a hero stands in the gallery when its roof falls
        ((AutoOpeningDoor)Play.Piece("Gallery Door")).OpenAndRevealRoom();
        Commands.Wait(0.1f);
        ModelPiece dwarf = Play.Piece("Dwarf");
        Put(dwarf, 6, 7);
        Commands.TakeOutput();
        UnityEngine.Random.InitState(1); // the rolls differ: the roof holds
        gc.EndOverlordTurn();
        WaitFor(() => gc.gameState == GameState.HeroTurn, 3);
        List<string> logs = Logs(Seen());
        // Seed 1 gives unequal rolls, so there is no avalanche and the Cracked Ceiling stays.
        Assert.Contains("Cave In Check. Player Roll: 1 DM Roll: 3", logs);
        Assert.DoesNotContain("Avalanche!", logs);
        Assert.NotNull(Play.Piece("Cracked Ceiling"));
        UnityEngine.Random.InitState(5); // the rolls match
        gc.EndOverlordTurn();
        Commands.Wait(Frames.FrameTime);
        Commands.Wait(2);
        logs = Logs(Seen());
        Assert.Contains("Cave In Check. Player Roll: 2 DM Roll: 2", logs);
        Assert.Contains("Avalanche!", logs);
        // With the Dwarf under the fallen roof, the game goes to the lost state.
        Assert.Equal(GameState.PlayerLostEndGame, gc.gameState);
        Room gallery = dwarf.currentTiles[0].GetRoom();
        // Every tile of the gallery must hold a piece whose name starts with "Rubble".
        Assert.All(gallery.tilesInRoom, t => Assert.Contains(t.occupyingModelPieces, p => p.name.StartsWith("Rubble")));
        Assert.Null(Play.Piece("Cracked Ceiling"));
        Assert.Equal("Dwarf crippled by avalanche. Tap to dismiss.", gc.overlayMenu.promptText.text);
        // Dismissing the crippled prompt opens the lose menu.
        Commands.Click("GameControl.ConfirmFightOrEnd");
        Assert.True(gc.endGameLoseMenu.gameObject.activeInHierarchy);
    }

    // ---------------------------------------------------------------- helpers

    /// <summary>The game-log lines ("log: ...") and prompts ("prompt: ...") since the last call.</summary>
    static List<string> Seen()
    {
        // A trailing newline leaves an empty last entry, which neither the "log: " nor the
        // "prompt: " filter keeps.
        return Commands.TakeOutput().Split('\n').ToList();
    }

    static List<string> Logs(List<string> seen)
    {
        // Drops the five-character "log: " prefix.
        return seen.Where(l => l.StartsWith("log: ")).Select(l => l.Substring(5)).ToList();
    }

    static void NextRound(GameControl gc)
    {
        // Waits up to 3 s for the villain's turn and the end of the round to reach the next hero
        // turn.
        EndHeroTurns(gc);
        WaitFor(() => gc.gameState == GameState.HeroTurn, 3);
    }

    static Spell SpellOf(GameControl gc, SpellType type)
    {
        // Find returns null if the hero shop has no spell of that type.
        return gc.heroShop.allHeroSpells.Find(s => s.spellType == type);
    }

    static IOCard Card(OrderType order, params ThreatType[] threats)
    {
        // Each call makes a new card GameObject with a single command.
        IOCard card = new GameObject("Card").AddComponent<IOCard>();
        card.orderType = order;
        card.threats = threats;
        card.numberOfCommands = 1;
        return card;
    }

    /// <summary>The villain's next draws.</summary>
    static void Deck(GameControl gc, params IOCard[] cards)
    {
        // After Clear and AddRange the villain draws only these cards, in this order. Ranks passes
        // the same card twice.
        gc.invisibleOverlord.overlordCommandDeck.Clear();
        gc.invisibleOverlord.overlordCommandDeck.AddRange(cards);
    }

    /// <summary>The villain's turn with two cards of these threats; then the heroes are ranked.</summary>
    static void Ranks(GameControl gc, string ranking, params ThreatType[] threats)
    {
        IOCard card = Card(OrderType.Attack, threats);
        Deck(gc, card, card);
        gc.PlayerEndTurn();
        WaitFor(() => gc.gameState == GameState.HeroTurn, 3);
        // The villain's threat list is joined by model name with spaces, as in "Wizard Knight
        // Dwarf Elf".
        Assert.Equal(ranking, string.Join(" ", gc.invisibleOverlord.threats.Select(h => h.modelName)));
        Assert.Equal(OrderType.Attack, card.orderType); // no minion could attack: it supported, the card stays
    }

    /// <summary>Opens the door's room as a hero's step does; its minions have had a round.</summary>
    static void OpenRoom(string door)
    {
        ((AutoOpeningDoor)Play.Piece(door)).OpenAndRevealRoom();
        Commands.Wait(0.1f);
        // ResetTurn is called on every minion in the scene, not only those in the opened room.
        foreach (EnemyMinion m in UnityEngine.Object.FindObjectsOfType<EnemyMinion>())
        {
            m.ResetTurn();
        }
    }

    /// <summary>Sets a piece on tile (x, z) (its facing kept).</summary>
    static void Put(ModelPiece piece, int x, int z)
    {
        // Removes the piece from every old tile first, so a piece that covered several tiles ends
        // on one tile only.
        foreach (FloorTile t in piece.currentTiles)
        {
            t.occupyingModelPieces.Remove(piece);
        }
        FloorTile tile = Play.Tile(x, z);
        piece.currentTiles.Clear();
        piece.currentTiles.Add(tile);
        tile.occupyingModelPieces.Add(piece);
        // Only the position is set, so the piece's facing and height come from the tile and are
        // otherwise unchanged.
        piece.transform.position = tile.transform.position;
    }

    static void EndHeroTurns(GameControl gc)
    {
        // Clicks until the state leaves HeroTurn, waiting up to 2 s before each click for
        // interactions to be enabled, so no click comes too soon and gets ignored.
        while (gc.gameState == GameState.HeroTurn)
        {
            WaitFor(() => !gc.disableInteractions, 2);
            Commands.Click("GameControl.ConfirmFightOrEnd");
        }
    }

    static void WaitFor(Func<bool> done, float seconds)
    {
        // Polls every 0.05 s, about 40 waits for 2 s. The final assert checks done once more, so a
        // condition met on the last wait still passes.
        for (float t = 0; t < seconds && !done(); t += 0.05f)
        {
            Commands.Wait(0.05f);
        }
        Assert.True(done(), "still waiting after " + seconds + " s");
    }
}
