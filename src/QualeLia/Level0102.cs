/*
 * Level script: pulling mechanical trigger 1 destroys the entity of animated object 1, and the big
 * coin removes block area 1.
 */
using Nez;
using GalnoLio;

namespace QualeLia
{
  public class Level0102 : LevelController
  {
    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
      var mechanicalTrigger = Trigger.FindById<MechanicalTrigger>(1);
      mechanicalTrigger.OnTriggerEvent += () =>
      {
        AnimObject.Find(1)?.Entity.Destroy();
      };
    }

    protected override void OnBigCoinHited()
    {
      var blockDisappearArea = BlockDisappearArea.Find(1);
      blockDisappearArea?.Disappear();
    }
  }
}
