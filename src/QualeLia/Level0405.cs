/*
 * Double boss fight. A big cactus and a big bee are built when the level is added, and both appear
 * when mechanical trigger 1 fires. Each has 15 hit points and adds one to bossDeadCounter when its
 * death finishes: the cactus at its dead end event, the bee when its corpse touches the floor.
 * Music, slow-down and the victory door depend on that count.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Textures;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
  public class Level0405 : BossStageController
  {
    private BigCactusCtr bigCactusCtr;
    private BigBeeCtr bigBeeCtr;
    /// <summary>
    /// Number of bosses whose death has finished, reset to 0 in OnAdd; reaching 2 completes the
    /// level.
    /// </summary>
    private int bossDeadCounter;

    protected override void OnInit()
    {
      bigCactusCtr = new BigCactusCtr();
      bigBeeCtr = new BigBeeCtr();
    }

    protected override void OnAdd()
    {
      bossDeadCounter = 0;

      // Both bosses must exist before the trigger handler runs, because it calls Appear on each of
      // them.
      CreateBoss();
      InitTriggers();
    }

    private void InitTriggers()
    {
      var mechanicalTrigger = Trigger.FindById<MechanicalTrigger>(1);
      mechanicalTrigger.OnTriggerEvent += () => 
      {
        //触发boss初次登场
        bigCactusCtr.Boss.Appear();
        bigBeeCtr.Boss.Appear();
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
      CreateBigCactus();
      CreateBigBee();

      OnStage(1);
    }

    #region cactus boss

    private void CreateBigCactus()
    {
      var level = (Core.Scene as GameScene)?.Level;
      var tmxObject = level.FindTmxObject("BossSpawner", "BigCactus");
      var bigCactus = bigCactusCtr.CreateBigCactus(tmxObject, true);
      bigCactusCtr.SetBoss(bigCactus);

      InitBigCactus(bigCactus);
    }

    private void InitBigCactus(BossBigCactus bigCactus)
    {
      bigCactus.SetHp(15);

      bigCactus.OnAppearStartEvent += OnBigCactusAppearStart;
      bigCactus.OnAppearEndEvent += OnBigCactusAppearEnd;
      bigCactus.OnHitEvent += OnBigCactusBeHited;
      bigCactus.OnDeadIntroStartEvent += OnBigCactusDeadIntroStart;
      bigCactus.OnDeadEndEvent += OnBigCactusDeadEnd;
    }

    private void OnBigCactusAppearStart()
    {
      SoundUtils.PlaySfx("boss_appear");
    }

    private void OnBigCactusAppearEnd()
    {
      SoundUtils.PlaySong("boss03");
    }

    private void OnBigCactusBeHited(int restHp)
    {
    }

    private void OnBigCactusDeadIntroStart()
    {
      BossDeadLogic();
    }

    private void OnBigCactusDeadEnd()
    {
      bossDeadCounter++;
      CheckLevelComplete();
    }

    #endregion

    #region bee boss

    private void CreateBigBee()
    {
      var level = (Core.Scene as GameScene)?.Level;
      var tmxObject = level.FindTmxObject("BossSpawner", "BigBee");
      var bigBee = bigBeeCtr.CreateNormalBigBee(tmxObject, true);
      bigBeeCtr.SetBoss(bigBee);

      InitBigBee(bigBee, tmxObject);
    }

    private void InitBigBee(BossBigBee bossBigBee, TmxObject tmxObject)
    {
      bossBigBee.SetHp(15);
      CatHeroLevel.InitBaseEnemyProperty(bossBigBee, tmxObject);
      bossBigBee.OnAppearStartEvent += OnBigBeeAppearStart;
      bossBigBee.OnAppearEndEvent += OnBigBeeAppearEnd;
      bossBigBee.OnHitEvent += OnBigBeeBeHited;
      bossBigBee.OnDeadIntroStartEvent += OnBigBeeDeadIntroStart;
      bossBigBee.OnDeadStartEvent += OnBigBeeDeadStart;
    }

    private void OnBigBeeAppearStart()
    {
    }

    private void OnBigBeeAppearEnd()
    {
    }

    private void CheckStopSong()
    {
      if (bossDeadCounter >= 1)
      {
        SoundUtils.StopSong();
      }
    }

    /// <summary>
    /// Shared by both death intros. The fall sound always plays, but the music stops and the
    /// slow-down runs only if the other boss has already finished dying. Example: the cactus dies
    /// first with the count at 0, so only the sound plays, and its dead end raises the count to 1.
    /// The bee's death intro then stops the music and slows time, and its corpse landing makes the
    /// count 2, which opens the door.
    /// </summary>
    private void BossDeadLogic()
    {
      CheckStopSong();
      SoundUtils.PlaySfx("enemy_dead_fall");
      if (bossDeadCounter >= 1)
      {
        SlowDownAndShowBackEffect(2, false);
      }
    }

    private void OnBigBeeBeHited(int restHp)
    {
    }

    private void OnBigBeeDeadIntroStart()
    {
      BossDeadLogic();
    }

    private void OnBigBeeDeadStart()
    {
      var width = 2 * 16;
      var height = 3 * 16;
      var sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_bee_dead_on_floor"), 96, 96);
      var fakeDeadBoss = bigBeeCtr.Boss.GenerateFakeDeadBoss(sprites, width, height);
      fakeDeadBoss.OnTouchFloorEvent += () =>
      {
        CatHeroBoss.CreateExplosion(fakeDeadBoss.Transform.Position, 0.1f, 2f);
        fakeDeadBoss.Entity.AddComponent(new FadeOut(3f));
        OnBigBeeDeadEnd();
      };
    }

    private void OnBigBeeDeadEnd()
    {
      bossDeadCounter++;
      CheckLevelComplete();
    }

    #endregion


    private void CheckLevelComplete()
    {
      // At 2, both bosses are done: the music stops, the victory sound plays and the level door
      // opens.
      if (bossDeadCounter >= 2)
      {
        SoundUtils.StopSong();
        SoundUtils.PlaySfx("victory");
        CatHeroLevel.OpenDoor();
      }
    }
  }
}
