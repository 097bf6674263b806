/*
 * Sets up the big goblin fight. It spawns the boss at the centre of the BossSpawner object and
 * starts the boss's intro when mechanical trigger 1 fires. Boss events start the fight music once
 * the boss has appeared and run the shared start-of-death and end-of-fight logic.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Systems;
using Nez.Textures;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Utils;

namespace QualeLia
{
    public class BossStageBigGoblinCtr : BossStageController
    {
        BigGoblinCtr bigGoblinCtr;

        protected override void OnInit()
        {
            bigGoblinCtr = new BigGoblinCtr();

        }

        protected override void OnAdd()
        {
            CreateBoss();
            // CreateBoss runs first so the trigger callback finds the boss already set on the
            // controller.
            InitTriggers();
        }

        void InitTriggers()
        {
            MechanicalTrigger trigger = Trigger.FindById<MechanicalTrigger>(1);
            trigger.OnTriggerEvent += () =>
            {
                bigGoblinCtr.Boss.StartIntro();
            };
        }

        protected override void OnBigCoinHited()
        {

        }

        protected override void OnStage(int stage)
        {

        }

        protected override void CreateBoss()
        {
            var level = (Nez.Core.Scene as GameScene).Level;
            var bossSpawner = level.FindTmxObject("BossSpawner");
            // Spawner centre: an object at x 320 with width 64 gives x 320 + 32 = 352, and y is
            // worked out the same way.
            var pos = new Vector2(bossSpawner.X + bossSpawner.Width / 2f, bossSpawner.Y + bossSpawner.Height / 2f);
            var boss = bigGoblinCtr.CreateBigGoblin(pos, bossSpawner);
            bigGoblinCtr.SetBoss(boss);

            InitBoss(boss);

            OnStage(1);
        }

        void InitBoss(BossBigGoblin boss)
        {
            boss.OnAppearEndEvent += OnBossAppearEnd;
            boss.OnHitEvent += OnBossBeHited;

            // Death handling is split: the intro phase runs the shared start logic and the end
            // phase runs the shared finish.
            boss.OnDeadIntroStartEvent += OnDeadIntroStart;
            boss.OnDeadStartEvent += OnDeadStart;
            boss.OnDeadEndEvent += OnDeadEnd;
        }

        void OnBossAppearEnd()
        {
            SoundUtils.PlaySong(FMODSongKey.boss04);
        }

        void OnBossBeHited(int restHp)
        {
        }

        void OnDeadIntroStart()
        {
            CommonDeadStartLogic();
        }

        void OnDeadStart()
        {
            
        }

        void OnDeadEnd()
        {
            CommonDeadEndLogic();
        }
    }
}
