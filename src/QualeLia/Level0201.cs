/*
 * Level script: the big coin removes block area 1 and then reveals the hidden enemies.
 */
using GalnoLio;

namespace QualeLia
{
  public class Level0201 : LevelController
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
      ShowHiddenEnemies();
    }
  }
}
