using GalnoLio;

namespace QualeLia
{
  /// <summary>
  /// Collecting the big coin reveals hidden items, then hidden enemies.
  /// </summary>
  public class Level0406 : LevelController
  {
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
    }

    protected override void OnBigCoinHited()
    {
      ShowHiddenItems();
      ShowHiddenEnemies();
    }
  }
}
