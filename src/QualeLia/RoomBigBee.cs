/*
 * Big bee boss fight scoped to one room. OnInit builds the hidden boss from the BigBee map object
 * and links the room's mechanical trigger 1 to its appearance. Hits at set hit points move the
 * stage, and the death intro locks player input and runs the slow-down effect. The death then
 * spawns a falling corpse, restores input, shows the right-hand sign and opens the room's block
 * area 1.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
  public class RoomBigBee : BossRoomController
  {
    private BigBeeCtr bigBeeCtr;

    protected override void OnInit()
    {
      bigBeeCtr = new BigBeeCtr();

      CreateBoss();

      var mechanicalTrigger = Trigger.FindInCurrentRoom<MechanicalTrigger>(1, Transform.Position);
      mechanicalTrigger.OnTriggerEvent += () =>
      {
        //触发boss初次登场
        bigBeeCtr.Boss.Appear();
      };
    }

    protected override void CreateBoss()
    {
      var level = (Core.Scene as GameScene)?.Level;
      var tmxObject = level.FindTmxObject("BossSpawner", "BigBee");
      var bigBee = bigBeeCtr.CreateNormalBigBee(tmxObject, false);
      bigBeeCtr.SetBoss(bigBee);
      InitBoss(bigBee);
    }

    private void InitBoss(BossBigBee boss)
    {
      boss.OnAppearStartEvent += OnAppearStart;
      boss.OnAppearEndEvent += OnAppearEnd;
      boss.OnHitEvent += OnBossBeHited;
      boss.OnDeadIntroStartEvent += OnDeadIntroStart;
      boss.OnDeadStartEvent += OnDeadStart;
    }

    private void OnAppearStart()
    {
      SoundUtils.PlaySfx("boss_appear");
    }

    private void OnAppearEnd()
    {
      SoundUtils.PlaySong("boss03");
    }

    /// <summary>
    /// Stage thresholds by remaining hit points: 9 left moves to stage 2 and 3 left moves to stage
    /// 3; any other value changes nothing.
    /// </summary>
    private void OnBossBeHited(int restHp)
    {
      if (restHp == 3)
      {
        OnStage(3);
      }
      else if (restHp == 9)
      {
        OnStage(2);
      }
    }

    private void OnDeadIntroStart()
    {
      var catHeroPlayer = GameScene.Player as CatHeroPlayer;
      if (catHeroPlayer == null) return;

      // Input stays off until OnDeadStart turns it back on.
      catHeroPlayer.ToggleInput(false);
      
      SoundUtils.StopSong();
      SlowDownAndShowBackEffect(2, false);
    }

    private void OnDeadStart()
    {
      var width = 2 * 16;
      var height = 3 * 16;
      var sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_bee_dead_on_floor"), 96, 96);
      var fakeDeadBoss = bigBeeCtr.Boss.GenerateFakeDeadBoss(sprites, width, height);
      fakeDeadBoss.OnTouchFloorEvent += () =>
      {
        CatHeroBoss.CreateExplosion(fakeDeadBoss.Transform.Position, 0.1f, 2f);
        fakeDeadBoss.Entity.AddComponent(new FadeOut(3f));
      };

      // The corpse is spawned before this check, but without a CatHeroPlayer the input, sign and
      // block area are all left as they are.
      var catHeroPlayer = GameScene.Player as CatHeroPlayer;
      if (catHeroPlayer == null) return;

      catHeroPlayer.ToggleInput(true);
      
      ShowRightSign();

      var blockDisappearArea = BlockDisappearArea.FindInCurrentRoom(1);
      blockDisappearArea?.Disappear();
    }

    public override void OnEnter()
    {
      CheckRecordSpawner();
    }

    public override void OnExit()
    {
    }

    protected override void OnStage(int stage)
    {
    }
  }
}
