/*
 * Level with a big cactus mini boss. The boss is built when the level is added but stays hidden
 * until mechanical trigger 4 makes it appear. Triggers 1 to 3 start step areas 1 to 3 disappearing
 * with argument 1. The checkpoint links trigger 5 to step area 4 with argument -1, and the big
 * coin reveals hidden spawners, items and enemies.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
  public class Level0304 : LevelController
  {
    /// <summary>
    /// Created in OnInit; OnAdd and BigCactusAppear rely on it already existing and holding the
    /// boss.
    /// </summary>
    private BigCactusCtr bigCactusCtr;

    protected override void OnInit()
    {
      bigCactusCtr = new BigCactusCtr();
    }

    protected override void OnAdd()
    {
      CreateBigCactus();

      var mechanicalTrigger1 = Trigger.FindById<MechanicalTrigger>(1);
      mechanicalTrigger1.OnTriggerEvent += () => { StepDisappearArea.Find(1)?.StartDisappear(1); };
      var mechanicalTrigger2 = Trigger.FindById<MechanicalTrigger>(2);
      mechanicalTrigger2.OnTriggerEvent += () => { StepDisappearArea.Find(2)?.StartDisappear(1); };
      var mechanicalTrigger3 = Trigger.FindById<MechanicalTrigger>(3);
      mechanicalTrigger3.OnTriggerEvent += () => { StepDisappearArea.Find(3)?.StartDisappear(1); };
      var mechanicalTrigger4 = Trigger.FindById<MechanicalTrigger>(4);
      mechanicalTrigger4.OnTriggerEvent += BigCactusAppear;
    }

    protected override void OnCheckpointHited()
    {
      var mechanicalTrigger5 = Trigger.FindById<MechanicalTrigger>(5);
      // Subscribed only once the checkpoint is hit, so trigger 5 does nothing before that; each
      // further checkpoint hit adds another handler.
      mechanicalTrigger5.OnTriggerEvent += () => { StepDisappearArea.Find(4)?.StartDisappear(-1); };
    }

    /// <summary>
    /// Places the boss at the BigCactusLite map object, facing 1 and attacking as it appears, with
    /// 3 hit points. Its appearance plays the boss sound and its death intro pauses time.
    /// </summary>
    private void CreateBigCactus()
    {
      var catHeroLevel = (Core.Scene as LevelScene)?.Level as CatHeroLevel;
      var tmxObject = catHeroLevel.FindTmxObject("BigCactusLite");
      var bigCactus = bigCactusCtr.CreateBigCactus(tmxObject, true);
      bigCactus.Facing = 1;
      bigCactus.IsAttackOnAppear = true;
      bigCactusCtr.SetBoss(bigCactus);

      bigCactus.OnAppearStartEvent += () => { SoundUtils.PlaySfx("boss_appear"); };
      bigCactus.OnDeadIntroStartEvent += () =>
      {
        var timeService = Core.GetGlobalManager<TimeService>();
        timeService.PauseTime(2f, 0.2f);
      };
      bigCactus.SetHp(3);
    }

    private void BigCactusAppear()
    {
      bigCactusCtr.Boss.Appear();
    }

    protected override void OnBigCoinHited()
    {
      ShowHiddenSpawner();
      ShowHiddenItems();
      ShowHiddenEnemies();
    }
  }
}
