/*
 * Base class for boss fights scoped to one room. It holds the current stage number for subclasses
 * and supplies shared boss-death effects: stopping the music and showing a back effect during a
 * timed pause. It also has helpers that toggle the room's triggers and reveal the right-hand home
 * sign in the current room. Subclasses provide CreateBoss and OnStage.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
  public abstract class BossRoomController : RoomController
  {
    private int currentStage;

    public int CurrentStage
    {
      get => currentStage;
      set => currentStage = value;
    }

    protected void CommonDeadStartLogic()
    {
      SoundUtils.StopSong();
      // Runs the death effect, with the fall sound played once the pause ends.
      SlowDownAndShowBackEffect(2, true);
    }

    /// <summary>
    /// The back effect stays until TimeService calls back at the end of the forced pause, where it
    /// is removed; playSound decides whether the fall sound plays at that point.
    /// </summary>
    protected void SlowDownAndShowBackEffect(float during, bool playSound)
    {
      EntityUtils.CreateBossDeadBackEffect();

      var timeService = Core.GetGlobalManager<TimeService>();
      timeService.ForcePauseTime(2f, 0.2f, () =>
      {
        EntityUtils.RemoveBossDeadBackEffect();
        if(playSound) SoundUtils.PlaySfx("enemy_dead_fall");
      });
    }

    protected void CommonDeadEndLogic()
    {
    }

    protected void ToggleAllRoomTriggers(bool flag)
    {
      // Only triggers in the room that contains this controller's position are affected.
      var triggers = Trigger.FindAllInCurrentRoom<RoomTrigger>(Transform.Position);
      if (triggers.Count <= 0) return;

      foreach (var trigger in triggers)
      {
        trigger.Enabled = flag;
      }
    }

    protected void ShowRightSign()
    {
      var rect = RoomManager.Instance.CurrentBound;
      var renders = Core.Scene.FindComponentsOfType<SpriteRenderer>();
      foreach (var render in renders)
      {
        if (render.Entity.Name.Equals("HomeSignRight"))
        {
          // Sign entities outside the current room bound are skipped, so signs in other rooms stay
          // hidden.
          if (rect.Contains(render.Transform.Position))
          {
            var animator = render.Entity.GetComponent<SpriteAnimator>();
            if (!animator.Enabled)
            {
              animator.Enabled = true;
              animator.Play("Appear", SpriteAnimator.LoopMode.ClampForever);
            }
          }
        }
      }
    }

    protected abstract void OnStage(int stage);

    protected abstract void CreateBoss();
  }
}
