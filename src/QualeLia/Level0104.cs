/*
 * Level script: animated object 1 starts hidden, the big coin reveals hidden spawners and enemies,
 * and hitting the checkpoint removes block area 1.
 */
using GalnoLio;

namespace QualeLia
{
  public class Level0104 : LevelController
  {
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
      var animObject = AnimObject.Find(1);
      animObject?.ToggleVisible(false);
    }

    protected override void OnBigCoinHited()
    {
      ShowHiddenSpawner();
      ShowHiddenEnemies();
    }

    protected override void OnCheckpointHited()
    {
      var blockDisappearArea1 = BlockDisappearArea.Find(1);
      blockDisappearArea1?.Disappear();
    }
  }
}
