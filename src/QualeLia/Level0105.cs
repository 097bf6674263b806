/*
 * Level script whose only effect is revealing hidden spawners and then hidden enemies when the big
 * coin is hit.
 */
using Microsoft.Xna.Framework;
using GalnoLio;

namespace QualeLia
{
  public class Level0105 : LevelController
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
    }
  }
}
