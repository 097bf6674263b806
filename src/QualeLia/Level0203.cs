/*
 * Level script with three reactions. Killing cactus 1 removes block area 1, and the big coin
 * reveals hidden enemies. The checkpoint starts a mini boss fight with a big ghost placed at the
 * BigGhostLite map object.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
  public class Level0203 : LevelController
  {
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
      var cactus = Enemy.FindById<Cactus>(1);
      // Hooked to the start of the death, so the block opens as soon as the cactus begins dying.
      cactus.OnDeadStartEvent += OnCactusDead;
    }

    protected override void OnCheckpointHited()
    {
      var catHeroLevel = (Core.Scene as LevelScene)?.Level as CatHeroLevel;
      var tmxObject = catHeroLevel.FindTmxObject("BigGhostLite");
      var bigGhostCtr = new BigGhostCtr();
      // The ghost is created only after the intro finishes, at the same map point, with 3 hit
      // points. Its death intro plays the fall sound and pauses time.
      bigGhostCtr.IntroBossAppear(tmxObject.GetCenter(), () =>
      {
        var bossBigGhost = bigGhostCtr.CreateBigGhost(tmxObject.GetCenter(), true);
        bossBigGhost.OnDeadIntroStartEvent += () =>
        {
          SoundUtils.PlaySfx("enemy_dead_fall", true);

          var timeService = Core.GetGlobalManager<TimeService>();
          timeService.PauseTime(2f, 0.1f);
        };
        bossBigGhost.SetHp(3);
        bigGhostCtr.SetBoss(bossBigGhost);
      });
    }

    private void OnCactusDead()
    {
      var blockDisappearArea = BlockDisappearArea.Find(1);
      blockDisappearArea.Disappear();
    }

    protected override void OnBigCoinHited()
    {
      ShowHiddenEnemies();
    }
  }
}
