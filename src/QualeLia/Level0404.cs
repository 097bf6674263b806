/*
 * Big ghost boss fight run in stages. Mechanical trigger 1 plays the intro, whose callback
 * CreateBoss builds the ghost, hooks its events and enters stage 1. Each time the ghost finishes
 * disappearing, the stage advances and a wave is summoned from the EnemySpawner map objects of
 * that group. When every enemy of the wave has begun dying, the ghost returns to the fight.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;
using Action = System.Action;

namespace QualeLia
{
  public class Level0404 : BossStageController
  {
    private BigGhostCtr bigGhostCtr;
    /// <summary>
    /// Number of enemies left in the current wave: set from the stage's spawner count and lowered
    /// by OnOneEnemyDead.
    /// </summary>
    private int stageEnemyCount;

    protected override void OnInit()
    {
      bigGhostCtr = new BigGhostCtr();
    }

    protected override void OnAdd()
    {
      var mechanicalTrigger = Trigger.FindById<MechanicalTrigger>(1);

      //触发boss初次登场
      mechanicalTrigger.OnTriggerEvent += OnBossFirstAppear;
    }

    protected override void OnBigCoinHited()
    {
    }

    #region Boss

    private bool isFirstAppear = false;

    private void OnBossFirstAppear()
    {
      bigGhostCtr.IntroBossAppear(CreateBoss);
      isFirstAppear = true;
    }

    private void StartAppearBoss()
    {
      bigGhostCtr.BattleAppearBoss();
    }

    #endregion

    #region Stage Logic

    protected override void OnStage(int stage)
    {
      // A repeated call for the same stage is ignored, so a wave spawns at most once per stage.
      // CurrentStage starts at 0, so OnStage(1) from CreateBoss only records stage 1.
      if (stage == CurrentStage) return;
      CurrentStage = stage;

      var currentBound = RoomManager.Instance.CurrentBound;
      var minGoblins = 16;
      var maxGoblins = 16;
      var cactusSpeed = 176;

      var catLevel = (Core.Scene as LevelScene)?.Level as CatHeroLevel;
      switch (stage)
      {
        // Stage 2 uses spawner group 1 and stage 3 uses group 2. Example: the ghost disappears,
        // OnDisappearedEnd calls OnStage(2), and each spawner of group 1 gets an appear effect
        // that then creates a goblin or bomber.
        case 2:
          var tmxObjects1 = catLevel.FindTmxObjects("EnemySpawner", 1);
          foreach (var tmxObject in tmxObjects1)
          {
            var pos = tmxObject.GetCenter();
            EntityUtils.CreateAppearEntity(pos, () =>
            {
              // Spawner types not listed here create nothing, yet they still count toward
              // stageEnemyCount.
              switch (tmxObject.Type)
              {
                case "Goblin":
                  var goblin = catLevel.CreateGoblin<TinyGoblin>(position: pos, id: 0);
                  goblin.OnDeadStartEvent += OnOneEnemyDead;
                  break;
                case "TinyBomber":
                  var bomber = catLevel.CreateBomber<TinyBomber>(position: pos, id: 0);
                  bomber.IsEnterSightAttack = false;
                  bomber.OnDeadStartEvent += OnOneEnemyDead;
                  break;
              }
            });
          }

          stageEnemyCount = tmxObjects1.Count;
          break;
        case 3:
          var tmxObjects2 = catLevel.FindTmxObjects("EnemySpawner", 2);
          foreach (var tmxObject in tmxObjects2)
          {
            var pos = tmxObject.GetCenter();
            EntityUtils.CreateAppearEntity(pos, () =>
            {
              switch (tmxObject.Type)
              {
                case "Cactus":
                  var cactus = catLevel.CreateTinyCactus(id: 0, position: pos, tmxObject: tmxObject);
                  cactus.OnDeadStartEvent += OnOneEnemyDead;
                  break;
                case "TinyBomber":
                  var bomber = catLevel.CreateBomber<TinyBomber>(position: pos, id: 0);
                  bomber.IsEnterSightAttack = false;
                  bomber.OnDeadStartEvent += OnOneEnemyDead;
                  break;
              }
            });
          }

          stageEnemyCount = 0;
          stageEnemyCount += tmxObjects2.Count;
          break;
      }
    }

    #endregion

    #region boss事件响应

    protected override void CreateBoss()
    {
      var bossBigGhost = bigGhostCtr.CreateBigGhost(true);
      InitBoss(bossBigGhost);
      bigGhostCtr.SetBoss(bossBigGhost);

      OnStage(1);
    }

    private void InitBoss(BossBigGhost boss)
    {
      boss.OnAppearEndEvent += OnAppearEnd;
      boss.OnDisappearStartEvent += OnDisappearedStart;
      boss.OnDisappearEndEvent += OnDisappearedEnd;
      boss.OnDeadIntroStartEvent += OnDeadStart;
      boss.OnDeadEndEvent += OnDeadEnd;
    }

    private void OnAppearEnd()
    {
      // Set by OnBossFirstAppear and cleared here, so the song starts only at the end of the first
      // appearance and not when the ghost returns between waves.
      if (isFirstAppear) SoundUtils.PlaySong("boss01");
      isFirstAppear = false;
    }

    private void OnDisappearedStart()
    {
    }

    private void OnDisappearedEnd()
    {
      OnStage(CurrentStage + 1);
    }

    private void OnDeadStart()
    {
      CommonDeadStartLogic();
    }

    private void OnDeadEnd()
    {
      CommonDeadEndLogic();
    }

    #endregion

    #region 计时逻辑

    private void OnOneEnemyDead()
    {
      // The positive-count guard means deaths with no wave active never call the boss back.
      // Example: 3 spawners set the count to 3, and the third death brings it to 0 and calls
      // BattleAppearBoss.
      if (stageEnemyCount > 0)
      {
        stageEnemyCount--;
        if (stageEnemyCount <= 0)
        {
          StartAppearBoss();
        }
      }
    }

    #endregion
  }
}
