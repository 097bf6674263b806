/*
 * Boss enemies get a behavior machine beside the inherited state machine, plus four appear and
 * disappear events. When the component is added, subclasses build the state machine, then the
 * behavior machine, and after that the layer masks are set. Each frame both machines get the same
 * delta time before the sprite flip is updated, so both Init overrides must assign their machines.
 * Helpers spawn a separate entity showing the boss's idle animation and a timed explosion
 * generator, and protected Trigger methods let subclasses raise the events.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;

namespace QualeLia
{
    public abstract class CatHeroBoss : CatHeroEnemy
    {
        protected BehaviorMachine behaviorMachine;

        /// <summary>
        /// 出现一开始
        /// </summary>
        public event System.Action OnAppearStartEvent;
        /// <summary>
        /// 出现后的状态刚设置好
        /// </summary>
        public event System.Action OnAppearEndEvent;
        /// <summary>
        /// 离开时一开始
        /// </summary>
        public event System.Action OnDisappearStartEvent;
        /// <summary>
        /// boss消失时
        /// </summary>
        public event System.Action OnDisappearEndEvent;

        protected override void UpdateLogic()
        {
            stateMachine.Update(Time.DeltaTime);
            behaviorMachine.Update(Time.DeltaTime);
            UpdateFlipX();
        }

        protected override void OnAdd()
        {
            InitStateMachine();
            InitBehaviorMachine();
            InitLayerMask();
        }

        protected CatHeroBoss(int id) : base(id)
        {
        }

        /// <summary>
        /// 初始化状态机
        /// </summary>
        protected abstract void InitStateMachine();

        /// <summary>
        /// 初始化行为树
        /// </summary>
        protected abstract void InitBehaviorMachine();

        public ActiveItem GenerateFakeDeadBoss(List<Sprite> idleSprites, int colWidth, int colHeight)
        {
            var bossEntity = Core.Scene.CreateEntity("boss_dead_entity", Transform.Position);
            bossEntity.AddComponent(new Actor());
            bossEntity.AddComponent(CatHeroLevel.GetTiledMapMover());
            // Negative half-size offsets center the box on the entity. For example, colWidth 16
            // and colHeight 24 give a box from (-8,-12) to (8,12).
            var bossCollider = bossEntity.AddComponent(new BoxCollider(-colWidth / 2, -colHeight / 2, colWidth, colHeight));
            Flags.SetFlagExclusive(ref bossCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.UnInteractItem));
            // Exclusive setting clears other flags, so the entity sits only on the UnInteractItem
            // layer and collides only with the None mask.
            Flags.SetFlagExclusive(ref bossCollider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.None));

            var animator = bossEntity.AddComponent(new SpriteAnimator());
            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.RenderLayer = -30;
            animator.Play("Idle");
            animator.FlipX = Facing == -1;

            // The ActiveItem gets (-Facing, 0), which points opposite the boss's facing: Facing 1
            // gives (-1, 0). The new component is returned to the caller.
            return bossEntity.AddComponent(new ActiveItem(new Vector2(Facing * -1, 0)));
        }

        public static SmallExplosionGenerator CreateExplosion(Vector2 position, float speed, float during)
        {
            // The entity is created without a position. The generator carries the explosion
            // position itself, and its Width is fixed at 8.
            var explosionEntity = Core.Scene.CreateEntity("small_explosion_generator");
            var explosionGenerator = new SmallExplosionGenerator(position, speed);
            explosionGenerator.Width = 8;
            explosionGenerator.During = during;
            explosionEntity.AddComponent(explosionGenerator);

            return explosionGenerator;
        }

        protected void TriggerAppearStartEvent()
        {
            // The null-conditional invoke means raising the event with no subscribers does
            // nothing.
            OnAppearStartEvent?.Invoke();
        }
        protected void TriggerAppearEndEvent()
        {
            OnAppearEndEvent?.Invoke();
        }
        protected void TriggerDisappearStartEvent()
        {
            OnDisappearStartEvent?.Invoke();
        }
        protected void TriggerDisappearEndEvent()
        {
            OnDisappearEndEvent?.Invoke();
        }
    }
}
