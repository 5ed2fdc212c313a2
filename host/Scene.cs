// The host's scene: builds in code what Unity would load from the scene, with blank placeholder art.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds what Unity would load from the scene and its prefabs, with blank placeholder art: the
/// GameControl with every menu and object it references, the camera, the board's surroundings, the
/// UI the menus read, and the prefabs that are not game pieces or cards (Content builds those and
/// the maps). A button's text names the host command that presses it.
/// </summary>
public static class Scene
{
    /// <summary>The root objects of the scene, in scene order (Commands walks them).</summary>
    internal static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>The inactive container that holds the prefabs.</summary>
    internal static Transform prefabs;

    /// <summary>Builds the scene and returns its GameControl; run a frame to start it.</summary>
    public static GameControl Build()
    {
        // Clearing the list makes a second Build start fresh, so the wake loop below switches on
        // only the roots made by this call.
        roots.Clear();

        // The container holding every prefab is never put in roots, so the wake loop leaves it
        // inactive. Its children are then inactive in the hierarchy, and their components do not
        // wake while they sit there as templates.
        GameObject prefabsGO = new GameObject("Prefabs");
        prefabsGO.SetActive(false);
        // This has to be set before any helper that builds under prefabs runs. That covers Prefab,
        // PrefabUi, BuildInventoryMenu, BuildInvisibleOverlord and Content.Build.
        prefabs = prefabsGO.transform;

        // Everything is built under inactive roots and switched on at the end, as a scene load
        // wakes its objects only once all of them exist and are wired.
        GameObject gcGO = Root("GameControl");
        // The GameControl is made first so each builder below can put it in its menu's gc field
        // before anything wakes.
        GameControl gc = gcGO.AddComponent<GameControl>();

        // ---- camera ----
        GameObject camGO = Root("Main Camera");
        // The AR camera below carries the same tag. Its root is the one the wake loop skips, so at
        // start only this camera is both tagged and active.
        camGO.tag = "MainCamera";
        Camera cam = camGO.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5f;
        camGO.transform.position = new Vector3(0, 10, 0);
        // A 90° turn about x points the camera's forward axis from +z to −y. From 10 units up it
        // then looks straight down on the board's plane.
        camGO.transform.rotation = Quaternion.Euler(90, 0, 0);
        CameraControl camControl = camGO.AddComponent<CameraControl>();
        camControl.gc = gc;
        // These offsets repeat the position and rotation just given to the camera, so the camera's
        // starting pose and its CameraControl values agree.
        camControl.positionOffset = new Vector3(0, 10, 0);
        camControl.angleOffset = new Vector3(90, 0, 0);
        GameObject menuView = Root("MenuView");
        // MenuView sits two units above the main camera with the same downward rotation.
        // CameraControl gets only its transform, as a pose to use.
        menuView.transform.position = new Vector3(0, 12, 0);
        menuView.transform.rotation = Quaternion.Euler(90, 0, 0);
        camControl.menuView = menuView.transform;

        // ---- the board's surroundings ----
        GameObject world = Root("GameWorld");
        // The board's surroundings are all parented here: table tops, tutorial objects, selection
        // effects and the shadow plane.
        gc.gameWorld = world.transform;

        // Two table tops are built and only one is shown at a time; which one is chosen by
        // currentTableTop.
        gc.tableTops = new GameObject[2];
        for (int i = 0; i < gc.tableTops.Length; i++)
        {
            GameObject table = Child("TableTop" + (i + 1), world.transform);
            // The box is centred on the table's position and is 1 unit tall. At y −0.6 it spans
            // −1.1 to −0.1 in the world's local space, so its top face lies just under the board's
            // plane.
            table.transform.localPosition = new Vector3(0, -0.6f, 0);
            table.AddComponent<TableTop>();
            BoxCollider box = table.AddComponent<BoxCollider>();
            box.size = new Vector3(40, 1, 40);
            // Only the first table starts active. This has to agree with currentTableTop set to 0
            // below; changing one without the other leaves the shown table and the index out of
            // step.
            table.SetActive(i == 0);
            gc.tableTops[i] = table;
        }
        gc.currentTableTop = 0;

        GameObject tutorialObjects = Child("TutorialTableObjects", world.transform);
        // The rule book and the candle stand on the same side, x −8, four units either side of z
        // 0.
        Child("RuleBook", tutorialObjects.transform).transform.localPosition = new Vector3(-8, 0, -4);
        Particles("Candle", tutorialObjects.transform).transform.localPosition = new Vector3(-8, 0, 4);
        gc.tutorialTableObjects = tutorialObjects;

        // Both effects go through Particles, so they carry a ParticleScale as well as a
        // ParticleSystem.
        gc.selectedCharEffect = Particles("SelectedCharEffect", world.transform);
        gc.defendingCharEffect = Particles("DefendingCharEffect", world.transform);

        GameObject shadowPlane = Child("ARShadowPlane", world.transform);
        // The shadow plane starts hidden. Only ARModeMenu holds a reference to it.
        shadowPlane.SetActive(false);

        // This root is the one exception in the wake loop, so the AR camera and everything under
        // it stay inactive after Build.
        GameObject arCameraManager = Root("ARCameraManager");
        GameObject arCamera = Child("ARCamera", arCameraManager.transform);
        arCamera.tag = "MainCamera";
        Camera arCam = arCamera.AddComponent<Camera>();
        arCam.orthographic = true;
        arCam.orthographicSize = 0.5f;
        // The AR camera sits one unit up and one back, tilted 45° down toward the origin. Its
        // orthographic size is a tenth of the main camera's.
        arCamera.transform.position = new Vector3(0, 1, -1);
        arCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
        arCameraManager.SetActive(false);

        // ---- sound, frame time, input ----
        GameObject music = Root("MusicControl");
        // The AudioSource is added before MusicControl, so it already exists on the object when
        // MusicControl wakes.
        music.AddComponent<AudioSource>();
        MusicControl musicControl = music.AddComponent<MusicControl>();
        // The two pieces are silent clips of 4 and 5 seconds, made by Clip.
        musicControl.musicPieces = new AudioClip[] { Clip("Music1", 4f), Clip("Music2", 5f) };

        Root("FPSDisplay").AddComponent<FPSDisplay>();
        Root("EventSystem").AddComponent<EventSystem>();

        gc.audioMiss = Clip("Miss", 1f);
        gc.audioFightStart = Clip("FightStart", 1f);

        // ---- prefabs ----
        gc.movementHighlightPrefab = Prefab("MovementHighlight");
        gc.attackHighlightPrefab = Prefab("AttackHighlight");
        gc.pathHighlightPrefab = Prefab("PathHighlight");
        gc.castingHighlightPrefab = Prefab("CastingHighlight");

        // ---- UI ----
        GameObject canvas = Root("Canvas");
        // Adding a RectTransform first swaps the object's Transform for one. The cast on the next
        // line depends on that, and it happens before the Canvas is added.
        canvas.AddComponent<RectTransform>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1280, 720);
        canvas.AddComponent<Canvas>();
        Transform ui = canvas.transform;

        // Each menu becomes a child of the canvas in the order of these calls. Later siblings draw
        // over earlier ones in Unity's UI, so this order decides which panel covers which. Most
        // builders return the menu's component, but the main menu comes back as a bare GameObject.
        gc.mainMenu = BuildMainMenu(ui);
        gc.levelSelectMenu = BuildLevelSelectMenu(ui, gc);
        gc.heroShop = BuildHeroShop(ui, gc);
        gc.narrativeMenu = BuildNarrativeMenu(ui, gc);
        gc.infoPanel = BuildInfoPanel(ui, gc);
        gc.overlayMenu = BuildOverlayMenu(ui, gc);
        gc.invisibleOverlord = BuildInvisibleOverlord(ui, gc);
        gc.spellBookMenu = BuildSpellBookMenu(ui, gc);
        gc.inventoryMenu = BuildInventoryMenu(ui, gc);
        gc.featsMenu = BuildFeatsMenu(ui, gc);
        gc.abilitiesMenu = BuildAbilitiesMenu(ui, gc);
        gc.effectsMenu = BuildEffectsMenu(ui, gc);
        gc.treasureMenu = BuildTreasureMenu(ui, gc);
        gc.tutorialMenu = BuildTutorialMenu(ui, gc);
        gc.endGameWinMenu = BuildWinMenu(ui, gc);
        // The lose menu and the rule book get no GameControl here; their builders set no gc field.
        gc.endGameLoseMenu = BuildLoseMenu(ui);
        gc.optionsMenu = BuildOptionsMenu(ui, gc);
        gc.ruleBookMenu = BuildRuleBookMenu(ui);
        // AR mode gets both cameras' objects and the shadow plane, the objects it switches
        // between.
        gc.aRModeMenu = BuildARModeMenu(ui, gc, camGO, arCameraManager, shadowPlane);

        // Wakes the scene: Awake and OnEnable run now, Start with the first frame.
        foreach (GameObject root in roots)
        {
            // The AR camera manager is left out, so it stays inactive, as does the prefabs
            // container, which never entered roots.
            if (root != arCameraManager)
            {
                root.SetActive(true);
            }
        }

        // Content is built after the scene wakes. It gets the GameControl and the still-inactive
        // prefabs container for the pieces, cards and maps.
        Content.Build(gc, prefabs);

        return gc;
    }

    // ---------------------------------------------------------------- menus

    static GameObject BuildMainMenu(Transform ui)
    {
        // Built with Ui rather than Menu, so the main menu has no CanvasGroup. It is hidden by the
        // SetActive call at the end instead.
        GameObject menu = Ui("MainMenu", ui);
        Label("Title", menu.transform, "Main Menu");
        Button("PlayButton", menu.transform, "Play (click LevelSelectMenu.ShowMenu)");
        Button("ShopButton", menu.transform, "Hero Shop (click HeroShop.ShowMenu)");
        Button("TutorialButton", menu.transform, "Tutorial (click TutorialMenu.ShowTutorial)");
        Button("RuleBookButton", menu.transform, "Rule Book (click RuleBookMenu.ShowMenu)");
        Button("OptionsButton", menu.transform, "Options (click OptionsMenu.ShowMenu)");
        Button("ARButton", menu.transform, "AR Mode (click ARModeMenu.StartARMode)");
        menu.SetActive(false);
        return menu;
    }

    static LevelSelectMenu BuildLevelSelectMenu(Transform ui, GameControl gc)
    {
        // Menu gives the panel a CanvasGroup at alpha 0 and leaves it inactive, so each such menu
        // starts hidden and transparent.
        GameObject go = Menu("LevelSelectMenu", ui);
        LevelSelectMenu menu = go.AddComponent<LevelSelectMenu>();
        menu.gc = gc;
        Label("Title", go.transform, "Choose a Level");
        // Level indexes in the commands are zero-based: the first level is SelectLevel 0.
        Button("Level1Button", go.transform, "Level 1 (click LevelSelectMenu.SelectLevel 0)");
        Button("Level2Button", go.transform, "Level 2 (click LevelSelectMenu.SelectLevel 1)");
        Button("BackButton", go.transform, "Back (click LevelSelectMenu.HideMenu)");
        return menu;
    }

    static HeroShop BuildHeroShop(Transform ui, GameControl gc)
    {
        GameObject go = Menu("HeroShop", ui);
        HeroShop shop = go.AddComponent<HeroShop>();
        shop.gc = gc;
        Label("Title", go.transform, "Hero Shop");
        shop.modelInfo = BuildModelInfo("ModelInfo", go.transform);
        shop.partyGoldText = Label("PartyGoldText", go.transform);
        shop.itemPanel = BuildItemPanel("ItemPanel", go.transform);

        // Each row holds eight buttons, and its hint label lists indexes 0 to 7.
        shop.weaponButtons = ItemButtons("WeaponButtons", go.transform, "Weapon", "HeroShop.SelectWeapon");
        shop.armorButtons = ItemButtons("ArmorButtons", go.transform, "Armour", "HeroShop.SelectArmor");

        // These are blank 4×4 sprites held by the shop to swap onto its buttons.
        shop.emptyButtonSprite = Blank("EmptyButton");
        shop.itemOwnedSprite = Blank("ItemOwned");
        shop.itemNotOwnedSprite = Blank("ItemNotOwned");
        shop.spellEnabledSprite = Blank("SpellEnabled");
        shop.spellDisabledSprite = Blank("SpellDisabled");

        // Each school field holds the Image on that school's button, not the Button itself.
        shop.fireButtonImage = SchoolButton(go.transform, "Fire");
        shop.waterButtonImage = SchoolButton(go.transform, "Water");
        shop.airButtonImage = SchoolButton(go.transform, "Air");
        shop.earthButtonImage = SchoolButton(go.transform, "Earth");

        GameObject warning = Ui("WarningMessage", go.transform);
        // The warning starts fully transparent as well as inactive, so showing it takes both
        // switching it on and raising its alpha.
        warning.AddComponent<CanvasGroup>().alpha = 0f;
        Label("Text", warning.transform);
        warning.SetActive(false);
        shop.warningMessage = warning;

        Button("NextHeroButton", go.transform, "Next Hero (click HeroShop.NextHero)");
        Button("DoneButton", go.transform, "Done (click HeroShop.HideMenu)");
        shop.audioBuyItem = Clip("BuyItem", 1f);
        return shop;
    }

    static Transform ItemButtons(string name, Transform parent, string kind, string command)
    {
        GameObject row = Ui(name, parent);
        // The index i is part of each button's name: WeaponButton0 to WeaponButton7 for weapons.
        for (int i = 0; i < 8; i++)
        {
            GameObject button = Ui(kind + "Button" + i, row.transform);
            button.AddComponent<Button>();
            // Each button gets two child images in a fixed order, Icon then Owned. The button
            // object itself has no Image.
            Img("Icon", button.transform);
            Img("Owned", button.transform);
        }
        // The hint is parented to the row's parent, not the row, so the row's children are exactly
        // the eight buttons.
        Label("Hint", parent, kind + "s: click " + command + " 0..7");
        return row.transform;
    }

    static Image SchoolButton(Transform parent, string school)
    {
        // Unlike Button, this puts the Image on the button object last, after the Text child, and
        // returns that Image.
        GameObject button = Ui(school + "Button", parent);
        button.AddComponent<Button>();
        Label("Text", button.transform, school + " magic (click HeroShop.ToggleMagicSchool " + school + ")");
        return button.AddComponent<Image>();
    }

    static NarrativeMenu BuildNarrativeMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("NarrativeMenu", ui);
        NarrativeMenu menu = go.AddComponent<NarrativeMenu>();
        menu.gc = gc;
        GameObject slider = Ui("SliderPanel", go.transform);
        // The vertical layout group stacks pages added under the slider with 20 units between
        // them.
        slider.AddComponent<VerticalLayoutGroup>().spacing = 20f;
        menu.sliderPanel = slider.transform;
        Button("NextButton", go.transform, "Next (click NarrativeMenu.NextButton)");
        menu.audioPageTurn = Clip("PageTurn", 1f);

        // Three page templates of the same width, 800, at heights 150, 300 and 400. They are built
        // under the inactive prefabs container. The header page also starts at alpha 0.
        GameObject header = PrefabUi("HeaderPage", 800, 150);
        header.AddComponent<CanvasGroup>().alpha = 0f;
        Label("HeaderText", header.transform);
        menu.headerPagePrefab = header;

        GameObject normal = PrefabUi("NormalPage", 800, 300);
        normal.AddComponent<Image>();
        Label("NormalText", normal.transform);
        menu.normalPagePrefab = normal;

        GameObject image = PrefabUi("ImagePage", 800, 400);
        image.AddComponent<Image>();
        Img("Image", image.transform);
        menu.imagePagePrefab = image;
        return menu;
    }

    static ModelInfo BuildModelInfo(string name, Transform parent)
    {
        // ModelInfo holds two labels, name and stats, and starts hidden.
        GameObject go = Ui(name, parent);
        ModelInfo info = go.AddComponent<ModelInfo>();
        info.nameText = Label("NameText", go.transform);
        info.statsText = Label("StatsText", go.transform);
        go.SetActive(false);
        return info;
    }

    static ItemPanel BuildItemPanel(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        ((RectTransform)go.transform).sizeDelta = new Vector2(300, 400);
        ItemPanel panel = go.AddComponent<ItemPanel>();
        panel.itemNameText = Label("ItemNameText", go.transform);
        panel.itemImage = Img("ItemImage", go.transform);
        panel.itemDescriptionText = Label("ItemDescriptionText", go.transform);
        panel.useItemButton = Button("UseItemButton", go.transform, "Use (click ItemPanel.UseItem)");
        panel.buyItemButton = Button("BuyItemButton", go.transform, "Buy (click ItemPanel.BuyItem)");
        return panel;
    }

    static InfoPanel BuildInfoPanel(Transform ui, GameControl gc)
    {
        GameObject go = Ui("InfoPanel", ui);
        InfoPanel panel = go.AddComponent<InfoPanel>();
        panel.gc = gc;
        // The selected and defending model infos are two separate ModelInfo objects, each starting
        // hidden.
        panel.selectedModelInfo = BuildModelInfo("SelectedModelInfo", go.transform);
        panel.defendingModelInfo = BuildModelInfo("DefendingModelInfo", go.transform);
        // The Effects and Abilities buttons are children of the defending info, so they show and
        // hide with it.
        Button("EffectsButton", panel.defendingModelInfo.transform, "Effects (click EffectsMenu.ShowMenu)");
        Button("AbilitiesButton", panel.defendingModelInfo.transform, "Abilities (click AbilitiesMenu.ShowMenu)");

        // The four defeat flags each start hidden inside a hidden DefeatedInfo, and that whole
        // panel starts hidden too.
        GameObject defeated = Ui("DefeatedInfo", go.transform);
        DefeatedInfo info = defeated.AddComponent<DefeatedInfo>();
        info.destroyedImage = Flag("DestroyedImage", defeated.transform, "Destroyed");
        info.bonedImage = Flag("BonedImage", defeated.transform, "Boned");
        info.crippledImage = Flag("CrippledImage", defeated.transform, "Crippled");
        info.vsImage = Flag("VsImage", defeated.transform, "VS");
        defeated.SetActive(false);
        panel.defeatedInfo = info;
        go.SetActive(false);
        return panel;
    }

    static OverlayMenu BuildOverlayMenu(Transform ui, GameControl gc)
    {
        GameObject go = Ui("OverlayMenu", ui);
        OverlayMenu menu = go.AddComponent<OverlayMenu>();
        menu.gc = gc;
        menu.adventureNameText = Label("AdventureNameText", go.transform);

        // The prompt backdrop sits 250 units below its anchor, with its text as a child, so the
        // two move together.
        GameObject prompt = Ui("PromptBG", go.transform);
        prompt.AddComponent<Image>();
        ((RectTransform)prompt.transform).anchoredPosition = new Vector2(0, -250);
        menu.promptText = Label("PromptText", prompt.transform);
        menu.promptBG = prompt;
        // This button's label names GameControl.ConfirmFightOrEnd as the command behind tapping
        // the prompt.
        menu.confirmButton = Button("ConfirmButton", go.transform, "(tap the prompt: click GameControl.ConfirmFightOrEnd)");

        GameObject log = Ui("InfoLog", go.transform);
        ((RectTransform)log.transform).anchoredPosition = new Vector2(-96, 0);
        Button("InfoLogTab", log.transform, "Game Log (click OverlayMenu.ToggleInfoLogTab)");
        // The tab shows one picture or the other: the log is closed or open.
        Image expand = Img("ExpandImage", log.transform), hide = Img("HideImage", log.transform);
        expand.sprite = Blank("GameLogClosed");
        hide.sprite = Blank("GameLogOpen");
        menu.infoLogExpandImage = expand.gameObject;
        menu.infoLogHideImage = hide.gameObject;
        // At start only HideImage, the one holding the "open" sprite, is active.
        menu.infoLogExpandImage.SetActive(false);
        menu.gameLogText = Label("GameLogText", log.transform);
        menu.infoLog = log;

        GameObject counters = Ui("HeroCounters", go.transform);
        // Counters are built with zero-based numbers 0 to 3; HeroCounter turns each into a
        // one-based name.
        menu.heroCounter1 = HeroCounter(counters.transform, 0);
        menu.heroCounter2 = HeroCounter(counters.transform, 1);
        menu.heroCounter3 = HeroCounter(counters.transform, 2);
        menu.heroCounter4 = HeroCounter(counters.transform, 3);

        menu.missImage = Flag("MissImage", go.transform, "Miss");
        menu.hitImage = Flag("HitImage", go.transform, "Hit");

        // All six action buttons start transparent and inactive through FadingButton.
        menu.rotateLeftButton = FadingButton("RotateLeftButton", go.transform, "Rotate Left (click OverlayMenu.RotateLeft)");
        menu.rotateRightButton = FadingButton("RotateRightButton", go.transform, "Rotate Right (click OverlayMenu.RotateRight)");
        menu.spellBookButton = FadingButton("SpellBookButton", go.transform, "Spell Book (click SpellBookMenu.ShowMenu)");
        menu.shootButton = FadingButton("ShootButton", go.transform, "Shoot (click GameControl.ShootSelected)");
        menu.inventoryButton = FadingButton("InventoryButton", go.transform, "Inventory (click InventoryMenu.ShowMenu)");
        menu.featsButton = FadingButton("FeatsButton", go.transform, "Feats (click FeatsMenu.ShowMenu)");

        // Both dice templates live under the prefabs container and carry a DiceControl.
        GameObject dice = Prefab("AttackDice");
        dice.AddComponent<DiceControl>();
        menu.attackDicePrefab = dice;
        dice = Prefab("DefenceDice");
        dice.AddComponent<DiceControl>();
        menu.defenceDicePrefab = dice;

        GameObject bar = Ui("QuickSlotBar", go.transform);
        QuickSlotBar quickSlotBar = bar.AddComponent<QuickSlotBar>();
        quickSlotBar.gc = gc;
        quickSlotBar.emptySprite = Blank("EmptySlot");
        // Ten slots, each a Button with an Image that starts on the shared empty sprite. The hint
        // on the next lines is parented to the overlay menu, so the bar's children are exactly
        // these ten slots.
        for (int i = 0; i < 10; i++)
        {
            GameObject slot = Ui("Slot" + i, bar.transform);
            slot.AddComponent<Button>();
            slot.AddComponent<Image>().sprite = quickSlotBar.emptySprite;
        }
        Label("Hint", go.transform, "Quick slots: click QuickSlotBar.QuickSlotTap 0..9");
        menu.quickSlotBar = quickSlotBar;

        go.SetActive(false);
        return menu;
    }

    static Image HeroCounter(Transform parent, int number)
    {
        // The number is zero-based in the command and one-based in names: number 2 gives
        // HeroCounter3, "Hero 3", and "ShowHeroInfo 2".
        GameObject counter = Ui("HeroCounter" + (number + 1), parent);
        counter.AddComponent<Button>();
        Image image = counter.AddComponent<Image>();
        Label("Text", counter.transform, "Hero " + (number + 1) + " (click OverlayMenu.ShowHeroInfo " + number + ")");
        // Every counter starts hidden; only the returned Image is kept by the overlay menu.
        counter.SetActive(false);
        return image;
    }

    static GameObject FadingButton(string name, Transform parent, string text)
    {
        GameObject button = Button(name, parent, text);
        // A fading button is hidden in two ways, alpha 0 and inactive, unlike a plain Button.
        button.AddComponent<CanvasGroup>().alpha = 0f;
        button.SetActive(false);
        return button;
    }

    static InvisibleOverlord BuildInvisibleOverlord(Transform ui, GameControl gc)
    {
        GameObject go = Ui("InvisibleOverlord", ui);
        InvisibleOverlord overlord = go.AddComponent<InvisibleOverlord>();
        overlord.gc = gc;
        // The card holds four text fields under one Image, none of which is stored in a field
        // here.
        GameObject card = Ui("IOCardUI", go.transform);
        card.AddComponent<Image>();
        Label("NumberText", card.transform);
        Label("ThreatText", card.transform);
        Label("OrderText", card.transform);
        Label("InterruptText", card.transform);
        overlord.iOCardUI = card;
        overlord.audioSummon = Clip("Summon", 1f);
        // The summon effect is built straight under the prefabs container, so it stays inactive
        // there as a template.
        overlord.summonEffectPrefab = Particles("SummonEffect", prefabs);
        go.SetActive(false);
        return overlord;
    }

    static SpellBookMenu BuildSpellBookMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("SpellBookMenu", ui);
        SpellBookMenu menu = go.AddComponent<SpellBookMenu>();
        menu.gc = gc;
        Label("Title", go.transform, "Spell Book");
        // The menu keeps the inner Content rect, not the ScrollView around it.
        menu.contentRect = ScrollContent(go.transform);
        Button("CloseButton", go.transform, "Close (click SpellBookMenu.HideMenu)");

        // The spell panel template is 300×400 and sits in the inactive prefabs container.
        GameObject panelGO = PrefabUi("SpellPanel", 300, 400);
        SpellPanel panel = panelGO.AddComponent<SpellPanel>();
        panel.nameText = Label("NameText", panelGO.transform);
        panel.rangeText = Label("RangeText", panelGO.transform);
        panel.magicSchoolText = Label("MagicSchoolText", panelGO.transform);
        panel.descriptionText = Label("DescriptionText", panelGO.transform);
        panel.lOSText = Label("LOSText", panelGO.transform);
        panel.frontArcText = Label("FrontArcText", panelGO.transform);
        panel.LOSImageOn = Img("LOSImageOn", panelGO.transform);
        panel.LOSImageOff = Img("LOSImageOff", panelGO.transform);
        panel.MagicSchoolImage = Img("MagicSchoolImage", panelGO.transform);
        panel.castSpellButton = Button("CastSpellButton", panelGO.transform, "Cast (click SpellPanel.CastSpell)");
        panel.castAttackSpellUsingPowerCrystalButton = Button("CastUsingCrystalButton", panelGO.transform, "Cast using a crystal (click SpellPanel.CastAttackSpellUsingPowerCrystal)");
        // The button's own Text child holds "Reduce Cooldown". The hint is a second label beside
        // it, so the command text stays readable.
        panel.reduceCoolDownButton = Button("ReduceCoolDownButton", panelGO.transform, "Reduce Cooldown");
        // The panel writes the crystal's name over the button's text, so the command has its own label.
        Label("Hint", panel.reduceCoolDownButton.transform, "(click SpellPanel.ReduceCoolDown)");
        menu.spellPanelPrefab = panelGO;
        return menu;
    }

    static InventoryMenu BuildInventoryMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("InventoryMenu", ui);
        InventoryMenu menu = go.AddComponent<InventoryMenu>();
        menu.gc = gc;
        Label("Title", go.transform, "Inventory");
        menu.contentRect = ScrollContent(go.transform);
        Button("CloseButton", go.transform, "Close (click InventoryMenu.HideMenu)");
        // Only the panel's GameObject is stored. It is the same shape as the shop's ItemPanel but
        // lives under the prefabs container.
        menu.itemPanelPrefab = BuildItemPanel("ItemPanel", prefabs).gameObject;
        return menu;
    }

    static FeatsMenu BuildFeatsMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("FeatsMenu", ui);
        FeatsMenu menu = go.AddComponent<FeatsMenu>();
        menu.gc = gc;
        Label("Title", go.transform, "Feats");
        menu.contentRect = ScrollContent(go.transform);
        Button("CloseButton", go.transform, "Close (click FeatsMenu.HideMenu)");

        GameObject panelGO = PrefabUi("FeatPanel", 300, 400);
        // The feat panel reuses the item-style field names, but its button is labelled as
        // performing a feat.
        FeatPanel panel = panelGO.AddComponent<FeatPanel>();
        panel.itemNameText = Label("ItemNameText", panelGO.transform);
        panel.itemImage = Img("ItemImage", panelGO.transform);
        panel.itemDescriptionText = Label("ItemDescriptionText", panelGO.transform);
        panel.useItemButton = Button("UseItemButton", panelGO.transform, "Perform (click FeatPanel.PerformFeat)");
        menu.featPanelPrefab = panelGO;
        return menu;
    }

    static AbilitiesMenu BuildAbilitiesMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("AbilitiesMenu", ui);
        AbilitiesMenu menu = go.AddComponent<AbilitiesMenu>();
        menu.gc = gc;
        // Each of these two menus shows a single text field that starts empty.
        menu.textField = Label("TextField", go.transform);
        Button("CloseButton", go.transform, "Close (click AbilitiesMenu.HideMenu)");
        return menu;
    }

    static EffectsMenu BuildEffectsMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("EffectsMenu", ui);
        EffectsMenu menu = go.AddComponent<EffectsMenu>();
        menu.gc = gc;
        menu.textField = Label("TextField", go.transform);
        Button("CloseButton", go.transform, "Close (click EffectsMenu.HideMenu)");
        return menu;
    }

    static TreasureMenu BuildTreasureMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("TreasureMenu", ui);
        TreasureMenu menu = go.AddComponent<TreasureMenu>();
        menu.gc = gc;
        // The treasure and tutorial menus share one layout: a card name, an image and a
        // description.
        menu.cardName = Label("CardName", go.transform);
        menu.cardImage = Img("CardImage", go.transform);
        menu.cardDescription = Label("CardDescription", go.transform);
        Button("CloseButton", go.transform, "Close (click TreasureMenu.HideMenu)");
        return menu;
    }

    static TutorialMenu BuildTutorialMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("TutorialMenu", ui);
        TutorialMenu menu = go.AddComponent<TutorialMenu>();
        menu.gc = gc;
        menu.cardName = Label("CardName", go.transform);
        menu.cardImage = Img("CardImage", go.transform);
        menu.cardDescription = Label("CardDescription", go.transform);
        // The tutorial adds Previous and Next buttons to that layout.
        Button("PrevButton", go.transform, "Previous (click TutorialMenu.PrevCard)");
        Button("NextButton", go.transform, "Next (click TutorialMenu.NextCard)");
        Button("CloseButton", go.transform, "Close (click TutorialMenu.HideMenu)");
        return menu;
    }

    static EndGameWinMenu BuildWinMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("EndGameWinMenu", ui);
        EndGameWinMenu menu = go.AddComponent<EndGameWinMenu>();
        menu.gc = gc;
        // The win title starts empty and is kept in titleText. The lose title below is fixed here
        // and kept in no field.
        menu.titleText = Label("TitleText", go.transform);
        // Both end-game menus continue through GameControl.ShowMainMenu.
        Button("ContinueButton", go.transform, "Continue (click GameControl.ShowMainMenu)");
        return menu;
    }

    static EndGameLoseMenu BuildLoseMenu(Transform ui)
    {
        GameObject go = Menu("EndGameLoseMenu", ui);
        EndGameLoseMenu menu = go.AddComponent<EndGameLoseMenu>();
        Label("TitleText", go.transform, "Our Heroes have been defeated.");
        Button("ContinueButton", go.transform, "Continue (click GameControl.ShowMainMenu)");
        return menu;
    }

    static OptionsMenu BuildOptionsMenu(Transform ui, GameControl gc)
    {
        GameObject go = Menu("OptionsMenu", ui);
        OptionsMenu menu = go.AddComponent<OptionsMenu>();
        menu.gc = gc;
        Label("Title", go.transform, "Options");
        // Each options button names a command on a different component: GameControl, MusicControl
        // and OptionsMenu.
        Button("TableTopButton", go.transform, "Change Table Top (click GameControl.ChangeTableTop)");
        Button("MusicButton", go.transform, "Music On/Off (click MusicControl.ToggleMusic)");
        Button("CloseButton", go.transform, "Close (click OptionsMenu.HideMenu)");
        return menu;
    }

    static RuleBookMenu BuildRuleBookMenu(Transform ui)
    {
        GameObject go = Menu("RuleBookMenu", ui);
        RuleBookMenu menu = go.AddComponent<RuleBookMenu>();
        Label("Title", go.transform, "Rule Book");
        // The rule text is fixed here and is not stored in any field.
        Label("Rules", go.transform, "Each hero in turn moves, fights, shoots, casts a spell, uses an item or performs a feat. Then the Dungeon Master commands the minions.");
        Button("CloseButton", go.transform, "Close (click RuleBookMenu.HideMenu)");
        return menu;
    }

    static ARModeMenu BuildARModeMenu(Transform ui, GameControl gc, GameObject mainCamera, GameObject arCameraManager, GameObject shadowPlane)
    {
        GameObject go = Menu("ARModeMenu", ui);
        ARModeMenu menu = go.AddComponent<ARModeMenu>();
        menu.gc = gc;
        // AR mode holds the main camera's object, the AR camera manager and the shadow plane.
        // These are the objects the wake loop and the world setup left in their starting states.
        menu.mainCamera = mainCamera;
        menu.aRCameraManager = arCameraManager;
        menu.aRshadowPlane = shadowPlane;
        Button("PlaceBoardButton", go.transform, "Place Board (click ARModeMenu.PositionBoard)");
        Button("ExitButton", go.transform, "Exit AR (click ARModeMenu.ExitARMode)");
        return menu;
    }

    // ---------------------------------------------------------------- parts

    static GameObject Root(string name)
    {
        // Every root starts inactive and is recorded, so the wake loop can switch all of them on
        // together once the scene is wired.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // With false as the second argument, the child keeps its own local position, rotation and
        // scale, the defaults of a new object, relative to its parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A UI object: a RectTransform under the parent.</summary>
    static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // The RectTransform is added before parenting, so the object joins the canvas already as a
        // UI object.
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A menu panel that fades with a CanvasGroup, hidden until shown.</summary>
    static GameObject Menu(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        // The alpha is set to 0 as well as hiding the panel, so showing a menu needs both steps.
        go.AddComponent<CanvasGroup>().alpha = 0f;
        go.SetActive(false);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        // The label's text defaults to the empty string when no text is given.
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Img(string name, Transform parent)
    {
        return Ui(name, parent).AddComponent<Image>();
    }

    static GameObject Button(string name, Transform parent, string text)
    {
        GameObject button = Ui(name, parent);
        // The Image goes on first and the Button second; the label is a child named "Text".
        button.AddComponent<Image>();
        button.AddComponent<Button>();
        Label("Text", button.transform, text);
        return button;
    }

    /// <summary>An image shown at times, with a word on it.</summary>
    static GameObject Flag(string name, Transform parent, string text)
    {
        GameObject image = Img(name, parent).gameObject;
        Label("Text", image.transform, text);
        // A flag starts hidden; its word sits on a child label named "Text".
        image.SetActive(false);
        return image;
    }

    static RectTransform ScrollContent(Transform parent)
    {
        GameObject view = Ui("ScrollView", parent);
        // The ScrollView is only a parent; callers get the inner Content rect.
        return (RectTransform)Ui("Content", view.transform).transform;
    }

    static GameObject Prefab(string name)
    {
        // Both prefab helpers depend on prefabs having been set at the start of Build.
        return Child(name, prefabs);
    }

    static GameObject PrefabUi(string name, float width, float height)
    {
        GameObject go = Ui(name, prefabs);
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        return go;
    }

    /// <summary>A particle effect that AR mode scales with the board.</summary>
    static GameObject Particles(string name, Transform parent)
    {
        GameObject go = Child(name, parent);
        go.AddComponent<ParticleSystem>();
        // ParticleScale is added after the ParticleSystem, so the system already exists on the
        // object.
        go.AddComponent<ParticleScale>();
        return go;
    }

    static Sprite Blank(string name)
    {
        // The sprite covers the whole 4×4 texture, with its pivot at the centre.
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // The sample count is seconds × 44100, truncated by the cast, with one channel and no
        // streaming. For example, 4 seconds gives 176400 samples.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}
