/*
 * Level script. Mechanical trigger 1 starts step area 1 disappearing with argument 1, and the big
 * coin reveals hidden enemies.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using GalnoLio;

namespace QualeLia
{
  public class Level0301 : LevelController
  {
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
      var trigger = Trigger.FindById<MechanicalTrigger>(1);
      // If the level has no trigger 1, the step area is simply never started.
      if (trigger != null)
      {
        trigger.OnTriggerEvent += () =>
        {
          var stepDisappearArea = StepDisappearArea.Find(1);
          stepDisappearArea?.StartDisappear(1);
        };
      }
    }

    protected override void OnBigCoinHited()
    {
      ShowHiddenEnemies();
    }
  }
}
