/*
 * Abstract component holding a level's scripted reactions. Subclasses supply OnInit, OnAdd and
 * OnBigCoinHited, and may override the checkpoint, level-start, level-end and enemy-death hooks.
 * When added to an entity it runs OnAdd, then subscribes to the first BigCoin and the first
 * BaseCheckPoint found in Core.Scene, if either exists. The Show helpers reveal hidden items,
 * enemies and spawners found through EntityUtils.
 */
using System;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Systems;
using Nez.Tiled;
using GalnoLio.Utils;
using QualeLia;


namespace GalnoLio
{
    public abstract class LevelController : Component
    {
        protected abstract void OnInit();
        protected abstract void OnAdd();
        protected abstract void OnBigCoinHited();

        public override void Initialize()
        {
            OnInit();
        }

        public override void OnAddedToEntity()
        {
            OnAdd();

            // Only one BigCoin and one checkpoint are looked up, so any others in the scene get no
            // handler.
            var bigCoin = Core.Scene.FindComponentOfType<BigCoin>();
            if (bigCoin != null)
            {
                bigCoin.OnHitEvent += OnBigCoinHited;
            }

            var checkPoint = Core.Scene.FindComponentOfType<BaseCheckPoint>();
            if (checkPoint != null)
            {
                checkPoint.OnTriggerEvent += OnCheckpointHited;
            }
        }

        protected virtual void OnCheckpointHited()
        {
        }

        public virtual void OnLevelInStart()
        {
        }

        public virtual void OnLevelInEnd()
        {
        }

        public virtual void OnEnemyDead(Enemy enemy )
        {
        }

        protected void ShowHiddenItems()
        {
            var hiddenItems = EntityUtils.FindHiddenItems<CatHeroItem>();
            if (hiddenItems.Count <= 0)
                return;
            foreach (var item in hiddenItems)
            {
                item.Appear();
            }
        }

        protected void ShowHiddenEnemies()
        {
            var enemies = EntityUtils.FindHiddenEnemy<Enemy>();

            // A null result and an empty list are both treated as nothing to reveal.
            if (enemies == null || enemies.Count == 0)
                return;

            foreach (var enemy in enemies)
            {
                enemy.Appear();
            }
        }

        protected void ShowHiddenSpawner()
        {
            var spawners = EntityUtils.FindHiddenSpawner<Spawner>();
            if (spawners != null && spawners.Count > 0)
            {
                foreach (var spawner in spawners)
                {
                   spawner.Appear();
                }
            }
           
        }
    }
}
