/*
 * Level script whose big coin reveals hidden items, then hidden spawners, then hidden enemies.
 */
using Microsoft.Xna.Framework;
using Nez;
using GalnoLio;

namespace QualeLia
{
  public class Level0302 : LevelController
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
      ShowHiddenSpawner();
      ShowHiddenEnemies();
    }
  }
}
