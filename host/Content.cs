// The host's prefabs: the game pieces and cards that Unity would load from prefabs, with blank placeholder art.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the game-piece and card prefabs that Unity would load with the scene, with blank
/// placeholder art: items, spells, feats, abilities, minions, tokens, treasure, villain command and
/// tutorial cards, the shop's four heroes with their default loadouts, and (through Maps) the two
/// maps. Every prefab is an active object under the inactive prefab container.
/// </summary>
public static class Content
{
    /// <summary>
    /// The parent of every prefab made through Go in this class. Build sets it before anything
    /// else; until then Go parents to null, which puts the object at the scene root.
    /// </summary>
    internal static Transform prefabs;
    /// <summary>
    /// Filled once by BuildItems and then read by the shop lists, treasure cards, traps, the
    /// archer's crossbow and the hero loadouts. Indexing a type that was never made throws
    /// KeyNotFoundException.
    /// </summary>
    internal static Dictionary<ItemType, Item> items;
    /// <summary>
    /// Keyed by spell type; MakeSpell registers each spell here, and the shop's spell list is
    /// copied from its values.
    /// </summary>
    internal static Dictionary<SpellType, Spell> spells;
    /// <summary>
    /// Read by HeroPiece through startingFeats, so every feat type a loadout names must be made in
    /// BuildFeats.
    /// </summary>
    internal static Dictionary<FeatType, Feat> feats;
    /// <summary>
    /// Read by Minion and by the wizard's setup, so BuildAbilities has to run before BuildMinions
    /// and BuildShopHeroes.
    /// </summary>
    internal static Dictionary<AbilityType, Ability> abilities;
    /// <summary>Minion prefabs by class name (the names raise-dead limits match).</summary>
    internal static Dictionary<string, EnemyMinion> minions;
    /// <summary>
    /// Built by BuildTokens; its collider places the wall on a tile edge rather than on a tile
    /// centre.
    /// </summary>
    internal static GameObject wallPrefab;
    /// <summary>
    /// A hidden trap, so copies made from it start with their trap model switched off.
    /// </summary>
    internal static GameObject trapPrefab;
    /// <summary>
    /// Holds the undead list that BuildMinions fills in, and archers and warriors point at it as
    /// the pile they leave.
    /// </summary>
    internal static GameObject bonesPrefab;
    internal static GameObject rubblePrefab;
    /// <summary>
    /// One effect object shared by every spell that MakeSpell creates.
    /// </summary>
    internal static GameObject spellEffectPrefab;
    /// <summary>
    /// The same array is handed to the tutorial menu.
    /// </summary>
    internal static TutorialCard[] tutorialCards;

    /// <summary>
    /// Builds every prefab in dependency order, so the order of the calls matters. The spell effect
    /// must exist before BuildSpells, because every spell shares it. BuildItems must run before
    /// BuildTokens, BuildMinions, BuildTreasure and BuildShopHeroes, which all index items.
    /// BuildAbilities must run before the minions and heroes that add abilities. BuildTokens must
    /// run before BuildMinions, which reads bonesPrefab. BuildFeats must run before
    /// BuildShopHeroes. Moving a call earlier than what it reads throws a KeyNotFoundException or
    /// hands out a null prefab.
    /// </summary>
    public static void Build(GameControl gc, Transform prefabContainer)
    {
        // Set first, because every Go call below parents to it.
        prefabs = prefabContainer;

        // Made before BuildSpells, since MakeSpell copies this reference into each spell's
        // effectPrefab.
        spellEffectPrefab = Go("SpellEffect", prefabs);
        spellEffectPrefab.AddComponent<ParticleSystem>();
        spellEffectPrefab.AddComponent<ParticleScale>();

        // Items come first because traps, minions, treasure cards and heroes all look them up by
        // type.
        BuildItems(gc);
        BuildSpells(gc);
        BuildFeats(gc);
        BuildAbilities();
        // Tokens come before minions: BuildMinions reads bonesPrefab and completes its undead
        // list.
        BuildTokens();
        BuildMinions();
        BuildTreasure(gc);
        BuildVillainCards(gc);
        BuildTutorialCards(gc);
        BuildShopHeroes(gc);

        // Called last, after every dictionary and prefab above has been set.
        gc.maps = Maps.Build(gc, prefabs);
    }

    // ---------------------------------------------------------------- items

    static void BuildItems(GameControl gc)
    {
        // A fresh dictionary on each call, so a second Build replaces the entries instead of
        // adding to them.
        items = new Dictionary<ItemType, Item>();
        // Short local names for the three restrictions used most below.
        const ItemRestriction anyButWizard = ItemRestriction.NotUsedByWizard;
        const ItemRestriction wizard = ItemRestriction.WizardOnly;
        const ItemRestriction single = ItemRestriction.Single;

        // Weapons: combatDice replaces the hero's own combat dice.
        MakeItem(ItemType.BroadSword, ItemSubType.Weapon, anyButWizard, "Broadsword", 250, 3, SpellRange.Adjacent,
            "Attack with 3 combat dice.");
        // The number after the gold cost goes into combatDice, so the Battle Axe attacks with 4
        // dice.
        MakeItem(ItemType.BattleAxe, ItemSubType.Weapon, anyButWizard, "Battle Axe", 400, 4, SpellRange.Adjacent,
            "Attack with 4 combat dice.");
        MakeItem(ItemType.ShortSword, ItemSubType.Weapon, anyButWizard, "Short Sword", 150, 2, SpellRange.Adjacent,
            "Attack with 2 combat dice. May attack diagonally.");
        // The thrown range is passed as targetType: Short for the spear and hand axe, Long for the
        // crossbow, Adjacent for the other weapons.
        MakeItem(ItemType.Spear, ItemSubType.Weapon, anyButWizard, "Spear", 150, 2, SpellRange.Short,
            "Attack with 2 combat dice. May attack diagonally. May be thrown at short range, and is lost when thrown.");
        MakeItem(ItemType.HandAxe, ItemSubType.Weapon, anyButWizard, "Hand Axe", 150, 2, SpellRange.Short,
            "Attack with 2 combat dice. May be thrown at short range, and is lost when thrown.");
        MakeItem(ItemType.Staff, ItemSubType.Weapon, wizard, "Staff", 100, 1, SpellRange.Adjacent,
            "Attack with 1 combat die. May attack diagonally. Wizard only.");
        MakeItem(ItemType.Crossbow, ItemSubType.Weapon, anyButWizard, "Crossbow", 350, 3, SpellRange.Long,
            "Shoot with 3 combat dice at long range. Cannot shoot an adjacent enemy.");
        // Its range is Caster, unlike the other weapons, and it carries 2 combat dice.
        MakeItem(ItemType.RunedStaffOfSilibar, ItemSubType.Weapon, wizard, "Runed Staff of Silibar", 500, 2, SpellRange.Caster,
            "Its holder may cast one more minor spell each turn. Wizard only.");

        // Armour: body armour replaces the 2 base defence dice; the rest add to them.
        MakeItem(ItemType.Shield, ItemSubType.Armour, anyButWizard, "Shield", 150, 1, SpellRange.Caster,
            "+1 defence die.");
        // For armour the dice count still goes into the combatDice field. Chain Mail's 3 is the
        // number of dice it defends with.
        MakeItem(ItemType.Helmet, ItemSubType.Armour, anyButWizard, "Helmet", 120, 1, SpellRange.Caster,
            "+1 defence die.");
        MakeItem(ItemType.ChainMail, ItemSubType.Armour, anyButWizard, "Chain Mail", 300, 3, SpellRange.Caster,
            "Defend with 3 dice.");
        MakeItem(ItemType.Platemail, ItemSubType.Armour, anyButWizard, "Platemail", 500, 4, SpellRange.Caster,
            "Defend with 4 dice. Movement -4.");
        MakeItem(ItemType.Bracers, ItemSubType.Armour, wizard, "Bracers", 200, 1, SpellRange.Caster,
            "+1 defence die. Wizard only.");
        MakeItem(ItemType.CloakOfProtection, ItemSubType.Armour, wizard, "Cloak of Protection", 250, 1, SpellRange.Caster,
            "+1 defence die. Wizard only.");
        // Zero dice: its effect lies in the description rather than in a dice count.
        MakeItem(ItemType.SpidersilkArmour, ItemSubType.Armour, anyButWizard, "Spidersilk Armour", 300, 0, SpellRange.Caster,
            "+1 armour for a hero who shoots.");

        // Everything else: used from the inventory or the quick slot bar.
        MakeItem(ItemType.Potion, ItemSubType.Other, single, "Healing Potion", 100, 0, SpellRange.Caster,
            "Heals up to 4 wounds.");
        // Consumables use the Single restriction and 0 dice, and their effect is given only in the
        // description.
        MakeItem(ItemType.BattlePotion, ItemSubType.Other, single, "Battle Potion", 100, 0, SpellRange.Caster,
            "+2 combat dice in the next fight.");
        MakeItem(ItemType.HastePotion, ItemSubType.Other, single, "Haste Potion", 150, 0, SpellRange.Caster,
            "Move again this turn.");
        MakeItem(ItemType.PotionOfResilience, ItemSubType.Other, single, "Potion of Resilience", 100, 0, SpellRange.Caster,
            "+2 defence dice in the next defence.");
        MakeItem(ItemType.PotionOfStrength, ItemSubType.Other, single, "Potion of Strength", 100, 0, SpellRange.Caster,
            "+2 combat dice in the next attack.");
        MakeItem(ItemType.HeroicBrew, ItemSubType.Other, single, "Heroic Brew", 150, 0, SpellRange.Caster,
            "Attack twice instead of once.");
        // Holy Water and the Toolkit act on a neighbour, so they take the Adjacent range where the
        // potions take Caster.
        MakeItem(ItemType.HolyWater, ItemSubType.Other, single, "Holy Water", 200, 0, SpellRange.Adjacent,
            "Destroys an adjacent skeleton, zombie or mummy.");
        MakeItem(ItemType.Toolkit, ItemSubType.Other, single, "Toolkit", 200, 0, SpellRange.Adjacent,
            "Removes an adjacent trap that has been found. On a roll of 1 the trap springs.");
        // The three crystals differ only in name and cost (100, 200, 300); their descriptions are
        // the same.
        MakeItem(ItemType.EnergyCrystalPower1, ItemSubType.Other, single, "Energy Crystal (1)", 100, 0, SpellRange.Caster,
            "Reduces a spell's cooldown by one round.");
        MakeItem(ItemType.EnergyCrystalPower2, ItemSubType.Other, single, "Energy Crystal (2)", 200, 0, SpellRange.Caster,
            "Reduces a spell's cooldown by one round.");
        MakeItem(ItemType.EnergyCrystalPower3, ItemSubType.Other, single, "Energy Crystal (3)", 300, 0, SpellRange.Caster,
            "Reduces a spell's cooldown by one round.");
        // Costs no gold; it enters play through the treasure deck, which lists it four times.
        MakeItem(ItemType.PieceOfElsharasHeart, ItemSubType.Other, single, "Piece of Elshara's Heart", 0, 0, SpellRange.Caster,
            "When the heroes hold all four pieces, use one to destroy Elshara.");
        // Carried, not consumed: used when the party holds three, it wins the quest.
        MakeItem(ItemType.RoyalTreasureChest, ItemSubType.Other, anyButWizard, "Royal Treasure Chest", 0, 0, SpellRange.Caster,
            "Heavy: movement -4. Use it when the party holds three to win the quest.");
        // The effect a trap puts on the hero it catches.
        MakeItem(ItemType.Trap, ItemSubType.Other, ItemRestriction.NotUseable, "Trap", 0, 0, SpellRange.Caster,
            "Caught in a trap: the rest of this turn is lost.");

        // These lists hold the same Item components that the dictionary holds, in the order
        // written here.
        HeroShop shop = gc.heroShop;
        shop.weapons = new List<Item>();
        foreach (ItemType t in new[] { ItemType.BroadSword, ItemType.BattleAxe, ItemType.ShortSword, ItemType.Spear,
            ItemType.HandAxe, ItemType.Staff, ItemType.Crossbow, ItemType.RunedStaffOfSilibar })
        {
            // Throws KeyNotFoundException if the type was not made above.
            shop.weapons.Add(items[t]);
        }
        shop.armor = new List<Item>();
        foreach (ItemType t in new[] { ItemType.Shield, ItemType.Helmet, ItemType.ChainMail, ItemType.Platemail,
            ItemType.Bracers, ItemType.CloakOfProtection, ItemType.SpidersilkArmour })
        {
            shop.armor.Add(items[t]);
        }
        // The other items a hero may carry from one adventure to the next (quest items and the trap
        // effect stay behind).
        shop.nonListedItems = new List<Item>();
        // Eleven of the Other items; items[t] needs each of them to have been made above.
        foreach (ItemType t in new[] { ItemType.Potion, ItemType.BattlePotion, ItemType.HastePotion,
            ItemType.PotionOfResilience, ItemType.PotionOfStrength, ItemType.HeroicBrew, ItemType.HolyWater,
            ItemType.Toolkit, ItemType.EnergyCrystalPower1, ItemType.EnergyCrystalPower2, ItemType.EnergyCrystalPower3 })
        {
            shop.nonListedItems.Add(items[t]);
        }
    }

    /// <summary>
    /// Makes one prefab object named after the item type, under prefabs. It gives the object an
    /// Item component with these values and a blank sprite, then registers the component by type.
    /// Calling it again with the same type replaces the dictionary entry but leaves the earlier
    /// object under prefabs.
    /// </summary>
    static void MakeItem(ItemType type, ItemSubType subType, ItemRestriction restriction, string name, int goldCost,
        int combatDice, SpellRange targetType, string description)
    {
        GameObject go = Go(type.ToString(), prefabs);
        Item item = go.AddComponent<Item>();
        item.itemType = type;
        item.itemSubType = subType;
        item.itemRestriction = restriction;
        item.itemName = name;
        item.goldCost = goldCost;
        item.combatDice = combatDice;
        item.targetType = targetType;
        item.description = description;
        // Each item gets a sprite of its own, named after the item's display name.
        item.sprite = Blank(name);
        items[type] = item;
    }

    // ---------------------------------------------------------------- spells

    static void BuildSpells(GameControl gc)
    {
        // As with items, a new dictionary on each call.
        spells = new Dictionary<SpellType, Spell>();
        // Major spells start with a cooldown of 2: ready from a hero's second turn, sooner with a
        // crystal, at once with Focus. A cast spell is used up for the adventure.
        MakeSpell(gc, SpellType.FireOfWrath, "Fire of Wrath", MagicSchool.Fire, false, SpellRange.Long, true, TargetType.Enemy, 0, 0,
            "One enemy in sight suffers a wound on a roll of 1 to 4.");
        // Ball of Flame is major, so MakeSpell gives it a cooldown of 2 and bars it in an enemy's
        // front arc.
        MakeSpell(gc, SpellType.BallOfFlame, "Ball of Flame", MagicSchool.Fire, true, SpellRange.Short, true, TargetType.Enemy, 0, 0,
            "Two dice at one enemy in sight at short range: any roll of 1 to 4 wounds it.");
        // The number before the last 0 is roundsInEffect: Courage lasts 2 rounds, and Rock Skin's
        // 10 covers "until wounded".
        MakeSpell(gc, SpellType.Courage, "Courage", MagicSchool.Fire, false, SpellRange.Short, true, TargetType.Square, 2, 0,
            "A hero in sight at short range has +2 combat dice in the next attack.");
        MakeSpell(gc, SpellType.WaterOfHealing, "Water of Healing", MagicSchool.Water, false, SpellRange.Short, false, TargetType.Square, 0, 0,
            "A hero at short range heals up to 4 wounds.");
        MakeSpell(gc, SpellType.VeilOfMist, "Veil of Mist", MagicSchool.Water, false, SpellRange.Caster, false, TargetType.Square, 2, 0,
            "The caster may move through other pieces on the next move.");
        MakeSpell(gc, SpellType.Sleep, "Sleep", MagicSchool.Water, true, SpellRange.Long, true, TargetType.Enemy, 3, 0,
            "An enemy in sight falls asleep and loses its turns until it is attacked.");
        MakeSpell(gc, SpellType.RockSkin, "Rock Skin", MagicSchool.Earth, false, SpellRange.Short, false, TargetType.Square, 10, 0,
            "A hero at short range has +2 defence dice until wounded.");
        MakeSpell(gc, SpellType.Avalanche, "Avalanche", MagicSchool.Earth, true, SpellRange.Long, true, TargetType.Enemy, 0, 0,
            "Rocks fall on an enemy in sight: two dice, a roll of 1 to 4 wounds it.");
        MakeSpell(gc, SpellType.HealBody, "Heal Body", MagicSchool.Earth, false, SpellRange.Adjacent, false, TargetType.Square, 0, 0,
            "An adjacent hero heals up to 4 wounds.");
        // Genie is the only spell here with attack dice: magicalAttackDice = 5.
        MakeSpell(gc, SpellType.Genie, "Genie", MagicSchool.Air, true, SpellRange.Long, true, TargetType.Enemy, 0, 5,
            "A genie attacks an enemy in sight with 5 combat dice.");
        MakeSpell(gc, SpellType.SwiftWind, "Swift Wind", MagicSchool.Air, false, SpellRange.Short, false, TargetType.Square, 2, 0,
            "A hero at short range moves 8 more squares next turn.");
        MakeSpell(gc, SpellType.Tempest, "Tempest", MagicSchool.Air, true, SpellRange.Long, true, TargetType.Enemy, 1, 0,
            "A storm blows an enemy in sight over: it misses its next turn.");

        // Copied from the dictionary's values, so the list's order is the order in which the
        // dictionary enumerates them.
        gc.heroShop.allHeroSpells = new List<Spell>(spells.Values);
    }

    /// <summary>
    /// Several fields are derived rather than passed in. Take Sleep, which is major with Long
    /// range: it gets cooldown 2, needs a target and cannot be cast in an enemy's front arc. Veil
    /// of Mist is minor with Caster range: it gets cooldown 0, needs no target and may be cast in
    /// the front arc.
    /// </summary>
    static void MakeSpell(GameControl gc, SpellType type, string name, MagicSchool school, bool major, SpellRange range,
        bool lineOfSight, TargetType targetType, int roundsInEffect, int magicalAttackDice, string description)
    {
        GameObject go = Go(type.ToString(), prefabs);
        Spell spell = go.AddComponent<Spell>();
        spell.spellName = name;
        spell.spellType = type;
        spell.spellRange = range;
        spell.magicSchool = school;
        spell.majorSpell = major;
        spell.spellDescription = description;
        spell.lineOfSightRequired = lineOfSight;
        // Only minor spells may be cast in front of an enemy.
        spell.canBeUsedInFrontArcOfEnemy = !major;
        // Major spells start at 2 and minor ones at 0.
        spell.roundsToCooldown = major ? 2 : 0;
        spell.roundsInEffect = roundsInEffect;
        spell.magicalAttackDice = magicalAttackDice;
        // Caster is the only range that needs no target.
        spell.requiresTarget = range != SpellRange.Caster;
        spell.targetType = targetType;
        spell.gc = gc;
        spell.sprite = Blank(name);
        // Every spell shares the one effect prefab built in Build.
        spell.effectPrefab = spellEffectPrefab;
        spells[type] = spell;
    }

    // ---------------------------------------------------------------- feats and abilities

    static void BuildFeats(GameControl gc)
    {
        // Feats are keyed by type; HeroPiece reads them for the starting loadouts.
        feats = new Dictionary<FeatType, Feat>();
        MakeFeat(gc, FeatType.SearchForTrapsAndDoors, "Search for Traps and Doors",
            "Reveals the hidden traps and doors of this room. Takes the rest of the turn. Not while enemies are in the room.");
        MakeFeat(gc, FeatType.SearchForTreasure, "Search for Treasure",
            "Draws a treasure card, once per room. Takes the rest of the turn. Not while enemies are in the room.");
        MakeFeat(gc, FeatType.WhirlWind, "Whirlwind",
            "Attacks every adjacent enemy in turn.");
        MakeFeat(gc, FeatType.DisarmTraps, "Disarm Traps",
            "Removes an adjacent trap that has been found. On a roll of 6 it springs.");
        MakeFeat(gc, FeatType.Camouflage, "Camouflage",
            "May not be wounded this turn, and adjacent enemies cannot attack. Once per adventure.");
        MakeFeat(gc, FeatType.HailOfArrows, "Hail of Arrows",
            "Shoot up to 3 times this turn. Once per adventure.");
        MakeFeat(gc, FeatType.Focus, "Focus",
            "Cast up to 3 different major spells this turn, ignoring cooldown. Once per adventure.");
    }

    /// <summary>
    /// Makes one feat prefab. Every feat gets the same turnsInEffect, so only its name, type and
    /// description vary.
    /// </summary>
    static void MakeFeat(GameControl gc, FeatType type, string name, string description)
    {
        GameObject go = Go(type.ToString(), prefabs);
        Feat feat = go.AddComponent<Feat>();
        feat.featName = name;
        feat.featType = type;
        feat.featDescription = description;
        // An effect lasts until the start of the next round.
        feat.turnsInEffect = 1;
        feat.gc = gc;
        feat.sprite = Blank(name);
        feats[type] = feat;
    }

    static void BuildAbilities()
    {
        // Abilities are keyed by type and read through .gameObject when they are attached to
        // minions and to the wizard.
        abilities = new Dictionary<AbilityType, Ability>();
        MakeAbility(AbilityType.Ethereal, "Ethereal", "Passes through every piece and is never beside anything.");
        MakeAbility(AbilityType.Regenerate, "Regenerate", "Heals a wound on a roll of 5 or 6 when hit and at the end of each round.");
        MakeAbility(AbilityType.Tough, "Tough", "Heals a wound on a roll of 6 at the end of each round.");
        MakeAbility(AbilityType.Magister, "Magister", "May cast one more minor spell each turn.");
        MakeAbility(AbilityType.WalkThroughWalls, "Walk Through Walls", "Passes through furniture.");
    }

    static void MakeAbility(AbilityType type, string name, string description)
    {
        // Unlike items, spells and feats, an ability gets no sprite.
        Ability ability = Go(type.ToString(), prefabs).AddComponent<Ability>();
        ability.abilityName = name;
        ability.abilityType = type;
        ability.abilityDescription = description;
        abilities[type] = ability;
    }

    // ---------------------------------------------------------------- tokens, walls and minions

    static void BuildTokens()
    {
        // A wall stands one tile out from its tile, turned to face it, so its collider sits half a
        // tile back (local +z), on the tiles' shared edge.
        wallPrefab = Go("Wall", prefabs);
        // The wall's collider sits on its tile edge.
        wallPrefab.AddComponent<Wall>();
        // With its centre at y 0.25 and a height of 1.5, the box spans y from -0.5 to 1.0. It is
        // one tile wide and 0.1 thick, so it covers z from 0.45 to 0.55 about the local origin.
        BoxCollider wallBox = wallPrefab.AddComponent<BoxCollider>();
        wallBox.center = new Vector3(0, 0.25f, 0.5f);
        wallBox.size = new Vector3(1, 1.5f, 0.1f);

        // A hidden trap, so its TrapModel child starts inactive. MakeTrap indexes items[Trap], so
        // this needs BuildItems to have run.
        trapPrefab = MakeTrap("Trap", prefabs, 0, 0, true).gameObject;
        // bonesPrefab is still null at this point, so Bones copies no undead list. BuildMinions
        // fills that list in afterwards.
        bonesPrefab = Bones("PileOfBones", prefabs, 0, 0).gameObject;
        // Rubble is plain furniture on one tile that blocks sight.
        rubblePrefab = Furniture<ModelPiece>("Rubble", prefabs, 0, 0, 0, true).gameObject;
    }

    static void BuildMinions()
    {
        // Keyed by class name, which matches each minion's modelInternalName as Stats sets it.
        minions = new Dictionary<string, EnemyMinion>();
        // Each Minion call reads abilities, items and bonesPrefab, so all three must be ready
        // before this line.
        minions["Orc"] = Minion<Orc>("Orc", prefabs, 0, 0, 0);
        minions["Ogre"] = Minion<Ogre>("Ogre", prefabs, 0, 0, 0);
        minions["Zombie"] = Minion<Zombie>("Zombie", prefabs, 0, 0, 0);
        minions["ZombieTroll"] = Minion<ZombieTroll>("ZombieTroll", prefabs, 0, 0, 0);
        minions["Mummy"] = Minion<Mummy>("Mummy", prefabs, 0, 0, 0);
        minions["SkeletonArcher"] = Minion<SkeletonArcher>("SkeletonArcher", prefabs, 0, 0, 0);
        minions["SkeletonWarrior"] = Minion<SkeletonWarrior>("SkeletonWarrior", prefabs, 0, 0, 0);

        // Filled in here because the undead minions did not exist when the bones prefab was made.
        // Bones made later copy this same array reference.
        PileOfBonesToken bones = bonesPrefab.GetComponent<PileOfBonesToken>();
        bones.undeadPrefabs = new GameObject[]
        {
            minions["Zombie"].gameObject, minions["SkeletonWarrior"].gameObject, minions["SkeletonArcher"].gameObject,
            minions["Mummy"].gameObject, minions["ZombieTroll"].gameObject
        };
    }

    /// <summary>
    /// A minion of class T at tile (x, z) facing the given way, with its class's stats.
    /// </summary>
    internal static T Minion<T>(string name, Transform parent, float x, float z, int facing) where T : EnemyMinion
    {
        // Starts as an enemy piece at tile (x, z). One attack per turn, level 1 and sight-blocking
        // apply to every class.
        T m = NewPiece<T>(name, parent, x, z, facing, ModelPieceType.enemy);
        m.attacksPerTurn = 1;
        m.level = 1;
        m.blocksLOS = true;
        // A child object named Model carries the Animator.
        m.anim = Go("Model", m.transform).AddComponent<Animator>();
        // The first matching is-test wins, so a class that derives from an earlier-tested class
        // would take the earlier stats.
        if (m is Orc)
        {
            // The Stats arguments run movement, combat, defence, mind, hit points. An Orc gets 8
            // moves, 3 combat dice, 2 defence, 1 mind point and 1 hit point.
            Stats(m, "Orc", 8, 3, 2, 1, 1);
        }
        else if (m is Ogre)
        {
            Stats(m, "Ogre", 6, 5, 5, 2, 3);
            // The ability's GameObject goes in, not the Ability component itself.
            m.abilities.Add(abilities[AbilityType.Tough].gameObject);
        }
        else if (m is ZombieTroll)
        {
            Stats(m, "Zombie Troll", 5, 3, 3, 1, 4);
            m.abilities.Add(abilities[AbilityType.Regenerate].gameObject);
        }
        else if (m is Zombie)
        {
            Stats(m, "Zombie", 5, 2, 3, 0, 1);
            m.abilities.Add(abilities[AbilityType.WalkThroughWalls].gameObject);
        }
        else if (m is Mummy)
        {
            Stats(m, "Mummy", 4, 3, 4, 0, 1);
        }
        else if (m is SkeletonArcher archer)
        {
            Stats(m, "Skeleton Archer", 6, 2, 2, 0, 1);
            // Its 3 shooting dice match the 3 dice of the Crossbow it starts with.
            m.shootingDice = 3;
            m.shootingRange = ShootingRange.Long;
            m.startingItems.Add(items[ItemType.Crossbow].gameObject);
            // Archers and warriors point at the shared bones prefab.
            archer.pileOfBonesPrefab = bonesPrefab;
        }
        else if (m is SkeletonWarrior warrior)
        {
            Stats(m, "Skeleton Warrior", 6, 2, 2, 0, 1);
            warrior.pileOfBonesPrefab = bonesPrefab;
        }
        // A class not listed above keeps NewPiece's defaults: its modelName stays the name passed
        // in, and it gets no stats or sprite.
        return m;
    }

    /// <summary>
    /// Overwrites the name that NewPiece set with a display name, such as "ZombieTroll" becoming
    /// "Zombie Troll". The internal name becomes the runtime class name.
    /// </summary>
    static void Stats(ModelPiece m, string name, int movement, int combat, int defence, int mind, int hitPoints)
    {
        m.modelName = name;
        // For a hero this gives the class name; a Knight's type is Hero, so HeroPiece resets the
        // internal name to "Knight" afterwards.
        m.modelInternalName = m.GetType().Name;
        m.movement = movement;
        m.combatDice = combat;
        m.defenceDice = defence;
        m.mindPoints = mind;
        m.hitPoints = hitPoints;
        // The blank sprite is named after the display name.
        m.spriteImage = Blank(name);
    }

    /// <summary>Furniture on one tile: blocks moves, and sight if blocksLOS.</summary>
    internal static T Furniture<T>(string name, Transform parent, float x, float z, int facing, bool blocksLOS) where T : ModelPiece
    {
        // Furniture keeps the facing passed in; only its sight-blocking varies.
        T f = NewPiece<T>(name, parent, x, z, facing, ModelPieceType.furniture);
        f.blocksLOS = blocksLOS;
        return f;
    }

    /// <summary>A trap on tile (x, z); a hidden one shows its model only when found or sprung.</summary>
    internal static Trap MakeTrap(string name, Transform parent, float x, float z, bool hidden)
    {
        // Traps are tokens that always face 0 and never block sight.
        Trap trap = NewPiece<Trap>(name, parent, x, z, 0, ModelPieceType.token);
        trap.hidden = hidden;
        trap.blocksLOS = false;
        // The visible trap model is a child object, active only when the trap is not hidden.
        trap.hiddenTrap = Go("TrapModel", trap.transform);
        trap.hiddenTrap.SetActive(!hidden);
        // Its item puts the lost-turn effect on the hero it catches.
        trap.startingItems.Add(items[ItemType.Trap].gameObject);
        return trap;
    }

    /// <summary>
    /// Makes a bones token. It gets the undead list from bonesPrefab once that prefab exists; the
    /// first call, made while building bonesPrefab itself, skips the copy.
    /// </summary>
    internal static PileOfBonesToken Bones(string name, Transform parent, float x, float z)
    {
        PileOfBonesToken bones = NewPiece<PileOfBonesToken>(name, parent, x, z, 0, ModelPieceType.token);
        bones.blocksLOS = false;
        if (bonesPrefab != null)
        {
            // This copies the array reference, so every pile shares the prefab's list.
            bones.undeadPrefabs = bonesPrefab.GetComponent<PileOfBonesToken>().undeadPrefabs;
        }
        return bones;
    }

    /// <summary>
    /// A new piece GameObject under parent, centred on tile (x, z) (whole numbers: the tiles are one
    /// world unit apart), its y rotation the facing that ResetGame reads.
    /// </summary>
    internal static T NewPiece<T>(string name, Transform parent, float x, float z, int facing, ModelPieceType type) where T : ModelPiece
    {
        // The position and rotation are local to the parent, so (x, z) counts tiles from the
        // parent's origin.
        GameObject go = Go(name, parent);
        go.transform.localPosition = new Vector3(x, 0, z);
        // The facing is given in degrees about y; a facing of 90 gives Euler(0, 90, 0).
        go.transform.localRotation = Quaternion.Euler(0, facing, 0);
        T piece = go.AddComponent<T>();
        // Both names start as the name passed in; Stats and HeroPiece may overwrite them.
        piece.modelName = name;
        piece.modelInternalName = name;
        piece.modelPieceType = type;
        piece.facingDirection = facing;
        return piece;
    }

    // ---------------------------------------------------------------- cards

    static void BuildTreasure(GameControl gc)
    {
        // The deck has 21 slots: 3 gold, 7 items, 3 chests, 4 heart pieces, 1 trap, 2 wandering
        // monsters and 1 nothing. Several slots share a card object, as noted below.
        List<Treasure> cards = new List<Treasure>();
        cards.Add(GoldCard("Pouch of Gold", 25));
        cards.Add(GoldCard("Jewels", 50));
        cards.Add(GoldCard("Gemstone", 100));
        cards.Add(ItemCard(ItemType.Potion));
        cards.Add(ItemCard(ItemType.HolyWater));
        cards.Add(ItemCard(ItemType.HeroicBrew));
        cards.Add(ItemCard(ItemType.PotionOfStrength));
        cards.Add(ItemCard(ItemType.PotionOfResilience));
        cards.Add(ItemCard(ItemType.HastePotion));
        cards.Add(ItemCard(ItemType.EnergyCrystalPower1));
        // Three chests and four heart pieces win the quest, so their cards are listed that often.
        Treasure chest = ItemCard(ItemType.RoyalTreasureChest), heart = ItemCard(ItemType.PieceOfElsharasHeart);
        // One chest card and one heart card fill several slots each, so those slots refer to the
        // same Treasure.
        cards.AddRange(new[] { chest, chest, chest, heart, heart, heart, heart });
        cards.Add(Card("Poison Needle", TreasureType.Trap, "A hidden needle springs from the stonework: suffer 1 wound and lose the turn."));
        // The two wandering-monster cards are separate objects that share one name.
        cards.Add(Card("Wandering Monster", TreasureType.WanderingMonster, "A monster hears the search and attacks."));
        cards.Add(Card("Wandering Monster", TreasureType.WanderingMonster, "A monster hears the search and attacks."));
        cards.Add(Card("nothing", TreasureType.Nothing, "Dust and cobwebs. Nothing of value here."));
        gc.treasureMenu.treasureCards = cards.ToArray();
    }

    static Treasure Card(string name, TreasureType type, string description)
    {
        // The object's name gets the prefix "Treasure ", while treasureName keeps the bare name.
        Treasure t = Go("Treasure " + name, prefabs).AddComponent<Treasure>();
        t.treasureName = name;
        t.treasureType = type;
        t.treasureDescription = description;
        t.sprite = Blank(name);
        return t;
    }

    static Treasure GoldCard(string name, int gold)
    {
        // The description is built from the name and amount, as in "Jewels worth 50 gold."
        Treasure t = Card(name, TreasureType.Gold, name + " worth " + gold + " gold.");
        t.gold = gold;
        return t;
    }

    static Treasure ItemCard(ItemType type)
    {
        // Takes its name and description from the item's prefab and links the card to that item's
        // GameObject. The item must therefore exist before this call.
        Item item = items[type];
        Treasure t = Card(item.itemName, TreasureType.Item, item.description);
        t.item = item.gameObject;
        return t;
    }

    static void BuildVillainCards(GameControl gc)
    {
        List<IOCard> io = new List<IOCard>();
        // IOCardOf takes the number of commands, the order, whether it interrupts the heroes'
        // turn, and its threats. Of these six cards, only the last has interrupt set.
        io.Add(IOCardOf(2, OrderType.Attack, false, ThreatType.Wounded, ThreatType.Isolated));
        io.Add(IOCardOf(3, OrderType.GangUp, false, ThreatType.Caster));
        io.Add(IOCardOf(2, OrderType.Surround, false, ThreatType.Shooter, ThreatType.Richest));
        io.Add(IOCardOf(1, OrderType.Pin, false, ThreatType.Isolated));
        io.Add(IOCardOf(2, OrderType.Support, false, ThreatType.Wounded));
        io.Add(IOCardOf(3, OrderType.Attack, true, ThreatType.Richest, ThreatType.Caster));
        gc.invisibleOverlord.iOCards = io.ToArray();

        List<OCCard> oc = new List<OCCard>();
        oc.Add(OCCardOf("Reinforcements", 2, "Two more minions join the fight."));
        oc.Add(OCCardOf("Dark Blessing", 1, "One minion heals a wound."));
        oc.Add(OCCardOf("Ambush", 1, "A minion strikes before the heroes move."));
        gc.invisibleOverlord.oCCards = oc.ToArray();
    }

    static IOCard IOCardOf(int commands, OrderType order, bool interrupt, params ThreatType[] threats)
    {
        // The object name joins order and count, as in "IOCard GangUp 3".
        IOCard card = Go("IOCard " + order + " " + commands, prefabs).AddComponent<IOCard>();
        card.numberOfCommands = commands;
        card.orderType = order;
        card.interruptHeroTurn = interrupt;
        // Stores the params array as passed in.
        card.threats = threats;
        return card;
    }

    static OCCard OCCardOf(string title, int amount, string description)
    {
        OCCard card = Go("OCCard " + title, prefabs).AddComponent<OCCard>();
        card.title = title;
        card.amount = amount;
        card.description = description;
        // OCCards get a blank sprite named after the title.
        card.sprite = Blank(title);
        return card;
    }

    static void BuildTutorialCards(GameControl gc)
    {
        // Seven cards, in the order written; the menu gets this same array.
        tutorialCards = new TutorialCard[]
        {
            Tutorial("Moving", "Tap a square to see the path, tap it again to move. Each square costs one move. Doors open when a hero steps on them."),
            Tutorial("Fighting", "Tap an adjacent enemy to fight. Each attack die of 4 or more hits, unless a defence die beats it."),
            Tutorial("Shooting", "Tap your hero, then Shoot, then an enemy in range and in sight. Thrown spears and axes are lost."),
            Tutorial("Spells", "Tap your hero, then the Spell Book. Major spells need a round to be ready and each spell is cast once."),
            Tutorial("Feats and Items", "Search rooms for treasure, traps and hidden doors. Potions and tools are used from the inventory or the quick slot bar."),
            Tutorial("The Dungeon Master", "After the last hero, the Dungeon Master draws a command card and moves, shoots, casts and fights with the minions."),
            Tutorial("Trigger Points", "Some squares hide mechanisms: stepping on them can open rooms, wake monsters or change the quest."),
        };
        gc.tutorialMenu.cards = tutorialCards;
    }

    static TutorialCard Tutorial(string name, string description)
    {
        // The object's name gets the prefix "TutorialCard ".
        TutorialCard card = Go("TutorialCard " + name, prefabs).AddComponent<TutorialCard>();
        card.cardName = name;
        card.cardDescription = description;
        card.sprite = Blank(name);
        return card;
    }

    // ---------------------------------------------------------------- the shop's heroes

    static void BuildShopHeroes(GameControl gc)
    {
        // The shop shows its heroes on a stage that it switches on and off; the stage starts off, so
        // no Hero of the shop is in the scene during play.
        GameObject stage = new GameObject("HeroShopStage");
        // Deactivated before any hero is added, so every hero is built under a parent that is
        // already inactive.
        stage.SetActive(false);

        // After the name and parent come movement, combat, defence, mind, hit points, shooting
        // range, item loadout and feats. The Knight moves 7, attacks with 3 dice, defends with 2,
        // has 2 mind points and 8 hit points.
        Hero knight = HeroPiece<Hero>("Knight", stage.transform, 7, 3, 2, 2, 8, ShootingRange.Short,
            new[] { ItemType.BroadSword, ItemType.Spear, ItemType.Shield, ItemType.Helmet },
            new[] { FeatType.SearchForTreasure, FeatType.SearchForTrapsAndDoors, FeatType.WhirlWind });
        Hero dwarf = HeroPiece<Hero>("Dwarf", stage.transform, 6, 2, 2, 3, 7, ShootingRange.Short,
            new[] { ItemType.BattleAxe, ItemType.HandAxe, ItemType.ChainMail, ItemType.Toolkit },
            new[] { FeatType.SearchForTreasure, FeatType.SearchForTrapsAndDoors, FeatType.DisarmTraps, FeatType.Camouflage });
        Elf elf = HeroPiece<Elf>("Elf", stage.transform, 8, 2, 2, 4, 6, ShootingRange.Long,
            new[] { ItemType.ShortSword, ItemType.Crossbow, ItemType.Potion },
            new[] { FeatType.SearchForTreasure, FeatType.SearchForTrapsAndDoors, FeatType.HailOfArrows });
        // Added after HeroPiece has given the hero a fresh, empty school list.
        elf.magicSchools.Add(MagicSchool.Water);
        // The wizard cannot shoot (ShootingRange.None) and has the most mind points (6) and the
        // fewest hit points (4).
        Wizard wizard = HeroPiece<Wizard>("Wizard", stage.transform, 6, 1, 2, 6, 4, ShootingRange.None,
            new[] { ItemType.Staff, ItemType.Bracers, ItemType.EnergyCrystalPower1 },
            new[] { FeatType.SearchForTreasure, FeatType.SearchForTrapsAndDoors, FeatType.Focus });
        wizard.magicSchools.Add(MagicSchool.Fire);
        wizard.magicSchools.Add(MagicSchool.Air);
        wizard.magicSchools.Add(MagicSchool.Earth);
        // The Magister ability lets the wizard cast one more minor spell each turn.
        wizard.abilities.Add(abilities[AbilityType.Magister].gameObject);

        // The shop's hero order is knight, dwarf, elf, wizard.
        gc.heroShop.heroes = new List<ModelPiece> { knight, dwarf, elf, wizard };
    }

    /// <summary>
    /// Makes one shop hero: a hero piece with stats, an Animator child, a new school list and
    /// starting items and feats taken from the prefab dictionaries.
    /// </summary>
    static T HeroPiece<T>(string name, Transform stage, int movement, int combat, int defence, int mind, int hitPoints,
        ShootingRange shootingRange, ItemType[] loadout, FeatType[] featTypes) where T : Hero
    {
        T hero = NewPiece<T>(name, stage, 0, 0, 0, ModelPieceType.hero);
        Stats(hero, name, movement, combat, defence, mind, hitPoints);
        // Replaces the class name that Stats wrote with the hero's own name.
        hero.modelInternalName = name;
        hero.attacksPerTurn = 1;
        hero.level = 1;
        hero.shootingRange = shootingRange;
        // A new list, so the schools added later belong to this hero alone.
        hero.magicSchools = new List<MagicSchool>();
        hero.anim = Go("Model", hero.transform).AddComponent<Animator>();
        foreach (ItemType t in loadout)
        {
            // Throws KeyNotFoundException if a loadout names an item that was never made.
            hero.startingItems.Add(items[t].gameObject);
        }
        foreach (FeatType f in featTypes)
        {
            hero.startingFeats.Add(feats[f].gameObject);
        }
        // GameControl.StartNewGameOnCurrentMap enables the copy it puts on the board.
        hero.enabled = false;
        // The hero is returned disabled, so play depends on the enabling described above.
        return hero;
    }

    // ---------------------------------------------------------------- parts

    internal static GameObject Go(string name, Transform parent)
    {
        // Parenting with worldPositionStays false keeps the new object at its parent's local
        // origin, with no rotation.
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    internal static Sprite Blank(string name)
    {
        // Each call makes its own 4×4 texture with a centred pivot. The sprite's name is what the
        // screen printout shows for a picture of it, and names starting with "Empty" are left out
        // of that printout.
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
