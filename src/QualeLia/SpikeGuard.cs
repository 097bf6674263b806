/*
 * Implements a spike gate that slides open or shut depending on where the player is. The
 * currentState field starts Closed and guards StartOpen and StartClose so each transition
 * animation starts once. OnAnimEnd then settles Opening into Opened and Closing into Closed. Each
 * update picks a target from the player's position and facing, then derives collision and render
 * layers from the state and updates flipping. hp is set to 999, and a hit only destroys it once hp
 * is zero or below.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class SpikeGuard : CatHeroEnemyWithEyeSight
    {
        /// <summary>
        /// Opening and Opened count as open for collision and drawing, Closing and Closed as shut;
        /// None is never assigned here.
        /// </summary>
        enum State
        {
            None, Opening, Opened, Closing, Closed
        }
        private State currentState;

        public SpikeGuard(int id) : base(id) {}

        protected override void OnInit()
        {
            hp = 999;

            // animation
            int roleSpriteSize = 48;

            var closeSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("spike_guard_closing"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("spike_guard_close"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var openSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("spike_guard_open"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var openingSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("spike_guard_opening"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);

            animator.AddAnimation("Closing", closeSprites.ToArray(), 10);
            animator.AddAnimation("Close", idleSprites.ToArray(), 10);
            animator.AddAnimation("Opening", openingSprites.ToArray(), 10);
            animator.AddAnimation("Open", openSprites.ToArray(), 10);

            currentState = State.Closed;
        }

        protected override void InitEyeSight()
        {
            // Sight area is 196 by 48, anchored 24 pixels above the collider centre.
            eyeSight.Origin = Physics.Collider.Bounds.Center + new Vector2(0, -24);
            eyeSight.Width = 196;
            eyeSight.Height = 48;
        }

        protected override void OnEnterEyeSight()
        {
            StartOpen();
        }

        private void StartOpen()
        {
            // Returning when already open or opening avoids replaying the opening animation from
            // its start.
            if (currentState == State.Opened) return;
            if (currentState == State.Opening) return;

            currentState = State.Opening;
            animator.Play("Opening", SpriteAnimator.LoopMode.ClampForever);
        }

        private void StartClose()
        {
            if (currentState == State.Closing) return;
            if (currentState == State.Closed) return;

            currentState = State.Closing;
            animator.Play("Closing", SpriteAnimator.LoopMode.ClampForever);
        }

        private void UpdateLayerMask()
        {
            if (currentState == State.Opening || currentState == State.Opened) {
                // While open, the collider sits on the UnInteractItem layer and collides only with
                // the Enemy layer. SetFlagExclusive leaves only that flag set in each mask.
                Flags.SetFlagExclusive(ref physics.Collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.UnInteractItem));
                Flags.SetFlagExclusive(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
            } else {
                // Closing also falls back to the default masks, so the gate blocks again as soon
                // as it starts closing.
                InitLayerMask();
            }
        }

        private void UpdateRenderLayer()
        {
            if (currentState == State.Opening || currentState == State.Opened) {
                // In Nez a lower render layer draws in front, so an open gate draws over renderers
                // on higher layers such as -30.
                animator.RenderLayer = -60;
            } else {
                animator.RenderLayer = -30;
            }

        }

        protected override void OnAdd()
        {
            HurtEnable = true;
            InitLayerMask();
            if (currentState == State.Closed) {
                animator.Play("Close");
            }
        }

        protected override void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                // Transition animations play once and hold; their end fixes the resting state and
                // starts the matching looped pose.
                case "Closing":
                    {
                        currentState = State.Closed;
                        animator.Play("Close");
                        break;
                    }
                case "Opening":
                    {
                        currentState = State.Opened;
                        animator.Play("Open");
                        break;
                    }
            }
        }

        // 只考虑单玩家
        private void UpdateStatus()
        {
            var player = GameScene.Player;
            if (player == null) return;

            // 脱离视野，直接卡开
            if (!CheckEyeSight()) {
                StartOpen();
                return;
            }

            // 碰撞到玩家
            bool isOnLeftOrRightOfEnemy = false;
            // The player matters only when fully on the side the guard faces: left of it for
            // Facing -1, right of it for Facing 1. Overlapping or standing behind changes nothing.
            if (Facing == -1 && player.Physics.Collider.Bounds.Right <= Physics.Collider.Bounds.Left) {
                isOnLeftOrRightOfEnemy = true;
            }
            if (Facing == 1 && player.Physics.Collider.Bounds.Left >= Physics.Collider.Bounds.Right) {
                isOnLeftOrRightOfEnemy = true;
            }

            if (isOnLeftOrRightOfEnemy) {
                // 碰撞面方向相同则滑开，相反则卡住
                if (player.Facing == this.Facing) {
                    StartOpen();
                } else if (player.Facing != this.Facing) {
                    StartClose();
                }
            }
        }

        protected override void UpdateLogic()
        {
            // Status comes first so the layer mask and render layer reflect any transition started
            // in this update.
            UpdateStatus();
            UpdateLayerMask();
            UpdateRenderLayer();
            UpdateFlipX();
        }

        public override void OnHurtTarget(Entity entity)
        {
            
        }

        public override bool CouldBeHited => true;

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            // hp starts at 999 in OnInit and this method does not lower it.
            if (hp <= 0) Entity.Destroy();
        }
    }
}
