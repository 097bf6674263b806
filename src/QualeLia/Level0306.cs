/*
 * Level script whose big coin reveals hidden spawners, then hidden items, then hidden enemies.
 */
using GalnoLio;

namespace QualeLia
{
  public class Level0306 : LevelController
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
      ShowHiddenItems();
      ShowHiddenEnemies();
    }
  }
}
