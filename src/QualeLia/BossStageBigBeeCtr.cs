/*
 * Runs the big bee fight over two lives. A 12-HP normal bee appears on trigger 1. When it dies, a
 * fake body falls and arms trigger 2, which spawns a 1-HP mad bee at the body and closes the door.
 * The player loses input during each death intro and gets it back when the death starts. Hits that
 * leave 9 or 3 HP call OnStage, which does nothing here.
 */
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Utils;
using Nez;
using Nez.Textures;
using Nez.Tiled;
using Microsoft.Xna.Framework;

namespace QualeLia;

public class BossStageBigBeeCtr : BossStageController
{
    private BigBeeCtr bigBeeCtr;
    /// <summary>
    /// Stays disabled until the first fake body touches the floor.
    /// </summary>
    private MechanicalTrigger triggerReborn;
    /// <summary>
    /// Set in both dead-start handlers, and read when the reborn trigger fires.
    /// </summary>
    private ActiveItem fakeDeadBoss;
    protected override void OnInit()
    {
        bigBeeCtr = new BigBeeCtr();
    }

    protected override void OnAdd()
    {
        InitTriggers();
        CreateBoss();
    }

    private void InitTriggers()
    {
        MechanicalTrigger triggerStartSequence = Trigger.FindById<MechanicalTrigger>(1);
        triggerStartSequence.OnTriggerEvent += () =>
        {
            bigBeeCtr.Boss.Appear();
        };

        triggerReborn = Trigger.FindById<MechanicalTrigger>(2);
        triggerReborn.OnTriggerEvent += () =>
        {
            // boss 复活   boss位置  
            CreateMadBoss(fakeDeadBoss.Transform.Position + new Vector2(0, -16)); 
            // fakeDeadBoss must be set by OnDeadStart before this runs, which the disabled trigger
            // ensures.
            fakeDeadBoss.Entity.Destroy();

            CatHeroLevel.CloseDoor();
        };
        triggerReborn.Enabled = false;
    }

    protected override void OnBigCoinHited()
    {

    }

    protected override void OnStage(int stage)
    {

    }


    protected override void CreateBoss()
    {
        Level level = (Core.Scene as GameScene).Level;
        TmxObject bossSpawner = level.FindTmxObject("BossSpawner");

        // 此处固定初始生命  
        BossBigBee boss = bigBeeCtr.CreateNormalBigBee(bossSpawner, false);
        boss.SetHp(12);
        bigBeeCtr.SetBoss(boss);
        InitBoss(boss);
    }

    private void InitBoss(BossBigBee bigBee)
    {
        bigBee.OnAppearStartEvent += OnAppearStart;
        bigBee.OnAppearEndEvent += OnAppearEnd;
        bigBee.OnHitEvent += OnBossBeHited;
        bigBee.OnDeadIntroStartEvent += OnDeadIntroStart;
        bigBee.OnDeadStartEvent += OnDeadStart;
    }




    private void CreateMadBoss(Vector2 position)
    {
        // 此处固定初始生命  
        BossBigBee madBigBee = bigBeeCtr.CreateMadBigBee(position, false);
        bigBeeCtr.SetBoss(madBigBee);

        madBigBee.SetHp(1);
        InitMadBoss(madBigBee);
    }

    private void InitMadBoss(BossBigBee bigBee)
    {
        bigBee.Facing = -1;
        bigBee.CurrentPhase = BossBigBee.Phase.Two;
        // Only appear-start, dead-intro and dead-start are wired, so the mad bee gets no
        // appear-end song change and no hit-stage callbacks.
        bigBee.OnAppearStartEvent += OnAppearStart;
        bigBee.OnDeadIntroStartEvent += OnDeadIntroStart;
        bigBee.OnDeadStartEvent += OnMadBossDeadStart;
    }


    private void OnAppearStart()
    {
        SoundUtils.PlaySfx("boss_appear");
    }

    private void OnAppearEnd()
    {
        SoundUtils.PlaySong("boss03");
    }

    private void OnBossBeHited(int restHp)
    {
        // Stage 2 starts at 9 remaining HP and stage 3 at 3, counted down from the starting 12.
        if (restHp == 3)
        {
            OnStage(3);
        }
        else if (restHp == 9)
        {
            OnStage(2);
        }
    }

    private void OnDeadIntroStart()
    {
        if (GameScene.Player is not CatHeroPlayer player) return;
        // Input stays off until OnDeadStart or OnMadBossDeadStart turns it back on.
        player.ToggleInput(false);
        SoundUtils.StopSong();
        SlowDownAndShowBackEffect(2, false);
    }

    private void OnDeadStart()
    {
        int colWidth = 32;
        int colHeight = 48;
        List<Sprite> sprites = Sprite.SpritesFromAtlas(
            ContentUtils.LoadRoleTexture("big_bee_dead_on_floor"),
            96,
            96);
        // The fake body uses 96x96 floor frames with a 32x48 collider.
        var boss = bigBeeCtr.Boss.GenerateFakeDeadBoss(
            sprites,
            colWidth,
            colHeight
        );
        fakeDeadBoss = boss;
        boss.OnTouchFloorEvent += () =>
        {
            triggerReborn.Enabled = true;
        };



        // Without a CatHeroPlayer, the method returns after the fake body is made and skips both
        // the input restore and StartEnterLevel.
        if (GameScene.Player is not CatHeroPlayer player) return;
        player.ToggleInput(true);
        StartEnterLevel();
    }


    private void OnMadBossDeadStart()
    {
        int colWidth = 32;
        int colHeight = 48;

        List<Sprite> sprites = Sprite.SpritesFromAtlas(
        ContentUtils.LoadRoleTexture("big_bee_dead_on_floor"),
            96,
            96);
        var boss = bigBeeCtr.Boss.GenerateFakeDeadBoss(
            sprites,
            colWidth,
            colHeight
        );
        fakeDeadBoss = boss;
        // The mad bee's body does not arm the reborn trigger. Instead it explodes and fades out
        // over 3.
        boss.OnTouchFloorEvent += () =>
        {
            // 爆炸
            CatHeroBoss.CreateExplosion(boss.Transform.Position, 0.1f,2);

            // 渐弱  
            boss.Entity.AddComponent(new FadeOut(3));
        };


        if (GameScene.Player is not CatHeroPlayer player) return;
        player.ToggleInput(true);
        StartEnterLevel();
    }
}
