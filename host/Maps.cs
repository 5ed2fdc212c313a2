// The host's maps: the two levels that Unity would load from map prefabs, built in code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the two map prefabs of gc.maps. A map is a MapControl root with rooms of floor tiles one
/// world unit apart (x east, z north, facing 0 = north, 90 = east), hero spawn points and pieces.
/// A hidden room is an inactive Room; its pieces are its children and wake when it is revealed.
/// A door stands on the edge between its two tiles; pieces stand on tile centres.
/// </summary>
public static class Maps
{
    public static GameObject[] Build(GameControl gc, Transform prefabs)
    {
        return new GameObject[] { Level0(prefabs), Level1(prefabs) };
    }

    // ---------------------------------------------------------------- level 0

    /// <summary>
    /// Two rooms: the heroes start in the Entry Hall; its door leads north into the hidden Guard
    /// Room, where two Orcs and the Orc Warlord (the win condition) wait.
    /// </summary>
    static GameObject Level0(Transform prefabs)
    {
        MapControl map = NewMap("Level0", prefabs);
        map.mapName = "The Orc Outpost";
        map.mapObjectivePrompt = "Open the door to the north and defeat the Orc Warlord.";
        map.commandsPerTurn = 2;
        map.goldReward = 100;
        map.lossCondition = LossCondition.CrippleAll;
        map.wanderingMonster = Content.minions["Orc"].gameObject;
        map.storyIntro.Add("Orcs have taken the old outpost on the King's road, and travellers no longer come home.");
        map.storyIntro.Add(Content.Blank("The Outpost"));
        map.storyIntro.Add("Their Warlord holds the guard room beyond the entry hall. Open the door, fight your way in and bring him down.");
        map.storyAftermath.Add("The Warlord has fallen and the orcs are scattered. The road is safe once more.");
        map.storyAftermath.Add(Content.Blank("The Road"));

        Room hall = RectRoom(map, "Entry Hall", false, 0, 0, 3, 3);
        Spawn(hall, 0, 1, 1, 0);
        Spawn(hall, 1, 2, 1, 0);
        Spawn(hall, 2, 1, 0, 0);
        Spawn(hall, 3, 2, 0, 0);
        Content.Furniture<ModelPiece>("Weapon Rack", hall.transform, 3, 3, 180, true);
        TriggerPoint plate = Trigger("Loose Flagstone", hall.transform, 1, 2);
        Action(plate, actionType.ChangeObjective).objectiveText = "Orcs ahead! Defeat the Orc Warlord in the guard room.";
        Action(plate, actionType.TutorialCard).tutorialCard = Content.tutorialCards[1];
        Door("Guard Room Door", hall.transform, 1, 3, 1, 4, false);

        Room guard = RectRoom(map, "Guard Room", true, 0, 4, 4, 7);
        Content.Minion<Orc>("Orc", guard.transform, 1, 6, 180);
        Content.Minion<Orc>("Orc", guard.transform, 3, 5, 180);
        Orc warlord = Content.Minion<Orc>("Orc Warlord", guard.transform, 2, 7, 180);
        warlord.modelName = "Orc Warlord";
        warlord.combatDice = 4;
        warlord.defenceDice = 3;
        warlord.hitPoints = 2;
        warlord.winConditionIfDestroyed = true;
        warlord.startingSpells.Add(Content.spells[SpellType.FireOfWrath].gameObject);
        return map.gameObject;
    }

    // ---------------------------------------------------------------- level 1

    /// <summary>
    /// Five rooms. Crypt Entrance (start, visible): a Skeleton Archer, a bookcase, a table, a hidden
    /// trap, a door north and a hidden door east into Elshara's Sanctum (visible, sealed: Elshara and
    /// a chest). Hall of Bones (hidden): a Zombie, a Skeleton Warrior, a pile of bones, the lever
    /// trigger, a door east and a door north. Collapsing Gallery (hidden): the cave-in token. Shrine
    /// (hidden): the Ogre, the Zombie Troll, a Mummy the lever wakes, the portcullis the lever raises
    /// and the Seal of the Crypt (the win trigger) in its alcove.
    /// </summary>
    static GameObject Level1(Transform prefabs)
    {
        MapControl map = NewMap("Level1", prefabs);
        map.mapName = "The Crypt of Elshara";
        map.mapObjectivePrompt = "Find the lever that raises the shrine's portcullis, then break the Seal of the Crypt. Or unite the four pieces of Elshara's heart.";
        map.commandsPerTurn = 3;
        map.goldReward = 250;
        map.lossCondition = LossCondition.CrippleOnlyOne;
        map.wanderingMonster = Content.minions["SkeletonWarrior"].gameObject;
        map.raiseDeadLimits.Add(Content.minions["Zombie"].gameObject);
        map.raiseDeadLimits.Add(Content.minions["Zombie"].gameObject);
        map.raiseDeadLimits.Add(Content.minions["SkeletonWarrior"].gameObject);
        map.raiseDeadLimits.Add(Content.minions["SkeletonArcher"].gameObject);
        map.raiseDeadLimits.Add(Content.minions["Mummy"].gameObject);
        map.storyIntro.Add("Beneath the old chapel lies the crypt of Elshara, the sorceress queen, whose restless spirit still commands the dead.");
        map.storyIntro.Add(Content.Blank("The Crypt"));
        map.storyIntro.Add("Her heart was broken into four pieces and scattered. United, they would end her.");
        map.storyIntro.Add("Most of all, break the Seal of the Crypt in her shrine, and beware the gallery: its roof will not hold for long.");
        map.storyAftermath.Add("The seal is broken and the dead lie still. Elshara's crypt is closed for ever.");
        map.storyAftermath.Add(Content.Blank("The Chapel"));

        // Crypt Entrance
        Room entrance = RectRoom(map, "Crypt Entrance", false, 0, 0, 4, 4);
        Spawn(entrance, 0, 0, 0, 0);
        Spawn(entrance, 1, 1, 0, 0);
        Spawn(entrance, 2, 2, 0, 0);
        Spawn(entrance, 3, 3, 0, 0);
        Content.Minion<SkeletonArcher>("Skeleton Archer", entrance.transform, 4, 4, 180);
        Content.Furniture<ModelPiece>("Bookcase", entrance.transform, 0, 2, 90, true);
        Content.Furniture<ModelPiece>("Table", entrance.transform, 4, 2, 0, false);
        Content.MakeTrap("Pit Trap", entrance.transform, 2, 3, true);
        Door("Hall Door", entrance.transform, 2, 4, 2, 5, false);
        Door("Secret Door", entrance.transform, 4, 1, 5, 1, true);

        // Elshara's Sanctum: in sight from the start, walled off until the secret door is found.
        Room sanctum = RectRoom(map, "Elshara's Sanctum", false, 5, 0, 7, 2);
        Elshara elshara = Content.NewPiece<Elshara>("Elshara", sanctum.transform, 7, 1, 270, ModelPieceType.enemy);
        elshara.defenceDice = 6;
        elshara.mindPoints = 6;
        elshara.hitPoints = 10;
        elshara.winConditionIfDestroyed = true;
        elshara.spriteImage = Content.Blank("Elshara");
        Chest chest = Content.Furniture<Chest>("Chest", sanctum.transform, 6, 2, 180, false);
        chest.spriteImage = Content.Blank("Chest");

        // Hall of Bones
        Room hallOfBones = RectRoom(map, "Hall of Bones", true, 0, 5, 4, 9);
        Content.Minion<Zombie>("Zombie", hallOfBones.transform, 1, 7, 180);
        Content.Minion<SkeletonWarrior>("Skeleton Warrior", hallOfBones.transform, 3, 8, 180);
        Content.Bones("Pile of Bones", hallOfBones.transform, 3, 6);
        Door("Gallery Door", hallOfBones.transform, 4, 7, 5, 7, false);
        Door("Shrine Door", hallOfBones.transform, 2, 9, 2, 10, false);
        TriggerPoint lever = Trigger("Lever", hallOfBones.transform, 0, 9);

        // Collapsing Gallery: once revealed, its roof falls at the end of the villain's turn.
        Room gallery = RectRoom(map, "Collapsing Gallery", true, 5, 6, 8, 8);
        CaveInToken caveIn = Content.NewPiece<CaveInToken>("Cracked Ceiling", gallery.transform, 8, 7, 0, ModelPieceType.token);
        caveIn.blocksLOS = false;
        caveIn.areaToCaveIn = gallery.transform;
        caveIn.caveInPrefab = Content.rubblePrefab;

        // Shrine: three rows and an alcove behind the portcullis.
        List<(int x, int z)> shrineTiles = Rect(0, 10, 4, 12);
        shrineTiles.Add((2, 13));
        Room shrine = NewRoom(map, "Shrine", true, shrineTiles);
        Ogre ogre = Content.Minion<Ogre>("Ogre", shrine.transform, 2, 11, 180);
        Content.Minion<ZombieTroll>("Zombie Troll", shrine.transform, 4, 11, 180);
        Mummy mummy = Content.Minion<Mummy>("Mummy", shrine.transform, 0, 11, 90);
        mummy.gameObject.SetActive(false);
        ModelPiece portcullis = Content.Furniture<ModelPiece>("Portcullis", shrine.transform, 2, 12, 180, false);
        TriggerPoint seal = Trigger("Seal of the Crypt", shrine.transform, 2, 13);
        seal.winConditionIfDestroyed = true;

        TriggerAction hurt = Action(ogre, actionType.ChangeObjective);
        hurt.triggerActionType = TriggerActionType.Hurt;
        hurt.objectiveText = "The wounded Ogre bellows for its mistress. Break the Seal of the Crypt before the dead rise.";

        // The lever opens the shrine, wakes the Mummy, raises the portcullis and tells of it.
        Action(lever, actionType.RevealRoom).actionTarget = shrine.gameObject;
        Action(lever, actionType.Create).actionTarget = mummy.gameObject;
        Action(lever, actionType.Remove).actionTarget = portcullis.gameObject;
        Action(lever, actionType.ChangeObjective).objectiveText = "The portcullis is up. Break the Seal of the Crypt in the shrine's alcove.";
        Action(lever, actionType.TutorialCard).tutorialCard = Content.tutorialCards[6];
        return map.gameObject;
    }

    // ---------------------------------------------------------------- parts

    static MapControl NewMap(string name, Transform prefabs)
    {
        MapControl map = Content.Go(name, prefabs).AddComponent<MapControl>();
        map.wallDefault = Content.wallPrefab;
        map.trapPrefab = Content.trapPrefab;
        return map;
    }

    static List<(int x, int z)> Rect(int x0, int z0, int x1, int z1)
    {
        List<(int x, int z)> tiles = new List<(int x, int z)>();
        for (int z = z0; z <= z1; z++)
        {
            for (int x = x0; x <= x1; x++)
            {
                tiles.Add((x, z));
            }
        }
        return tiles;
    }

    static Room RectRoom(MapControl map, string name, bool hidden, int x0, int z0, int x1, int z1)
    {
        return NewRoom(map, name, hidden, Rect(x0, z0, x1, z1));
    }

    /// <summary>
    /// A room of tiles at the given (x, z); a tile's neighbours are the tiles of its own room one
    /// unit away, and walls close every other side.
    /// </summary>
    static Room NewRoom(MapControl map, string name, bool hidden, List<(int x, int z)> tiles)
    {
        GameObject go = Content.Go(name, map.transform);
        Room room = go.AddComponent<Room>();
        foreach ((int x, int z) t in tiles)
        {
            GameObject tileGO = Content.Go("Tile " + t.x + "," + t.z, go.transform);
            tileGO.transform.localPosition = new Vector3(t.x, 0, t.z);
            BoxCollider box = tileGO.AddComponent<BoxCollider>();
            box.size = new Vector3(1, 0.1f, 1);
            FloorTile tile = tileGO.AddComponent<FloorTile>();
            tile.room = room;
            room.tilesInRoom.Add(tile);
        }
        go.SetActive(!hidden);
        return room;
    }

    static void Spawn(Room room, int heroIndex, int x, int z, int facing)
    {
        GameObject go = Content.Go("HeroSpawnPoint" + heroIndex, room.transform);
        go.transform.localPosition = new Vector3(x, 0, z);
        go.transform.localRotation = Quaternion.Euler(0, facing, 0);
        go.AddComponent<HeroSpawnPoint>().heroSpawnPointInt = heroIndex;
    }

    /// <summary>
    /// A door on the edge between tiles (ax, az) and (bx, bz). A hero stepping on either tile opens
    /// it; a hidden one must first be found by a search from the room it is a child of.
    /// </summary>
    static AutoOpeningDoor Door(string name, Transform room, int ax, int az, int bx, int bz, bool hidden)
    {
        int facing = Mathf.RoundToInt(Quaternion.LookRotation(new Vector3(bx - ax, 0, bz - az)).eulerAngles.y);
        AutoOpeningDoor door = Content.NewPiece<AutoOpeningDoor>(name, room, (ax + bx) / 2f, (az + bz) / 2f, facing, ModelPieceType.token);
        door.tileSize = 2;
        door.blocksLOS = false;
        door.hidden = hidden;
        door.hiddenDoor = Content.Go("DoorModel", door.transform);
        door.hiddenDoor.SetActive(!hidden);
        return door;
    }

    static TriggerPoint Trigger(string name, Transform room, int x, int z)
    {
        TriggerPoint trigger = Content.NewPiece<TriggerPoint>(name, room, x, z, 0, ModelPieceType.token);
        trigger.blocksLOS = false;
        trigger.specificModelsTriggerOnly = new List<ModelPiece>();
        return trigger;
    }

    /// <summary>An action fired when the piece is removed (a trigger point when stepped on).</summary>
    static TriggerAction Action(ModelPiece piece, actionType type)
    {
        TriggerAction action = piece.gameObject.AddComponent<TriggerAction>();
        action.triggerActionType = TriggerActionType.Remove;
        action.actionType = type;
        action.actionTargets = new GameObject[0];
        return action;
    }
}
