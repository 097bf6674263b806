/*
 * Sets up the cactus boss room. The boss is created and its events are wired at init, and
 * mechanical trigger 1 in the room makes it appear. The appearance plays a sound, then starts the
 * boss song, and the death intro stops the song. When death ends, the exit sign is shown and
 * disappear area 1 is removed if the room has one.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.AI.FSM;
using Nez.Tiled;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Effect;
using GalnoLio.Seq;
using GalnoLio.Utils;

namespace QualeLia
{
    public class RoomBigCactus : BossRoomController
    {
        private BigCactusCtr bigCactusCtr;

        protected override void OnInit()
        {
            // The controller must exist before CreateBoss, which uses it, and InitBoss reads the
            // boss that CreateBoss stored.
            bigCactusCtr = new BigCactusCtr();

            CreateBoss();
            
            var boss = bigCactusCtr.Boss;
            InitBoss(boss);
            
            var appearTrigger = Trigger.FindInCurrentRoom<MechanicalTrigger>(1, Transform.Position);
            appearTrigger.OnTriggerEvent += () =>
            {
                bigCactusCtr.Boss.Appear();
            };
        }
        

        public override void OnEnter()
        {
            CheckRecordSpawner();
        }

        private void InitBoss(BossBigCactus boss)
        {
            boss.OnAppearStartEvent += OnBigCactusAppearStart;
            boss.OnAppearEndEvent += OnBigCactusAppearEnd;
            boss.OnHitEvent += OnBigCactusBeHited;
            boss.OnDeadIntroStartEvent += OnBigCactusDeadIntroStart;
            boss.OnDeadEndEvent += OnBigCactusDeadEnd;
        }

        private void OnBigCactusAppearStart()
        {
            SoundUtils.PlaySfx("boss_appear", true);
        }
        
        private void OnBigCactusAppearEnd()
        {
            SoundUtils.PlaySong("boss02");
        }
        
        private void OnBigCactusDeadIntroStart()
        {
            SoundUtils.StopSong();
        }
        
        private void OnBigCactusDeadEnd()
        {
            ShowRightSign();

            var blockDisappearArea = BlockDisappearArea.FindInCurrentRoom(1);
            if (blockDisappearArea != null)
            {
                blockDisappearArea.Disappear();
            }
        }

        private void OnBigCactusBeHited(int restHp)
        {
        }


        public override void OnExit()
        {
        }

        protected override void OnStage(int stage)
        {
        }

        protected override void CreateBoss()
        {
            var levelScene = (GameScene)Nez.Core.Scene;
            var level = levelScene.Level;
            // Spawn data comes from the level's TMX object looked up by BossSpawner and BigCactus.
            var bossSpawner = level.FindTmxObject("BossSpawner", "BigCactus");
            
            BossBigCactus boss = bigCactusCtr.CreateBigCactus(bossSpawner, true);
            bigCactusCtr.SetBoss(boss); 
        }
    }
   
}
