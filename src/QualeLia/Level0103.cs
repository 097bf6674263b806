/*
 * Level script. The big coin opens block areas 1 and 3 and reveals hidden enemies. Block area 2
 * opens once goblins 3 and 4 are both dead, and trigger 2 destroys animated object 1.
 */
using Nez;
using GalnoLio;

namespace QualeLia
{
  public class Level0103 : LevelController
  {
    /// <summary>
    /// Counts deaths of the goblins with IDs 3 and 4; when it reaches 2, block area 2 opens.
    /// </summary>
    private int killCount = 0;

    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
      var mechanicalTrigger = Trigger.FindById<MechanicalTrigger>(2);
      mechanicalTrigger.OnTriggerEvent += () =>
      {
        AnimObject.Find(1)?.Entity.Destroy();
      };
    }

    protected override void OnBigCoinHited()
    {
      var blockDisappearArea = BlockDisappearArea.Find(1);
      blockDisappearArea?.Disappear();

      var blockDisappearArea3 = BlockDisappearArea.Find(3);
      blockDisappearArea3?.Disappear();

      ShowHiddenEnemies();
    }

    public override void OnEnemyDead(Enemy enemy)
    {
      if (enemy is Goblin)
      {
        if (enemy.ID == 3 || enemy.ID == 4)
        {
          killCount++;
        }

        if (killCount == 2)
        {
          var blockDisappearAreaId2 = BlockDisappearArea.Find(2);
          blockDisappearAreaId2.Disappear();
        }
      }
    }
  }
}
