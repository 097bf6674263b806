/*
 * Shared string names for scenes, level rooms, enemies, props and bosses. Every value here is
 * currently distinct; keep new values distinct so no two names collide. Because these are const,
 * their values are copied into each place that uses them, so renaming a value changes every caller
 * after a rebuild. Each constant's value is usually its name in PascalCase, but a few differ.
 */
namespace QualeLia
{
    /// <summary>
    /// Name for UI scene、Item、Level、Scene
    /// </summary>
    public class GameItems
    {

        #region Other

        /// <summary>
        /// General level objects such as spawners, rooms, camera areas and triggers.
        /// </summary>
        public const string SPAWNER = "Spawner";

        public const string ROOM = "Room";

        public const string CAMERA_BOX = "CameraBox";

        public const string ROOM_TRIGGER = "RoomTrigger";

        public const string ATTACK_BOX = "AttackBox";

        public const string MECHANICAL_TRIGGER = "MechanicalTrigger";

        public const string MUSIC_STOP_TRIGGER = "MusicStopTrigger";

        public const string HIDDEN_AREA = "HiddenArea";

        #endregion

        #region Enemy Spawners

        /// <summary>
        /// The generic spawner names for ordinary enemies and for bosses.
        /// </summary>
        public const string ENEMY_SPAWNER = "EnemySpawner";

        public const string BOSS_SPAWNER = "BossSpawner";

        #endregion

        #region Level

        /// <summary>
        /// Level names follow "Level", then a two-digit world, then a two-digit stage. For example,
        /// LEVEL_03_05 is "Level0305".
        /// </summary>
        public const string ANIM_OBJECT = "AnimObject";

        public const string SIMPLE_LEVEL = "SimpleLevel";

        #region Word 01

        public const string LEVEL_01_01 = "Level0101";

        public const string LEVEL_01_02 = "Level0102";

        public const string LEVEL_01_03 = "Level0103";

        public const string LEVEL_01_04 = "Level0104";

        public const string LEVEL_01_05 = "Level0105";

        public const string LEVEL_01_06 = "Level0106";

        #endregion

        #region Word 02

        /// <summary>
        /// Second world, stages 01 to 06.
        /// </summary>
        public const string LEVEL_02_01 = "Level0201";

        public const string LEVEL_02_02 = "Level0202"; 

        public const string LEVEL_02_03 = "Level0203";

        public const string LEVEL_02_04 = "Level0204";

        public const string LEVEL_02_05 = "Level0205";

        public const string LEVEL_02_06 = "Level0206";
        

        #endregion

        #region Word 03

        /// <summary>
        /// Third world, stages 01 to 06.
        /// </summary>
        public const string LEVEL_03_01 = "Level0301";

        public const string LEVEL_03_02 = "Level0302";

        public const string LEVEL_03_03 = "Level0303";

        public const string LEVEL_03_04 = "Level0304";

        public const string LEVEL_03_05 = "Level0305";

        public const string LEVEL_03_06 = "Level0306";

        #endregion

        #region Word 04

        /// <summary>
        /// Fourth world, stages 01 to 06, followed by that world's boss-challenge controller and
        /// boss rooms.
        /// </summary>
        public const string LEVEL_04_01 = "Level0401";

        public const string LEVEL_04_02 = "Level0402";

        public const string LEVEL_04_03 = "Level0403";

        public const string LEVEL_04_04 = "Level0404";

        public const string LEVEL_04_05 = "Level0405";

        public const string LEVEL_04_06 = "Level0406";

        /// <summary>
        /// The boss room names below prefix the enemy names with "Room", as in RoomBigGhost for
        /// BigGhost.
        /// </summary>
        public const string BOSS_CHALLENGE_CTR = "BossChallengeCtr";

        public const string ROOM_BIG_CACTUS = "RoomBigCactus";

        public const string ROOM_BIG_GHOST = "RoomBigGhost";

        public const string ROOM_BIG_BEE = "RoomBigBee";

        public const string ROOM_BIG_GOBLIN = "RoomBigGoblin";

        public const string ROOM_FINAL_DOOR = "RoomFinalDoor";
        #endregion

        #endregion

        #region Enemy

        /// <summary>
        /// Enemy names. The "Lite" entries are separate names from the full BigGhost and BigCactus.
        /// </summary>
        public const string SLIME = "Slime";

        public const string GOBLIN = "Goblin";

        public const string SHADOW_GOBLIN = "ShadowGoblin";

        public const string BOMB_GOBLIN = "BombGoblin";

        public const string TINY_BOMBER = "TinyBomber";

        public const string KING_BOMBER = "KingBomber";

        public const string TINY_BEE = "TinyBee";

        public const string BOMB_BEE = "BombBee";

        public const string BAT = "Bat";

        public const string SPIKE_GUARD = "SpikeGuard";

        public const string CACTUS = "Cactus";

        public const string STATIC_CACTUS = "StaticCactus";

        public const string TALL_CACTUS = "TallCactus";

        public const string KING_CACTUS = "KingCactus";

        public const string SMALL_GHOST = "SmallGhost";

        public const string SMALL_GHOST_SPAWNER = "SmallGhostSpawner";

        public const string BIG_GHOST = "BigGhost";

        public const string BIG_CACTUS = "BigCactus";

        public const string BIG_BEE = "BigBee";

        public const string BIG_GOBLIN = "BigGoblin";

        public const string BIG_GHOST_LITE = "BigGhostLite";

        public const string BIG_CACTUS_LITE = "BigCactusLite";

        #endregion

        #region Props

        /// <summary>
        /// Props and collectibles. ACTIVE_COIN and ACTIVE_PART share their values with the
        /// ActiveCoin and ActivePart component classes.
        /// </summary>
        public const string COIN = "Coin";

        public const string ACTIVE_COIN = "ActiveCoin";

        public const string BIG_COIN = "BigCoin";

        public const string CHECK_POINT = "CheckPoint";

        public const string RANK_CHECK_POINT = "RankCheckPoint"; //关卡完成后的奖杯（宝石）

        public const string DOOR = "Door";

        /// <summary>
        /// The value is singular, "Spike", even though the constant's name is plural.
        /// </summary>
        public const string SPIKES = "Spike";

        public const string VASE = "Vase";

        public const string CRATE = "Crate";

        public const string ROTATE_BARREL = "RotateBarrel";

        public const string ACTIVE_PART = "ActivePart";

        public const string SEC_WEAPON = "WecWeapon";

        public const string LEVEL_TURNER = "LevelTurner"; //进入大门 切换关卡

        public const string GEMS_BLOCK = "GemsBlock"; //隐藏关卡的宝石方块

        public const string STRANGE_DOOR = "StrangeDoor"; //启动台通往boss的机关门

        public const string PARTICLE_SPAWNER = "ParticleSpawner"; //飞行粒子

        public const string LASER_SPAWNER = "LaserSpawner"; //发射激光

        public const string ARROW_SPAWNER = "ArrowSpawner"; //发射飞行箭矢

        /// <summary>
        /// ArrowSpawner.CreateArrow names its entity with the literal "Arrow", which matches this
        /// value.
        /// </summary>
        public const string ARROW = "Arrow"; //飞行箭矢

        public const string BREAKING_PLATFORM = "BreakingPlatform"; //承受力断裂平台

        /// <summary>
        /// Home-screen decorations.
        /// </summary>
        public const string HOME_TITLE = "HomeTitle";

        public const string HOME_SIGN_RIGHT = "HomeSignRight";

        public const string HOME_SIGN_LEFT = "HomeSignLeft";

        public const string HOME_FRONT = "HomeFront";

        public const string BONE_FIRE = "BoneFire";

        public const string HOME_CAT = "HomeCat";

        public const string HONEY_COMB = "HoneyComb";

        public const string STOP_POINT = "StopPoint";

        public const string BOSS_DOOR = "BossDoor";

        /// <summary>
        /// Objects used in the final boss cutscene.
        /// </summary>
        public const string GOBLIN_FALLDOWN_POINT = "GoblinFallDownPoint"; //Boss过场，最后哥布林掉下来的投掷点

        public const string GOBLIN_SWORD = "GoblinSword";//Boss过场，最后哥布林的投掷武器

        public const string STORY_BOMB = "StoryBomb";//Boss过场，最后哥布林犯下的误会

        public const string STORY_GOBLIN = "StoryGoblin";//Boss过场，最后的哥布林

        #endregion

        #region End
        /// <summary>
        /// Ending-sequence names, plus the two areas that make blocks or steps disappear.
        /// </summary>
        public const string END_POINT = "EndPoint";

        public const string END_TITLE = "EndTitle";
        public const string END_CREDIT = "EndCredit";

        public const string BLOCK_DISAPPEAR_AREA = "BlockDisappearArea";

        public const string STEP_DISAPPEAR_AREA = "StepDisappearArea";
        #endregion

        #region Boss Name

        /// <summary>
        /// Boss names add a "Boss" prefix to the enemy names, for example BossBigBee for BigBee.
        /// BossBigDog has no enemy counterpart in this class.
        /// </summary>
        public const string BOSS_BIG_GHOST = "BossBigGhost";

        public const string BOSS_BIG_CACTUS = "BossBigCactus";

        public const string BOSS_BIG_BEE = "BossBigBee";

        public const string BOSS_BIG_GOBLIN = "BossBigGoblin";

        public const string BOSS_BIG_DOG = "BossBigDog";

        #endregion
    }
}
