using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using System.Linq;
using System;

/// <summary>
/// Handles all flow of control for the game. Can be considered the "game engine".
/// </summary>
public class GameControl : MonoBehaviour {

    public GameObject mainMenu;
    public InfoPanel infoPanel;
    public OverlayMenu overlayMenu;
    public EndGameWinMenu endGameWinMenu;
    public EndGameLoseMenu endGameLoseMenu;
    public InvisibleOverlord invisibleOverlord;
    public NarrativeMenu narrativeMenu;
    public OptionsMenu optionsMenu;
    public RuleBookMenu ruleBookMenu;
    public ARModeMenu aRModeMenu;
    public SpellBookMenu spellBookMenu;
    public InventoryMenu inventoryMenu;
    public LevelSelectMenu levelSelectMenu;
    public FeatsMenu featsMenu;
    public AbilitiesMenu abilitiesMenu;
    public EffectsMenu effectsMenu;
    public TreasureMenu treasureMenu;
    public TutorialMenu tutorialMenu;
    public HeroShop heroShop;

    public float worldScale = 1f;

    public ModelPiece selectedModelPiece;
    public ModelPiece defendingModelPiece;
    public GameState gameState;
    public GameStage gameStage;

    public List<Hero> heroes = new List<Hero>();
    public List<Hero> heroesTurns = new List<Hero>();

    Vector3 lastMousePosition;
    public float distanceMouseDragged;
    float doubleTapTimer;
    public float tapSelfTimer;

    public bool disableInteractions;

    public FloorTile selectedTargetTile;

    public float longRange = 8.5f;
    public float shortRange = 4.5f;

    public MapControl currentMap;
    public int currentMapInt;
    public GameObject[] maps;

    public Transform gameWorld;

    public GameObject movementHighlightPrefab;
    public GameObject attackHighlightPrefab;
    public GameObject pathHighlightPrefab;
    public GameObject castingHighlightPrefab;

    public GameObject[] tableTops;
    public GameObject selectedCharEffect;
    public GameObject defendingCharEffect;

    public List<ModelPiece> multipleCombatTargets = new List<ModelPiece>();

    public int currentTableTop;

    public Spell currentSpell;
    public Item currentItem;

    public AudioClip audioMiss;
    public AudioClip audioFightStart;

    public int currentHero;

    public List<ModelPiece> freeStrikes = new List<ModelPiece>();

    public GameObject tutorialTableObjects;

    public List<FloorTile> delayedPathToMove = new List<FloorTile>();
    public ModelPiece delayedModelToAttack;

    public Vector3 cameraFocus;

    void Start() {
        //only happens the very first time game is run
		if (PlayerPrefs.GetInt("firstRun") == 0) {
			PlayerPrefs.SetInt ("firstRun", 1);

            foreach (ModelPiece m in heroShop.heroes) {
                heroShop.SaveFinalSettings(m);
            }
        }

        Application.targetFrameRate = 60;
        ShowMainMenu();
        selectedCharEffect.SetActive(false);
        defendingCharEffect.SetActive(false);
        aRModeMenu.aRshadowPlane.SetActive(false);
        tutorialTableObjects.SetActive(true);
    }

    void Update() {
        if (doubleTapTimer > 0)
            doubleTapTimer -= Time.deltaTime;

        if (tapSelfTimer > 0)
            tapSelfTimer -= Time.deltaTime;

        if (disableInteractions)
            return;

        if (IsPointerOverUIObject())
            return;

        //this block handles selecting characters to see their info
        if (Input.GetMouseButtonDown(0)) {
            lastMousePosition = Input.mousePosition;
            distanceMouseDragged = 0;

            if (defendingModelPiece == null) {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit)) {
                    if (hit.collider.GetComponent<FloorTile>()) {
                        FloorTile tile = hit.collider.GetComponent<FloorTile>();
                        if (tile != null) {
                            foreach (ModelPiece m in tile.occupyingModelPieces) {
                                if (m.hidden == false && m.modelPieceType != ModelPieceType.token) {
                                    infoPanel.defendingModelInfo.DrawModelInfo(m);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        if (Input.GetMouseButton(0)) {
            distanceMouseDragged += Vector3.Distance(lastMousePosition, Input.mousePosition);
            lastMousePosition = Input.mousePosition;
        }

        //clicked on the board
        if (Input.GetMouseButtonUp(0)) {
            //if The player has dragged less than 3% of the screen
            if (distanceMouseDragged < Screen.height * 0.03f) {
                
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit)) {
                    if (hit.collider.GetComponent<FloorTile>()) {
                        FloorTile tile = hit.collider.GetComponent<FloorTile>();

                        if (tile != null) {

                            Hero heroOnTile = tile.GetHeroOnThisTile();

                            if (gameStage == GameStage.WaitingOrder) {
                                //if player tapped on a hero, tell the game to show more hero commands via OverlayMenu.cs
                                if (heroOnTile && selectedModelPiece == heroOnTile) {
                                    tapSelfTimer = 3;
                                }

                                //if player is a hero, tapped on a tile with no occupying hero and there is a selected model
                                else if (!heroOnTile && selectedModelPiece != null && selectedModelPiece.modelPieceType == ModelPieceType.hero) {

                                    List<FloorTile> shortestPath = selectedModelPiece.GetShortestPathToTile(tile);

                                    ModelPiece defenderOnTile = tile.GetDefenderOnThisTile(selectedModelPiece);

                                    bool turnToAttack = false;

                                    if (defenderOnTile != null && defenderOnTile.StandingOnListOfTiles(selectedModelPiece.GetTilesForAttack())) {

                                        if (selectedModelPiece.GetItemOfType(ItemType.ShortSword) != null ||
                                            selectedModelPiece.GetItemOfType(ItemType.Staff) != null ||
                                            selectedModelPiece.GetItemOfType(ItemType.Spear) != null
                                        ) {
                                            turnToAttack = true;
                                        }
                                    }

                                    if (shortestPath != null && turnToAttack == false) {

                                        if (selectedTargetTile == tile) {
                                            MoveHeroAlongPath(shortestPath);
                                        } else {
                                            HighlightPath(shortestPath);
                                            selectedTargetTile = tile;
                                        }
                                    }
                                    else {

                                        ModelPiece defender = tile.GetDefenderOnThisTile(selectedModelPiece);

                                        if (defender && selectedModelPiece.CanFight(defender, false)) {
                                            InitiateFight(defender);
                                        }
                                        else if (defender && selectedModelPiece.CanFight(defender, true)) {
                                            if (doubleTapTimer > 0) {
                                                if (selectedModelPiece.CanShoot(defender)) {
                                                    InitiateShot(defender);
                                                } else {
                                                    foreach (FloorTile adjacentTile in defender.GetTilesAdjacentNormal(false)) {
                                                        List<FloorTile> path = selectedModelPiece.GetShortestPathToTile(adjacentTile);
                                                        if (path != null) {
                                                            delayedModelToAttack = defender;
                                                            MoveHeroAlongPath(path);
                                                            break;
                                                        }
                                                    }
                                                }
                                            } else {
                                                doubleTapTimer = 0.5f;
                                            }
                                        }
                                    }
                                }
                            }

                            else if (gameStage == GameStage.Casting) {
                                
                                if (currentSpell.CanCastOnTile(tile)) {
                                    CastSpellOnTile(tile);
                                }
                                
                            }

                            else if (gameStage == GameStage.Shooting) {
                                ModelPiece defender = tile.GetDefenderOnThisTile(selectedModelPiece);

                                if (defender && selectedModelPiece.CanShoot(defender)) {
                                    InitiateShot(defender);
                                }
                            }
                        }
                    }

                    if (hit.collider.GetComponent<TableTop>() != null) {
                        //tapped on table
                    }
                    else if(hit.collider.GetComponent<Wall>() != null) {
                        //tapped on a wall
                    }
                }

            }

            distanceMouseDragged = 0;
        }

    }

    //called whenever character is selected.
    void HighlightPath(List<FloorTile> path) {
        //remove existing highlights
        foreach (FloorTile t in currentMap.allFloorTiles) {
            t.RemovePathHighlight();
        }

        // highlight new path
        foreach (FloorTile t in path) {
            t.HighlightPath();
        }
    }

    public void SelectModel(ModelPiece model) {
        currentSpell = null;
        currentItem = null;
        DeSelectModel();

        selectedModelPiece = model;

        foreach (FloorTile tileToHighlight in model.GetListOfValidMoveTiles()) {
            tileToHighlight.HighlightMovement();
        }

        foreach (FloorTile tile in model.currentTiles) {
            tile.HighlightMovement();
        }

        if (model.CanFight(null, false)) {

            foreach (FloorTile tile in model.GetTilesForAttack()) {
                tile.HighlightAttack();
            }

        }

        infoPanel.defendingModelInfo.DrawModelInfo(selectedModelPiece);
        selectedCharEffect.SetActive(true);
        selectedCharEffect.transform.position = selectedModelPiece.transform.position;

        cameraFocus = model.transform.position;

        infoPanel.defeatedInfo.HideAll();
    }

    /// <summary>
    /// Removes tile highlights that indicate area where model can move or attack.
    /// </summary>
    public void RemoveFloorHighlights() {
        foreach (FloorTile tile in currentMap.allFloorTiles) {
            tile.RemoveAttackHighlight();
            tile.RemoveMovementHighlight();
            tile.RemovePathHighlight();
            tile.RemoveCastingHighlight();
        }

        selectedCharEffect.SetActive(false);
        defendingCharEffect.SetActive(false);
    }

    /// <summary>
    /// Tells the InfoPanel.cs to stop showing the selected model, deletes target tile of hero, deselects hero and deselects defender model
    /// </summary>
    void DeSelectModel() {
        RemoveFloorHighlights();

        defendingModelPiece = null;
        selectedModelPiece = null;
        selectedTargetTile = null;
        infoPanel.selectedModelInfo.HideModelInfo();
    }

    void BeginPlayerTurn () {
        if (gameState == GameState.PlayerLostEndGame || gameState == GameState.PlayerWonEndGame) {
            //dont process the following code, as this function was ivoked 1 second late.
            return;
        }

        heroes.Clear();

        foreach (Hero h in FindObjectsOfType<Hero>()) {
            heroes.Add(h);
        }

        gameState = GameState.HeroTurn;
        gameStage = GameStage.WaitingOrder;

        foreach (ModelPiece m in FindObjectsOfType<ModelPiece>()) {
            if (m.modelPieceType == ModelPieceType.hero) {
                m.ResetTurn();
            }

            if (m.modelPieceType == ModelPieceType.enemy) {
                m.ResetTurn();
            }
        }

        DeSelectModel();
        currentHero = -1;

        heroesTurns.Clear();
        heroesTurns.AddRange(heroes);
        NextHeroToAct();
    }

    public void NextHeroToAct() {
        
        if (currentHero != -1) {
            heroesTurns.RemoveAt(0);
        }

        if (heroesTurns.Count == 0) {
            overlayMenu.AddGameLogText("All Heroes Have Taken Their Turn");
            DeSelectModel();
            PlayerEndTurn();
        }
        else {
            disableInteractions = true;
            Hero hero = heroesTurns[0];
            currentHero = heroes.IndexOf(hero);

            //if hero is still alive, begin his/her turn
            if (heroes[currentHero].woundCounters < heroes[currentHero].hitPoints) {
                overlayMenu.AddGameLogText(heroes[currentHero].modelName + "'s Turn");

                Spell sleep = heroes[currentHero].GetSpellEffect(SpellType.Sleep);

                if (sleep) {
                    string rolls = string.Empty;
                    bool awoke = false;
                    for (int i = 0; i < heroes[currentHero].mindPoints; i++) {
                        int roll = UnityEngine.Random.Range(1, 7);
                        if (roll == 6) {
                            awoke = true;
                        }

                        rolls += " " + roll;
                    }

                    if (awoke) {
                        heroes[currentHero].RemoveSpellEffect(sleep);
                        overlayMenu.AddGameLogText(heroes[currentHero].modelName + " is sleeping. Die Rolls:" + rolls + ". Now awake.");
                    } else {
                        overlayMenu.AddGameLogText(heroes[currentHero].modelName + " is sleeping. Die Rolls:" + rolls + ". Still asleep.");
                    }
                }

                SelectModel(heroes[currentHero]);
                overlayMenu.quickSlotBar.PopulateQuickSlotBarItems(heroes[currentHero]);
                overlayMenu.DrawPrompt(heroes[currentHero].modelName + "'s Turn - Tap a square to Move or Fight or tap here to End Turn.");
                LeanTween.delayedCall(1.0f, () => {
                    PlayClip(heroes[currentHero].audioSelected);
                    disableInteractions = false;
                });
            }
            else {
                //hero is dead
                NextHeroToAct();
            }

        }
    }

    /// <summary>
    /// call back method from InvisibleOverlord.cs when model piece is selected.
    /// </summary>
    public void EnemyShotInitated(EnemyMinion minion, Hero hero) {
        selectedModelPiece = minion;
        InitiateShot(hero);
    }

    /// <summary>
    /// call back method from InvisibleOverlord.cs when model piece is selected.
    /// </summary>
    public void EnemyFightInitated(EnemyMinion minion, Hero hero) {
        selectedModelPiece = minion;
        InitiateFight(hero);
    }

    void CombatRolls(ModelPiece defender) {
        RemoveFloorHighlights();

        if (multipleCombatTargets.Contains(defender)) {
            multipleCombatTargets.Remove(defender);
        }

        defendingCharEffect.SetActive(true);
        defendingCharEffect.transform.position = defender.transform.position;

        selectedCharEffect.SetActive(true);
        selectedCharEffect.transform.position = selectedModelPiece.transform.position;

        infoPanel.selectedModelInfo.DrawModelInfo(selectedModelPiece);

        infoPanel.defendingModelInfo.DrawModelInfo(defender);
        infoPanel.defeatedInfo.ShowFight();

        defendingModelPiece = defender;

        if (gameStage == GameStage.Fighting || gameStage == GameStage.Shooting) {
            selectedModelPiece.attacksThisTurn++;
        }

        disableInteractions = true;
        List<int> diceRollsAttacker = new List<int>();
        List<int> diceRollsDefender = new List<int>();

        int diceAttacker = selectedModelPiece.combatDice;

        if (gameStage == GameStage.Shooting) {
            diceAttacker = selectedModelPiece.shootingDice;
        }

        if (gameStage == GameStage.Casting) {
            diceAttacker = currentSpell.magicalAttackDice;
        }

        #region ATTACKING_MODIFIERS
        if (gameStage == GameStage.Fighting) {
            //attackers item modifiers

            Item item = null;

            if (defendingModelPiece.StandingOnListOfTiles(selectedModelPiece.GetTilesOnDiagonals(false))) {

                if (item == null) {
                    item = selectedModelPiece.GetItemOfType(ItemType.ShortSword);

                    if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                        item = null;
                    }
                }

                if (item == null) {
                    item = selectedModelPiece.GetItemOfType(ItemType.Spear);
                    
                    if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                        item = null;
                    }
                }

                if (item == null) {
                    item = selectedModelPiece.GetItemOfType(ItemType.Staff);
                    
                    if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                        item = null;
                    }
                }
            }
            else {

                if (item == null) {
                    item = selectedModelPiece.GetItemOfType(ItemType.BattleAxe);
                    
                    if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                        item = null;
                    }
                }

                if (item == null) {
                    item = selectedModelPiece.GetItemOfType(ItemType.BroadSword);
                    
                    if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                        item = null;
                    }
                }

                if (item == null) {
                    item = selectedModelPiece.GetItemOfType(ItemType.HandAxe);
                    
                    if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                        item = null;
                    }
                }

                if (item == null) {
                    item = selectedModelPiece.GetItemOfType(ItemType.ShortSword);
                    
                    if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                        item = null;
                    }
                }

                if (item == null) {
                    item = selectedModelPiece.GetItemOfType(ItemType.Spear);
                    
                    if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                        item = null;
                    }
                }

                if (item == null) {
                    item = selectedModelPiece.GetItemOfType(ItemType.Staff);
                    
                    if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                        item = null;
                    }
                }

            }
            

            if (item) {
                diceAttacker = item.combatDice;
                overlayMenu.AddGameLogText("Using " + item.itemName + " to fight. Combat dice: " + item.combatDice);
            }
        }

        if (gameStage == GameStage.Shooting) {
            //attackers item modifiers

            Item item = null;

            if (item == null && !defender.StandingOnListOfTiles(selectedModelPiece.GetTilesAdjacentNormal(false))) {
                item = selectedModelPiece.GetItemOfType(ItemType.Crossbow);
                    
                if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                    item = null;
                }
            }
            

            if (item == null) {
                item = selectedModelPiece.GetItemOfType(ItemType.Spear);
                    
                if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                    item = null;
                }
            }

            if (item == null) {
                item = selectedModelPiece.GetItemOfType(ItemType.HandAxe);
                
                if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                    item = null;
                }
            }
            

            if (item) {
                diceAttacker = item.combatDice;
                overlayMenu.AddGameLogText("Using " + item.itemName + " to shoot. Combat dice: " + item.combatDice);

                
                if (item.itemType == ItemType.Spear || item.itemType == ItemType.HandAxe) {
                    //remove item from inventory if is spear or handaxe used for ranged attack.
                    selectedModelPiece.currentItems.Remove(item);
                    Destroy(item.gameObject);
                    overlayMenu.AddGameLogText("Removing item: " + item.itemName);
                }
            
            }
        }



        if (gameStage == GameStage.Fighting || gameStage == GameStage.Shooting) {
            Spell courage = selectedModelPiece.GetSpellEffect(SpellType.Courage);
            if (courage) {
                diceAttacker += 2;
                overlayMenu.AddGameLogText(selectedModelPiece.modelName + " is affected by " + courage.spellName + ". Combat dice: +2");

                selectedModelPiece.RemoveSpellEffect(courage);
            }

            //give attacker +2 dice if potion of strength or battle potion used.
            Item potion = selectedModelPiece.GetItemEffectType(ItemType.PotionOfStrength);
            if (!potion) potion = selectedModelPiece.GetItemEffectType(ItemType.BattlePotion);
            if (potion) {
                diceAttacker += 2;
                overlayMenu.AddGameLogText(selectedModelPiece.modelName + " is affected by " + potion.itemName + ". Combat dice: +2");
                selectedModelPiece.RemoveItemEffect(potion);
            }

            //give attacker +1 dice for each other zombie around the defender if the attacker follows the mob rule.
            int mobDice = 0;
            if (selectedModelPiece is Zombie) mobDice = ((Zombie)selectedModelPiece).MobRuleAttackerExtraDice();
            if (selectedModelPiece is Mummy) mobDice = ((Mummy)selectedModelPiece).MobRuleAttackerExtraDice();
            if (mobDice > 0) {
                diceAttacker += mobDice;
                overlayMenu.AddGameLogText(selectedModelPiece.modelName + " attacks with the mob. Combat dice: +" + mobDice);
            }
        }

        for (int i = 0; i < diceAttacker; i++) {
            //roll D6
            int roll = UnityEngine.Random.Range(1, 7);

            diceRollsAttacker.Add(roll);
        }
        #endregion

        #region DEFENDING_MODIFIERS
        int diceDefender = defendingModelPiece.defenceDice;

        if (gameStage == GameStage.Fighting || gameStage == GameStage.Shooting) {
            //body armour replaces the base defence dice with its own.
            Item platemail = defender.GetItemOfType(ItemType.Platemail);
            
            //defending items
            if (platemail && !platemail.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                platemail = null;
            }
            if (platemail == null) {
                platemail = defender.GetItemOfType(ItemType.ChainMail);
            }

            if (platemail && platemail.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                diceDefender = platemail.combatDice;
                overlayMenu.AddGameLogText("Using " + platemail.itemName + " to defend. Defence dice: " + platemail.combatDice);
            }
            

            Item shield = defender.GetItemOfType(ItemType.Shield);
            if (shield && shield.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                diceDefender += shield.combatDice;
                overlayMenu.AddGameLogText("Using " + shield.itemName + " to defend. Defence dice: +" + shield.combatDice);
            }

            Item helmet = defender.GetItemOfType(ItemType.Helmet);
            if (helmet && helmet.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                diceDefender += helmet.combatDice;
                overlayMenu.AddGameLogText("Using " + helmet.itemName + " to defend. Defence dice: +" + helmet.combatDice);
            }

            Item bracers = defender.GetItemOfType(ItemType.Bracers);
            if (bracers && bracers.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                diceDefender += bracers.combatDice;
                overlayMenu.AddGameLogText("Using " + bracers.itemName + " to defend. Defence dice: +" + bracers.combatDice);
            }

            Item cloak = defender.GetItemOfType(ItemType.CloakOfProtection);
            if (cloak && cloak.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                diceDefender += cloak.combatDice;
                overlayMenu.AddGameLogText("Using " + cloak.itemName + " to defend. Defence dice: +" + cloak.combatDice);
            }
        }

        Spell rockSkin = defender.GetSpellEffect(SpellType.RockSkin);
        if (rockSkin) {
            diceDefender += 2;
            overlayMenu.AddGameLogText(defender.modelName + " is affected by " + rockSkin.spellName + ". Defence dice: +2");
        }
        

        //give defender +2 dice if potion of resilience used.
        Item potion2 = defender.GetItemEffectType(ItemType.PotionOfResilience);
        if (potion2) {
            diceDefender += 2;
            overlayMenu.AddGameLogText(defender.modelName + " is affected by " + potion2.itemName + ". Defence dice: +2");
            defender.RemoveItemEffect(potion2);
        }

        for (int i = 0; i < diceDefender; i++) {
            //roll D6
            int roll = UnityEngine.Random.Range(1, 7);

            diceRollsDefender.Add(roll);
        }

        #endregion

        diceRollsDefender.Sort((x, y) => y.CompareTo(x));
        diceRollsAttacker.Sort((x, y) => y.CompareTo(x));

        overlayMenu.RollAttackDice(diceRollsAttacker);
        overlayMenu.RollDefenceDice(diceRollsDefender);


        List<bool> hitOrMiss = new List<bool>();
        int hits = 0;
        int misses = 0;

        #region HITS_AND_MISSES_ASSIGNMENT
        //assign hits and misses
        for (int i = 0; i < diceRollsAttacker.Count; i++) {

            if (diceRollsAttacker[i] >= 4 && i >= diceRollsDefender.Count) {
                hits++;
                hitOrMiss.Add(true);
            }
            else if (diceRollsAttacker[i] >= 4 && diceRollsDefender[i] < (defender.modelPieceType == ModelPieceType.hero ? 5 : 6)) {
                    hits++;
                    hitOrMiss.Add(true);
            }
            else {
                misses++;
                hitOrMiss.Add(false);
            }
        }
        #endregion

        overlayMenu.ShowHitsMisses(hitOrMiss);

        Debug.Log("hits: " + hits + " misses: " + misses);
        overlayMenu.AddGameLogText("Combat result Hits: " + hits + " Misses: " + misses);

        if (hits > 0) {
            LeanTween.delayedCall(4 + hitOrMiss.Count, () => {
                WoundEffects effect = defender.AddWounds(hits);
                ProcessCombatEffect(effect, defender);
            });
        }

        LeanTween.delayedCall(4 + hitOrMiss.Count + 2, () => {
            Spell sleep = defender.GetSpellEffect(SpellType.Sleep);
            if (sleep) {
                defender.RemoveSpellEffect(sleep);
            }

            defendingModelPiece = null;
            gameStage = GameStage.CombatOver;

            if (gameState == GameState.HeroTurn) {
                ConfirmFightOrEnd();
            }
            else if (gameState == GameState.OverlordTurn) {
                ConfirmFightOrEnd();
            }

        });


    }

    public void ProcessCombatEffect(WoundEffects effect, ModelPiece defender) {
        if (currentMap.lossCondition == LossCondition.CrippleOnlyOne && defender.modelPieceType == ModelPieceType.hero && effect == WoundEffects.Crippled) {
            gameState = GameState.PlayerLostEndGame;
            overlayMenu.AddGameLogText(defender.modelName + " is crippled.");
            overlayMenu.DrawPrompt(defender.modelName + " crippled. Tap to dismiss.");
        }

        if (currentMap.lossCondition == LossCondition.CrippleAll && effect == WoundEffects.Crippled) {
            int countOfAllHeroes = FindObjectsOfType<Hero>().Length;

            foreach (Hero hero in FindObjectsOfType<Hero>()) {
                if (hero.woundCounters >= hero.hitPoints) {
                    countOfAllHeroes--;
                }
            }

            if (countOfAllHeroes == 0) {
                gameState = GameState.PlayerLostEndGame;
                overlayMenu.AddGameLogText("All heroes are crippled.");
                overlayMenu.DrawPrompt("All heroes crippled. Tap to dismiss.");
            }
        }



        infoPanel.defeatedInfo.ShowEffect(effect);

        if (effect != WoundEffects.Boned && effect != WoundEffects.Destroyed && defender != null) {
            infoPanel.defendingModelInfo.DrawModelInfo(defender);
        }
        overlayMenu.AddGameLogText("Effect on " + defender.modelName + ": " + effect.ToString());

        if (effect == WoundEffects.Wounded || effect == WoundEffects.Crippled) {
            foreach (TriggerAction action in defender.GetComponents<TriggerAction>()) {
                action.TriggerHurtAction();
            }
        }
    }

    public void InitiateShot(ModelPiece defender) {
        gameStage = GameStage.Shooting;
        PlayClip(audioFightStart);
        overlayMenu.DrawPrompt(selectedModelPiece.modelName + " Shooting At " + defender.modelName + ".");
        overlayMenu.AddGameLogText(selectedModelPiece.modelName + " Shooting At " + defender.modelName);
        
        Debug.Log(selectedModelPiece.modelName + " shoots " + defender.modelName);

        CombatRolls(defender);
    }
    


    public void InitiateFight(ModelPiece defender) {
        gameStage = GameStage.Fighting;
        PlayClip(audioFightStart);
        overlayMenu.DrawPrompt(selectedModelPiece.modelName + " Fighting " + defender.modelName + ".");
        overlayMenu.AddGameLogText(selectedModelPiece.modelName + " Fights with " + defender.modelName);
        
        Debug.Log(selectedModelPiece.modelName + " fights " + defender.modelName);
        
        CombatRolls(defender);
    }

    public void InitiateMagicalAttack(ModelPiece defender) {
        gameStage = GameStage.Casting;
        PlayClip(audioFightStart);
        overlayMenu.DrawPrompt(currentSpell.spellName + " Magical attack on " + defender.modelName + ".");
        overlayMenu.AddGameLogText(currentSpell.spellName + " Magical attack on " + defender.modelName);
        
        Debug.Log(currentSpell.spellName + " Magical attack on " + defender.modelName);
        
        CombatRolls(defender);
    }

    public void ConfirmFightOrEnd () {

        if (gameState == GameState.RoundOver) {
            //waiting for things to settle down at the end of the overlord turn.
            return;
        }

        if (gameStage == GameStage.CombatOver) {
            overlayMenu.CleanUpFight();
            FightFinished();
        } else if (gameStage == GameStage.WaitingOrder && !disableInteractions) {
            NextHeroToAct();
        } else if (gameStage == GameStage.Casting) {
            CancelSpell();
        } else if (gameStage == GameStage.Shooting) {
            CancelShooting();
        }
    }

    void FightFinished() {
        
        if (gameState == GameState.HeroTurn) {

            if (freeStrikes.Count > 0) {
                NextFreeStrike();
            }
            else if (delayedPathToMove.Count > 0) {
                DeSelectModel();
                selectedModelPiece = heroes[currentHero];
                
                List<FloorTile> delayedMove = new List<FloorTile>();
                delayedMove.AddRange(delayedPathToMove);
                MoveHeroAlongPath(delayedMove, true);
            }
            else if (selectedModelPiece.IsAffectedByFeat(FeatType.WhirlWind) && multipleCombatTargets.Count > 0) {
                InitiateFight(multipleCombatTargets[0]);
            }
            else {
                gameStage = GameStage.WaitingOrder;
                SelectModel(heroes[currentHero]);
                LeanTween.delayedCall(0.5f, () => {
                    disableInteractions = false;
                    overlayMenu.DrawPrompt(heroes[currentHero].modelName + "'s Turn - Tap hero for more commands or tap here to End Turn.");
                });
            }
        }
        else if (gameState == GameState.OverlordTurn) {

            if (freeStrikes.Count > 0) {
                NextFreeStrike();
            }
            else if (delayedPathToMove.Count > 0) {
                DeSelectModel();
                List<FloorTile> delayedMove = new List<FloorTile>();
                delayedMove.AddRange(delayedPathToMove);
                invisibleOverlord.MoveMinionAlongPathTowardsHero(delayedMove, (Hero)delayedModelToAttack, true);
            }
            else {
                overlayMenu.DrawPrompt("Dungeon Master's Turn");

                LeanTween.delayedCall(0.5f, () => {
                    DeSelectModel();
                    invisibleOverlord.IssueOverlordCommand();
                });
            }
        }
        else if (gameState == GameState.PlayerLostEndGame) {
            PlayerLosesGame();
            return;
        } else if (gameState == GameState.PlayerWonEndGame) {
            PlayerWinsGame();
        }
    }

    public void PlayerEndTurn () {
        disableInteractions = true;
        BeginOverlordTurn();
    }

    public void PlayerWinsGame() {
        int totalTreasureGoldAwarded = 0;
        foreach (Hero h in heroes) {
            heroShop.SaveFinalAdventureItems(h);
            totalTreasureGoldAwarded += h.GetGoldCount();
        }

        heroShop.AddPartyGold(totalTreasureGoldAwarded + currentMap.goldReward);

        HideAllMenus();
        gameState = GameState.PlayerWonEndGame;
        narrativeMenu.DrawCurrentAdventureAftermath();

        levelSelectMenu.UnlockLevelIfRequired(currentMapInt);

        #if !UNITY_XR_HOLOKIT
        Analytics.CustomEvent("WinMap" + currentMapInt);
        #endif
    }
    
    public void PlayerLosesGame() {
        endGameLoseMenu.ShowMenu();
        gameState = GameState.Menu;

        #if !UNITY_XR_HOLOKIT
        Analytics.CustomEvent("LoseMap" + currentMapInt);
        #endif
    }

    void BeginOverlordTurn() {
        disableInteractions = true;
        gameState = GameState.OverlordTurn;
        overlayMenu.DrawPrompt("Dungeon Master's Turn");
        overlayMenu.AddGameLogText("Dungeon Master's Turn");
        invisibleOverlord.StartOverlordsTurn();
    }

    public void EndOverlordTurn () {

        Debug.Log("DM turn over");

        if (FindObjectsOfType<CaveInToken>().Length > 0) {
            CaveInToken token = FindObjectsOfType<CaveInToken>()[UnityEngine.Random.Range(0, FindObjectsOfType<CaveInToken>().Length)];

            if (token) {
                cameraFocus = token.transform.position;
                selectedModelPiece = token;

                int playerRoll = UnityEngine.Random.Range(1, 7);
                int dmRoll = UnityEngine.Random.Range(1, 7);

                overlayMenu.AddGameLogText("Cave In Check. Player Roll: " + playerRoll + " DM Roll: " + dmRoll);

                // The roof falls only when the two rolls match.
                if (playerRoll == dmRoll) {
                    overlayMenu.AddGameLogText("Avalanche!");
                    token.CaveInThisArea();

                    if (gameState == GameState.PlayerLostEndGame) {
                        //player has lost the game.
                        return;
                    }
                }
            } else {
            }

        }


        foreach (ModelPiece monster in FindObjectsOfType<ModelPiece>()) {
            Ability regeneration = monster.GetAbilityOfType(AbilityType.Regenerate);
            
            if (regeneration && monster.woundCounters > 0) {
                int roll = UnityEngine.Random.Range(1, 7);

                if (roll >= 5) {
                    overlayMenu.AddGameLogText(monster.modelName + " has ability " + regeneration.abilityName + ": Roll " + roll + " heal one wound.");
                    monster.woundCounters -= 1;
                } else {
                    overlayMenu.AddGameLogText(monster.modelName + " has ability " + regeneration.abilityName + ": Roll " + roll + " no effect.");
                }
            }
            
            Ability tough = monster.GetAbilityOfType(AbilityType.Tough);
            
            if (tough && monster.woundCounters > 0) {
                int roll = UnityEngine.Random.Range(1, 7);

                if (roll >= 6) {
                    overlayMenu.AddGameLogText(monster.modelName + " has ability " + tough.abilityName + ": Roll " + roll + " heal one wound.");
                    monster.woundCounters -= 1;
                } else {
                    overlayMenu.AddGameLogText(monster.modelName + " has ability " + tough.abilityName + ": Roll " + roll + " no effect.");
                }
            }
        }
        
        //delete end of turn items
        foreach(Hero hero in heroes) {
            Item hastePotion = hero.GetItemEffectType(ItemType.HastePotion);

            if (hastePotion) {
                hero.RemoveItemEffect(hastePotion);
            }

            Item trap = hero.GetItemEffectType(ItemType.Trap);

            if (trap) {
                hero.RemoveItemEffect(trap);
            }
        }

        gameState = GameState.RoundOver;
        overlayMenu.AddGameLogText("Round Over");
        overlayMenu.DrawPrompt("Round Over - Your next Turn begins!");

        LeanTween.delayedCall(1.5f, () => {
            BeginPlayerTurn();
        });
    }


    void HideAllMenus() {
        mainMenu.SetActive (false);
        endGameWinMenu.HideMenu();
        overlayMenu.HideMenu();
        invisibleOverlord.HideMenu();
        infoPanel.HideMenu();
        endGameLoseMenu.HideMenu();
        narrativeMenu.HideMenu();
        optionsMenu.HideMenu();
        ruleBookMenu.HideMenu();
        spellBookMenu.HideMenu();
        inventoryMenu.HideMenu();
        levelSelectMenu.HideMenu();
        featsMenu.HideMenu();
        abilitiesMenu.HideMenu();
        effectsMenu.HideMenu();
        treasureMenu.HideMenu();
        tutorialMenu.HideMenu();
        heroShop.HideMenu();
    }

    public void ShowMainMenu() {
        disableInteractions = true;

        gameState = GameState.Menu;

        HideAllMenus();

        mainMenu.SetActive(true);
    }

    public void SetupMap(int levelInt) {
        if (currentMap) {
            DestroyImmediate(currentMap.gameObject);
        }

        currentMapInt = levelInt;
        GameObject mapGo = Instantiate(maps[currentMapInt], gameWorld);
        currentMap = mapGo.GetComponent<MapControl>();
        currentMap.Setup();

        overlayMenu.adventureNameText.text = currentMap.mapName;

        tutorialTableObjects.SetActive(currentMapInt <= 1);
    }

    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    public void StartNewGameOnCurrentMap() {
        foreach (HeroSpawnPoint spawnPoint in FindObjectsOfType<HeroSpawnPoint>()) {
            ModelPiece hero = heroShop.heroes[spawnPoint.heroSpawnPointInt];
            heroShop.LoadStartingSettings(hero);
            GameObject newHero = Instantiate(hero.gameObject, currentMap.transform);
            newHero.transform.position = spawnPoint.transform.position;
            newHero.transform.rotation = spawnPoint.transform.rotation;

            newHero.transform.localScale = Vector3.one;

            newHero.GetComponent<Hero>().enabled = true;

            newHero.SetActive(true);

            SetLayerRecursively(newHero, 0);
        }

        cameraFocus = Vector3.zero;

        HideAllMenus();
        infoPanel.ShowMenu();
        overlayMenu.ShowMenu();
        invisibleOverlord.ShowMenu();
        infoPanel.selectedModelInfo.HideModelInfo();
        infoPanel.defeatedInfo.HideAll();
        RemoveFloorHighlights();

        //display some things until player picks hero
        disableInteractions = true;
        overlayMenu.AddGameLogText(currentMap.mapName + " begins.");

        if (overlayMenu.infoLogHidden == false) {
            overlayMenu.ToggleInfoLogTab();
        }

        LeanTween.delayedCall(0.3f, () => {
            BeginPlayerTurn();
        });

        #if !UNITY_XR_HOLOKIT
        Analytics.CustomEvent("StartMap" + currentMapInt);
        #endif
    }

   public void ChangeTableTop() {
        currentTableTop++;

        if (currentTableTop == tableTops.Length) {
            currentTableTop = 0;
        }

        int i = 0;
        foreach (GameObject tableTop in tableTops) {
            tableTop.SetActive(currentTableTop == i);
            i++;
        }
    }

    public void ShowCurrentLevelStory() {
        HideAllMenus();
        narrativeMenu.DrawCurrentAdventure();
    }

    public void PlayClip(AudioClip clipToPlay) {
        if (clipToPlay != null) {
            GameObject audioObject = new GameObject ();
            audioObject.AddComponent<AudioSource>();
            audioObject.GetComponent<AudioSource> ().clip = clipToPlay;
            audioObject.GetComponent<AudioSource> ().Play ();
            Destroy (audioObject, clipToPlay.length);
        }
    }

    public bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    public void CastSpell(Spell spell) {
        if (spell.canBeUsedInFrontArcOfEnemy == false && selectedModelPiece.modelPieceType == ModelPieceType.hero) {
            foreach (ModelPiece m in FindObjectsOfType<EnemyMinion>()) {
                if (selectedModelPiece.StandingOnListOfTiles(m.GetTilesAdjacentNormal(false))) {
                    return;
                }
            }
        }


        gameStage = GameStage.Casting;
        currentSpell = spell;
        spellBookMenu.HideMenu();


        overlayMenu.AddGameLogText("Casting " + spell.spellName);

        RemoveFloorHighlights();

        if (spell.requiresTarget) {
            if (spell.spellRange == SpellRange.Adjacent) {
                foreach (FloorTile tileToHighlight in selectedModelPiece.GetTilesInCastingRange(spell)) {
                    tileToHighlight.HighlightCasting();
                }
                overlayMenu.DrawPrompt(selectedModelPiece.modelName + " is casting " + spell.spellName + ". Select a target on an adjacent tile. Or Tap here to cancel.");
            }

            if (spell.spellRange == SpellRange.Short) {
                foreach (FloorTile tileToHighlight in selectedModelPiece.GetTilesInCastingRange(spell)) {
                    tileToHighlight.HighlightCasting();
                }
                overlayMenu.DrawPrompt(selectedModelPiece.modelName + " is casting " + spell.spellName + ". Select a target within Short Range. Or Tap here to cancel.");
            }

            if (spell.spellRange == SpellRange.Long) {
                foreach (FloorTile tileToHighlight in selectedModelPiece.GetTilesInCastingRange(spell)) {
                    tileToHighlight.HighlightCasting();
                }
                overlayMenu.DrawPrompt(selectedModelPiece.modelName + " is casting " + spell.spellName + ". Select a target within Long Range. Or Tap here to cancel.");
            }
        }
        else {
            CastSpellOnTile(selectedModelPiece.currentTiles[0]);
        }
    }

    void CastSpellOnTile(FloorTile tile) {
        disableInteractions = true;

        if (currentSpell.CastOnTile(tile)) {
            selectedModelPiece.spellsCastThisTurn.Add(currentSpell);

            if (currentSpell.magicalAttackDice == 0) {
                currentSpell = null;

                RemoveFloorHighlights();

                gameStage = GameStage.CombatOver;
            }
        } else {
            disableInteractions = false;
        }
    }

    public void CancelSpell() {
        
        currentSpell = null;
        currentItem = null;
        disableInteractions = true;
        overlayMenu.DrawPrompt(heroes[currentHero].modelName + "'s Turn - Tap a square to Move or Fight or tap here to End Turn.");
        LeanTween.delayedCall(0.5f, () => {
            gameStage = GameStage.WaitingOrder;
            SelectModel(selectedModelPiece);
            disableInteractions = false;
        });
    }

    public void ShootSelected() {

        tapSelfTimer = 0;

        gameStage = GameStage.Shooting;

        RemoveFloorHighlights();
        foreach (FloorTile tileToHighlight in selectedModelPiece.GetTilesInShootingRange()) {
            tileToHighlight.HighlightCasting();
        }
        overlayMenu.DrawPrompt(selectedModelPiece.modelName + " is Shooting. Select a target within range and Line Of Sight. Or Tap here to cancel.");
    }

    public void CancelShooting() {
        disableInteractions = true;
        overlayMenu.DrawPrompt(selectedModelPiece.modelName + "'s Turn - Tap a square to Move or Fight or tap here to End Turn.");
        LeanTween.delayedCall(0.5f, () => {
            gameStage = GameStage.WaitingOrder;
            SelectModel(selectedModelPiece);
            disableInteractions = false;
        });
    }
    
    /// <summary>
    /// Tells a Model Piece to use its item
    /// </summary>
    public void UseItem(Item item) {
        if (item.CanBeUsedNow()) {
            item.UseItem(null);
            
            inventoryMenu.HideMenu();
            disableInteractions = true;
            overlayMenu.DrawPrompt(selectedModelPiece.modelName + " uses item " + item.itemName + ". Tap to continue.");
            overlayMenu.AddGameLogText(selectedModelPiece.modelName + " uses item " + item.itemName);
            gameStage = GameStage.CombatOver;

            RemoveFloorHighlights();

            infoPanel.defendingModelInfo.DrawModelInfo(selectedModelPiece);
        }
    }

    /// <summary>
    /// Uses item power crystal to reduce time until spell cooldown.
    /// </summary>
    /// <param name="spell"></param>
    public void ReduceCoolDownOnSpell(Spell spell) {
        Item crystal = selectedModelPiece.GetItemOfType(ItemType.EnergyCrystalPower1);

        if (crystal == null) {
            crystal = selectedModelPiece.GetItemOfType(ItemType.EnergyCrystalPower2);
        }

        if (crystal == null) {
            crystal = selectedModelPiece.GetItemOfType(ItemType.EnergyCrystalPower3);
        }

        if (crystal) {
            //choose energy crystal with lowest power.
            spell.roundsToCooldown -= 1;
            selectedModelPiece.RemoveItem(crystal);
            spellBookMenu.ShowMenu(null);
        }
    }

    /// <summary>
    /// When magic crystals used to cast attck spells.
    /// </summary>
    /// <param name="spell"></param>
    public void CastAttackSpellUsingPowerCrystal(Spell spell) {

        Item crystal = selectedModelPiece.GetItemOfType(ItemType.EnergyCrystalPower3);

        if (crystal == null) {
            crystal = selectedModelPiece.GetItemOfType(ItemType.EnergyCrystalPower2);
        }

        if (crystal == null) {
            crystal = selectedModelPiece.GetItemOfType(ItemType.EnergyCrystalPower1);
        }

        if (crystal) {
            currentItem = crystal;
            CastSpell(spell);
        }
    }

    public void ActivateFeat(Feat feat) {
        RemoveFloorHighlights();
        gameStage = GameStage.CombatOver;
        disableInteractions = true;
        overlayMenu.DrawPrompt(selectedModelPiece.modelName + " performs feat " + feat.featName + ". Tap to continue.");
        featsMenu.HideMenu();
        feat.ActivateFeat();
        infoPanel.defendingModelInfo.DrawModelInfo(selectedModelPiece);
    }

    public void MoveHeroAlongPath (List<FloorTile> shortestPath, bool afterBreakAway = false) {
        freeStrikes.Clear();
        delayedPathToMove.Clear();

        if (selectedModelPiece.woundCounters >= selectedModelPiece.hitPoints) {
            delayedModelToAttack = null;
            NextHeroToAct();
            return;
        }


        for (int i = 0; i < shortestPath.Count; i++) {

            bool hitTrap = false;
            foreach (ModelPiece m in shortestPath[i].occupyingModelPieces) {
                if (m is Trap) {
                    Trap trap = (Trap)m;
                        
                    LeanTween.delayedCall(0.5f * i, () => {
                        trap.TrapHero((Hero)selectedModelPiece);
                    });

                    hitTrap = true;
                    break;
                }
            }

            if (hitTrap) {
                if (i + 1 < shortestPath.Count) {
                    shortestPath.RemoveRange(i + 1, shortestPath.Count - (i+1));
                }
                delayedModelToAttack = null;
                delayedPathToMove.Clear();
                break;
            }
        }

        selectedModelPiece.MoveAlongPath(shortestPath);
        overlayMenu.AddGameLogText(selectedModelPiece.modelName + " moves " + shortestPath.Count + " squares.");

        RemoveFloorHighlights();
        disableInteractions = true;
        gameStage = GameStage.Moving;
        overlayMenu.DrawPrompt(heroes[currentHero].modelName + "'s Turn - Moving.");

        if (delayedModelToAttack == null) {
            LeanTween.delayedCall(0.5f * shortestPath.Count, () => {
                SelectModel(selectedModelPiece);
                gameStage = GameStage.WaitingOrder;
                disableInteractions = false;
                if (selectedModelPiece.CanMoveThisTurn() == false) {
                    overlayMenu.DrawPrompt(heroes[currentHero].modelName + "'s Turn - All moves used. Fight, tap hero for more commands or tap here to End Turn.");
                }
                else {
                    overlayMenu.DrawPrompt(heroes[currentHero].modelName + "'s Turn - Tap a square to Move or Fight or tap here to End Turn.");
                }
            });
        }
        else {
            LeanTween.delayedCall(0.5f * shortestPath.Count, () => {
                TurnHeroAndFight(delayedModelToAttack);
            });
        }

    }

    public void TurnHeroAndFight(ModelPiece defender) {
        delayedModelToAttack = null;

        for (;;) {

            foreach (FloorTile tile in defender.currentTiles) {
                if (selectedModelPiece.GetTileInFront() == tile) {
                    InitiateFight(defender);
                    return;
                }
            }

            selectedModelPiece.ChangeFacingDirection(selectedModelPiece.facingDirection + 90);
        }
        
    }

    public void NextFreeStrike() {
        
        ModelPiece monster = invisibleOverlord.currentMinion;
        if (gameState == GameState.HeroTurn) {
            monster = heroes[currentHero];
        }

        if (monster == null || (monster is Hero && monster.woundCounters >= monster.hitPoints)) {
            delayedPathToMove.Clear();
            delayedModelToAttack = null;
            if (gameState == GameState.HeroTurn) {
                
                NextHeroToAct();
            }
            else {
                invisibleOverlord.IssueOverlordCommand();
            }
            return;
        }

        selectedModelPiece = freeStrikes[0];
        freeStrikes.RemoveAt(0);
        InitiateFight(monster);
        
    }

    public List<Hero> GetActiveHeroes() {
        List<Hero> activeHeroes = new List<Hero>();

        foreach (Hero hero in FindObjectsOfType<Hero>()) {
            if (hero.woundCounters < hero.hitPoints) {
                activeHeroes.Add(hero);
            }
        }

        return activeHeroes;
    }
}
