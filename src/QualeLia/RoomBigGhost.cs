/*
 * Runs a ghost boss fight in stages. Mechanical trigger 1 asks the controller to play the intro at
 * the BigGhost spawner, which then calls CreateBoss to wire the boss events and enter stage 1.
 * Each time the boss finishes disappearing, the stage advances. Stage 2 reveals hidden spawners
 * and summons four slimes; stage 3 summons two goblins. Once every counted enemy of a stage has
 * died, the boss is called back. At the death intro the room kills the remaining small ghosts and
 * destroys their spawners. At the end it shows the exit sign and removes disappear area 1.
 */
using Microsoft.Xna.Framework;
using Nez;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Utils;
using Action = System.Action;

namespace QualeLia
{
    public sealed class RoomBigGhost : BossRoomController
    {
        private BigGhostCtr bigGhostCtr;

        protected override void OnInit()
        {
            bigGhostCtr = new BigGhostCtr();
                        
            var appearTrigger = Trigger.FindInCurrentRoom<MechanicalTrigger>(1, Transform.Position);
            appearTrigger.OnTriggerEvent += () =>
            {
                // Marks the coming appearance as the first, so OnAppearEnd starts the boss song
                // only once. Later reappearances leave the music as it is.
                isFirstAppear = true;
               
                var levelscene = (GameScene)Core.Scene;
                var level = levelscene.Level;
                var bossSpawner = level.FindTmxObject("BossSpawner", "BigGhost");
                // CreateBoss is passed as a callback, so the boss is built through the
                // controller's intro rather than here.
                bigGhostCtr.IntroBossAppear(bossSpawner.GetCenter(), CreateBoss);
            };
        }
        
        protected override void CreateBoss()
        {
            var boss = bigGhostCtr.CreateBigGhost(false);
            InitBoss(boss);
            bigGhostCtr.SetBoss(boss);
            
            OnStage(1);
        }

        private bool isFirstAppear = false;

        private void InitBoss(BossBigGhost boss)
        {
            boss.OnAppearEndEvent += OnAppearEnd;
            boss.OnDisappearStartEvent += OnDisappearedStart;
            boss.OnDisappearEndEvent += OnDisappearedEnd;
            
            boss.OnDeadIntroStartEvent += OnDeadIntroStart;
            boss.OnDeadStartEvent += OnDeadStart;
            boss.OnDeadEndEvent += OnDeadEnd;
        }


        private void OnAppearEnd()
        {
            if (isFirstAppear)
                SoundUtils.PlaySong("boss01");
            isFirstAppear = false;
        }

        private void OnDisappearedStart()
        {
            
        }
        

        private void OnDisappearedEnd()
        {
            // Advances one stage per disappearance. Stages past 3 set CurrentStage but summon
            // nothing.
            OnStage(CurrentStage + 1);
        }
        
        private void OnDeadIntroStart()
        {
            CommonDeadStartLogic();
            
            // Leftover small ghosts are forced to die so that none outlive the boss.
            var smallGhosts = Core.Scene.FindComponentsOfType<SmallGhost>();
            if (smallGhosts.Count > 0)
            {
                foreach (var item in smallGhosts)
                {
                    item.ForceDie();
                }
            }
            
            //摧毁portal
            var spawners = Core.Scene.FindComponentsOfType<SmallGhostSpawner>();
            if (spawners.Count > 0)
            {
                foreach (var item in spawners)
                {
                    item.Entity.Destroy();
                }
            }
        }
        
        private void OnDeadStart()
        {
            
        }
        

        private void OnDeadEnd()
        {
            ShowRightSign();

            var blockDisappearArea = BlockDisappearArea.FindInCurrentRoom(1);
            if (blockDisappearArea != null)
            {
                blockDisappearArea.Disappear();
            }
        }

        
        
        protected override void OnStage(int stage)
        {
            // A repeated call for the current stage is ignored, so each stage's enemies are
            // summoned only once.
            if (stage == CurrentStage) return;
            CurrentStage = stage;
            
            var bound = RoomManager.Instance.CurrentBound;
            int offset = 16; //墙的厚度
            // Summons appear at a fixed height of 144. With offset 16, the slimes stand at Left+8,
            // Left+72, Right-40 and Right-104, and the goblins at Left+8 and Right-8.
            int y = 144;
            switch (stage)
            {
                case 2: //出现史莱姆
                    // Hidden spawners in the room are revealed and spawn one entity each. Those
                    // entities are not counted in stageEnemyCount.
                    var spawners = EntityUtils.FindHiddenSpawnerInCurrentRoom<Spawner>();
                    if (spawners != null && spawners.Count > 0)
                    {
                        foreach (var item in spawners)
                        {
                            item.IsHide = false;
                            item.SpawnEntity();
                        }
                    }
                    CreateSlime(new Vector2(bound.Left + offset / 2, y));
                    CreateSlime(new Vector2(bound.Left + offset / 2 + 64, y));
                    CreateSlime(new Vector2(bound.Right - offset / 2 - 32, y));
                    CreateSlime(new Vector2(bound.Right - offset / 2 - 96, y));
                    // The count matches the summons above, and each summon's death handler
                    // decrements it.
                    stageEnemyCount = 4;
                    break;
                case 3: //出现哥布林
                    CreateGoblin(0, new Vector2(bound.Left + offset / 2, y));
                    CreateGoblin(0, new Vector2(bound.Right - offset / 2, y));
                    stageEnemyCount = 2;
                    break;
            }
            
        }
        
        private void CreateSlime(Vector2 position)
        {
            SoundUtils.PlaySfx("enemy_fire_bullet", true);

            // The slime is created only inside the appear callback, which is also where its death
            // handler is attached.
            EntityUtils.CreateAppearEntity(position, () =>
            {
                var l = (CatHeroLevel)((GameScene)Core.Scene).Level;
                var slime = l.CreateSlime(0, position);
                slime.IsSnapToFloor = true;
                slime.OnDeadStartEvent += OnOneEnemyDead;
            });
        }

        private void CreateGoblin(int id, Vector2 position)
        {
            SoundUtils.PlaySfx("enemy_fire_bullet", true);

            EntityUtils.CreateAppearEntity(position, () =>
            {
                var l = (CatHeroLevel)((GameScene)Core.Scene).Level;
                var goblin = l.CreateGoblin<TinyGoblin>(id, position);
                goblin.IsSnapToFloor = true;
                goblin.OnDeadStartEvent += OnOneEnemyDead;
            });
        }
        
        /// <summary>
        /// Counted enemies left in the current stage. Reaching zero calls the boss back.
        /// </summary>
        private int stageEnemyCount;
        
        private void OnOneEnemyDead()
        {
            // Deaths after the count reaches zero are ignored, so the boss is not called back
            // twice.
            if (stageEnemyCount <=0 ) return;
            stageEnemyCount--;
            if (stageEnemyCount <= 0)
            {
                StartAppearBoss();
            }
        }
        
        private void StartAppearBoss()
        {
            bigGhostCtr.BattleAppearBoss();
        }
        

        public override void OnEnter()
        {
            CheckRecordSpawner();
        }
        
        public override void OnExit()
        {
            
        }

    }
}
