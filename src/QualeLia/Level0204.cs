/*
 * Level script: the big coin reveals the hidden enemies and then removes block area 1.
 */
using GalnoLio;

namespace QualeLia
{
  public class Level0204 : LevelController
  {
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
    }

    protected override void OnBigCoinHited()
    {
      ShowHiddenEnemies();
      var blockDisappearArea = BlockDisappearArea.Find(1);
      blockDisappearArea?.Disappear();
    }
  }
}
