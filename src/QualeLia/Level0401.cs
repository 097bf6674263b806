/*
 * Level script whose only reaction is revealing hidden enemies when the big coin is hit.
 */
using GalnoLio;

namespace QualeLia
{
  public class Level0401 : LevelController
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
    }
  }
}
