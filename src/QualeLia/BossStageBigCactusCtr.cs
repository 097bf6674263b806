/*
 * Stages the big cactus fight. It builds the boss at the level's BossSpawner object, and when
 * mechanical trigger 1 fires it opens the arena, lands the player and then has the boss appear.
 * Boss events drive the sound effects and music, a stage counter that follows remaining hp, and
 * the end of the fight. Player input is locked while the boss dies and restored before the shared
 * end logic runs.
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
    public class BossStageBigCactusCtr : BossStageController
    {
        BigCactusCtr bigCactusCtr;

        protected override void OnInit()
        {
            bigCactusCtr = new BigCactusCtr();

        }

        protected override void OnAdd()
        {
            // The boss is created first because the trigger callback later calls Appear on it.
            CreateBoss();

            InitTrigger();
        }

        protected override void OnBigCoinHited()
        {

        }

        void InitTrigger()
        {
            MechanicalTrigger trigger = Trigger.FindById<MechanicalTrigger>(1);
            trigger.OnTriggerEvent += () =>
            {
                // Scripted entry: input and gravity are switched off while block area 1 vanishes,
                // and gravity returns after 0.4 s. Input comes back, and the boss appears, only
                // once the player is on the ground.
                var seq = Sequence.Create();
                seq.Add(new CallbackAction(() =>
                {
                    GameScene.Player.ToggleInput(false);
                    GameScene.Player.GravityEnable = false;
                    var blockDisappearArea = BlockDisappearArea.Find(1);
                    blockDisappearArea.Disappear();
                }));
                seq.Add(new WaitAction(0.4f));
                seq.Add(new CallbackAction(() =>
                {
                    GameScene.Player.GravityEnable = true;
                }));
                seq.Add(new WaitUntilOnGroundAction(GameScene.Player.Entity.GetComponent<Actor>()));
                seq.Add(new CallbackAction(() =>
                {
                    GameScene.Player.ToggleInput(true);
                    bigCactusCtr.Boss.Appear();
                }));
                seq.Play();
            };
        }

        protected override void CreateBoss()
        {
            var level = (Nez.Core.Scene as GameScene).Level;
            var bossSpawner = level.FindTmxObject("BossSpawner");

            // With IsAttackOnAppear set, the first attack starts as soon as the Appear animation
            // ends, with no idle wait.
            var boss = bigCactusCtr.CreateBigCactus(bossSpawner, false);
            boss.IsAttackOnAppear = true;
            bigCactusCtr.SetBoss(boss);
            InitBoss(boss);

            OnStage(1);
        }

        void InitBoss(BossBigCactus boss)
        {
            boss.OnAppearStartEvent += OnAppearStart;
            boss.OnAppearEndEvent += OnAppearEnd;
            boss.OnHitEvent += OnBossBeHited;
            boss.OnDeadIntroStartEvent += OnDeadStart;
            boss.OnDeadEndEvent += OnDeadEnd;
        }

        void OnAppearStart()
        {
            SoundUtils.PlaySfx(FMODSfxKey.boss_appear);
        }

        void OnAppearEnd()
        {
            SoundUtils.PlaySong(FMODSongKey.boss02);
        }

        protected override void OnStage(int stage)
        {
            // A call for the current stage is ignored; stages 2 and 3 only record the number.
            if (stage == CurrentStage) return;
            CurrentStage = stage;
            switch (stage)
            {
                case 2:
                    break;
                case 3:
                    break;
            }
        }

        void OnBossBeHited(int restHp)
        {
            // Exact matches: with 15 starting hp these are reached after 6 and 12 points of
            // damage, and a hit that jumps past 9 or 3 leaves the stage as it was.
            if (restHp == 3)
            {
                OnStage(3);
            }
            else if (restHp == 9)
            {
                OnStage(2);
            }
        }

        void OnDeadStart()
        {
            CatHeroPlayer player = GameScene.Player as CatHeroPlayer;

            // Input stays locked and the player invincible while the boss dies; OnDeadEnd unlocks
            // the input again.
            player.ToggleInput(false);
            player.StartInvince(10);

            SoundUtils.StopSong();
            SlowDownAndShowBackEffect(2, false);
        }

        void OnDeadEnd()
        {
            CatHeroPlayer player = GameScene.Player as CatHeroPlayer;

            player.ToggleInput(true);

            var seq = Sequence.Create();
            // Waits 1 s after the dead-end event before running the shared end logic.
            seq.Add(new WaitAction(1));
            seq.Add(new CallbackAction(CommonDeadEndLogic));

            seq.Play();
        }
    }
}
