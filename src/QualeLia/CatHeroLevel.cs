/*
 * Turns the "Objects" group of a Tiled map into Nez entities and runs the level's lifecycle hooks
 * around them. CreateObjects hands each map object to three dispatchers in turn (CreateEnemy,
 * CreateItems, CreateBoss). Each one switches on the object's Name and returns true once it has
 * built something, so the first match wins and unknown names are skipped. Most builders follow one
 * pattern: a BoxCollider, an Actor, a TiledMapMover bound to the current map's "Collision" layer,
 * and then the behaviour component, with optional Tiled custom properties copied on by the
 * Init*Property helpers. Entering and completing a level drives music, the door checkpoint hook,
 * per-world big-coin bitmasks in the save data and achievements. Static helpers read world and
 * level numbers from map paths and step through a fixed ordered list of map files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    /// <summary>
    /// A Level subclass that knows every object name this game places in its Tiled maps and how
    /// each one becomes an entity. It also keeps the map path it was loaded from, so it can work
    /// out where the level sits in the world and level sequence.
    /// </summary>
    public class CatHeroLevel : Level
    {
        /// <summary>
        /// Path of the loaded map file. It is the fallback source for CurrentWorld, and IsBossLevel
        /// and GetNextSceneMap read it in the music logic, so it must have the same form as the
        /// entries in levelList (for example "Content/Level/02_03.tmx").
        /// </summary>
        private string mapPath;

        /// <summary>
        /// The world number of this level. Inside a LevelScene the scene's own value wins. In any
        /// other scene it is parsed from mapPath, so "Content/Level/03_02.tmx" gives 3 and a path
        /// with no "0N_" prefix gives 0. PlayMusic treats 0 as no world.
        /// </summary>
        public int CurrentWorld
        {
            get
            {
                if (Core.Scene is LevelScene levelScene)
                {
                    return levelScene.CurrentWorld;
                }

                return GetWorldFromMapPath(mapPath);
            }
        }


        /// <summary>
        /// Stores the path beside the map handed to the base Level. Nothing else is set up here;
        /// objects are only built when CreateObjects runs.
        /// </summary>
        public CatHeroLevel(TmxMap map, string mapPath) : base(map)
        {
            this.mapPath = mapPath;
        }

        /// <summary>
        /// Builds a new TiledMapMover on each call, so every entity gets its own mover bound to the
        /// "Collision" layer of whichever map the active scene shows. A GameScene supplies its
        /// Level's map and a StoryScene its StoryBoard's tile map; the StoryScene check runs
        /// second, so it would win if both matched. Insist stops here when neither scene type is
        /// active. The 1-pixel vertical inset and zero horizontal inset are passed on to the
        /// mover's tile probing, so changing them changes how collider edges meet tiles for every
        /// entity built here.
        /// </summary>
        public static TiledMapMover GetTiledMapMover()
        {
            TmxMap map = null;
            
            if (Core.Scene is GameScene gameScene)
            {
                var level = gameScene.Level;
                map = level.Map;
            }

            if (Core.Scene is StoryScene storyScene)
            {
                map = storyScene.StoryBoard.TileMap;
            }
            
            Insist.IsNotNull(map);
            var tiledMapMover = new TiledMapMover(map.GetLayer<TmxLayer>("Collision"));
            tiledMapMover.ColliderVerticalInset = 1;
            tiledMapMover.ColliderHorizontalInset = 0;
            return tiledMapMover;
        }

        /// <summary>
        /// Expects the map to have an object group named "Objects". Objects are visited in map
        /// order, and each one is offered to the enemy, item and boss dispatchers in that order.
        /// </summary>
        public override void CreateObjects()
        {
            var objectGroup = map.GetObjectGroup("Objects");
            var objects = objectGroup.Objects;

            foreach (TmxObject tmxObject in objects)
            {
                // The enemy and item dispatchers skip the later checks once they return true. An
                // object whose name none of the three recognise produces nothing.
                if (CreateEnemy(tmxObject)) continue;
                if (CreateItems(tmxObject)) continue;

                if (CreateBoss(tmxObject))
                {
                    continue;
                }
            }
        }


        /// <summary>
        /// Builds a slime with no Tiled properties. CreateEnemy calls it with the object's centre,
        /// and it returns the Slime component, not the entity.
        /// </summary>
        public Slime CreateSlime(int id, Vector2 position)
        {
            var entity = CreateEntity("Slime", position);
            int width = 8;
            int height = 10;

            // The four-argument BoxCollider takes the rectangle's top-left relative to the entity.
            // Here that is (-8/2, -10/2 + 2) = (-4, -3), so the 8x10 box is centred horizontally
            // but sits 2 pixels lower than a centred box would.
            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(-width / 2, -height / 2 + 2, width, height));
            entity.AddComponent<Actor>(new Actor());
            // A fresh mover from GetTiledMapMover, so the slime is moved against the current map's
            // collision tiles.
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            return entity.AddComponent<Slime>(new Slime(id));
        }

        //发光金币
        public ActiveCoin CreateActiveCoin(Vector2 position)
        {
            // Builds a 16x16 trigger coin that can move over tiles. It is meant to be spawned at
            // runtime, since no map object name routes here.
            var entity = CreateEntity("ActiveCoin", position);
            int width = 16;
            int height = 16;

            // The two-argument BoxCollider is centred on the entity, so the box spans -8..8 on
            // both axes around position.
            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(width, height));
            // As a trigger the coin reports overlaps but does not block movement.
            boxCollider.IsTrigger = true;
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            var activeCoin = entity.AddComponent<ActiveCoin>(new ActiveCoin());
            //need trigger with hero
            Flags.SetFlagExclusive(ref boxCollider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));
            // SetFlagExclusive clears every other bit, so the coin sits on the InteractItem layer
            // only. Because the previous line limits what it collides with to the Hero layer, only
            // the hero can pick it up.
            Flags.SetFlagExclusive(ref boxCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
            return activeCoin;
        }

        /// <summary>
        /// Builds a 4x4 trigger piece that carries a texture, a facing and an ActivePartData, and
        /// has its own tile mover so it can move over tiles.
        /// </summary>
        public ActivePart CreateActivePart(Vector2 position, Texture2D texture2D, int facing, ActivePartData partData)
        {
            var entity = CreateEntity("ActivePart", position);
            int width = 4;
            int height = 4;

            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(width, height));
            boxCollider.IsTrigger = true;
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            var activePart = entity.AddComponent<ActivePart>(new ActivePart(texture2D, facing, partData));
            // CollidesWithLayers is set to the mask of LayerMask.None, and the physics layer is
            // set to UnInteractItem. Together these keep the piece apart from the InteractItem
            // objects that the hero and weapons look for.
            Flags.SetFlagExclusive(ref boxCollider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.None));
            Flags.SetFlagExclusive(ref boxCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.UnInteractItem));
            return activePart;
        }


        /// <summary>
        /// Builds an 8x8 weapon entity that moves in the direction given by dir. The component
        /// receives the integer as it is.
        /// </summary>
        public SecWeapon CreateSecWeapon(Vector2 position, int dir)
        {
            var entity = CreateEntity("WecWeapon", position);
            int width = 8;
            int height = 8;

            // This collider is not a trigger, unlike the coin and part colliders above, so it
            // takes part in solid collision checks.
            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(width, height));
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            var secWeapon = entity.AddComponent<SecWeapon>(new SecWeapon(dir));
            // The weapon collides with the Enemy layer only and itself sits on InteractItem, the
            // same layer as coins and map items.
            Flags.SetFlagExclusive(ref boxCollider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
            Flags.SetFlagExclusive(ref boxCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
            return secWeapon;
        }

        /// <summary>
        /// One builder serves every Goblin subclass. The entity name comes from the concrete type:
        /// ShadowGoblin and BombGoblin keep their own names, and TinyGoblin or any other subclass
        /// is named "Goblin". Tiled properties are not applied here; CreateEnemy calls
        /// InitBaseEnemyProperty after this returns.
        /// </summary>
        public T CreateGoblin<T>(int id, Vector2 position) where T : Goblin
        {
            string name = "Goblin";
            Type type = typeof(T);
            switch (type.Name)
            {
                case nameof(ShadowGoblin):
                    name = "ShadowGoblin";
                    break;
                case nameof(BombGoblin):
                    name = "BombGoblin";
                    break;
            }

            var entity = CreateEntity(name, position);

            int width = 12;

            // The top-left is (-6, 0), so the 12x16 box hangs below the entity position instead of
            // being centred on it.
            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(-width / 2, 0, width, 16));
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            // The component is made by reflection with id as the only argument, so every T used
            // here needs a public constructor taking one int. Otherwise Activator throws at
            // runtime.
            T goblin = (T)Activator.CreateInstance(typeof(T), id);
            entity.AddComponent<T>(goblin);

            return goblin;
        }

        /// <summary>
        /// Works like CreateGoblin: KingBomber keeps its name and any other Bomber type is named
        /// "TinyBomber". When a map object is passed, its enemy and bomber properties are copied
        /// onto the new component.
        /// </summary>
        public T CreateBomber<T>(int id, Vector2 position, TmxObject tmxObject = null) where T : Bomber
        {
            string name = "TinyBomber";
            Type type = typeof(T);
            switch (type.Name)
            {
                case nameof(KingBomber):
                    name = "KingBomber";
                    break;
            }

            var entity = CreateEntity(name, position);

            int width = 14;
            int height = 16;

            // The top-left is (-14/2, -16/2 + 4) = (-7, -4), so the 14x16 box is centred
            // horizontally and shifted 4 pixels down.
            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(-width / 2, -height / 2 + 4, width, height));
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            // Needs a public constructor on T that takes a single int id, the same as the goblin
            // builder.
            T bomber = (T)Activator.CreateInstance(typeof(T), id);
            entity.AddComponent<T>(bomber);
            //snap on ground
            bomber.IsSnapToFloor = true;
            
            
            if (tmxObject != null)
            {
                // Base properties (Facing, IsHide) are applied before the bomber-only ones
                // (IdleTime, IsEnterSightAttack). The two sets use different keys, so this order
                // decides nothing.
                InitBaseEnemyProperty(bomber, tmxObject);
                InitBomberProperty(bomber, tmxObject);
                
            }
            return bomber;
        }

        /// <summary>
        /// Builds a moving cactus. The entity sits at position, but the collider comes from the map
        /// object's bounds instead of a fixed offset. The result is the TinyCactus component,
        /// returned as its Cactus base.
        /// </summary>
        public Cactus CreateTinyCactus(int id, Vector2 position, TmxObject tmxObject = null)
        {
            var entity = CreateEntity("Cactus", position);
            int width = 16;
            int height = 16;
            // Reads the map object's bounds before the optional tmxObject is checked below, so
            // every call in this file passes an object.
            var container = tmxObject.GetBounds();

            //must use bottom - inline rectangle, so that the cactus on the same layer has same height
            var smallRect = EntityUtils.GetBottomSmallRectFromWholeRect(container, width, height);
            // The collider is the 16x16 rectangle that EntityUtils cuts from the bottom of the
            // object's bounds. Two cacti drawn with different object heights on one floor
            // therefore share the same collider floor line.
            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(smallRect));
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            var cactus = entity.AddComponent<TinyCactus>(new TinyCactus(id));
            if (tmxObject != null)
                InitBaseEnemyProperty(cactus, tmxObject);

            return cactus;
        }


        /// <summary>
        /// The same construction as CreateTinyCactus, but with the StaticCactus component and
        /// entity name. The collider is also cut from the bottom of the object bounds, so it lines
        /// up with the tiny cacti on the same floor.
        /// </summary>
        public Cactus CreateStaticCactus(int id, Vector2 position, TmxObject tmxObject = null)
        {
            var entity = CreateEntity("StaticCactus", position);
            int width = 16;
            int height = 16;
            var container = tmxObject.GetBounds();

            //must use bottom - inline rectangle, so that the cactus on the same layer has same height
            var smallRect = EntityUtils.GetBottomSmallRectFromWholeRect(container, width, height);
            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(smallRect));
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            var cactus = entity.AddComponent<StaticCactus>(new StaticCactus(id));
            if (tmxObject != null)
                InitBaseEnemyProperty(cactus, tmxObject);

            return cactus;
        }

        /// <summary>
        /// The only enemy builder that creates the entity first and sets Position afterwards, and
        /// that applies Tiled properties before the component is added to the entity. The component
        /// is a 16x16 centred-collider flyer with its own tile mover.
        /// </summary>
        public TinyBee CreateTinyBee(int id, Vector2 position, TmxObject tmxObject = null)
        {
            var entity = CreateEntity("TinyBee");
            entity.Position = position;

            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(16, 16));
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            // Facing and IsHide are written to the bee while it is still detached, so any code
            // that runs when it is attached already sees the map values.
            var tinyBee = new TinyBee(id);
            if (tmxObject != null)
                InitBaseEnemyProperty(tinyBee, tmxObject);

            entity.AddComponent<TinyBee>(tinyBee);

            return tinyBee;
        }

        /// <summary>
        /// Built like CreateTinyBee, and properties are likewise applied before the BombBee
        /// component is attached.
        /// </summary>
        public BombBee CreateBombBee(int id, Vector2 position, TmxObject tmxObject = null)
        {
            var entity = CreateEntity("BombBee", position);

            var boxCollider = entity.AddComponent<BoxCollider>(new BoxCollider(16, 16));
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(GetTiledMapMover());

            var bombBee = new BombBee(id);
            if (tmxObject != null)
                InitBaseEnemyProperty(bombBee, tmxObject);

            entity.AddComponent<BombBee>(bombBee);

            return bombBee;
        }


        /// <summary>
        /// Maps an enemy object's Name to its builder and returns false for names it does not know,
        /// so CreateObjects can try the item and boss tables next. The map object id is read once
        /// and given to every enemy that takes one. RefreshEnemy also calls this to respawn
        /// enemies.
        /// </summary>
        private bool CreateEnemy(TmxObject tmxObject)
        {
            int id = tmxObject.GetId();
            switch (tmxObject.Name)
            {
                case "Slime":
                    // Slimes take the object's centre and ignore its custom properties, so Facing
                    // or IsHide on a slime object has no effect.
                    var slime = CreateSlime(id, tmxObject.GetCenter());
                    return true;

                case "Goblin":
                    // A map object named "Goblin" becomes the TinyGoblin subclass. The entity is
                    // still named "Goblin" by CreateGoblin's default.
                    var goblin = CreateGoblin<TinyGoblin>(id, tmxObject.GetCenter());
                    InitBaseEnemyProperty(goblin, tmxObject);
                    return true;
                case "ShadowGoblin":
                    var shadowGoblin = CreateGoblin<ShadowGoblin>(id, tmxObject.GetCenter());
                    InitBaseEnemyProperty(shadowGoblin, tmxObject);
                    return true;
                case "BombGoblin":
                    var bombGoblin = CreateGoblin<BombGoblin>(id, tmxObject.GetCenter());
                    InitBaseEnemyProperty(bombGoblin, tmxObject);
                    return true;

                // A spike guard is sized from the map object itself and gets no TiledMapMover, so
                // it does not move against the collision tiles.
                case "SpikeGuard":
                    var spikeGuardEntity = CreateEntity("SpikeGuard");
                    // The same centre as tmxObject.GetCenter() elsewhere, written out: X plus half
                    // the width, Y plus half the height.
                    spikeGuardEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var guardPillar =
                        spikeGuardEntity.AddComponent<BoxCollider>(new BoxCollider(tmxObject.Width, tmxObject.Height));
                    spikeGuardEntity.AddComponent<Actor>(new Actor());

                    var spikeGuard = spikeGuardEntity.AddComponent<SpikeGuard>(new SpikeGuard(id));
                    InitBaseEnemyProperty(spikeGuard, tmxObject);
                    return true;

                // Bomber placement ignores the object's own size and uses a fixed 14x16 footprint.
                // With integer halves the entity goes to (X + 7, Y + 8 - 16) = (X + 7, Y - 8), so
                // an object at (100, 200) spawns a bomber at (107, 192).
                case "TinyBomber":
                    int width = 14;
                    int height = 16;
                    var tinyBomberPos = new Vector2(tmxObject.X + width / 2, tmxObject.Y + height / 2 - height);
                    CreateBomber<TinyBomber>(id, tinyBomberPos, tmxObject);
                    return true;
                // King bombers use the same fixed 14x16 placement arithmetic as tiny bombers, so
                // both kinds land in the same spot relative to the object's X and Y.
                case "KingBomber":
                    int kingBomberWidth = 14;
                    int kingBomberHeight = 16;
                    var kingBomberPos = new Vector2(tmxObject.X + kingBomberWidth / 2,
                        tmxObject.Y + kingBomberHeight / 2 - kingBomberHeight);
                    CreateBomber<KingBomber>(id, kingBomberPos, tmxObject);
                    return true;

                // The object's centre becomes the entity position and the object itself becomes
                // the collider source. Both cactus builders read the object's bounds, so the
                // object has to be passed.
                case "Cactus":
                    CreateTinyCactus(id, tmxObject.GetCenter(), tmxObject);
                    return true;

                case "StaticCactus":
                    CreateStaticCactus(id, tmxObject.GetCenter(), tmxObject);
                    return true;
                // The static-cactus build written out in place for KingCactus. It uses the same
                // 16x16 bottom-aligned collider cut from the object bounds and its own tile mover.
                case "KingCactus":
                    var kingCactusEntity = CreateEntity("KingCactus");
                    kingCactusEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    int cactusWidth = 16;
                    int cactusHeight = 16;

                    var container = tmxObject.GetBounds();
                    //must use bottom - inline rectangle, so that the cactus on the same layer has same height
                    var smallRect = EntityUtils.GetBottomSmallRectFromWholeRect(container, cactusWidth, cactusHeight);
                    var cactusCollider = kingCactusEntity.AddComponent<BoxCollider>(new BoxCollider(smallRect));
                    kingCactusEntity.AddComponent<Actor>(new Actor());
                    kingCactusEntity.AddComponent<TiledMapMover>(GetTiledMapMover());

                    var kingCactus =
                        kingCactusEntity.AddComponent<KingCactus>(new KingCactus(id));
                    InitBaseEnemyProperty(kingCactus, tmxObject);
                    return true;


                // A tall cactus takes its height from the map object but has a fixed width of 8.
                case "TallCactus":
                    var tallCactusEntity = CreateEntity("TallCactus");
                    tallCactusEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    int tallCactusWidth = 8;
                    // The box's top-left is (-8/2, -Height/2), so it is centred on the entity.
                    // Height is a float, so a 40-pixel object gives (-4, -20, 8, 40). The cast to
                    // Rectangle truncates any fractional part.
                    RectangleF bounds = new RectangleF(-tallCactusWidth / 2, -tmxObject.Height / 2, tallCactusWidth,
                        tmxObject.Height);
                    var tallCactusCollider =
                        tallCactusEntity.AddComponent<BoxCollider>(new BoxCollider((Rectangle)bounds));
                    tallCactusEntity.AddComponent<Actor>(new Actor());
                    tallCactusEntity.AddComponent<TiledMapMover>(GetTiledMapMover());

                    // The component receives the integer height and the same rectangle as the
                    // collider, so it can reason about its own extent. Its timing properties are
                    // applied after the base enemy ones.
                    var tallCactus = tallCactusEntity.AddComponent<TallCactus>(new TallCactus(id,
                        (int)tmxObject.Height, (Rectangle)bounds));
                    InitBaseEnemyProperty(tallCactus, tmxObject);
                    InitTallCactusProperty(tallCactus, tmxObject);
                    return true;


                case "SmallGhost":
                    var smallGhostEntity = CreateEntity("SmallGhost");

                    var smallGhostPos = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);
                    // The ghost itself is made by SmallGhostSpawner's static helper at the
                    // object's centre, with no id or properties from the map.
                    SmallGhostSpawner.CreateSmallGhost(smallGhostPos);
                    return true;

                case "TinyBee":
                    var tinyBeePos = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    // Bees are placed at the object's centre and handed the object so that Facing
                    // and IsHide are applied.
                    CreateTinyBee(id, tinyBeePos, tmxObject);
                    return true;


                case "BombBee":
                    var bombBeePos = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    CreateBombBee(id, bombBeePos, tmxObject);
                    return true;
                // An unknown name is not an error here; the caller moves on to the item and boss
                // dispatchers.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Puts a per-level controller component on a new entity at the object's centre. T is built
        /// through its parameterless constructor, so a controller without one fails at runtime. The
        /// map object's name becomes the entity name.
        /// </summary>
        private T CreateLevelController<T>(string name, TmxObject tmxObject) where T : LevelController
        {
            var entity = CreateEntity(name);
            entity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                tmxObject.Y + tmxObject.Height / 2f);
            //未使用pool，没必要
            T levelController = Activator.CreateInstance<T>();
            entity.AddComponent<T>(levelController);

            return levelController;
        }

        /// <summary>
        /// Identical to CreateLevelController but constrained to RoomController types. It is kept
        /// separate so that each constraint matches what its callers pass.
        /// </summary>
        private T CreateRoomController<T>(string name, TmxObject tmxObject) where T : RoomController
        {
            var entity = CreateEntity(name);
            entity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                tmxObject.Y + tmxObject.Height / 2f);
            //未使用pool，没必要
            T roomController = Activator.CreateInstance<T>();
            entity.AddComponent<T>(roomController);

            return roomController;
        }


        /// <summary>
        /// Maps item, scenery, trigger and controller names to their builders, and returns false
        /// for unknown names so that CreateBoss gets a turn. Most cases centre the entity on the
        /// map object and size a collider from it. The layer chosen decides what can interact:
        /// InteractItem for things the hero touches, AtkTrigger for things hit by attacks.
        /// </summary>
        private bool CreateItems(TmxObject tmxObject)
        {
            switch (tmxObject.Name)
            {
                // A trigger zone the size of the object, on the InteractItem layer.
                case "MechanicalTrigger":
                    var mechanicalEntity = CreateEntity("MechanicalTrigger");
                    mechanicalEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var boxCollider = mechanicalEntity.AddComponent<BoxCollider>(new BoxCollider(tmxObject.Width,
                        tmxObject.Height));

                    boxCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref boxCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));

                    //set id
                    int id = 0;
                    // ID defaults to 0 and IsOnce to false when the object has no properties or
                    // lacks the key. A present but malformed value makes int.Parse or bool.Parse
                    // throw instead of falling back.
                    if (tmxObject.Properties != null && tmxObject.Properties.ContainsKey("ID"))
                        id = int.Parse(tmxObject.Properties["ID"]);

                    //set once
                    bool isOnce = false;
                    if (tmxObject.Properties != null && tmxObject.Properties.ContainsKey("IsOnce"))
                        isOnce = bool.Parse(tmxObject.Properties["IsOnce"]);

                    MechanicalTrigger mechanicalTrigger = new MechanicalTrigger(id, isOnce);
                    mechanicalEntity.AddComponent<MechanicalTrigger>(mechanicalTrigger);
                    return true;

                // A Room creates no entity. Its rectangle, truncated to ints, is registered with
                // the RoomManager singleton; OpenDoor later compares door colliders against that
                // manager's current bound.
                case "Room":
                    Rectangle rect = new Rectangle((int)tmxObject.X, (int)tmxObject.Y, (int)tmxObject.Width,
                        (int)tmxObject.Height);

                    // A Room object must carry an integer ID property. Unlike the other optional
                    // properties there is no default here, so a room without one stops object
                    // creation with an exception.
                    int roomID = int.Parse(tmxObject.Properties["ID"]);
                    RoomManager roomManager = RoomManager.Instance;
                    roomManager.Add(new Room(roomID, rect));

                    return true;

                // A trigger zone on InteractItem. Without properties it uses RoomTrigger's default
                // constructor. With properties, ID becomes required and the other keys are
                // optional overrides.
                case "RoomTrigger":
                    var roomTriggerEntity = CreateEntity("RoomTrigger");
                    roomTriggerEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var roomCollider = roomTriggerEntity.AddComponent<BoxCollider>(new BoxCollider(tmxObject.Width,
                        tmxObject.Height));

                    roomCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref roomCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));

                    if (tmxObject.Properties == null)
                    {
                        //default setting
                        roomTriggerEntity.AddComponent<RoomTrigger>(new RoomTrigger());
                    }
                    else
                    {
                        //set id
                        int roomTriggerId = int.Parse(tmxObject.Properties["ID"]);

                        //set once
                        var roomIsOnce = true;
                        if (tmxObject.Properties.ContainsKey("IsOnce"))
                            roomIsOnce = bool.Parse(tmxObject.Properties["IsOnce"]);

                        var roomTrigger = new RoomTrigger(roomIsOnce, roomTriggerId);
                        if (tmxObject.Properties.ContainsKey("LerpTime"))
                            roomTrigger.LerpTime = float.Parse(tmxObject.Properties["LerpTime"], CultureInfo.InvariantCulture);
                        if (tmxObject.Properties.ContainsKey("IsOneWay"))
                            roomTrigger.IsOneWayTrigger = bool.Parse(tmxObject.Properties["IsOneWay"]);
                        if (tmxObject.Properties.ContainsKey("OneWayTriggerDir"))
                        {
                            string dir = tmxObject.Properties["OneWayTriggerDir"];
                            // Any text other than the four exact, case-sensitive names leaves the
                            // direction at Right, so "right" or "Right " both give Right.
                            var triggerDir = RoomTrigger.TriggerDir.Right;
                            switch (dir)
                            {
                                case "Right":
                                    triggerDir = RoomTrigger.TriggerDir.Right;
                                    break;
                                case "Left":
                                    triggerDir = RoomTrigger.TriggerDir.Left;
                                    break;
                                case "Up":
                                    triggerDir = RoomTrigger.TriggerDir.Up;
                                    break;
                                case "Down":
                                    triggerDir = RoomTrigger.TriggerDir.Down;
                                    break;
                            }

                            roomTrigger.OneWayTriggerDir = triggerDir;
                        }

                        roomTriggerEntity.AddComponent<RoomTrigger>(roomTrigger);
                    }

                    return true;


                // Plays a looping "Idle" animation whose frames are cut from the texture named by
                // the Url property in cells the size of the map object. A 32x16 object over a
                // 128x16 sheet therefore gives four frames. Both Url and ID are required.
                case "AnimObject":
                    var animEntity = CreateEntity("AnimObject", tmxObject.GetCenter());

                    string url = tmxObject.Properties["Url"];
                    int animId = int.Parse(tmxObject.Properties["ID"]);
                    int animWidth = (int)tmxObject.Width;
                    int animHeight = (int)tmxObject.Height;
                    var sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadUITexture(url), animWidth, animHeight);

                    var spriteAnimator = animEntity.AddComponent<SpriteAnimator>(new SpriteAnimator());
                    // The third argument is the frame rate, here 10 frames per second. The
                    // animation starts playing immediately.
                    spriteAnimator.AddAnimation("Idle", sprites.ToArray(), 10);
                    spriteAnimator.Play("Idle");
                    spriteAnimator.RenderLayer = -20;

                    var anim = animEntity.AddComponent<AnimObject>(new AnimObject(animId));
                    return true;


                // A trigger coin the size of its object, on the InteractItem layer. It stays
                // visible unless the object sets IsHide to true; a malformed IsHide value throws
                // from bool.Parse.
                case "Coin":
                    var coinEntity = CreateEntity("Coin");
                    coinEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var coinBox = coinEntity.AddComponent<BoxCollider>(new BoxCollider(tmxObject.Width,
                        tmxObject.Height));

                    coinBox.IsTrigger = true;
                    Flags.SetFlagExclusive(ref coinBox.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
                    
                    bool hide = false;
                    if (tmxObject.Properties != null && tmxObject.Properties.ContainsKey("IsHide"))
                    {
                        hide = bool.Parse(tmxObject.Properties["IsHide"]);
                    }
                    Coin coin = new Coin(hide);
                    coinEntity.AddComponent<Coin>(coin);
                    return true;

                //大金币
                case "BigCoin":
                    var bigCoinEntity = CreateEntity("BigCoin");
                    bigCoinEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var bigCoinBox = bigCoinEntity.AddComponent<BoxCollider>(new BoxCollider(tmxObject.Width,
                        tmxObject.Height));

                    bigCoinBox.IsTrigger = true;
                    Flags.SetFlagExclusive(ref bigCoinBox.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));

                    bigCoinEntity.AddComponent<BigCoin>(new BigCoin());
                    return true;

                case "Spike":
                    var spikeEntity = CreateEntity("Spike");
                    spikeEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    //10x4的碰撞盒子(宽度取值自Aseprite的坐标），特殊
                    var spikeBox = spikeEntity.AddComponent<BoxCollider>(new BoxCollider(-6, 4, 10, 4));

                    Flags.SetFlagExclusive(ref spikeBox.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));

                    spikeEntity.AddComponent<Actor>(new Actor());

                    var spike = spikeEntity.AddComponent<Spike>(new Spike());
                    // Only IsHide is read for items; a value that does not parse is ignored.
                    InitBaseItemProperty(spike, tmxObject);
                    return true;

                // A laser spawner has only its component at the object's centre: no collider and
                // no Tiled properties.
                case "LaserSpawner":
                    var laserEntity = CreateEntity("LaserSpawner");
                    laserEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var laserSpawner = laserEntity.AddComponent<LaserSpawner>(new LaserSpawner());
                    return true;


                // The arrow spawner takes its width from the object but a fixed 6-pixel height. It
                // sits on the Enemy layer, not InteractItem, so the layers that collide with
                // enemies also meet it.
                case "ArrowSpawner":
                    var arrowSpawnerEntity = CreateEntity("ArrowSpawner");
                    arrowSpawnerEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    int width = (int)tmxObject.Width;
                    int height = 6;
                    var arrowSpawnerCollider =
                        arrowSpawnerEntity.AddComponent<BoxCollider>(new BoxCollider(width, height));
                    Flags.SetFlagExclusive(ref arrowSpawnerCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.Enemy));

                    arrowSpawnerEntity.AddComponent<Actor>(new Actor());

                    var arrowSpawner = arrowSpawnerEntity.AddComponent<ArrowSpawner>(new ArrowSpawner());
                    InitBaseSpawnerProperty(arrowSpawner, tmxObject);

                    return true;


                case "ParticleSpawner":
                    var particleSpawnerEntity = CreateEntity("ParticleSpawner");
                    particleSpawnerEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    // Spawner properties are applied first, then the particle lifetime. Both
                    // helpers skip keys that are missing or fail to parse.
                    var particleSpawner =
                        particleSpawnerEntity.AddComponent<ParticleSpawner>(new ParticleSpawner());
                    InitBaseSpawnerProperty(particleSpawner, tmxObject);
                    InitParticleProperty(particleSpawner, tmxObject);

                    return true;


                // Vases, crates, level turners and hidden areas share the AtkTrigger layer, so
                // they react to attack colliders and not to the InteractItem checks used for
                // pickups.
                case "Vase":
                    var vaseEntity = CreateEntity("Vase");
                    vaseEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    float vaseWidth = tmxObject.Width;
                    float vaseHeight = tmxObject.Height;

                    var vaseCollider =
                        vaseEntity.AddComponent<BoxCollider>(new BoxCollider(vaseWidth, vaseHeight));
                    vaseCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref vaseCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.AtkTrigger));

                    var vase = vaseEntity.AddComponent<Vase>(new Vase());
                    return true;

                // A fixed 16x16 solid block on InteractItem with its own tile mover. Its size
                // ignores the map object.
                case "GemsBlock":
                    var gemsBlockEntity = CreateEntity("GemsBlock");
                    gemsBlockEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var gemsBlockCollider =
                        gemsBlockEntity.AddComponent<BoxCollider>(new BoxCollider(16, 16));

                    Flags.SetFlagExclusive(ref gemsBlockCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));

                    gemsBlockEntity.AddComponent<Actor>(new Actor());
                    gemsBlockEntity.AddComponent<TiledMapMover>(GetTiledMapMover());

                    var gemsBlock = gemsBlockEntity.AddComponent<GemsBlock>(new GemsBlock());
                    return true;

                // Built the same way as the vase: an object-sized AtkTrigger trigger with no
                // properties.
                case "Crate": //Prop
                    var crateEntity = CreateEntity("Crate");
                    crateEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    float crateWidth = tmxObject.Width;
                    float crateHeight = tmxObject.Height;

                    var crateCollider =
                        crateEntity.AddComponent<BoxCollider>(new BoxCollider(crateWidth, crateHeight));
                    crateCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref crateCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.AtkTrigger));

                    var crate = crateEntity.AddComponent<Crate>(new Crate());
                    return true;

                case "RotateBarrel":
                    var rotateBarrelEntity = CreateEntity("RotateBarrel");
                    rotateBarrelEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    float rotateBarrelWidth = tmxObject.Width;
                    float rotateBarrelHeight = tmxObject.Height;

                    var rotateBarrelCollider =
                        rotateBarrelEntity.AddComponent<BoxCollider>(new BoxCollider(rotateBarrelWidth,
                            rotateBarrelHeight));
                    rotateBarrelCollider.IsTrigger = true;
                    // Turning this off keeps the collider axis-aligned and at its original size
                    // when the barrel entity is rotated or scaled, so the hit area does not turn
                    // with the sprite.
                    rotateBarrelCollider.ShouldColliderScaleAndRotateWithTransform = false;
                    Flags.SetFlagExclusive(ref rotateBarrelCollider.PhysicsLayer,
                        LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
                    // The barrel collides with the Hero layer only.
                    Flags.SetFlagExclusive(ref rotateBarrelCollider.CollidesWithLayers,
                        LayerMaskUtils.GetLayerMask(LayerMask.Hero));


                    var rotateBarrel =
                        rotateBarrelEntity.AddComponent<RotateBarrel>(new RotateBarrel(0, false));

                    if (tmxObject.Properties != null && tmxObject.Properties.ContainsKey("Degree"))
                    {
                        // The starting angle comes from an integer Degree property; a decimal
                        // value such as "45.5" throws from int.Parse. Without the property it
                        // keeps the 0 passed to the constructor.
                        rotateBarrel.Angle = int.Parse(tmxObject.Properties["Degree"]);
                    }

                    return true;

                case "HiddenArea":
                    var hiddenAreaEntity = CreateEntity("HiddenArea");
                    hiddenAreaEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    float hiddenAreaWidth = tmxObject.Width;
                    float hiddenAreaHeight = tmxObject.Height;

                    var hiddenAreaCollider =
                        hiddenAreaEntity.AddComponent<BoxCollider>(new BoxCollider(hiddenAreaWidth, hiddenAreaHeight));
                    hiddenAreaCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref hiddenAreaCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.AtkTrigger));

                    // Every hidden area gets id 0, because no property is read for it.
                    int hiddenAreaId = 0;

                    // The area also receives the object's raw top-left rectangle, truncated to
                    // ints, alongside the centred collider.
                    hiddenAreaEntity.AddComponent<HiddenArea>(new HiddenArea(hiddenAreaId, (int)tmxObject.X, (int)tmxObject.Y, (int)tmxObject.Width, (int)tmxObject.Height));
                    return true;

                case "LevelTurner":
                    var levelTurnerEntity = CreateEntity("LevelTurner");
                    levelTurnerEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    float levelTurnerWidth = tmxObject.Width;
                    float levelTurnerHeight = tmxObject.Height;
                    var levelTurnerCollider =
                        levelTurnerEntity.AddComponent<BoxCollider>(new BoxCollider(levelTurnerWidth,
                            levelTurnerHeight));
                    levelTurnerCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref levelTurnerCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.AtkTrigger));

                    var levelTurner = levelTurnerEntity.AddComponent<LevelTurner>(new LevelTurner());
                    return true;
                // Not a trigger: the object-sized collider plus a Solid component make the door
                // block movement. No physics layer is set, so the collider stays on its default
                // layer.
                case "StrangeDoor":
                    var strangeDoorEntity = CreateEntity("StrangeDoor");
                
                    strangeDoorEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f, tmxObject.Y + tmxObject.Height / 2f);

                    float strangeDoorWidth = tmxObject.Width;
                    float strangeDoorHeight = tmxObject.Height;
                    var strangeDoorCollider = strangeDoorEntity.AddComponent<BoxCollider>(new BoxCollider(strangeDoorWidth, strangeDoorHeight));
                    
                    strangeDoorEntity.AddComponent<Solid>(new Solid());
                    strangeDoorEntity.AddComponent<StrangeDoor>(new StrangeDoor());

                

                    return true;

                // An object-sized InteractItem trigger carrying a DoorCheckPoint.
                // InitDoorCheckPoint later finds this component and subscribes OpenDoor to it, so
                // it has to exist before OnEnterLevel runs.
                case "CheckPoint":
                    var checkPointEntity = CreateEntity("CheckPoint");

                    checkPointEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    float checkPointWidth = tmxObject.Width;
                    float checkPointHeight = tmxObject.Height;
                    var checkPointCollider =
                        checkPointEntity.AddComponent<BoxCollider>(new BoxCollider(checkPointWidth, checkPointHeight));
                    checkPointCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref checkPointCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));

                    // The parameterless AddComponent overload lets Nez construct the component
                    // itself.
                    checkPointEntity.AddComponent<DoorCheckPoint>();

                    return true;
                
                case "RankCheckPoint":
                    var rankCheckPointEntity = CreateEntity("RankCheckPoint");

                    rankCheckPointEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    float rankCheckPointWidth = tmxObject.Width;
                    float rankCheckPointHeight = tmxObject.Height;
                    var rankCheckPointCollider =
                        rankCheckPointEntity.AddComponent<BoxCollider>(new BoxCollider(rankCheckPointWidth, rankCheckPointHeight));
                    rankCheckPointCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref rankCheckPointCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));

                    rankCheckPointEntity.AddComponent<RankCheckPoint>();

                    return true;

                // An object-sized InteractItem trigger. The value passed to Door depends on the
                // scene and its mode logic, which is set below.
                case "Door":
                    var doorEntity = CreateEntity("Door");

                    doorEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    float doorWidth = tmxObject.Width;
                    float doorHeight = tmxObject.Height;

                    var doorCollider =
                        doorEntity.AddComponent<BoxCollider>(new BoxCollider(doorWidth, doorHeight));

                    doorCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref doorCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));

                    // A story-mode LevelScene passes the current world, boss mode passes 4, and
                    // any non-LevelScene passes 1. A LevelScene in some other mode gets no Door
                    // component at all, only the collider.
                    if (Core.Scene is LevelScene l)
                    {
                        //story mode
                        if (l.LevelModeLogic is StoryModeLogic)
                        {
                            
                            Door door = new Door(CurrentWorld);
                            doorEntity.AddComponent<Door>(door);
                        }
                        else if (l.LevelModeLogic is BossModeLogic)
                        {
                            Door door = new Door(4);
                            doorEntity.AddComponent<Door>(door);
                        }
                    }
                    else
                    {
                        //CheckPointMode
                        Door skyDoor = new Door(1);
                        doorEntity.AddComponent<Door>(skyDoor);
                    }

                    return true;

                // A ghost spawner at the object's centre, configured only through the shared
                // spawner properties.
                case "SmallGhostSpawner":
                    var smallGhostSpawnerEntity = CreateEntity("SmallGhostSpawner");
                    smallGhostSpawnerEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var smallGhostSpawner =
                        smallGhostSpawnerEntity.AddComponent<SmallGhostSpawner>(new SmallGhostSpawner());
                    InitBaseSpawnerProperty(smallGhostSpawner, tmxObject);
                    return true;

                // The component is added only when the object has an ID property. Otherwise the
                // entity stays empty, with no position set and no area.
                case "BlockDisappearArea":
                    var blockDisappearAreaEntity = CreateEntity("BlockDisappearArea");

                    if (tmxObject.Properties != null && tmxObject.Properties.ContainsKey("ID"))
                    {
                        int blockId = int.Parse(tmxObject.Properties["ID"]);

                        blockDisappearAreaEntity.AddComponent<BlockDisappearArea>(new BlockDisappearArea(blockId, (int)tmxObject.X,
                            (int)tmxObject.Y, (int)tmxObject.Width, (int)tmxObject.Height));
                    }

                    return true;

                case "StepDisappearArea":
                    var stepDisappearAreaEntity = CreateEntity("StepDisappearArea");

                    //set id
                    id = 0;
                    if (tmxObject.Properties != null && tmxObject.Properties.ContainsKey("ID"))
                    {
                        id = int.Parse(tmxObject.Properties["ID"]);
                    }

                    stepDisappearAreaEntity.AddComponent<StepDisappearArea>(new StepDisappearArea(id,
                        (int)tmxObject.X, (int)tmxObject.Y, (int)tmxObject.Width, (int)tmxObject.Height));

                    return true;

                // An object-sized collider on InteractItem, not a trigger, together with JumpThru.
                // The platform can be passed through the way JumpThru platforms allow while
                // BreakingPlatform handles it breaking.
                case "BreakingPlatform":
                    var breakingPlatformEntity = CreateEntity("BreakingPlatform");
                    breakingPlatformEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var boxColliderStepPlatform =
                        breakingPlatformEntity.AddComponent<BoxCollider>(new BoxCollider(tmxObject.Width,
                            tmxObject.Height));
                    Flags.SetFlagExclusive(ref boxColliderStepPlatform.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));

                    breakingPlatformEntity.AddComponent<JumpThru>(new JumpThru());
                    breakingPlatformEntity.AddComponent<BreakingPlatform>(new BreakingPlatform());
                    return true;

                case "BoneFire":
                    var boneFireEntity = CreateEntity("BoneFire");
                    boneFireEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    // The "bone_fire" texture is cut into 32x128 frames. The first frame is given
                    // to the animator so it has a sprite before "Idle" starts.
                    var boneFireSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadHomeTexture("bone_fire"), 32, 128);
                    var boneFireSpriteAnimator =
                        boneFireEntity.AddComponent<SpriteAnimator>(new SpriteAnimator(boneFireSprites[0]));
                    boneFireSpriteAnimator.AddAnimation("Idle", boneFireSprites.ToArray(), 10);
                    boneFireSpriteAnimator.Play("Idle");
                    boneFireSpriteAnimator.RenderLayer = -40;
                    // Non-premultiplied alpha blending is used for this sprite only; the other
                    // animators keep the renderer's default material.
                    boneFireSpriteAnimator.Material =
                        new Material(BlendState.NonPremultiplied, null);
                    return true;

                case "HomeCat":
                    var homeCatEntity = CreateEntity("HomeCat", tmxObject.GetCenter());

                    // The cat animation uses 32x32 frames and loops at 10 frames per second.
                    var homeCatSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadHomeTexture("home_cat"), 32, 32);
                    var homeCatSpriteAnimator =
                        homeCatEntity.AddComponent<SpriteAnimator>(new SpriteAnimator(homeCatSprites[0]));
                    homeCatSpriteAnimator.AddAnimation("Idle", homeCatSprites.ToArray(), 10);
                    homeCatSpriteAnimator.Play("Idle");
                    homeCatSpriteAnimator.RenderLayer = -50;
                    return true;

                case "HomeTitle":
                    var homeTitleEntity = CreateEntity("HomeTitle");
                    homeTitleEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    // The title texture is chosen by language, Chinese or English, and both are
                    // cut into 192x32 frames.
                    string titlePath = ExtraUtils.IsChinese ? "home_title_cn" : "home_title_en";
                    var homeTitleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadHomeTexture(titlePath), 192, 32);
                    var homeTitleSpriteAnimator =
                        homeTitleEntity.AddComponent<SpriteAnimator>(new SpriteAnimator(homeTitleSprites[0]));
                    homeTitleSpriteAnimator.AddAnimation("Idle", homeTitleSprites.ToArray(), 10);
                    homeTitleSpriteAnimator.Play("Idle");
                    // Nez draws lower render layers in front, so -100 puts the title ahead of the
                    // front (-60), cat (-50) and bone fire (-40).
                    homeTitleSpriteAnimator.RenderLayer = -100;
                    //fade in while scene start
                    homeTitleEntity.AddComponent<FadeIn>(new FadeIn());
                    return true;

                case "HomeFront":
                    var homeFrontEntity = CreateEntity("HomeFront");
                    homeFrontEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    string path = "home_front";
                    // The front scenery is cut into 320x64 frames.
                    var homeFrontSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadHomeTexture(path), 320, 64);
                    var homeFrontSpriteAnimator =
                        homeFrontEntity.AddComponent<SpriteAnimator>(new SpriteAnimator(homeFrontSprites[0]));
                    homeFrontSpriteAnimator.AddAnimation("Idle", homeFrontSprites.ToArray(), 10);
                    homeFrontSpriteAnimator.Play("Idle");
                    homeFrontSpriteAnimator.RenderLayer = -60;
                    return true;

                case "HomeSignRight":
                    var homeSignRightEntity = CreateEntity("HomeSignRight");
                    homeSignRightEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);


                    var homeSignRightAppearSprites = Sprite.SpritesFromAtlas(
                        ContentUtils.LoadItemTexture("home_sign_right_appear"), 32, 32);

                    var homeSignRightIdleSprites = Sprite.SpritesFromAtlas(
                        ContentUtils.LoadItemTexture("home_sign_right_idle"), 32, 32);

                    // Two animations are registered, Appear at 10 and Idle at 4 frames per second,
                    // but neither is played. The first idle frame is shown once something enables
                    // the animator.
                    var homeSignRightSpriteAnimator =
                        homeSignRightEntity.AddComponent<SpriteAnimator>(new SpriteAnimator(homeSignRightIdleSprites[0]));
                    homeSignRightSpriteAnimator.AddAnimation("Appear", homeSignRightAppearSprites.ToArray(), 10);
                    homeSignRightSpriteAnimator.AddAnimation("Idle", homeSignRightIdleSprites.ToArray(), 4);
                    homeSignRightSpriteAnimator.RenderLayer = -20;

                    //hide.
                    homeSignRightSpriteAnimator.Enabled = false;
                    return true;

                case "HomeSignLeft":
                    var homeSignLeftEntity = CreateEntity("HomeSignLeft");
                    homeSignLeftEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    var homeSignLeftAppearSprites = Sprite.SpritesFromAtlas(
                        ContentUtils.LoadItemTexture("home_sign_right_appear"), 32, 32);

                    var homeSignLeftIdleSprites = Sprite.SpritesFromAtlas(
                        ContentUtils.LoadItemTexture("home_sign_right_idle"), 32, 32);

                    var homeSignLeftSpriteAnimator =
                        homeSignLeftEntity.AddComponent<SpriteAnimator>(
                            new SpriteAnimator(homeSignLeftIdleSprites[0]));
                    homeSignLeftSpriteAnimator.AddAnimation("Appear", homeSignLeftAppearSprites.ToArray(), 10);
                    homeSignLeftSpriteAnimator.AddAnimation("Idle", homeSignLeftIdleSprites.ToArray(), 4);
                    homeSignLeftSpriteAnimator.RenderLayer = -20;
                    // The left sign reuses the right sign's appear and idle sheets and mirrors
                    // them horizontally with FlipX.
                    homeSignLeftSpriteAnimator.FlipX = true;
                    //hide.
                    homeSignLeftSpriteAnimator.Enabled = false;
                    return true;

                case "BossDoor":
                    var bossDoorEntity = CreateEntity("BossDoor");

                    bossDoorEntity.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    // The boss door collider is a fixed 48x112 whatever the object's size, and it
                    // responds only to the Hero layer.
                    var bossDoorCollider =
                        bossDoorEntity.AddComponent<BoxCollider>(new BoxCollider(48, 112));

                    bossDoorCollider.IsTrigger = true;
                    Flags.SetFlagExclusive(ref bossDoorCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
                    Flags.SetFlagExclusive(ref bossDoorCollider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));

                    var bossDoor = new BossDoor();
                    bossDoorEntity.AddComponent<BossDoor>(bossDoor);

                    return true;

                case "SimpleLevel":
                    // Each level-controller case builds the class with the same name as the map
                    // object and names the entity after it. One controller object per map selects
                    // that map's scripted logic.
                    var simpleLevel = CreateLevelController<SimpleLevel>(tmxObject.Name, tmxObject);
                    return true;


                //world 1
                case "Level0101":
                    // World 1 controllers. The objects are named after the worlds and levels
                    // listed in levelList.
                    var level0101 = CreateLevelController<Level0101>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0102":
                    var level0102 = CreateLevelController<Level0102>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0103":
                    var level0103 = CreateLevelController<Level0103>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0104":
                    var level0104 = CreateLevelController<Level0104>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0105":
                    var level0105 = CreateLevelController<Level0105>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0106":
                    var level0106 = CreateLevelController<Level0106>(tmxObject.Name, tmxObject);
                    return true;

                //world 2
                case "Level0201":
                    // World 2 controllers, built the same way as world 1.
                    var level0201 = CreateLevelController<Level0201>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0202":
                    var level0202 = CreateLevelController<Level0202>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0203":
                    var level0203 = CreateLevelController<Level0203>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0204":
                    var level0204 = CreateLevelController<Level0204>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0205":
                    var level0205 = CreateLevelController<Level0205>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0206":
                    var level0206 = CreateLevelController<Level0206>(tmxObject.Name, tmxObject);
                    return true;


                //world 3
                case "Level0301":
                    // World 3 controllers.
                    var level0301 = CreateLevelController<Level0301>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0302":
                    var level0302 = CreateLevelController<Level0302>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0303":
                    var level0303 = CreateLevelController<Level0303>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0304":
                    var level0304 = CreateLevelController<Level0304>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0305":
                    var level0305 = CreateLevelController<Level0305>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0306":
                    var level0306 = CreateLevelController<Level0306>(tmxObject.Name, tmxObject);
                    return true;


                //world 4
                case "Level0401":
                    // World 4 controllers.
                    var level0401 = CreateLevelController<Level0401>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0402":
                    var level0402 = CreateLevelController<Level0402>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0403":
                    var level0403 = CreateLevelController<Level0403>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0404":
                    var level0404 = CreateLevelController<Level0404>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0405":
                    var level0405 = CreateLevelController<Level0405>(tmxObject.Name, tmxObject);
                    return true;
                case "Level0406":
                    var level0406 = CreateLevelController<Level0406>(tmxObject.Name, tmxObject);
                    return true;
                
                
                case "BossChallengeCtr":
                    // The boss-challenge controller goes through the level-controller path.
                    var bossChallengeCtr = CreateLevelController<BossChallengeCtr>(tmxObject.Name, tmxObject);
                    return true;

                case "RoomBigCactus":
                    // Room controllers go through CreateRoomController, which requires the
                    // RoomController base type.
                    var roomBigCactus = CreateRoomController<RoomBigCactus>(tmxObject.Name, tmxObject);
                    return true;
                case "RoomBigGhost":
                    var roomBigGhost = CreateRoomController<RoomBigGhost>(tmxObject.Name, tmxObject);
                    return true;
                case "RoomBigBee":
                    var roomBigBee = CreateRoomController<RoomBigBee>(tmxObject.Name, tmxObject);
                    return true;
                case "RoomBigGoblin":
                    var roomBigGoblin = CreateRoomController<RoomBigGoblin>(tmxObject.Name, tmxObject);
                    return true;
                case "RoomFinalDoor":
                    var roomFinalDoor = CreateRoomController<RoomFinalDoor>(tmxObject.Name, tmxObject);
                    return true;
                    
                // Names missing from both tables fall through to CreateBoss.
                default:
                    return false;
            }
        }

        //Boss Stage Test Map
        private bool CreateBoss(TmxObject tmxObject)
        {
            // Each boss stage is a controller-only entity at the object's centre, with no collider
            // or mover; the controller is left to build whatever the fight needs. An unknown name
            // returns false and the object is ignored.
            switch (tmxObject.Name)
            {
                case "BossBigDog":
                    var entityBossDog = CreateEntity("BossBigDog");

                    entityBossDog.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    entityBossDog.AddComponent<BossStageBigDogCtr>(new BossStageBigDogCtr());
                    return true;
                
                case "BossBigGhost":
                    var entityBossGhost = CreateEntity("BossBigGhost");

                    entityBossGhost.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    entityBossGhost.AddComponent<BossStageBigGhostCtr>(new BossStageBigGhostCtr());
                    return true;
                
                case "BossBigCactus":
                    var entityBossCactus = CreateEntity("BossBigCactus");

                    entityBossCactus.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    entityBossCactus.AddComponent<BossStageBigCactusCtr>(new BossStageBigCactusCtr());
                    return true;
                
                case "BossBigBee":
                    var entityBossBee = CreateEntity("BossBigBee");

                    entityBossBee.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    entityBossBee.AddComponent<BossStageBigBeeCtr>(new BossStageBigBeeCtr());
                    return true;
                
                case "BossBigGoblin":
                    var entityBossGoblin = CreateEntity("BossBigGoblin");

                    entityBossGoblin.Position = new Vector2(tmxObject.X + tmxObject.Width / 2f,
                        tmxObject.Y + tmxObject.Height / 2f);

                    entityBossGoblin.AddComponent<BossStageBigGoblinCtr>(new BossStageBigGoblinCtr());
                    return true;
                
                
                default:
                    return false;
            }
        }
        

        /// <summary>
        /// Reads During and Delay as invariant-culture floats. Unlike the TryParse helpers below,
        /// float.Parse throws on malformed text.
        /// </summary>
        private void InitTallCactusProperty(TallCactus tallCactus, TmxObject tmxObject)
        {
            if (tmxObject.Properties == null) return;
            var dict = tmxObject.Properties;
            if (dict.ContainsKey("During"))
            {
                tallCactus.During = float.Parse(dict["During"], CultureInfo.InvariantCulture);
            }

            if (dict.ContainsKey("Delay"))
            {
                tallCactus.Delay = float.Parse(dict["Delay"], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Copies IsHide onto an item. An object with no properties returns early, and text that
        /// bool.TryParse rejects leaves the item's own default unchanged.
        /// </summary>
        public static void InitBaseItemProperty(CatHeroItem item, TmxObject tmxObject)
        {
            if (tmxObject.Properties == null) return;
            var dict = tmxObject.Properties;
            if (dict.ContainsKey("IsHide"))
            {
                bool isHide;
                bool result = bool.TryParse(dict["IsHide"], out isHide);
                if (result)
                    item.IsHide = isHide;
            }
        }

        public static void InitBaseTriggerProperty(Trigger trigger, TmxObject tmxObject)
        {
        }


        //初始化基础属性
        public static void InitBaseEnemyProperty(Enemy enemy, TmxObject tmxObject)
        {
            // Both keys are optional. Facing must parse as an int and IsHide as a bool ("true" or
            // "false" in any letter case), and a value that fails leaves the enemy's existing
            // value in place.
            if (tmxObject.Properties == null) return;
            var dict = tmxObject.Properties;
            //初始化朝向
            if (dict.ContainsKey("Facing"))
            {
                int facing;

                bool result = int.TryParse(dict["Facing"], out facing);
                if (result)
                    enemy.Facing = facing;
            }

            if (dict.ContainsKey("IsHide"))
            {
                bool isHide;
                bool result = bool.TryParse(dict["IsHide"], out isHide);
                if (result)
                    enemy.IsHide = isHide;
            }
        }


        /// <summary>
        /// The Tiled key IdleTime feeds the bomber's IdleDuring property, so the map name differs
        /// from the code name. Values are parsed with the invariant culture, so "1.5" means one and
        /// a half on every system.
        /// </summary>
        public static void InitBomberProperty(Bomber bomber, TmxObject tmxObject)
        {
            if (tmxObject.Properties == null) return;
            var dict = tmxObject.Properties;
            //初始化停留时间
            if (dict.ContainsKey("IdleTime"))
            {
                float time;

                bool result = float.TryParse(dict["IdleTime"], CultureInfo.InvariantCulture, out time);
                if (result)
                    bomber.IdleDuring = time;
            }

            if (dict.ContainsKey("IsEnterSightAttack"))
            {
                bool isEnterSightAttack;

                bool result = bool.TryParse(dict["IsEnterSightAttack"], out isEnterSightAttack);
                if (result)
                    bomber.IsEnterSightAttack = isEnterSightAttack;
            }
        }

        /// <summary>
        /// Applies the shared spawner settings: Facing as an int, SpawnDuring and Delay as
        /// invariant-culture floats, Dir as a Direction, and IsHide as a bool. Each key is optional
        /// and silently ignored when it fails to parse.
        /// </summary>
        public static void InitBaseSpawnerProperty(Spawner spawner, TmxObject tmxObject)
        {
            if (tmxObject.Properties == null) return;
            var dict = tmxObject.Properties;
            //初始化朝向
            if (dict.ContainsKey("Facing"))
            {
                int facing;
                bool result = int.TryParse(dict["Facing"], out facing);
                if (result)
                    spawner.Facing = facing;
            }

            //Init spawn during
            if (dict.ContainsKey("SpawnDuring"))
            {
                float during;

                bool result = float.TryParse(dict["SpawnDuring"], CultureInfo.InvariantCulture, out during);
                if (result)
                    spawner.SpawnDuring = during;
            }

            if (dict.ContainsKey("Delay"))
            {
                string str = dict["Delay"];

                float delay;
                bool result = float.TryParse(str, CultureInfo.InvariantCulture, out delay);
                if (result)
                    spawner.Delay = delay;
            }

            if (dict.ContainsKey("Dir"))
            {
                Direction direction;
                // The second argument makes the match case-insensitive, so "left" and "LEFT" both
                // work. Enum.TryParse also accepts a numeric string and stores that number even
                // when no member has it.
                bool result = Enum.TryParse<Direction>(dict["Dir"], true, out direction);
                if (result)
                    spawner.Direction = direction;
            }

            if (dict.ContainsKey("IsHide"))
            {
                bool isHide;
                bool result = bool.TryParse(dict["IsHide"], out isHide);
                if (result)
                    spawner.IsHide = isHide;
            }
        }

        /// <summary>
        /// Only LifeSpan is read and copied to ParticleLifeSpan. Other particle settings come from
        /// ParticleSpawner's defaults.
        /// </summary>
        public static void InitParticleProperty(ParticleSpawner spawn, TmxObject tmxObject)
        {
            if (tmxObject.Properties == null) return;
            var dict = tmxObject.Properties;
            if (dict.ContainsKey("LifeSpan"))
            {
                float lifeSpan;
                bool result = float.TryParse(dict["LifeSpan"], CultureInfo.InvariantCulture, out lifeSpan);
                if (result)
                    spawn.ParticleLifeSpan = lifeSpan;
            }
        }


        /// <summary>
        /// Entering without world and level numbers only hooks the door checkpoint; no music logic
        /// runs.
        /// </summary>
        protected override void OnEnterLevel()
        {
            InitDoorCheckPoint();
        }


        /// <summary>
        /// The checkpoint is hooked first, then music starts if needed. Both depend on objects and
        /// the song state already set up when this is called.
        /// </summary>
        protected override void OnEnterLevel(int world, int level)
        {
            InitDoorCheckPoint();
            CheckEnterLevelMusicLogic(world, level);
        }

        private void CheckEnterLevelMusicLogic(int world, int level)
        {
            // Boss maps, judged by mapPath, leave the music alone here.
            if(IsBossLevel(mapPath))return;

            //防止重播，不要使用RetriggerSongOnLoad
            //用检查是否正在播放当前音乐更好
            if (!SoundUtils.IsPlayingSong())
            {
                PlayMusic();
            }
        }

        /// <summary>
        /// Stops the song when the map after this one is a boss map, so a boss stage does not start
        /// under the world theme. For example, completing "Content/Level/01_06.tmx" finds "01_boss"
        /// next and stops the music.
        /// </summary>
        private void CheckCompleteLevelMusicLogic(int world, int level)
        {
            
            if(IsBossLevel(mapPath))return;
            
            
            // GetNextSceneMap asserts that a next entry exists, which is why boss maps, including
            // the last one in the list, return earlier.
            string nextMapPath = GetNextSceneMap(mapPath);
            if (IsBossLevel(nextMapPath))
            {
                SoundUtils.StopSong();
            }
        }

        private void PlayMusic()
        {
            // World 0 is the value for paths with no world prefix, and no theme is played for it.
            if (CurrentWorld == 0)
            {
                return;
            }

            // D2 pads the world to two digits, so world 3 asks for "theme03".
            string songName = $"theme{CurrentWorld:D2}";
            SoundUtils.PlaySong(songName);
        }

        private void InitDoorCheckPoint()
        {
            // Only the first DoorCheckPoint in the scene is hooked. A map with several checkpoints
            // leaves the rest unsubscribed.
            var doorCheckPoint = Core.Scene.FindComponentOfType<DoorCheckPoint>();
            if (doorCheckPoint != null)
            {
                // The handler is added with +=, so each call adds another subscription. Entering
                // twice on the same checkpoint would run OpenDoor twice per trigger.
                doorCheckPoint.OnTriggerEvent += OpenDoor;
            }
        }


        /// <summary>
        /// The order matters: CheckAndSave records this level's coin bit before
        /// CheckBigCoinAchievement reads the world status, so finishing the sixth coin unlocks the
        /// achievement on the same completion.
        /// </summary>
        protected override void OnCompleteLevel(int world, int level)
        {
            CheckCompleteLevelMusicLogic(world, level);
            CheckAndSave(world, level);
            CheckBigCoinAchievement(world, level);
            CheckCompleteWorldAchievement(world, level);
        }

        /// <summary>
        /// Records this level's big coin in the world's save bitmask and writes the save. A level
        /// whose BigCoin is unlocked is saved. A level with no BigCoin is saved only when it is
        /// level 4 or 5 of world 4. Anything else returns without touching the save.
        /// </summary>
        private void CheckAndSave(int world, int level)
        {
            var bigCoin = Core.Scene.FindComponentOfType<BigCoin>();
            //find in level
            bool skipSave = true;
            if (bigCoin == null)
            {
                //is boss level
                if (world == 4)
                {
                    if (level == 4 || level == 5)
                    {
                        skipSave = false;
                    }
                }
            }
            else
            {
                if (bigCoin.IsUnlock) skipSave = false;
            }

            if (skipSave) return;


            var saveData = DataCenter.Instance.SaveGameData;
            // Level n sets bit n-1, so completing level 3 adds 1 << 2 = 4. The CheckGetBigCoin
            // guard matters because adding an already-set bit again would carry into the next
            // level's bit: status 4 plus 4 gives 8, which reads as level 4.
            switch (world)
            {
                case 1:
                    if (!CheckGetBigCoin(saveData.World01Status, level))
                        saveData.World01Status += 1 << (level - 1);
                    break;
                case 2:
                    if (!CheckGetBigCoin(saveData.World02Status, level))
                        saveData.World02Status += 1 << (level - 1);
                    break;
                case 3:
                    if (!CheckGetBigCoin(saveData.World03Status, level))
                        saveData.World03Status += 1 << (level - 1);
                    break;
                case 4:
                    if (!CheckGetBigCoin(saveData.World04Status, level))
                        saveData.World04Status += 1 << (level - 1);
                    break;
            }


            // Save runs whenever the skip test passes, even if the bit was already recorded or the
            // world is not 1 to 4.
            DataCenter.Instance.Save();
        }

        /// <summary>
        /// Tests bit level-1 of status. For status 5 (binary 101), level 3 gives 5 &gt;&gt; 2 = 1,
        /// which is true, and level 2 gives 5 &gt;&gt; 1 = 2, and 2 &amp; 1 = 0, which is false.
        /// </summary>
        public static bool CheckGetBigCoin(int status, int level)
        {
            int bit = status >> (level - 1);
            bit &= 1;

            if (bit == 1) return true;
            else return false;
        }


        private void CheckBigCoinAchievement(int world, int level)
        {
            var data = DataCenter.Instance.SaveGameData;


            int status = 0;

            // Worlds other than 1 to 4 leave status at 0, so no achievement can follow.
            switch (world)
            {
                case 1:
                    status = data.World01Status;
                    break;
                case 2:
                    status = data.World02Status;
                    break;
                case 3:
                    status = data.World03Status;
                    break;
                case 4:
                    status = data.World04Status;
                    break;
            }


            //bit = 63的时候，代表全取得了
            if (status >= 63)
            {
                switch (world)
                {
                    case 1:
                        CheckAndUnlockAchievement(AchievementEnum.GhostKiller);
                        break;
                    case 2:
                        CheckAndUnlockAchievement(AchievementEnum.CactusKiller);
                        break;
                    case 3:
                        CheckAndUnlockAchievement(AchievementEnum.BeeKiller);
                        break;
                    case 4:
                        CheckAndUnlockAchievement(AchievementEnum.GoblinKiller);
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing when the SDK service or its achievement controller is absent, so builds
        /// without the SDK run unchanged. An achievement that is already unlocked is not unlocked
        /// again.
        /// </summary>
        public static void CheckAndUnlockAchievement(AchievementEnum achievementEnum)
        {
            var _sdkService = Core.GetGlobalManager<SDKService>();
            if (_sdkService == null) return;

            var achievementController = _sdkService.AchievementController;
            if (achievementController == null) return;

            if (!achievementController.IsAchievementUnlock(achievementEnum))
                achievementController.UnlockAchievement(achievementEnum);
        }


        /// <summary>
        /// Grants the world achievement only when the current LevelScene reports a boss stage, so
        /// ordinary level completions in the same world do nothing here.
        /// </summary>
        private void CheckCompleteWorldAchievement(int world, int level)
        {
            var _sdkService = Core.GetGlobalManager<SDKService>();
            if (_sdkService == null) return;

            var achievementController = _sdkService.AchievementController;
            if (achievementController == null) return;


            LevelScene scene = Core.Scene as LevelScene;
            if (scene.IsBossStage)
            {
                switch (world)
                {
                    case 1:
                        CheckAndUnlockAchievement(AchievementEnum.WorldOne);
                        break;
                    case 2:
                        CheckAndUnlockAchievement(AchievementEnum.WorldTwo);
                        break;
                    case 3:
                        CheckAndUnlockAchievement(AchievementEnum.WorldThree);
                        break;
                    case 4:
                        CheckAndUnlockAchievement(AchievementEnum.WorldFour);
                        break;
                }
            }
        }

        protected override void OnRestart()
        {
        }

        /// <summary>
        /// Destroys the whole entity of every CatHeroEnemy component in the scene, not just the
        /// component, so colliders and movers go with it.
        /// </summary>
        public void RemoveAllEnemy()
        {
            var list = Core.Scene.FindComponentsOfType<CatHeroEnemy>();
            if (list != null && list.Count > 0)
            {
                foreach (var e in list)
                {
                    e.Entity.Destroy();
                }
            }
        }

        //Note must clear enemy first
        public override void RefreshEnemy()
        {
            // Existing enemies have to go first; otherwise the CreateEnemy pass below would add a
            // second copy beside every enemy still alive.
            RemoveAllEnemy();

            var objectGroup = map.GetObjectGroup("Objects");
            var objects = objectGroup.Objects;

            // Only enemy objects are rebuilt. Items, triggers, controllers and bosses keep their
            // current state.
            foreach (TmxObject tmxObject in objects)
            {
                if (CreateEnemy(tmxObject)) continue;
            }
        }


        /// <summary>
        /// Unlocks each Door whose collider bounds lie completely inside the RoomManager's current
        /// bound, so only the doors of the room the player is in open. Every Door is expected to
        /// have a BoxCollider on its entity.
        /// </summary>
        public static void OpenDoor()
        {
            var doorsList = Core.Scene.FindComponentsOfType<Door>();
            var currentBound = RoomManager.Instance.CurrentBound;

            if (doorsList.Count > 0)
            {
                foreach (var d in doorsList)
                {
                    var box = d.Entity.GetComponent<BoxCollider>();
                    var bound = box.Bounds;
                    // The bounds are cast to an integer Rectangle before the containment test,
                    // which truncates fractional edges.
                    if (currentBound.Contains((Rectangle)bound))
                    {
                        d.Unlock();
                    }
                }
            }
        }

        /// <summary>
        /// Locks only the first Door the scene finds, not every door.
        /// </summary>
        public static void CloseDoor()
        {
            var door = Core.Scene.FindComponentOfType<Door>();
            door.Lock();
        }


        //Util Method
        public void DestroyTileBlockWithExplosion(TmxLayerTile tile)
        {
            // Expects layers named "Tile" and "Collision" in the current map.
            var tileLayer = map.GetLayer<TmxLayer>("Tile");
            var collisionLayer = map.GetLayer<TmxLayer>("Collision");

            // The explosion goes to the tile's centre in pixels: with 16-pixel tiles, tile (3, 5)
            // gives (3*16 + 8, 5*16 + 8) = (56, 88).
            int x = tile.X * TileWidth + TileWidth / 2;
            int y = tile.Y * TileHeight + TileHeight / 2;

            //删除当前的block,不然会渲染两次
            tileLayer.RemoveTile(tile.X, tile.Y);
            // The tile is also removed from the collision layer so the gap stops blocking movers,
            // since each TiledMapMover probes the "Collision" layer.
            collisionLayer.RemoveTile(tile.X, tile.Y);


            EntityUtils.CreateSmallExplosion(new Vector2(x, y), (int)RenderLayer.Effect);
        }

        /// <summary>
        /// A map counts as a boss level if its path contains "boss", or if it is level 4 or 5 of
        /// world 4. "Content/Level/04_05.tmx" therefore returns true and "Content/Level/04_06.tmx"
        /// returns false.
        /// </summary>
        public static bool IsBossLevel(string mapPath)
        {
            if (mapPath.Contains("boss")) return true;
            else
            {
                int world = GetWorldFromMapPath(mapPath);
                int level = GetLevelFromMapPath(mapPath);
                if (world == 4)
                {
                    if (level == 4 || level == 5)
                        return true;
                }
            }

            return false;
        }

        //"01"etc
        public static int GetWorldFromMapPath(string mapPath)
        {
            //01_level
            if (mapPath.Contains("01_")) return 1;
            else if (mapPath.Contains("02_")) return 2;
            else if (mapPath.Contains("03_")) return 3;
            else if (mapPath.Contains("04_")) return 4;
            else return 0; //本身为0（主界面）
        }

        /// <summary>
        /// Parses the number after the first underscore of the file name. "Content/Level/04_03.tmx"
        /// becomes "04_03", then ["04", "03"], then 3. Names containing "boss" return 0, and names
        /// without a numeric second part return -1.
        /// </summary>
        public static int GetLevelFromMapPath(string mapPath)
        {
            var name = Path.GetFileNameWithoutExtension(mapPath);
            if (name.Contains("boss")) return 0;

            var arr = name.Split('_');
            if (arr.Length >= 2)
            {
                string str = arr[1];
                if (int.TryParse(str, out int level))
                {
                    return level;
                }
            }

            return -1; //异常
        }


        /// <summary>
        /// Returns the map after oldMapPath in levelList, matched by exact string. A path not in
        /// the list gives IndexOf -1, which becomes index 0, the first map. Insist fires for the
        /// last entry, "04_boss", because there is nothing after it.
        /// </summary>
        public static string GetNextSceneMap(string oldMapPath)
        {
            int index = levelList.IndexOf(oldMapPath);
            index += 1;

            Insist.IsTrue(index <= levelList.Count - 1);
            return levelList[index];
        }


        /// <summary>
        /// Only boss maps give level 0 from GetLevelFromMapPath, so this returns true for a world's
        /// boss map and false otherwise, including for -1 parse results.
        /// </summary>
        public static bool IsFinalLevelInWorld(string oldMapPath)
        {
            int level = CatHeroLevel.GetLevelFromMapPath(oldMapPath);
            if (level == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for any map whose path contains "04_", the highest world GetWorldFromMapPath
        /// recognises.
        /// </summary>
        public static bool IsFinalWorld(string oldMapPath)
        {
            int world = GetWorldFromMapPath(oldMapPath);
            return world == 4;
        }


        /// <summary>
        /// The order of play: four worlds, each with six levels followed by its boss map, 28
        /// entries in all. GetNextSceneMap depends on this order, and entries must match mapPath
        /// strings exactly.
        /// </summary>
        private static List<string> levelList = new List<string>()
        {
            "Content/Level/01_01.tmx",
            "Content/Level/01_02.tmx",
            "Content/Level/01_03.tmx",
            "Content/Level/01_04.tmx",
            "Content/Level/01_05.tmx",
            "Content/Level/01_06.tmx",
            "Content/Level/01_boss.tmx",
            "Content/Level/02_01.tmx",
            "Content/Level/02_02.tmx",
            "Content/Level/02_03.tmx",
            "Content/Level/02_04.tmx",
            "Content/Level/02_05.tmx",
            "Content/Level/02_06.tmx",
            "Content/Level/02_boss.tmx",
            "Content/Level/03_01.tmx",
            "Content/Level/03_02.tmx",
            "Content/Level/03_03.tmx",
            "Content/Level/03_04.tmx",
            "Content/Level/03_05.tmx",
            "Content/Level/03_06.tmx",
            "Content/Level/03_boss.tmx",
            "Content/Level/04_01.tmx",
            "Content/Level/04_02.tmx",
            "Content/Level/04_03.tmx",
            "Content/Level/04_04.tmx",
            "Content/Level/04_05.tmx",
            "Content/Level/04_06.tmx",
            "Content/Level/04_boss.tmx",
        };
    }
}
