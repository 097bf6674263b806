/*
 * Level script: pulling mechanical trigger 1 makes the hidden cactus with ID 1 appear, and the big
 * coin reveals hidden enemies, items and spawners.
 */
using Nez;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
  public class Level0206 : LevelController
  {
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
      var mechanicalTrigger = Trigger.FindById<MechanicalTrigger>(1);
      mechanicalTrigger.OnTriggerEvent += () =>
      {
        var cactus = EntityUtils.FindHiddenEnemyById<Cactus>(1);
        cactus.Appear();
      };
    }

    protected override void OnBigCoinHited()
    {
      ShowHiddenEnemies();
      ShowHiddenItems();
      ShowHiddenSpawner();
    }
  }
}
