/*
 * Plays a warning sound and the "Fire" animation on entry, then waits for that animation to reach
 * Completed. At that point it calls StartFireStone on the enemy, which must be a
 * QualeLia.BossBigCactus, plays a shot sound and reports Finished.
 */
using Nez;
using Nez.Sprites;
using GalnoLio.Utils;

namespace GalnoLio
{
    public class FireStoneBehavior : Behavior
    {


        public FireStoneBehavior(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "FireStoneBehavior"; } }

        public override void OnEnter()
        {
            Reset();
            SoundUtils.PlaySfx("boss_pre_atk", true);
            enemy.Animator.Play("Fire", SpriteAnimator.LoopMode.ClampForever);
        }

        

        public override void Update()
        {
            SpriteAnimator animator = enemy.Animator;
            if (animator.IsAnimationActive("Fire") && animator.AnimationState == SpriteAnimator.State.Completed)
            {
                var cactus = enemy as QualeLia.BossBigCactus;
                cactus.StartFireStone();
                SoundUtils.PlaySfx("enemy_fire_bullet", true);

                // Finished is reported only on that frame. Every earlier Update, including any
                // before "Fire" is active, reports Running.
                currentState = State.Finished;

            }else
                currentState = State.Running;
        }

        public override void OnExit()
        {
        }
    }
}
