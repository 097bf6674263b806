/*
 * Moves a short-lived shot fired from a rotating barrel along a fixed angle, and moves the
 * player's physics body by the same amount each frame. Update counts elapsed time and ends the
 * flight after `during` seconds. Until then it sets Speed from FireDir, calls ApplyMovement, and
 * moves the player by the same Speed. Collisions reported by the actor base go through OnCollide.
 * A breakable tile is destroyed and the shot keeps flying, other ground stops it, and another
 * actor destroys it. Pickups are collected both on trigger overlap and on actor collision.
 */
using System;
using Nez;
using Microsoft.Xna.Framework;
using Nez.Textures;
using System.Collections.Generic;
using Nez.Sprites;
using GalnoLio;
using GalnoLio.Utils;
using ObjectType = GalnoLio.Actor.ObjectType;

namespace QualeLia
{
    public class BarrelPlayer : CatHeroItem, IUpdatable, ITriggerListener
    {
        private ColliderTriggerHelper triggerHelper;
        
        /// <summary>
        /// Fires once per frame, but only on frames where the shot moves, that is, while it is
        /// inside the room's vertical bounds.
        /// </summary>
        public event Action OnUpdateEvent;
        /// <summary>
        /// Raised by OnFlyEnd just before the entity is destroyed. That happens when the flight
        /// times out, or when a tile or a null collision stops the shot.
        /// </summary>
        public event Action OnCollideEvent;
        /// <summary>
        /// Raised when the shot hits an actor other than its own barrel. The entity is then
        /// destroyed without raising OnCollideEvent.
        /// </summary>
        public event Action OnDeadEvent;
        public float FireSpeed = 200;
        /// <summary>
        /// Flight lifetime in seconds. Update ends the flight once elapsedTime reaches it.
        /// </summary>
        private float during = 0.5f;
        private float elapsedTime = 0;
        /// <summary>
        /// Fire angle in degrees, measured clockwise from straight up (see FireDir). OnAdd also
        /// uses it as the sprite rotation.
        /// </summary>
        private float angleInDegree;
        private RotateBarrel barrel;
        private GalnoLio.Player player;
        
        public BarrelPlayer(GalnoLio.Player player, RotateBarrel barrel, float fireAngleInDegree)
        {
            this.player = player;
            this.barrel = barrel;
            this.angleInDegree = fireAngleInDegree;
        }
        
        private Vector2 FireDir
        {
            get
            {
                // Unit direction from the angle, with Y growing downward on screen. 0 degrees
                // gives (0, -1), which is up. 90 gives (1, 0), which is right. 180 gives (0, 1),
                // which is down.
                float y = Mathf.Cos(angleInDegree / 180 * MathHelper.Pi) * -1;
                float x = Mathf.Sin(angleInDegree / 180 * MathHelper.Pi);
                return new Vector2(x, y);
            }
        }

        protected override void OnInit()
        {
            triggerHelper = new ColliderTriggerHelper(Entity);

            int width = 32;
            // Cuts the firing texture into 32x32 frames, taking every frame from index 0 on, and
            // uses them as the looping Idle animation at rate 10.
            var items = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("player_barrel_firing"), width, width, 0, Int32.MaxValue);
            animator.AddAnimation("Idle",  items.ToArray(), 10);
        }

        protected override void OverrideRenderLayer()
        {
            animator.RenderLayer = -50;
        }

        protected override void OnAdd()
        {
            animator.Play("Idle");
            animator.Transform.RotationDegrees = angleInDegree;
        }
        
        private void OnFlyEnd()
        {
            OnCollideEvent?.Invoke();
            Entity.Destroy();
        }

        public void Update()
        {
            // Ends the flight once total time reaches during. With 0.5 seconds at 60 frames per
            // second, that is about 30 frames.
            elapsedTime += Time.DeltaTime;
            if (elapsedTime >= during)
            {
                OnFlyEnd();
                return;
            }
            
            // Speed uses a fixed 1/60 factor instead of Time.DeltaTime. FireSpeed 200 therefore
            // moves about 3.33 units per frame, whatever the frame time.
            var timeScale = 1f / 60f;
            Speed = FireDir * FireSpeed * timeScale;
            
            var bound = RoomManager.Instance.CurrentBound;
            var position = Transform.Position;
            // At or beyond a side edge of the room the X speed is dropped, so the shot cannot push
            // further sideways.
            if (position.X <= bound.Left || position.X >= bound.Right)
            {
                Speed.X = 0;
            }

            // Touching the top or bottom edge zeroes Y and skips the whole move step for this
            // frame, including the trigger check and OnUpdateEvent. The flight still ends by
            // timeout.
            if (position.Y <= bound.Top || position.Y >= bound.Bottom)
            {
                Speed.Y = 0;
            }
            else
            {
                // The same Speed moves both this actor and the player's physics, so the player
                // travels with the shot.
                ApplyMovement();
                triggerHelper?.Update();
                player.Physics.MoveX(Speed.X);
                player.Physics.MoveY(Speed.Y);
                OnUpdateEvent?.Invoke();
            }
        }

        /// <summary>
        /// Reused buffer for CheckPickUp, cleared before each query so no new list is allocated per
        /// collision.
        /// </summary>
        private List<IPickable> pickupList = new List<IPickable>();
        private void CheckPickUp(Entity entity)
        {
            pickupList.Clear();
            // Every IPickable component on the touched entity gets OnPickUp. An entity without any
            // is left alone.
            entity.GetComponents<IPickable>(pickupList);
            if (pickupList.Count > 0)
            {
                foreach (var item in pickupList)
                    item.OnPickUp();
            }
        }

        private void OnCollide(Actor.CollideData data)
        {
            // A null collision ends the flight like a solid hit. Speed and the sub-pixel
            // remainders are cleared first, so no leftover movement carries over.
            if (data == null)
            {
                Speed.X = 0;
                Speed.Y = 0;
                Physics.ZeroRemainderX();
                Physics.ZeroRemainderY();
                OnFlyEnd();
                return;
            }

            if (data.ObjectType == ObjectType.Actor)
            {
                // Pickup runs before the barrel check, so pickables on the launching barrel are
                // still collected. Touching the barrel itself is then ignored.
                CheckPickUp(data.Entity);
                if (data.Entity.Equals(barrel.Entity)) return;

                OnDeadEvent?.Invoke();
                Entity.Destroy();
            }
            else if (data.ObjectType == ObjectType.Tile)
            {
                var level = (CatHeroLevel)((GameScene)Core.Scene).Level;
                var tiles = data.Tiles;
                // With no tile list nothing happens, and the shot keeps flying.
                if (tiles != null)
                {
                    var breakTileCount = 0;
                    foreach (var tile in tiles)
                    {
                        if (tile == null)
                            continue;

                        if (tile.TilesetTile == null)
                        {
                            continue;
                        }
                        
                        if (tile.TilesetTile.Properties == null)
                        {
                            continue;
                        }
                        
                        // Only tiles whose break_platform property parses as true are destroyed.
                        // bool.Parse throws on any text other than true or false.
                        if (tile.TilesetTile.Properties.ContainsKey("break_platform"))
                        {
                            var isBreakPlatform = bool.Parse(tile.TilesetTile.Properties["break_platform"]);
                            if (isBreakPlatform)
                            {
                                breakTileCount++;
                                level.DestroyTileBlockWithExplosion(tile);
                                SoundUtils.PlaySfx("block_explode", true);
                            }
                        }
                    }

                    //没打破  停下
                    if (breakTileCount <=0)
                    {
                        Speed.X = 0;
                        Speed.Y = 0;
                        Physics.ZeroRemainderX();
                        Physics.ZeroRemainderY();
                        OnFlyEnd();
                    }
                }
            }
            else if (data.ObjectType == ObjectType.Actor)
            {
                
            }
        }

        protected override void OnCollideX(Actor.CollideData data)
        {
            OnCollide(data);
        }

        protected override void OnCollideY(Actor.CollideData data)
        {
            OnCollide(data);
        }

        public void OnTriggerEnter(Collider other, Collider local)
        {
            if (other.Entity == null) return;
            CheckPickUp(other.Entity);
        }

        public void OnTriggerExit(Collider other, Collider local)
        {
        }
    }
}
