/*
 * Level script whose big coin reveals hidden spawners, hidden enemies and hidden items, in that
 * order.
 */
using GalnoLio;

namespace QualeLia
{
  public class Level0205 : LevelController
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
      ShowHiddenItems();
    }
  }
}
