/*
 * Level script: the big coin removes block area 1 and reveals hidden spawners and enemies; hitting
 * the checkpoint removes block area 2.
 */
using GalnoLio;

namespace QualeLia
{
  public class Level0202 : LevelController
  {
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
    }

    protected override void OnBigCoinHited()
    {
      var blockDisappearArea = BlockDisappearArea.Find(1);
      blockDisappearArea?.Disappear();

      ShowHiddenSpawner();
      ShowHiddenEnemies();
    }

    protected override void OnCheckpointHited()
    {
      var blockDisappearArea2 = BlockDisappearArea.Find(2);
      blockDisappearArea2?.Disappear();
    }
  }
}
