/// <summary>
/// Enumerations shared by the game's scripts.
/// </summary>
public enum ModelPieceType { hero, enemy, furniture, token }

/// <summary>
/// LevelSelectMenu.SelectLevel sets NarrativeMenu after setting up a map and before showing that
/// level's story.
/// </summary>
public enum GameState { Menu, Setup, NarrativeMenu, HeroTurn, OverlordTurn, RoundOver, PlayerWonEndGame, PlayerLostEndGame }

public enum GameStage { WaitingOrder, Moving, Fighting, Shooting, Casting, CombatOver }

/// <summary>
/// Hero.AddWounds gives Nothing, Wounded or Crippled, and EnemyMinion.AddWounds gives Nothing,
/// Wounded or Destroyed, the last when its wounds reach its hit points.
/// </summary>
public enum WoundEffects { Nothing, Wounded, Boned, Destroyed, Crippled }

/// <summary>
/// Unity serializes enum fields by their integer value, so inserting or reordering members here
/// changes which item every already-saved field names; new members belong at the end.
/// </summary>
public enum ItemType {
    BattleAxe, BroadSword, ShortSword, Spear, HandAxe, Staff, Crossbow, RunedStaffOfSilibar,
    Shield, Helmet, ChainMail, Platemail, Bracers, CloakOfProtection, SpidersilkArmour,
    Potion, BattlePotion, HastePotion, PotionOfResilience, PotionOfStrength, HeroicBrew, HolyWater, Toolkit,
    EnergyCrystalPower1, EnergyCrystalPower2, EnergyCrystalPower3, PieceOfElsharasHeart, RoyalTreasureChest, Trap
}

public enum ItemSubType { Weapon, Armour, Other }

public enum ItemRestriction { WizardOnly, NotUsedByWizard, Single, NotUseable }

public enum SpellType { FireOfWrath, BallOfFlame, Courage, WaterOfHealing, VeilOfMist, Sleep, RockSkin, Avalanche, HealBody, Genie, SwiftWind, Tempest }

public enum SpellRange { Adjacent, Caster, Short, Long }

public enum TargetType { Enemy, Square }

public enum MagicSchool { Air, Earth, Fire, Water }

public enum FeatType { SearchForTrapsAndDoors, SearchForTreasure, WhirlWind, DisarmTraps, Camouflage, HailOfArrows, Focus }

public enum AbilityType { Ethereal, Regenerate, Tough, Magister, WalkThroughWalls }

/// <summary>
/// Hero.IsThreatType counts a hero as a Shooter for any value but None.
/// </summary>
public enum ShootingRange { None, Short, Long }

public enum ShootingLOSType { Clear, Furniture, Blocked }

public enum OrderType { Attack, GangUp, Surround, Pin, Support }

/// <summary>
/// Hero.IsThreatType has a branch for each of these five values. A member added here without a
/// branch there matches no hero, because that method ends by returning false.
/// </summary>
public enum ThreatType { Wounded, Caster, Shooter, Isolated, Richest }

public enum TreasureType { Gold, Item, Trap, WanderingMonster, Nothing }

public enum TriggerActionType { Remove, Create, Hurt }

public enum actionType { RevealRoom, Create, UseItem, Remove, ChangeObjective, TutorialCard }

/// <summary>
/// MapControl.lossCondition holds one of these for each map.
/// </summary>
public enum LossCondition { CrippleOnlyOne, CrippleAll }

public enum OCCardType { }
