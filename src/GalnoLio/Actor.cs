/*
 * Moves an entity through the level in whole pixels while it carries the sub-pixel rest. It also
 * tests what lies at a given offset from its collider: tile map edges through TiledMapMover, Solid
 * and Actor colliders through HitBox, and JumpThru platforms found by scanning the scene.
 * OnAddedToEntity has to run before any check, because it caches the collider, builds the HitBox
 * and looks up the optional TiledMapMover. MoveX and MoveY fold fractions into the remainder and
 * hand whole pixels to MoveExactX and MoveExactY. Those step one pixel at a time, report each hit
 * to an optional callback as CollideData, and return true when blocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;

namespace GalnoLio {
    public class Actor : Component {
        /// <summary>
        /// These are the kinds of thing a move can hit. MoveExactY also labels a JumpThru hit as
        /// Actor.
        /// </summary>
        public enum ObjectType {
            Soild,
            Actor,
            Tile
        }
        
        /// <summary>
        /// This is the payload handed to a move's onCollide callback. Entity is set for solid,
        /// actor and jump-through hits and stays null for tiles. Offset holds the one-pixel probe
        /// for horizontal hits; for upward hits it holds a suggested sideways nudge plus the
        /// vertical step, and it stays zero when no nudge is given.
        /// </summary>
        public class CollideData {
            public ObjectType ObjectType;
            public Entity Entity;
            public List<TmxLayerTile> Tiles;
            public Point Offset;
        }

        /// <summary>
        /// MoveExactY compares the sign of each move with this value. With 1, moves toward positive
        /// Y take the landing branch, which counts jump-throughs and has no nudges; all other moves
        /// take the rising branch.
        /// </summary>
        public int GravityDir = 1;

        protected HitBox hitBox;
        protected Collider collider;
        protected TiledMapMover tiledMapMover;
        /// <summary>
        /// This is the fraction of movement not yet applied to Entity.Position. MoveX and MoveY
        /// subtract the whole pixels they round out, so after each call it lies within half a pixel
        /// of zero.
        /// </summary>
        private Vector2 remainder;
        public Collider Collider {
            get {
                // The collider is fetched lazily, so a caller that arrives before OnAddedToEntity
                // still finds the entity's collider.
                if (collider == null) collider = Entity.GetComponent<Collider>();
                return collider;
            }
        }

        public bool IsForceMove { get; set; } = false;

        /// <summary>
        /// This is the position including the unapplied fraction. For example, Position (10,20)
        /// with remainder (0.4,-0.3) gives (10.4,19.7).
        /// </summary>
        public Vector2 ExactPosition => Entity.Position + remainder;

        /// <summary>
        /// Dropping the fraction after a stop keeps it from adding an extra pixel on the next MoveX
        /// call.
        /// </summary>
        public void ZeroRemainderX() {
            remainder.X = 0f;
        }

        public void ZeroRemainderY() {
            remainder.Y = 0f;
        }

        /// <summary>
        /// This is an overridable hook that receives collision data; the base version does nothing.
        /// </summary>
        public virtual void Squish(CollideData data) { }

        /// <summary>
        /// Sets up the three references every check depends on. tiledMapMover stays null when the
        /// entity has none, and then every tile-map check returns false.
        /// </summary>
        public override void OnAddedToEntity() {
            collider = Entity.GetComponent<Collider>();
            hitBox = new HitBox(collider);
            tiledMapMover = Entity.GetComponent<TiledMapMover>();
        }

        public override void OnEnabled() {
            Collider.Enabled = true;
            // A collider that is already registered is refreshed in the physics broadphase, so its
            // entry matches where the entity is now.
            if (Collider.IsColliderRegistered) {
                Physics.UpdateCollider(Collider);
            }
        }

        public override void OnDisabled() {
            Collider.Enabled = false;
        }

        /// <summary>
        /// Returns true when shifting the collider bounds by offset would touch any tile edge.
        /// TestCollisions takes offset by ref, but offset is a local copy, so the caller's vector
        /// is unchanged.
        /// </summary>
        public bool CheckTileMap(Vector2 offset) {
            if (tiledMapMover != null) {
                var state = new TiledMapMover.CollisionState();
                this.tiledMapMover.TestCollisions(ref offset, Collider.Bounds, state);
                if (state.HasCollision) {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// This and the next three methods run the same probe and read only the flags they need:
        /// vertical, horizontal, above only and below only.
        /// </summary>
        public bool CheckTileMapUpDown(Vector2 offset) {
            if (tiledMapMover != null) {
                var state = new TiledMapMover.CollisionState();
                this.tiledMapMover.TestCollisions(ref offset, Collider.Bounds, state);
                return state.Above || state.Below;
            }
            return false;
        }
        public bool CheckTileMapLeftRight(Vector2 offset) {
            if (tiledMapMover != null) {
                var state = new TiledMapMover.CollisionState();
                this.tiledMapMover.TestCollisions(ref offset, Collider.Bounds, state);
                return (state.Left||state.Right);
            }
            return false;
        }
        public bool CheckTileMapTop(Vector2 offset) {
            if (tiledMapMover != null) {
                var state = new TiledMapMover.CollisionState();
                this.tiledMapMover.TestCollisions(ref offset, Collider.Bounds, state);
                return state.Above ;
            }
            return false;
        }

        public bool CheckTileMapBottom(Vector2 offset) {
            if (tiledMapMover != null) {
                var state = new TiledMapMover.CollisionState();
                this.tiledMapMover.TestCollisions(ref offset, Collider.Bounds, state);
                return state.Below;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the HitBox, shifted by offset, meets any JumpThru in the current
        /// scene. Each call searches the whole scene, so the cost grows with the number of
        /// jump-throughs.
        /// </summary>
        public bool CheckOutside(Vector2 offset) {
            List<JumpThru> jumpThrus = Core.Scene.FindComponentsOfType<JumpThru>();
            foreach (var jumpThru in jumpThrus) {
                if (hitBox.CheckOut(jumpThru,offset))
                    return true;
            }
            
            return false;
        }
        /// <summary>
        /// Runs the same search as CheckOutside but returns the first matching JumpThru, or null.
        /// </summary>
        public JumpThru FindJumpThru(Vector2 offset) {
            List<JumpThru> jumpThrus = Core.Scene.FindComponentsOfType<JumpThru>();
            foreach (var jumpThru in jumpThrus) {
                if (hitBox.CheckOut(jumpThru,offset))
                    return jumpThru;
            }
            return null;
        }
        public bool CheckSolid(Vector2 offset) {
            return hitBox.CheckSolid(offset);
        }

        public bool CheckActor(Vector2 offset) {
            return hitBox.CheckActor(offset);
        }

        public List<Solid> FindSolid(Vector2 offset) {
            return hitBox.FindSolid(offset);
        }

        public List<Actor> FindActor(Vector2 offset) {
            return hitBox.FindActor(offset);
        }
        
        /// <summary>
        /// Returns the first actor found at the offset, or null when there is none. Which actor
        /// comes first depends on the order HitBox.FindActor returns.
        /// </summary>
        public Actor FindOneActor(Vector2 offset) {
            var list= hitBox.FindActor(offset);
            if (list.Count>0)
                return list[0];

            return null;
        }
        
        /// <summary>
        /// For a positive distance, tiles are probed at that distance, while solids and
        /// jump-throughs are probed one pixel further, and actors are ignored. A zero or negative
        /// distance runs the upward set (tile top edges, solids, actors, jump-throughs) at the same
        /// offset. For example, GroundCheck(-1) looks one pixel above.
        /// </summary>
        public bool GroundCheck(int distance=1) {
            var offset = new Vector2(0,distance);
            if (distance > 0) {
                var offset2 = new Vector2(0, distance + 1);
                return CheckTileMapBottom(offset) || hitBox.CheckSolid(offset2)||CheckOutside(offset2); //底部
            }
            return CheckTileMapTop(offset)|| hitBox.CheckSolid(offset)||hitBox.CheckActor(offset)||CheckOutside(offset);
        }
        /// <summary>
        /// The vertical part of the offset picks bottom or top tile edges by the sign of Y, and the
        /// horizontal part adds left/right tile edges. Each part also tests solids, actors and
        /// jump-throughs with the full offset. Components are truncated to int first, so (0.6, 0)
        /// tests nothing and returns false.
        /// </summary>
        public bool GroundCheck(Vector2 offset) {
            var real = offset; 
            bool b = false;
            if ((int)real.Y != 0) {
                if (real.Y>0) {
                    b = CheckTileMapBottom(real) || hitBox.CheckSolid(real) || hitBox.CheckActor(real)||CheckOutside(real); //底部
                } else {
                    b=  CheckTileMapTop(real)|| hitBox.CheckSolid(real)|| hitBox.CheckActor(real)||CheckOutside(real); //顶部
                }
            }
            if ((int)real.X != 0) {
                b |= CheckTileMapLeftRight(real) || hitBox.CheckSolid(real) || hitBox.CheckActor(real) || CheckOutside(real);
            }
            return b;
        }
        /// <summary>
        /// Looks distance pixels upward for tile top edges or solids only; actors and jump-throughs
        /// do not count as a ceiling here.
        /// </summary>
        public bool CheckWallAbove(int distance = 1) {
            var offset = new Vector2(0,-1*distance);
            return CheckTileMapTop(offset) || hitBox.CheckSolid(offset) ;
        }
        
        /// <summary>
        /// Riding means overlapping the other body when shifted one pixel toward positive Y,
        /// whatever GravityDir is.
        /// </summary>
        public virtual bool IsRiding(Actor actor) {
            return hitBox.Check(actor,new Vector2(0,1));
        }
        public virtual bool IsRiding(Solid solid) {
            if (hitBox == null) {
                return false;
            }
            return hitBox.Check(solid,new Vector2(0,1));
        }
        /// <summary>
        /// Uses CheckOut rather than Check, which is the same test CheckOutside applies to
        /// jump-throughs.
        /// </summary>
        public virtual bool IsRiding(JumpThru jumpThru) {
            if (hitBox == null) {
                return false;
            }
            return hitBox.CheckOut(jumpThru,new Vector2(0,1));
        }

        /// <summary>
        /// Adds amount to the carried fraction and moves only the rounded whole part. Example:
        /// calls with 0.3 give a remainder of 0.3 (no move), then 0.6, which rounds to 1 and leaves
        /// -0.4, then -0.1 (no move). Returns true only when MoveExactX was blocked.
        /// </summary>
        public bool MoveX(float amount, Action<CollideData> onCollide = null) {
            remainder.X += amount;
            int move = Mathf.RoundToInt(remainder.X);
            
            if (move != 0) {
                remainder.X -= move;
                return MoveExactX(move, onCollide);
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Uses the same accumulation as MoveX on the Y axis. Returns true only when MoveExactY
        /// reported a stop.
        /// </summary>
        public bool MoveY(float amount, Action<CollideData> onCollide = null) {
            remainder.Y += amount;
            int move = Mathf.RoundToInt(remainder.Y);
            
            if (move != 0) {
                remainder.Y -= move;
                return MoveExactY(move, onCollide);
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Steps one pixel per iteration, and before each step probes one pixel ahead for tile side
        /// edges, solids and actors. Only one hit is reported per step, in the order solid, actor,
        /// tile. The move stops and returns true unless IsForceMove is set, the actor hit is a
        /// Player, or a BarrelPlayer touched a breakable tile; in those cases the entity steps on
        /// anyway. While disabled, nothing is probed and the full amount is applied.
        /// </summary>
        public bool MoveExactX(int amount, Action<CollideData> onCollide = null) {
            int move = amount;
            int sign = Math.Sign(amount);
            // Looked up once per call; only a BarrelPlayer scans tiles for break_platform.
            bool isBarrelPlayer = Entity.GetComponent<QualeLia.BarrelPlayer>()!=null;
            while (move != 0) {
                if (Enabled ) {
                    bool tileMapLeftRight = CheckTileMapLeftRight(new Vector2(sign, 0.0f));
                    bool solid = hitBox.CheckSolid(new Vector2(sign, 0.0f));
                    bool actor = hitBox.CheckActor(new Vector2(sign, 0.0f));
                    
                    if (tileMapLeftRight || solid || actor) {
                        bool isPlayerFoundActor = false;
                        bool breakPlatform = false;
                        if (solid) {
                            var add = new Vector2(sign, 0.0f);
                            // CheckSolid was true, so this list is expected to hold at least one
                            // solid; only the first one is reported.
                            var solids = hitBox.FindSolid(add);
                            var collideData = new CollideData() {
                                ObjectType = ObjectType.Soild,
                                Entity = solids[0].Entity,
                                Offset = add.ToPoint()
                            };
                            onCollide?.Invoke(collideData);
                        }
                        else if (actor) {
                            var add = new Vector2(sign, 0.0f);
                            var actors = hitBox.FindActor(add);
                            var collideData = new CollideData() {
                                ObjectType = ObjectType.Actor,
                                Entity = actors[0].Entity,
                                Offset = add.ToPoint()
                            };
                            onCollide?.Invoke(collideData);
                            // The callback has already run, so it sees the hit even when this
                            // Player exemption lets the move continue.
                            if (collideData.Entity.GetComponent<Player>() != null) {
                                isPlayerFoundActor = true;
                            }
                        }
                        else if (tileMapLeftRight) {
                            #region TileMapLeftRight
                            var add = new Vector2(sign, 0.0f);
                            var collideData = new CollideData {
                                ObjectType = ObjectType.Tile
                            };
                            var real = Collider.Bounds;
                            real.Offset(add);
                            var edge = sign < 0 ? Edge.Left : Edge.Right;
                            // These are the tiles touching the leading edge of the shifted bounds.
                            // They are reported whether or not a breakable one is found.
                            var tiles = tiledMapMover.GetCollisionTiles(real, edge);
                            if (isBarrelPlayer) {
                                foreach (var tile in tiles) {
                                    if (tile==null) 
                                        continue;
                                    
                                    if (tile.TilesetTile ==null) 
                                        continue;
                                    
                                    if (tile.TilesetTile.Properties!=null 
                                        && tile.TilesetTile.Properties.ContainsKey("break_platform")) {
                                        // The property text must parse as a Boolean, since
                                        // Boolean.Parse throws FormatException otherwise. One
                                        // breakable tile is enough to let the barrel move on.
                                        var isBreakable = Boolean.Parse(tile.TilesetTile.Properties["break_platform"]);
                                        if (isBreakable) {
                                            breakPlatform = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            
                            collideData.Tiles = tiles;
                            collideData.Offset = add.ToPoint();
                            onCollide?.Invoke(collideData);
                            #endregion
                        }
                        else {
                            onCollide?.Invoke(null);
                        }

                        if (!IsForceMove && !isPlayerFoundActor && !breakPlatform) {
                            return true;
                        }
                    }
                }

                // Position changes only here, so a stop leaves the entity flush against the
                // obstacle without overlapping it.
                Entity.Position += new Vector2(sign, 0.0f);
                move -= sign;
            }

            return false;
        }

        /// <summary>
        /// Steps one pixel at a time like MoveExactX, but splits on direction. A zero amount has
        /// sign 0, which never matches GravityDir, so it takes the second loop, does nothing and
        /// returns false.
        /// </summary>
        public bool MoveExactY(int amount, Action<CollideData> onCollide = null) {
            int move = amount;
            int sign = Math.Sign(amount);
            bool isBarrelPlayer = Entity.GetComponent<QualeLia.BarrelPlayer>()!=null;
            if (isBarrelPlayer) {
                Debug.Log("Is Barrel Player");
            }
            // When moving with gravity, jump-throughs count as floor and any hit stops the move,
            // with no exemptions. Checks run only while the component is enabled.
            if (Math.Sign(move) == GravityDir) {
                while (move != 0) {
                    if (Enabled) {
                        bool tileMapUpDown = CheckTileMapUpDown(new Vector2(0.0f, sign));
                        bool solid = hitBox.CheckSolid(new Vector2(0.0f, sign));
                        bool actor = hitBox.CheckActor(new Vector2(0.0f, sign));
                        // This probe exists only on the landing branch, so a body moving against
                        // gravity passes up through jump-throughs.
                        bool outside = CheckOutside(new Vector2(0.0f, sign));
                        
                        if (tileMapUpDown || solid || outside || actor) {
                            if (actor) {
                                var actors = hitBox.FindActor(new Vector2(0.0f, sign));
                                var collideData = new CollideData() {
                                    ObjectType = ObjectType.Actor,
                                    Entity = actors[0].Entity
                                };
                                onCollide?.Invoke(collideData);
                            }
                            else if (outside) {
                                // The jump-through is reported with ObjectType.Actor and its own
                                // entity. Tile and solid hits with no actor or jump-through fall
                                // to the null report below.
                                var jumpThrus = hitBox.FindJumpThru(new Vector2(0.0f, sign));
                                var collideData = new CollideData() {
                                    ObjectType = ObjectType.Actor,
                                    Entity = jumpThrus[0].Entity
                                };
                                
                                onCollide?.Invoke(collideData);
                            }
                            else {
                                onCollide?.Invoke(null);
                            }

                            return true;
                        }
                    }

                    Entity.Position += new Vector2(0.0f, sign);
                    move -= sign;
                }
            } else {
                // When moving against gravity, probes run on every step but are acted on only
                // while enabled. A solid, tile or actor stops the move, except a breakable tile
                // hit by a BarrelPlayer.
                while (move != 0) {
                    bool tileMapUpDown = CheckTileMapUpDown(new Vector2(0.0f, sign));
                    bool solid = hitBox.CheckSolid(new Vector2(0.0f, sign));
                    bool actor = hitBox.CheckActor(new Vector2(0.0f, sign));
                    if (Enabled && (tileMapUpDown || solid || actor)) {
                        if (solid) {
                            var add = new Vector2(0.0f, sign);
                            var solids = hitBox.FindSolid(add);
                            var hitSolid = solids[0].Entity.GetComponent<Solid>();
                            var collideData = new CollideData() {
                                ObjectType = ObjectType.Soild,
                                Entity = solids[0].Entity
                            };
                            var movedBounds = Collider.Bounds;
                            movedBounds.Offset(new Vector2(0, sign));
                            // When the overlap with the solid is at most 6 pixels wide, Offset
                            // carries a sideways nudge, and direct is -1 when the actor's left
                            // edge is left of the solid's. Example: an actor spanning x 10..26
                            // meeting a solid that starts at x 24 overlaps by 2 and gets Offset
                            // (-2, sign). Wider overlaps leave Offset at zero.
                            var intersect = RectangleF.Intersect(movedBounds, hitSolid.Collider.Bounds);
                            var direct = movedBounds.Left < hitSolid.Collider.Bounds.Left ? -1 : 1;
                            int maxOverlap = 6;
                            if (intersect.Width <= maxOverlap) {
                                collideData.Offset = new Point(direct * (int)intersect.Width, sign);
                            }
                            onCollide?.Invoke(collideData);
                            return true;
                        } if (tileMapUpDown) {
                            var add = new Vector2(0.0f, sign);
                            var real = Collider.Bounds;
                            real.Offset(add);
                            var rects = tiledMapMover.GetCollisionRectList(real, sign < 0 ? Edge.Top : Edge.Bottom);
                            var rectangle = tiledMapMover.CheckCollision(real, sign < 0 ? Edge.Top : Edge.Bottom);
                            var collideData = new CollideData() {
                                ObjectType = ObjectType.Tile
                            };
                            // A nudge is offered only when exactly one collision rectangle is
                            // touched and the overlap from CheckCollision is at most 4 pixels
                            // wide. Leftward nudges get one extra pixel: a width of 3 gives Offset
                            // (3, sign) to the right or (-4, sign) to the left.
                            if (rects.Count == 1) {
                                var rec = rects[0];
                                var direct = real.Left < rec.Left ? -1 : 1;
                                int maxOverlap = 4;
                                if (rectangle.Width <= maxOverlap) {
                                    var nudge = direct == 1 ? (int) rectangle.Width : (((int) rectangle.Width) + 1);
                                    collideData.Offset = new Point(direct * nudge, sign);
                                }
                            }
                            var hasBreak = false;
                            var edge = sign < 0 ? Edge.Top : Edge.Bottom;
                            var tiles = tiledMapMover.GetCollisionTiles(real, edge);
                            if (isBarrelPlayer) {
                                foreach (var tile in tiles) {
                                    if (tile == null)
                                        continue;

                                    if (tile.TilesetTile == null) 
                                        continue;
                                    
                                    if (tile.TilesetTile.Properties != null 
                                        && tile.TilesetTile.Properties.ContainsKey("break_platform")) {
                                        var isBreakable = Boolean.Parse(tile.TilesetTile.Properties["break_platform"]);
                                        if (isBreakable) {  
                                            hasBreak = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            // Tiles are attached only for a break; a plain tile hit leaves Tiles
                            // null.
                            if (hasBreak) 
                                collideData.Tiles = tiles;
                            
                            onCollide?.Invoke(collideData);
                            
                            // After a break, the loop keeps stepping into the tile's space.
                            if (!hasBreak) {
                                return true;
                            }
                        } else if (actor) {
                            var actors = hitBox.FindActor(new Vector2(0.0f, sign));
                            var collideData = new CollideData() {
                                ObjectType = ObjectType.Actor,
                                Entity = actors[0].Entity
                            };
                            onCollide?.Invoke(collideData);
                            return true;
                        }
                    }

                    Entity.Position += new Vector2(0.0f, sign);
                    move -= sign;
                }
            }

            return false;
        }
    }
}
