/*
 * Level script: the big coin reveals hidden spawners and enemies, then removes block area 1.
 */
using GalnoLio;

namespace QualeLia
{
  public class Level0106 : LevelController
  {
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
    }

    protected override void OnBigCoinHited()
    {
      ShowHiddenSpawner();
      ShowHiddenEnemies();

      var blockDisappearArea = BlockDisappearArea.Find(1);
      blockDisappearArea?.Disappear();
    }
  }
}
