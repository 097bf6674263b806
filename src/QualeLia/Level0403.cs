/*
 * Level script whose big coin reveals hidden enemies and then hidden items.
 */
using GalnoLio;

namespace QualeLia
{
  public class Level0403 : LevelController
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
      ShowHiddenItems();
    }
  }
}
