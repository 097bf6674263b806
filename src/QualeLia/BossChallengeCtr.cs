/*
 * Drives a boss-challenge level. It keeps the level timer in step with BossModeLogic.DieTimes when
 * the level is entered, and owns a rank popup on the level scene's UI stage. It also reacts to the
 * big coin by revealing the right-hand home sign and removing a block area. OnAdd must run before
 * ShowRankPopup or Update, because both use the popup that OnAdd creates.
 */
using System;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.UI;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
  public class BossChallengeCtr : LevelController, IUpdatable
  {
    /// <summary>
    /// Created in OnAdd inside its own Container on the scene canvas, and null until then.
    /// </summary>
    private RankPopup rankPopup;

    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
      var levelScene = Core.Scene as LevelScene;
      var container = new Container();
      levelScene.Canvas.Stage.AddElement(container);
      rankPopup = RankPopup.Create(container);
    }

    public override void OnLevelInStart()
    {
      var levelScene = Core.Scene as LevelScene;
      if (levelScene == null) return;

      var levelModeLogic = levelScene.LevelModeLogic as BossModeLogic;
      if (levelModeLogic == null) return;

      // With no recorded deaths the attempt is treated as fresh, so the elapsed time is reset;
      // after a death the count is kept.
      if (BossModeLogic.DieTimes <= 0)
      {
        levelModeLogic.ClearTimeCount();
      }
    }

    public override void OnLevelInEnd()
    {
      var levelScene = Core.Scene as LevelScene;
      if (levelScene == null) return;

      var levelModeLogic = levelScene.LevelModeLogic as BossModeLogic;
      if (levelModeLogic == null) return;

      // Pairs with OnLevelInStart: after a death the timer resumes from its kept value, otherwise
      // it starts from the value that was just reset.
      if (BossModeLogic.DieTimes > 0)
      {
        levelScene.ContinueTimeCount();
      }
      else
      {
        levelScene.StartTimeCount();
      }
    }

    public void ShowRankPopup(Action callback)
    {
      // Each non-null callback is added to OnCloseEvent and stays subscribed, so repeated calls
      // stack handlers.
      if (callback != null)
      {
        rankPopup.OnCloseEvent += callback;
      }

      rankPopup.Open();
    }

    protected override void OnCheckpointHited()
    {
    }

    protected override void OnBigCoinHited()
    {
      var homeSignRight = Core.Scene.FindEntity("HomeSignRight");
      var animator = homeSignRight.GetComponent<SpriteAnimator>();
      // The Enabled check makes the Appear animation start only once, even if the coin event fires
      // again.
      if (!animator.Enabled)
      {
        animator.Enabled = true;
        animator.Play("Appear", SpriteAnimator.LoopMode.ClampForever);
      }

      var blockDisappearArea = BlockDisappearArea.FindInCurrentRoom(1);
      blockDisappearArea?.Disappear();
    }

    public void Update()
    {
      if (rankPopup.IsOpening)
        rankPopup.Update();
    }
  }
}
