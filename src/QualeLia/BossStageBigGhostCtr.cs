/*
 * Runs the ghost boss fight as a series of waves. Trigger 1 plays the intro that creates the boss,
 * and each time the boss finishes vanishing, the stage advances. Stage 2 reveals every Spawner and
 * summons four slimes, and stage 3 summons two goblins. Once all counted enemies have died,
 * StartAppearBoss asks the ghost controller to bring the boss back. When the boss starts dying,
 * the remaining small ghosts are force-killed and their spawners destroyed.
 */
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Utils;
using Nez;
using Nez.Tiled;
using Microsoft.Xna.Framework;
using Action = System.Action;

namespace QualeLia
{
    /// <summary>
    /// mini 关卡 boss 控制器 
    /// </summary>
    public class BossStageBigGhostCtr : BossStageController
    {
        private BigGhostCtr bigGhostCtr;

        protected override void OnInit()
        {
            bigGhostCtr = new BigGhostCtr();
        }

        protected override void OnAdd()
        {
            isFirstAppear = false;
            MechanicalTrigger trigger = Trigger.FindById<MechanicalTrigger>(1);
            trigger.OnTriggerEvent += OnBossFirstAppear;
        }
        protected override void OnBigCoinHited()
        {
        }

        private bool isFirstAppear = false;

        private void OnBossFirstAppear()
        {
            bigGhostCtr.IntroBossAppear(CreateBoss);
            isFirstAppear = true;
        }

        /// <summary>
        /// The number of counted enemies left in the current wave. Only the slimes and goblins
        /// created here are counted.
        /// </summary>
        private int stageEnemyCount; 

        private void StartAppearBoss()
        {
            bigGhostCtr.BattleAppearBoss();
        }


        protected override void CreateBoss()
        {
            BossBigGhost boss = bigGhostCtr.CreateBigGhost(false);
            InitBoss(boss);
            bigGhostCtr.SetBoss(boss);
            // OnStage has no case for 1, so this call only records the stage.
            OnStage(1);
        }

        private void InitBoss(BossBigGhost boss)
        {
            boss.OnAppearEndEvent += OnAppearEnd;
            boss.OnDisappearStartEvent += OnDisappearedStart;
            boss.OnDisappearEndEvent += OnDisappearedEnd;
            boss.OnDeadIntroStartEvent += OnDeadIntroStart;
            boss.OnDeadStartEvent += OnDeadStart;
            boss.OnDeadEndEvent += OnDeadEnd;
        }



        #region Boss Event

        private void OnAppearEnd()
        {
            // The boss song starts only on the appearance that follows the intro trigger. Later
            // appearances after a vanish leave the music as it is.
            if (isFirstAppear) SoundUtils.PlaySong("boss01");
            isFirstAppear = false;
        }

        private void OnDisappearedStart()
        {
        }

        private void OnDisappearedEnd()
        {
            // 隐身结束 进入下一阶段  
            OnStage(CurrentStage + 1);
        }



        private void OnDeadIntroStart()
        {
            CommonDeadStartLogic();
            List<SmallGhost> ghosts = Core.Scene.FindComponentsOfType<SmallGhost>();
            if (ghosts.Count > 0)
            {
                foreach (var ghost in ghosts)
                {
                    // 强制杀死  
                    ghost.ForceDie();
                }
            }
            // 刷新器也移除 
            List<SmallGhostSpawner> spawners = Core.Scene.FindComponentsOfType<SmallGhostSpawner>();
            if (spawners.Count > 0)
            {
                foreach (var spawner in spawners)
                {
                    spawner.Entity.Destroy();
                }
            }
        }

        private void OnDeadStart()
        {
        }

        private void OnDeadEnd()
        {
            CommonDeadEndLogic();
        }

        #endregion

        protected override void OnStage(int stage)
        {
            // Calls with the current stage are ignored, so a wave is never spawned twice.
            if (stage == CurrentStage) return;
            CurrentStage = stage;
            // Spawn points are placed from the current room bounds, at a fixed Y of 176.
            Rectangle viewBound = RoomManager.Instance.CurrentBound;
            int enemySize = 16;
            int safeSize = enemySize;
            int yPos = 176;
            switch (stage)
            {
                case 2:
                    List<Spawner> spawners = Core.Scene.FindComponentsOfType<Spawner>();
                    if (spawners != null && spawners.Count > 0)
                    {
                        foreach (var spawner in spawners)
                        {
                            spawner.IsHide = false;
                            spawner.SpawnEntity();
                        }
                    }

                    // Slimes sit 8 units in from each edge, plus 64 more from the left and 96 more
                    // from the right. For a room spanning 0 to 320, that gives X values of 8, 72,
                    // 312 and 216.
                    CreateSlime(new Vector2(viewBound.Left + safeSize / 2, yPos));
                    CreateSlime(new Vector2(viewBound.Left + safeSize / 2 + 64, yPos));
                    CreateSlime(new Vector2(viewBound.Right - safeSize / 2, yPos));
                    CreateSlime(new Vector2(viewBound.Right - safeSize / 2 - 96, yPos));
                    // The count is set at once, before the delayed callbacks create the slimes.
                    // Enemies from the Spawners are not subscribed, so they do not count.
                    stageEnemyCount = 4;
                    break;
                case 3:
                    CreateGoblin(0, new Vector2(viewBound.Left + safeSize / 2, yPos));
                    CreateGoblin(0, new Vector2(viewBound.Right - safeSize / 2, yPos));
                    stageEnemyCount = 2;
                    break;
            }
        }


        private void CreateSlime(Vector2 position)
        {
            SoundUtils.PlaySfx("enemy_fire_bullet");
            // The slime is created only when the appear effect calls back, at the same position.
            EntityUtils.CreateAppearEntity(position, () =>
            {
                CatHeroLevel level = (Core.Scene as GameScene).Level as CatHeroLevel;
                Slime enemy = level.CreateSlime(0, position);

                enemy.IsSnapToFloor = true;
                // 需要为每一个添加 delegate  
                enemy.OnDeadStartEvent += OnOneEnemyDead;
            });
        }

        private void CreateGoblin(int id, Vector2 position)
        {
            SoundUtils.PlaySfx("enemy_fire_bullet");
            EntityUtils.CreateAppearEntity(position, () =>
            {
                CatHeroLevel levelCtr = (Core.Scene as GameScene).Level as CatHeroLevel;
                TinyGoblin enemy = levelCtr.CreateGoblin<TinyGoblin>(id, position);

                enemy.IsSnapToFloor = true;
                // 需要为每一个添加 delegate  
                enemy.OnDeadStartEvent += OnOneEnemyDead;
            });
        }

        private void OnOneEnemyDead()
        {
            // This guard stops extra death events arriving after the wave is cleared from calling
            // StartAppearBoss again.
            if (stageEnemyCount > 0)
            {
                stageEnemyCount--;
                if (stageEnemyCount <= 0)
                {
                    // 全部死亡 开启boss 战  
                    StartAppearBoss();
                }
            }
        }
    }
}
